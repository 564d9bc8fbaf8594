/*
 * Keeps configuration variables grouped by a path name; the default path is "root". Store.Data
 * maps each path to a DataStruct, which holds four maps from variable name to a list: toggles,
 * numbers, strings and colors. Loading from a file or from JSON text deserializes a whole Store
 * and replaces Data with its map, while Save and GetJSON serialize the whole Store with
 * indentation. The AddOrChangeVariables overloads write vvvv spreads into a path, creating the
 * path on demand, and the Remove methods delete by name and path, optionally dropping a path left
 * empty.
 */
using System.Collections.Generic;
using System.IO;
using System.Drawing;

using VVVV.PluginInterfaces.V2;


using Newtonsoft.Json;
using VVVV.Utils.VColor;
namespace ConfigLoader3
{
    /// <summary>
    /// Holds the variables of one path, one dictionary per kind, each keyed by variable name with a
    /// list of values.
    /// </summary>
    public class DataStruct
    {
        public Dictionary<string, List<bool>> Toggles;
        public Dictionary<string, List<double>> Values;
        public Dictionary<string, List<string>> Strings;
        public Dictionary<string, List<Color>> Colors;

        /// <summary>
        /// All four dictionaries are created here so that callers can read Count or call
        /// ContainsKey without null checks.
        /// </summary>
        public DataStruct() {
            Toggles = new Dictionary<string, List<bool>>();
            Values = new Dictionary<string, List<double>>();
            Strings = new Dictionary<string, List<string>>();
            Colors = new Dictionary<string, List<Color>>();
        }

        //вспомогательный метод, чтобы преобразовать массив цветов в формат вввв (нормализованный RGBA)
        public List<VVVV.Utils.VColor.RGBAColor> GetRGBAColorList(string k)
        {
            // Converts each stored 0–255 channel to the normalized 0–1 range, keeping order; for
            // example R=255 becomes 1.0 and R=128 becomes about 0.502. The Dictionary indexer
            // throws KeyNotFoundException if k is not a color name in this path.
            List<RGBAColor> ColorList = new List<RGBAColor>();
            foreach (Color item in this.Colors[k])
            {
                ColorList.Add(new RGBAColor(item.R / 255f, item.G / 255f, item.B / 255f, (item.A / 255f)));
            }
            return ColorList;
        }

    }

    /// <summary>
    /// Top-level container whose public Data field is the only member written to JSON, so saved
    /// text has the form {"Data": {path: {Toggles, Values, Strings, Colors}}}.
    /// </summary>
    public class Store
    {
        public void Load(string Path)
        {
            // A missing file is silently ignored, leaving the current Data unchanged.
            if (File.Exists(Path)) {
                string json = File.ReadAllText(Path);
                Deserialize(json);
            }
        }

        //десериализация из json
        private void Deserialize(string json)
        {
            // The whole map is replaced, not merged, so paths absent from the JSON are lost.
            // Newtonsoft throws on malformed JSON, and the exception reaches Load or LoadfromJSON.
            this.Data = JsonConvert.DeserializeObject<Store>(json).Data;
        }

        public void Save(string Path) {
            File.WriteAllText(Path, GetJSON());
        }

        public string GetJSON() {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        internal void LoadfromJSON(string json)
        {
            Deserialize(json);
        }

        //добавить или изменить значения переменных
        internal bool AddOrChangeVariables(ISpread<string> FInVarName, ISpread<string> FInVarPath, ISpread<ISpread<bool>> FInToggle)
        {
            // The result is true as soon as any named slice is written, even if the stored list
            // ends up identical.
            bool needsupdate = false;
            // mypath is declared outside the loop, so a slice with an empty path reuses the path
            // of the previous named slice. With names ["a","b"] and paths ["cfg",""], both land in
            // "cfg"; with paths empty, both land in "root".
            string mypath = "root";
            for (int i = 0; i < FInVarName.SliceCount; i++)
            {
                //добавляем в набор, только если содержит имя
                if (FInVarName[i].Length > 0)
                {

                    // Slices with an empty name are skipped entirely and do not update mypath.
                    if (FInVarPath.SliceCount > 0 && FInVarPath[i].Length > 0) { mypath = FInVarPath[i]; }
                    //создамем путь, если нету, который указан в переменной
                    if (!this.Data.ContainsKey(mypath)) { this.Data.Add(mypath, new DataStruct()); }


                    if (this.Data[mypath].Toggles.ContainsKey(FInVarName[i]))
                    {
                        // The spread is copied into a new list, so later changes to the input
                        // spread do not reach the stored data.
                        this.Data[mypath].Toggles[FInVarName[i]] = new List<bool>(FInToggle[i]);
                    }
                    else
                    {   //добавляем переменную с новыми данными
                        this.Data[mypath].Toggles.Add(FInVarName[i], new List<bool>(FInToggle[i]));
                    }
                    needsupdate = true;
                }
            }

            return needsupdate;
        }
        /// <summary>
        /// Same flow as the toggle overload, writing into the Values map.
        /// </summary>
        internal bool AddOrChangeVariables(ISpread<string> FInVarName, ISpread<string> FInVarPath, ISpread<ISpread<double>> FInValue)
        {
            bool needsupdate = false;
            string mypath = "root"; 
            for (int i = 0; i < FInVarName.SliceCount; i++)
            {
                //добавляем в набор, только если содержит имя
                if (FInVarName[i].Length > 0)
                {
                    if (FInVarPath.SliceCount > 0 && FInVarPath[i].Length > 0) { mypath = FInVarPath[i]; }
                    //создамем путь, если нету, который указан в переменной
                    if (!this.Data.ContainsKey(mypath)) { this.Data.Add(mypath, new DataStruct()); }

                    if (this.Data[mypath].Values.ContainsKey(FInVarName[i]))
                    {
                        this.Data[mypath].Values[FInVarName[i]] = new List<double>(FInValue[i]);
                    }
                    else
                    {   //добавляем переменную с новыми данными
                        this.Data[mypath].Values.Add(FInVarName[i], new List<double>(FInValue[i]));
                    }
                    needsupdate = true;
                }
            }

            return needsupdate;
        }

        /// <summary>
        /// Same flow as the toggle overload, writing into the Strings map.
        /// </summary>
        internal bool AddOrChangeVariables(ISpread<string> FInVarName, ISpread<string> FInVarPath, ISpread<ISpread<string>> FInString)
        {
            bool needsupdate = false;
            string mypath = "root";
            for (int i = 0; i < FInVarName.SliceCount; i++)
            {
                //добавляем в набор, только если содержит имя
                if (FInVarName[i].Length > 0)
                {
                    if (FInVarPath.SliceCount > 0 && FInVarPath[i].Length > 0) { mypath = FInVarPath[i]; }
                    //создамем путь, если нету, который указан в переменной
                    if (!this.Data.ContainsKey(mypath)) { this.Data.Add(mypath, new DataStruct()); }

                    if (this.Data[mypath].Strings.ContainsKey(FInVarName[i]))
                    {
                        this.Data[mypath].Strings[FInVarName[i]] = new List<string>(FInString[i]);
                    }
                    else
                    {   //добавляем переменную с новыми данными
                        this.Data[mypath].Strings.Add(FInVarName[i], new List<string>(FInString[i]));
                    }
                    needsupdate = true;
                }
            }

            return needsupdate;
        }

        /// <summary>
        /// Same flow as the other overloads, but each color spread is first converted to
        /// System.Drawing.Color by ColorSpreadToColorList.
        /// </summary>
        internal bool AddOrChangeVariables(ISpread<string> FInVarName, ISpread<string> FInVarPath, ISpread<ISpread<RGBAColor>> FInColor)
        {
            bool needsupdate = false;
            string mypath = "root";
            for (int i = 0; i < FInVarName.SliceCount; i++)
            {

                //добавляем в набор, только если содержит имя
                if (FInVarName[i].Length > 0)
                {
                    if (FInVarPath.SliceCount > 0 && FInVarPath[i].Length > 0) { mypath = FInVarPath[i]; }
                    //создамем путь, если нету, который указан в переменной
                    if (!this.Data.ContainsKey(mypath)) { this.Data.Add(mypath, new DataStruct()); }

                    if (this.Data[mypath].Colors.ContainsKey(FInVarName[i]))
                    {
                        this.Data[mypath].Colors[FInVarName[i]] = ColorSpreadToColorList(FInColor[i]);
                    }
                    else
                    {   //добавляем переменную с новыми данными
                        this.Data[mypath].Colors.Add(FInVarName[i], ColorSpreadToColorList(FInColor[i]));
                    }
                    needsupdate = true;
                }
            }
            return needsupdate;
        }


        //удалить переменные
        internal bool RemoveToggle(ISpread<string> FInVarName, ISpread<string> FInVarPath, bool RemoveIfZeroCount)
        {
            // The result is true when any given path exists, even if the named toggle was not in
            // it.
            bool res = false;
            for (int i = 0; i < FInVarName.SliceCount; i++)
            {
                if (this.Data.ContainsKey(FInVarPath[i]))
                {
                    if (this.Data[FInVarPath[i]].Toggles.ContainsKey(FInVarName[i]))
                    {
                        this.Data[FInVarPath[i]].Toggles.Remove(FInVarName[i]);
                    }
                    // The emptiness test runs whether or not a toggle was removed, so an existing
                    // path that is already empty is also dropped when RemoveIfZeroCount is set.
                    if (RemoveIfZeroCount &&
                        this.Data[FInVarPath[i]].Toggles.Count == 0 &&
                        this.Data[FInVarPath[i]].Values.Count == 0 &&
                        this.Data[FInVarPath[i]].Strings.Count == 0 &&
                        this.Data[FInVarPath[i]].Colors.Count == 0)
                    {
                        this.Data.Remove(FInVarPath[i]);
                    }
                    res = true;
                }
            }
            return res;
        }

        /// <summary>
        /// Mirrors RemoveToggle for the Values map, with the same path-dropping rule.
        /// </summary>
        internal bool RemoveValue(ISpread<string> FInVarName, ISpread<string> FInVarPath, bool RemoveIfZeroCount)
        {
            bool res = false;
            for (int i = 0; i < FInVarName.SliceCount; i++)
            {
                if (this.Data.ContainsKey(FInVarPath[i]))
                {
                    if (this.Data[FInVarPath[i]].Values.ContainsKey(FInVarName[i]))
                    {
                        this.Data[FInVarPath[i]].Values.Remove(FInVarName[i]);
                    }
                    if (RemoveIfZeroCount &&
                        this.Data[FInVarPath[i]].Toggles.Count == 0 &&
                        this.Data[FInVarPath[i]].Values.Count == 0 &&
                        this.Data[FInVarPath[i]].Strings.Count == 0 &&
                        this.Data[FInVarPath[i]].Colors.Count == 0)
                    {
                        this.Data.Remove(FInVarPath[i]);
                    }
                    res = true;
                }
            }

            return res;
        }

        /// <summary>
        /// Mirrors RemoveToggle for the Strings map, with the same path-dropping rule.
        /// </summary>
        internal bool RemoveString(ISpread<string> FInVarName, ISpread<string> FInVarPath, bool RemoveIfZeroCount) {
            bool res = false;
            for (int i = 0; i < FInVarName.SliceCount; i++)
            {
                if (this.Data.ContainsKey(FInVarPath[i]))
                {
                    if (this.Data[FInVarPath[i]].Strings.ContainsKey(FInVarName[i]))
                    {
                        this.Data[FInVarPath[i]].Strings.Remove(FInVarName[i]);
                    }
                    if (RemoveIfZeroCount &&
                        this.Data[FInVarPath[i]].Toggles.Count == 0 &&
                        this.Data[FInVarPath[i]].Values.Count == 0 &&
                        this.Data[FInVarPath[i]].Strings.Count == 0 &&
                        this.Data[FInVarPath[i]].Colors.Count == 0)
                    {
                        this.Data.Remove(FInVarPath[i]);
                    }
                    res = true;
                }
            }
            return res;
        }

        /// <summary>
        /// Mirrors RemoveToggle for the Colors map, with the same path-dropping rule.
        /// </summary>
        internal bool RemoveColor(ISpread<string> FInVarName, ISpread<string> FInVarPath, bool RemoveIfZeroCount)
        {
            bool res = false;
            for (int i = 0; i < FInVarName.SliceCount; i++)
            {
                if (this.Data.ContainsKey(FInVarPath[i]))
                {
                    if (this.Data[FInVarPath[i]].Colors.ContainsKey(FInVarName[i]))
                    {
                        this.Data[FInVarPath[i]].Colors.Remove(FInVarName[i]);
                    }
                    if (RemoveIfZeroCount &&
                        this.Data[FInVarPath[i]].Toggles.Count == 0 &&
                        this.Data[FInVarPath[i]].Values.Count == 0 &&
                        this.Data[FInVarPath[i]].Strings.Count == 0 &&
                        this.Data[FInVarPath[i]].Colors.Count == 0)
                    {
                        this.Data.Remove(FInVarPath[i]);
                    }
                    res = true;
                }
            }
            return res;
        }

        /// <summary>
        /// Converts each RGBAColor slice through its Color property, in slice order. An empty
        /// spread gives an empty list.
        /// </summary>
        internal List<Color> ColorSpreadToColorList(ISpread<VVVV.Utils.VColor.RGBAColor> ColorSpread)
        {
            List<Color> output = new List<Color>();
            for (int i = 0; i < ColorSpread.SliceCount; i++)
            {
                output.Add(ColorSpread[i].Color);
            }
            return output;
        }

        /// <summary>
        /// Adds an empty DataStruct for each non-empty path not yet present. Returns true only if
        /// at least one path was added.
        /// </summary>
        internal bool CreatePath(ISpread<string> FInVarPath)
        {
            bool res = false;
            for (int i = 0; i < FInVarPath.SliceCount; i++)
            {
                if (FInVarPath[i].Length > 0 && !this.Data.ContainsKey(FInVarPath[i])) { 
                    this.Data.Add(FInVarPath[i],new DataStruct());
                    res=true; 
                }
            }
            return res;
        }

        /// <summary>
        /// Removes each non-empty path that exists, together with all of its variables of every
        /// kind.
        /// </summary>
        internal bool DeletePath(ISpread<string> FInVarPath)
        {
            bool res = true;
            for (int i = 0; i < FInVarPath.SliceCount; i++)
            {
                if (FInVarPath[i].Length > 0 && this.Data.ContainsKey(FInVarPath[i]))
                {
                    this.Data.Remove(FInVarPath[i]);
                    res = true;
                }
            }
            return res;
        }

       /// <summary>
       /// Public so that Newtonsoft serializes it. The initializer gives a fresh Store an empty
       /// map, which the Add methods rely on before any load.
       /// </summary>
       public Dictionary<string, DataStruct> Data = new Dictionary<string, DataStruct>();

    }
}

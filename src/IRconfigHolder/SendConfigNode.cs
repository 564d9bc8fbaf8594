/*
 * A vvvv node that fills a config Store from either JSON text or a file, then publishes every
 * number, string and color variable into the shared singleton data holders. Each variable is
 * published under "path/name", and variables in "root" are also published under their bare name.
 * Each Evaluate decides whether to reload from switch changes, JSON changes or the Load bang.
 * After a reload it calls Dispose to remove the previously published names, which it reads from
 * the output name spreads, then rebuilds those outputs and publishes again. Toggles are neither
 * published nor output.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using VVVV.PluginInterfaces.V2;
using VVVV.Utils.VColor;
using VVVV.Lib;

namespace CyvoRia
{
    [PluginInfo(Name = "ConfigSender",
                Category = "CyvoRia",
                Version = "3",
                Tags = "Send Advanced",
                Author = "nodeauthor",
                AutoEvaluate = true)]
    public class SendConfigNode : IPluginEvaluate, IDisposable
    {

        [Input("JSON Config", IsSingle = true)]
        public IDiffSpread<string> FInJSON;

        /// <summary>
        /// When true, the node reads from JSON Config; when false, it reads from the file at Path.
        /// </summary>
        [Input("JSON(t)/FromFile(f)", IsSingle = true)]
        public IDiffSpread<bool> FInMainSwitch;

        [Input("Path", IsSingle = true, StringType =StringType.Directory)]
        public ISpread<string> FInPath;

        [Input("Load", IsSingle = true, IsBang = true)]
        public ISpread<bool> FInLoad;
       
        [Output("Values names")]
        public ISpread<string> FOutValues;
        [Output("Values ")]
        public ISpread<string> FOutVal;

        [Output("Strings names")]
        public ISpread<string> FOutStrings;
        [Output("Strings")]
        public ISpread<string> FOutStr;

        [Output("Colors Names")]
        public ISpread<string> FOutColors;
        [Output("Colors")]
        public ISpread<string> FOutCol;

        /// <summary>
        /// Starts empty. refresh starts true, so the first Evaluate clears the outputs and
        /// publishes whatever the store holds.
        /// </summary>
        ConfigLoader3.Store store = new ConfigLoader3.Store();
        bool refresh = true;

        /// <summary>
        /// These holders come from static Instance properties, so any other code using the same
        /// Instance sees the names published here.
        /// </summary>
        VVVV.Lib.DoubleDataHolder FValue = VVVV.Lib.DoubleDataHolder.Instance;
        VVVV.Lib.ColorDataHolder FColor = VVVV.Lib.ColorDataHolder.Instance;
        VVVV.Lib.StringDataHolder FString = VVVV.Lib.StringDataHolder.Instance;

        /// <summary>
        /// These flags request a reload that is due to a switch change. They stay set until the
        /// matching load actually runs.
        /// </summary>
        bool readjson=false, loadfile=false;
        public void Evaluate(int SpreadMax)
        {
            if (
                FInMainSwitch.IsChanged &&
                FInMainSwitch.SliceCount > 0) {
                    if (FInMainSwitch[0] &&
                        FInJSON.SliceCount>0 &&
                        FInJSON[0].Length>0) {
                            readjson = true;
                    }

                    // loadfile is consumed only inside the Path block below, so with an empty Path
                    // the request stays pending until a path arrives.
                    if (!FInMainSwitch[0]){
                            loadfile = true;
                    }

            }

                // && binds tighter than ||, so a pending readjson forces the JSON load even when
                // the JSON input has not changed.
                if (FInJSON.IsChanged && 
                    FInJSON.SliceCount > 0 &&
                    FInJSON[0].Length>0 &&
                    FInMainSwitch.SliceCount > 0 &&
                    FInMainSwitch[0] ||
                    readjson
                    ){
                        store.LoadfromJSON(FInJSON[0]);
                        refresh = true;
                        readjson = false;
                    }

             
            

            if (FInPath.SliceCount>0 && FInPath[0].Length>0) {
                string path = FInPath[0];
                // The same precedence applies here: a pending loadfile loads the file without a
                // Load bang.
                if (FInLoad.SliceCount > 0 &&
                    FInLoad[0] &&
                    FInMainSwitch.SliceCount > 0 &&
                    !FInMainSwitch[0]  || loadfile
                    )
                {
                        store.Load(path); refresh = true;
                        loadfile = false;
                }
            }


            if (refresh) {
                // Must run before the output spreads are cleared, because Dispose finds the names
                // to remove by reading those spreads.
                this.Dispose();
    

                FOutValues.SliceCount = 0;
                FOutVal.SliceCount = 0;

                FOutStrings.SliceCount = 0;
                FOutStr.SliceCount = 0;

                FOutColors.SliceCount = 0;
                FOutCol.SliceCount = 0;


                foreach (KeyValuePair<string, ConfigLoader3.DataStruct> item in this.store.Data )
                {
                        //Numbers:
                        foreach (var v in item.Value.Values.Keys)
                        {
                            // Builds the published name from the path and the variable; for
                            // example, path "cfg" and variable "speed" give "cfg/speed".
                            string name = string.Join("/", item.Key, v);
                            //для значений
                            FValue.RemoveInstance(name);
                            FValue.AddInstance(name);
                            FValue.UpdateData(name, item.Value.Values[v]);


                            // A variable in root is also published under its bare name, so
                            // "root/speed" is reachable as "speed" as well.
                            if (item.Key=="root") { 
                                FValue.RemoveInstance(v);
                                FValue.AddInstance(v);
                                FValue.UpdateData(v, item.Value.Values[v]);
                            }

                            FOutValues.Add(name);
                            // Each number is formatted with ToString under the current culture and
                            // joined with commas, so [1.5, 2] gives "1.5,2".
                            var numbersstr = item.Value.Values[v].ConvertAll(m=>m.ToString());
                            FOutVal.Add(string.Join(",", numbersstr));

                        }

                        foreach (var v in item.Value.Strings.Keys)
                        {
                            string name = string.Join("/", item.Key, v);
                            //для строк
                            FString.RemoveInstance(name);
                            FString.AddInstance(name);
                            FString.UpdateData(name, item.Value.Strings[v]);

                        if (item.Key == "root") {  
                            FString.RemoveInstance(v);
                            FString.AddInstance(v);
                            FString.UpdateData(v, item.Value.Strings[v]);
                            }

                            FOutStrings.Add(name);
                            var stringsnstr = new List<string>();
                            foreach (var str in item.Value.Strings[v])
                            {
                                // Each string is wrapped in double quotes without escaping, so
                                // ["a","b"] is output as "a","b" quoted one by one.
                                stringsnstr.Add(string.Format("\"{0}\"",str));
                            }

                            FOutStr.Add(string.Join(",", stringsnstr));

                        }

                        foreach (var v in item.Value.Colors.Keys)
                        {
                            string name = string.Join("/", item.Key, v);
                            //для цветов
                            FColor.RemoveInstance(name);
                            FColor.AddInstance(name);
                            // The holder receives normalized RGBA values from GetRGBAColorList,
                            // not the stored 0–255 Color values.
                            FColor.UpdateData(name, item.Value.GetRGBAColorList(v));

                        if (item.Key == "root") { 
                            FColor.RemoveInstance(v);
                            FColor.AddInstance(v);
                            FColor.UpdateData(v, item.Value.GetRGBAColorList(v));
                            }


                            FOutColors.Add(name);
                            // The text output uses System.Drawing.Color's own ToString for each
                            // color, joined with commas.
                            var colornstr = item.Value.Colors[v].ConvertAll(m=>m.ToString());
                            FOutCol.Add(string.Join(",", colornstr));

                        }




                }
                // Cleared so that publishing repeats only after the next load.
                refresh = false;
            }
        }

        /// <summary>
        /// Called both by vvvv on teardown and internally before each republish, so it must rely
        /// only on the names still present in the output spreads.
        /// </summary>
        public void Dispose() {
            //очистка переменных на случай перезагрузки
            foreach (string item in FOutValues)
            {
                if (item!=null) {
                    FValue.RemoveInstance(item);
                    // Also removes the bare-name alias that Evaluate adds for root variables, for
                    // example removing "speed" for "root/speed".
                    if (item.StartsWith("root/")){ FValue.RemoveInstance(item.Replace("root/","")); }    
                }
            }

            foreach (string item in FOutStrings)
            {
                if(item!=null) {
                    FString.RemoveInstance(item);
                    if (item.StartsWith("root/")){ FString.RemoveInstance(item.Replace("root/","")); }    
                }
            }

            foreach (string item in FOutColors)
            {
                if(item!=null) {
                    FColor.RemoveInstance(item);
                    if (item.StartsWith("root/")){ FColor.RemoveInstance(item.Replace("root/","")); }   
                }
            }
        }
    }

}

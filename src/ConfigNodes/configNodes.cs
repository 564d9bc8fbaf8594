/*
 * A vvvv node that edits an in-memory configuration store through bang inputs and republishes the
 * store's contents. Each Evaluate applies its actions to the same store instance in a fixed order:
 * add/change and remove for the four variable kinds (toggles, values, strings, colors), then path
 * creation and deletion, then file load and save, then clear. A refresh flag kept across frames
 * gates the output stage. That stage writes the store's JSON and, for every path in the store, one
 * comma-joined name list per variable kind. Only the first slice of each bang input is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using VVVV.Utils.VColor;

using VVVV.PluginInterfaces.V1;
using VVVV.PluginInterfaces.V2;

namespace CyvoRia
{
    /// <summary>
    /// AutoEvaluate makes the host call Evaluate every frame, so the bangs are checked even when no
    /// output is connected.
    /// </summary>
    [PluginInfo(Name = "ConfigMaker", Category = "CyvoRia", Tags = "Send Advanced", Author = "zenlarix", AutoEvaluate = true, Version = "3")]
    public class ConfigMakerNode:IPluginEvaluate
    {
        [Input("Variable Name")]
        public ISpread<string> FInVarName;
        [Input("Variable Path", DefaultString = "root")]
        public ISpread<string> FInVarPath;
        [Input("Toggle")]                 
        public ISpread<ISpread<bool>> FInToggle;
        [Input("Add/Change Toggle", IsBang=true, IsSingle=true)]                
        public ISpread<bool> FInAddToggle;      
        [Input("Remove Toggle", IsBang=true)]                
        public ISpread<bool> FInRemoveToggle;      
        [Input("Value")]                 
        public ISpread<ISpread<double>> FInValue;
        [Input("Add/Change Value", IsBang = true, IsSingle = true)]
        public ISpread<bool> FInAddValue;        
        [Input("Remove Value", IsBang = true)]
        public ISpread<bool> FInRemoveValue;        
        [Input("String")]                 
        public ISpread<ISpread<string>> FInString;
        [Input("Add/Change String", IsBang = true)]
        public ISpread<bool> FInAddString;        
        [Input("Remove String", IsBang = true)]
        public ISpread<bool> FInRemoveString;        
        [Input("Color")]
        public ISpread<ISpread<RGBAColor>> FInColor;
        [Input("Add/Change Color", IsBang = true)]
        public ISpread<bool> FInAddColor;        
        [Input("Remove Color", IsBang = true)]
        public ISpread<bool> FInRemoveColor;        


        [Input("Path", IsSingle = true, StringType = StringType.Filename)]          
        public ISpread<string> FInPath;

        [Input("Load", IsBang = true, IsSingle = true)]
        public ISpread<bool> FInLoad;
        [Input("Save", IsBang = true, IsSingle = true)]                
        public ISpread<bool> FInSave;
        [Input("Clear", IsBang = true, IsSingle = true)]
        public ISpread<bool> FInClear;
        [Input("Create Path", IsBang = true, IsSingle = true)]
        public ISpread<bool> FInCreatePath;
        [Input("Delete Path", IsBang = true, IsSingle = true)]
        public ISpread<bool> FInDeletePath;
        /// <summary>
        /// Only slice 0 is read, and it is passed to every remove call, so one setting covers all
        /// four kinds.
        /// </summary>
        [Input("Remove Group If Zero Count", IsBang = true, IsSingle = true)]
        public ISpread<bool> FInRemoveIfZeroCount;

        [Output("JSON")]
        public ISpread<string> FOutJSON;
        [Output("Paths")]
        public ISpread<string> FOutPaths;
        [Output("Toggles names")]
        public ISpread<string> FOutToggles;
        [Output("Values names")]
        public ISpread<string> FOutValues;
        [Output("Strings names")]
        public ISpread<string> FOutStrings;
        [Output("Colors Names")]
        public ISpread<string> FOutColors;

        /// <summary>
        /// Every action mutates this one store; Clear swaps in a fresh instance instead of emptying
        /// this one.
        /// </summary>
        private ConfigLoader3.Store store = new ConfigLoader3.Store();

        /// <summary>
        /// Starts true so the first Evaluate publishes outputs before any bang fires; store actions
        /// then set it from their return values.
        /// </summary>
        private bool refresh = true;
        
        public void Evaluate(int SpreadMax)
        {

            // Each fired action overwrites refresh with its own result, so when several bangs fire
            // in one frame, the last one evaluated decides whether the outputs are rebuilt. Load,
            // Save and Clear set refresh to true unconditionally.
            if (FInAddToggle.SliceCount > 0 && FInAddToggle[0]) refresh = store.AddOrChangeVariables(FInVarName, FInVarPath, FInToggle);
            if (FInAddValue.SliceCount > 0 && FInAddValue[0]) refresh = store.AddOrChangeVariables(FInVarName, FInVarPath, FInValue);
            if (FInAddString.SliceCount > 0 && FInAddString[0]) refresh = store.AddOrChangeVariables(FInVarName, FInVarPath, FInString);
            if (FInAddColor.SliceCount > 0 && FInAddColor[0]) refresh = store.AddOrChangeVariables(FInVarName, FInVarPath, FInColor);


            if (FInRemoveToggle.SliceCount > 0 && FInRemoveToggle[0]) refresh = store.RemoveToggle(FInVarName, FInVarPath, FInRemoveIfZeroCount[0]);
            if (FInRemoveValue.SliceCount > 0 && FInRemoveValue[0]) refresh = store.RemoveValue(FInVarName, FInVarPath, FInRemoveIfZeroCount[0]);
            if (FInRemoveString.SliceCount > 0 && FInRemoveString[0]) refresh = store.RemoveString(FInVarName, FInVarPath, FInRemoveIfZeroCount[0]);
            if (FInRemoveColor.SliceCount > 0 && FInRemoveColor[0]) refresh = store.RemoveColor(FInVarName,FInVarPath, FInRemoveIfZeroCount[0]);

            if (FInCreatePath.SliceCount > 0 && FInCreatePath[0]) refresh = store.CreatePath(FInVarPath);
            if (FInDeletePath.SliceCount > 0 && FInDeletePath[0]) refresh = store.DeletePath(FInVarPath);





            // Load and Save act only when the file path is non-empty; Load runs before Save, so
            // firing both in one frame re-saves what was just loaded.
            if (FInPath.SliceCount > 0 && FInPath[0].Length > 0)
            {
                string path = FInPath[0];
                if (FInLoad.SliceCount > 0 && FInLoad[0]) {store.Load(path);refresh = true;}
                if (FInSave.SliceCount > 0 && FInSave[0]) { store.Save(path); refresh = true;}
                
            }

            // Checked after Save, so a Save and a Clear in the same frame still write the old
            // contents before the store is replaced.
            if (FInClear.SliceCount > 0 && FInClear[0])
            {
                store = new ConfigLoader3.Store();
                refresh = true;
            }

            if (refresh)
            {


                // JSON goes out as a single slice; the name outputs are emptied and then rebuilt,
                // so paths from a previous refresh don't linger.
                FOutJSON[0] = store.GetJSON();

                FOutToggles.SliceCount = 0;
                FOutValues.SliceCount = 0;
                FOutStrings.SliceCount = 0;
                FOutColors.SliceCount = 0;
                FOutPaths.SliceCount = 0;
                




                // The five name outputs stay parallel: slice i of each belongs to the i-th path.
                // For example, a path "root" holding toggles a and b gives Paths "root" and
                // Toggles names "a, b"; a kind with no entries adds an empty string, which keeps
                // the slices aligned.
                foreach (var d in store.Data)
                {
                    FOutPaths.Add( d.Key);

                    List<string> l = new List<string>();
                    foreach (var toggle in d.Value.Toggles.Keys)
                    {
                        l.Add(toggle);

                    }
                    FOutToggles.Add(String.Join(", ", l));

                    l = new List<string>();
                    foreach (var val in d.Value.Values.Keys)
                    {
                        l.Add(val);
                    }
                    FOutValues.Add(String.Join(", ", l));


                    l = new List<string>();
                    foreach (var str in d.Value.Strings.Keys)
                    {
                        l.Add(str);
                    }
                    FOutStrings.Add(String.Join(", ", l));

                    l = new List<string>();
                    foreach (var col in d.Value.Colors.Keys)
                    {

                        l.Add(col);
                    }
                    FOutColors.Add(String.Join(", ", l));
                    l = null;
                    refresh = false;
                }



            }
        }

    }
}

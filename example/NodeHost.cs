// Stand-in for the vvvv host: creates one node, gives each of its pins a spread as vvvv does,
// and evaluates it a frame at a time.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using VVVV.PluginInterfaces.V1;
using VVVV.PluginInterfaces.V2;

namespace Example
{
    /// <summary>
    /// Finds the node's pin fields once, in the constructor, and hands the node the same spread
    /// objects every frame.
    /// </summary>
    public class NodeHost
    {
        private readonly IPluginEvaluate FNode;
        private readonly Dictionary<string, dynamic> FInputs = new Dictionary<string, dynamic>();
        private readonly Dictionary<string, dynamic> FOutputs = new Dictionary<string, dynamic>();
        /// <summary>
        /// Frame sets every slice of these to false after each evaluation.
        /// </summary>
        private readonly List<ISpread<bool>> FBangs = new List<ISpread<bool>>();

        /// <summary>
        /// The node is matched by the Name in its PluginInfo attribute, not by class name, across
        /// every type in the assemblies of the two listed classes; the first match wins.
        /// </summary>
        public NodeHost(string nodeName)
        {
            Type type = new[] { typeof(CyvoRia.ConfigMakerNode), typeof(CyvoRia.SendConfigNode) }
                .SelectMany(t => t.Assembly.GetTypes())
                .FirstOrDefault(t => t.GetCustomAttribute<PluginInfoAttribute>()?.Name == nodeName);
            if (type == null)
            {
                throw new ArgumentException("no node is named " + nodeName);
            }
            FNode = (IPluginEvaluate)Activator.CreateInstance(type);

            foreach (FieldInfo field in type.GetFields())
            {
                InputAttribute input = field.GetCustomAttribute<InputAttribute>();
                OutputAttribute output = field.GetCustomAttribute<OutputAttribute>();
                if (input == null && output == null)
                {
                    continue;
                }
                // The slice type is the field's first type argument: ISpread<double> gives double,
                // and ISpread<ISpread<double>> gives ISpread<double>.
                Type slice = field.FieldType.GetGenericArguments()[0];
                dynamic pin = NewSpread(slice, new JArray(DefaultSlice(slice, input)));
                // Every pin starts marked changed, with one default slice, so the first evaluation
                // sees all of them as new.
                pin.IsChanged = true;
                field.SetValue(FNode, pin);
                // A field carrying both attributes counts only as an output.
                if (output != null)
                {
                    FOutputs[output.Name] = pin;
                    continue;
                }
                FInputs[input.Name] = pin;
                if (input.IsBang)
                {
                    FBangs.Add(pin);
                }
            }
        }

        //one frame: sets the pins named in the line, evaluates the node and returns its outputs
        public JObject Frame(string line)
        {
            // A name that no input has throws KeyNotFoundException, and a value that is not an
            // array throws as well.
            foreach (JProperty pin in JObject.Parse(line).Properties())
            {
                Fill(FInputs[pin.Name], (JArray)pin.Value);
                FInputs[pin.Name].IsChanged = true;
            }

            // SpreadMax is the largest input slice count: three Variable Name slices with one
            // slice everywhere else give 3.
            FNode.Evaluate(FInputs.Values.Max(pin => (int)pin.SliceCount));

            JObject outputs = new JObject();
            foreach (KeyValuePair<string, dynamic> pin in FOutputs)
            {
                // JArray.FromObject enumerates the spread, so each slice becomes one element and
                // each bin becomes a nested array.
                outputs[pin.Key] = JArray.FromObject((object)pin.Value);
            }
            // Bangs are cleared only after evaluation, so a bang named in a line is true for that
            // one frame.
            foreach (ISpread<bool> bang in FBangs)
            {
                for (int i = 0; i < bang.SliceCount; i++)
                {
                    bang[i] = false;
                }
            }
            foreach (dynamic pin in FInputs.Values)
            {
                pin.IsChanged = false;
            }
            return outputs;
        }

        //an unset pin starts at the default that its attribute declares
        private static JToken DefaultSlice(Type slice, InputAttribute input)
        {
            if (slice == typeof(string))
            {
                // Outputs and inputs without a DefaultString start as the empty string.
                return input?.DefaultString ?? "";
            }
            if (slice == typeof(bool))
            {
                return input != null && input.DefaultBoolean;
            }
            if (slice.IsGenericType)
            {
                return new JArray(DefaultSlice(slice.GetGenericArguments()[0], input));
            }
            if (input != null && slice.IsPrimitive)
            {
                // DefaultValue is a double, converted to the slice type: 2.5 on an int pin gives
                // 2, as Convert rounds half to even.
                return JToken.FromObject(Convert.ChangeType(input.DefaultValue, slice));
            }
            // Other types, and numbers on output pins, take their parameterless-constructor value,
            // so an RGBAColor starts at 0 in every channel.
            return JToken.FromObject(Activator.CreateInstance(slice));
        }

        private static object NewSpread(Type slice, JArray slices)
        {
            object spread = Activator.CreateInstance(typeof(Spread<>).MakeGenericType(slice));
            Fill(spread, slices);
            return spread;
        }

        //a slice that is itself a spread (a bin) comes as a nested array
        private static void Fill(dynamic spread, JArray slices)
        {
            Type slice = ((object)spread).GetType().GetGenericArguments()[0];
            spread.SliceCount = 0;
            foreach (JToken token in slices)
            {
                // Bin slices must be arrays and become inner spreads: [[1,2],[7]] gives two
                // slices, holding two numbers and one.
                spread.Add((dynamic)(slice.IsGenericType ? NewSpread(slice.GetGenericArguments()[0], (JArray)token) : token.ToObject(slice)));
            }
        }
    }
}

// Stand-in for vvvv's plug-in interface (VVVV.PluginInterfaces.V2): the node attributes,
// IPluginEvaluate and the pin interfaces, with only the members that the nodes and the host use.
using System;
using System.Collections.Generic;

namespace VVVV.PluginInterfaces.V2
{
    public enum StringType
    {
        Directory,
        Filename
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class PluginInfoAttribute : Attribute
    {
        public string Name { get; set; }
        public string Category { get; set; }
        public string Version { get; set; }
        public string Tags { get; set; }
        public string Author { get; set; }
        public bool AutoEvaluate { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class InputAttribute : Attribute
    {
        public InputAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
        public bool IsSingle { get; set; }
        public bool IsBang { get; set; }
        public StringType StringType { get; set; }
        public string DefaultString { get; set; }
        public double DefaultValue { get; set; }
        public bool DefaultBoolean { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class OutputAttribute : Attribute
    {
        public OutputAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public interface IPluginEvaluate
    {
        void Evaluate(int SpreadMax);
    }

    public interface ISpread<T> : IEnumerable<T>
    {
        T this[int index] { get; set; }
        int SliceCount { get; set; }
        void Add(T item);
    }

    public interface IDiffSpread<T> : ISpread<T>
    {
        bool IsChanged { get; }
    }
}

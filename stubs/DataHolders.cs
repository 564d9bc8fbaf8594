// Stand-in for the data holders of vvvv's addon pack (VVVV.Lib), behind the Send/Receive
// (Advanced) nodes: each name holds the list last published under it while a sender has it.
using System.Collections.Generic;
using VVVV.Utils.VColor;

namespace VVVV.Lib
{
    public class DataHolder<T>
    {
        private readonly Dictionary<string, List<T>> FData = new Dictionary<string, List<T>>();
        private readonly Dictionary<string, int> FSenders = new Dictionary<string, int>();

        public void AddInstance(string name)
        {
            int senders;
            FSenders.TryGetValue(name, out senders);
            FSenders[name] = senders + 1;
            if (!FData.ContainsKey(name))
            {
                FData[name] = new List<T>();
            }
        }

        public void RemoveInstance(string name)
        {
            int senders;
            if (!FSenders.TryGetValue(name, out senders))
            {
                return;
            }
            if (senders > 1)
            {
                FSenders[name] = senders - 1;
                return;
            }
            FSenders.Remove(name);
            FData.Remove(name);
        }

        public void UpdateData(string name, List<T> data)
        {
            FData[name] = data;
        }

        //what a receiver reads: the list under the name, or null when no sender has it
        public List<T> GetData(string name)
        {
            List<T> data;
            FData.TryGetValue(name, out data);
            return data;
        }
    }

    public class DoubleDataHolder : DataHolder<double>
    {
        public static readonly DoubleDataHolder Instance = new DoubleDataHolder();
    }

    public class StringDataHolder : DataHolder<string>
    {
        public static readonly StringDataHolder Instance = new StringDataHolder();
    }

    public class ColorDataHolder : DataHolder<RGBAColor>
    {
        public static readonly ColorDataHolder Instance = new ColorDataHolder();
    }
}

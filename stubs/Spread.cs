// Stand-in for vvvv's host-side pin class (VVVV.PluginInterfaces.V1): the spread that the
// host hands to each pin. An index wraps around the slice count, as in vvvv.
using System.Collections;
using System.Collections.Generic;
using VVVV.PluginInterfaces.V2;

namespace VVVV.PluginInterfaces.V1
{
    public class Spread<T> : IDiffSpread<T>
    {
        private readonly List<T> FSlices = new List<T>();

        public T this[int index]
        {
            get { return FSlices[Wrap(index)]; }
            set { FSlices[Wrap(index)] = value; }
        }

        public int SliceCount
        {
            get { return FSlices.Count; }
            set
            {
                if (value < FSlices.Count)
                {
                    FSlices.RemoveRange(value, FSlices.Count - value);
                }
                while (FSlices.Count < value)
                {
                    FSlices.Add(default(T));
                }
            }
        }

        public bool IsChanged { get; set; }

        public void Add(T item)
        {
            FSlices.Add(item);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return FSlices.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private int Wrap(int index)
        {
            int count = FSlices.Count;
            return (index % count + count) % count;
        }
    }
}

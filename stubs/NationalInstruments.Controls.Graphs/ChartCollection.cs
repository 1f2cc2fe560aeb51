// Stand-in for the host application's chart data type: ChartCollection<TIndex, TData>, a plain bounded collection of (index, value) samples.
using System.Collections;
using System.Collections.Generic;

namespace NationalInstruments.Controls
{
    public struct ChartSample<TIndex, TData>
    {
        public ChartSample(TIndex index, TData value)
        {
            Index = index;
            Value = value;
        }

        public TIndex Index { get; }

        public TData Value { get; }
    }

    public class ChartCollection<TIndex, TData> : IReadOnlyList<ChartSample<TIndex, TData>>
    {
        private readonly List<ChartSample<TIndex, TData>> _samples = new List<ChartSample<TIndex, TData>>();

        public ChartCollection(int capacity)
        {
            Capacity = capacity;
        }

        public int Capacity { get; set; }

        public int Count => _samples.Count;

        public ChartSample<TIndex, TData> this[int index] => _samples[index];

        public void Append(TIndex index, TData value)
        {
            _samples.Add(new ChartSample<TIndex, TData>(index, value));
            TrimToCapacity();
        }

        public void Clear()
        {
            _samples.Clear();
        }

        public void SetCapacity(int capacity)
        {
            Capacity = capacity;
            TrimToCapacity();
        }

        public IEnumerator<ChartSample<TIndex, TData>> GetEnumerator() => _samples.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private void TrimToCapacity()
        {
            if (_samples.Count > Capacity)
            {
                _samples.RemoveRange(0, _samples.Count - Capacity);
            }
        }
    }
}

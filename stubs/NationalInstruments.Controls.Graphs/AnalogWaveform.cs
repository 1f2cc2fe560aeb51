// Stand-in for the host application's data type: AnalogWaveform<T> with its samples and timing.
using System.Collections.Generic;

namespace NationalInstruments
{
    public sealed class WaveformTiming
    {
        public WaveformTiming(PrecisionDateTime startTime, PrecisionTimeSpan sampleInterval)
        {
            StartTime = startTime;
            SampleInterval = sampleInterval;
        }

        public PrecisionDateTime StartTime { get; }

        public PrecisionTimeSpan SampleInterval { get; }
    }

    public sealed class AnalogWaveformSample<T>
    {
        public AnalogWaveformSample(T value)
        {
            Value = value;
        }

        public T Value { get; }
    }

    public class AnalogWaveform<T>
    {
        private readonly List<AnalogWaveformSample<T>> _samples = new List<AnalogWaveformSample<T>>();

        public AnalogWaveform(int sampleCount)
        {
            for (int i = 0; i < sampleCount; i++)
            {
                _samples.Add(new AnalogWaveformSample<T>(default(T)));
            }
            PrecisionTiming = new WaveformTiming(PrecisionDateTime.MinValue, new PrecisionTimeSpan(1));
        }

        public AnalogWaveform(PrecisionDateTime startTime, PrecisionTimeSpan sampleInterval, IEnumerable<T> samples)
        {
            foreach (T sample in samples)
            {
                _samples.Add(new AnalogWaveformSample<T>(sample));
            }
            PrecisionTiming = new WaveformTiming(startTime, sampleInterval);
        }

        public int SampleCount => _samples.Count;

        public IList<AnalogWaveformSample<T>> Samples => _samples;

        public WaveformTiming PrecisionTiming { get; set; }

        public bool SamplesAreReadOnly { get; private set; }

        public void Append(IEnumerable<T> samples)
        {
            if (SamplesAreReadOnly)
            {
                throw new System.InvalidOperationException("The samples of this waveform are read-only.");
            }
            foreach (T sample in samples)
            {
                _samples.Add(new AnalogWaveformSample<T>(sample));
            }
        }

        public void MakeSamplesReadOnly()
        {
            SamplesAreReadOnly = true;
        }

        public T[] GetRawData()
        {
            var data = new T[_samples.Count];
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = _samples[i].Value;
            }
            return data;
        }
    }
}

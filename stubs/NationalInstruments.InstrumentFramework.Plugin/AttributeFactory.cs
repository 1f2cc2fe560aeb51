// Stand-in for the host application's instrument framework: AttributeFactory and the data-collection attributes (chart collections, waveforms, point collections, timestamps).
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.Controls;
using NationalInstruments.InstrumentFramework.Internal;

namespace NationalInstruments.InstrumentFramework.Internal
{
    public class PointCollectionAttribute : Attribute<PointCollection>, IPointCollectionAttribute
    {
        public PointCollectionAttribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, IHelpSource helpSource, PointCollection value)
            : base(accessBehavior, updateBehavior, helpSource, value)
        {
        }

        public void Append(IEnumerable<System.Windows.Point> points)
        {
            foreach (System.Windows.Point point in points)
            {
                CurrentValue.Add(point);
            }
            MarkDirty();
        }

        public void Append(double[] xValues, double[] yValues)
        {
            int count = System.Math.Min(xValues.Length, yValues.Length);
            for (int i = 0; i < count; i++)
            {
                CurrentValue.Add(new System.Windows.Point(xValues[i], yValues[i]));
            }
            MarkDirty();
        }

        public void Clear()
        {
            CurrentValue.Clear();
            MarkDirty();
        }
    }
}

namespace NationalInstruments.InstrumentFramework
{
    public class PointCollection : IEnumerable<System.Windows.Point>
    {
        private readonly List<System.Windows.Point> _points = new List<System.Windows.Point>();

        public IEnumerator<System.Windows.Point> GetEnumerator() => _points.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => _points.GetEnumerator();

        public IEnumerable<System.Windows.Point> Points => _points;

        public int Count => _points.Count;

        public void Add(System.Windows.Point point)
        {
            _points.Add(point);
        }

        public void Clear()
        {
            _points.Clear();
        }
    }

    public interface IPointCollectionAttribute : IAttribute<PointCollection>
    {
        void Append(IEnumerable<System.Windows.Point> points);

        void Append(double[] xValues, double[] yValues);

        void Clear();
    }

    public interface IChartCollectionAttribute<TIndex, TData> : IAttribute<ChartCollection<TIndex, TData>>
    {
        void Append(TIndex index, TData value);

        void Clear();

        void UpdateCapacity(int capacity);
    }

    public class ChartCollectionAttribute<TIndex, TData> : Attribute<ChartCollection<TIndex, TData>>, IChartCollectionAttribute<TIndex, TData>
    {
        public ChartCollectionAttribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, IHelpSource helpSource, ChartCollection<TIndex, TData> value)
            : base(accessBehavior, updateBehavior, helpSource, value)
        {
        }

        public void Append(TIndex index, TData value)
        {
            CurrentValue.Append(index, value);
            MarkDirty();
        }

        public void Clear()
        {
            CurrentValue.Clear();
            MarkDirty();
        }

        public void UpdateCapacity(int capacity)
        {
            CurrentValue.SetCapacity(capacity);
            MarkDirty();
        }
    }

    public interface IDoubleWaveformAttribute : IAttribute<AnalogWaveform<double>>
    {
        double Minimum { get; }

        double Maximum { get; }

        IUnits Units { get; }

        void AppendWaveform(PrecisionDateTime startTime, PrecisionTimeSpan sampleInterval, double[] samples, double minimum, double maximum, IUnits units, string name);

        void ClearWaveform();

        IDoubleWaveformAttribute Duplicate();
    }

    public class DoubleWaveformAttribute : Attribute<AnalogWaveform<double>>, IDoubleWaveformAttribute
    {
        public DoubleWaveformAttribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, IHelpSource helpSource, double minimum, double maximum, IUnits units)
            : base(accessBehavior, updateBehavior, helpSource, new AnalogWaveform<double>(0))
        {
            Minimum = minimum;
            Maximum = maximum;
            Units = units;
        }

        public DoubleWaveformAttribute(DoubleWaveformAttribute that)
            : base(that)
        {
            Minimum = that.Minimum;
            Maximum = that.Maximum;
            Units = that.Units?.Duplicate();
            SetCurrentValue(new AnalogWaveform<double>(that.CurrentValue.PrecisionTiming.StartTime, that.CurrentValue.PrecisionTiming.SampleInterval, that.CurrentValue.GetRawData()));
        }

        public double Minimum { get; private set; }

        public double Maximum { get; private set; }

        public IUnits Units { get; private set; }

        public void AppendWaveform(PrecisionDateTime startTime, PrecisionTimeSpan sampleInterval, double[] samples, double minimum, double maximum, IUnits units, string name)
        {
            Minimum = minimum;
            Maximum = maximum;
            Units = units;
            if (CurrentValue == null || CurrentValue.SamplesAreReadOnly || CurrentValue.SampleCount == 0)
            {
                CurrentValue = new AnalogWaveform<double>(startTime, sampleInterval, samples);
            }
            else
            {
                CurrentValue.Append(samples);
                MarkDirty();
            }
        }

        public void ClearWaveform()
        {
            CurrentValue = new AnalogWaveform<double>(0);
        }

        public IDoubleWaveformAttribute Duplicate() => new DoubleWaveformAttribute(this);
    }

    public interface ITimestampAttribute : IAttribute<PrecisionDateTime>
    {
        ITimestampAttribute Duplicate();
    }

    public class TimestampAttribute : Attribute<PrecisionDateTime>, ITimestampAttribute
    {
        public TimestampAttribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, IHelpSource helpSource, PrecisionDateTime value)
            : base(accessBehavior, updateBehavior, helpSource, value)
        {
        }

        public TimestampAttribute(TimestampAttribute that)
            : base(that)
        {
        }

        public ITimestampAttribute Duplicate() => new TimestampAttribute(this);
    }

    public static class AttributeFactory
    {
        public static IArrayAttribute<T> CreateArrayAttribute<T>(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, IHelpSource helpSource)
        {
            return new ArrayAttribute<T>(accessBehavior, updateBehavior, helpSource, new T[0]);
        }

        public static IArrayAttribute<T> CreateArrayAttribute<T>(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, IHelpSource helpSource, T[] value)
        {
            return new ArrayAttribute<T>(accessBehavior, updateBehavior, helpSource, value);
        }

        public static IBooleanAttribute CreateBooleanAttribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, IHelpSource helpSource, bool value)
        {
            return new BooleanAttribute(accessBehavior, updateBehavior, helpSource, value, bool.TrueString, bool.FalseString);
        }

        public static IBooleanAttribute CreateBooleanAttribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, IHelpSource helpSource, bool value, string trueValueAsString, string falseValueAsString)
        {
            return new BooleanAttribute(accessBehavior, updateBehavior, helpSource, value, trueValueAsString, falseValueAsString);
        }

        public static IChartCollectionAttribute<TIndex, TData> CreateChartCollectionAttribute<TIndex, TData>(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, IHelpSource helpSource, ChartCollection<TIndex, TData> value)
        {
            return new ChartCollectionAttribute<TIndex, TData>(accessBehavior, updateBehavior, helpSource, value);
        }

        public static IDoubleArrayAttribute CreateDoubleArrayAttribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, IHelpSource helpSource, double minimum, double maximum, double[] value, DoubleValueFormatter valueFormatter, string columnName)
        {
            return new DoubleArrayAttribute(accessBehavior, updateBehavior, helpSource, minimum, maximum, value, valueFormatter, columnName);
        }

        public static IDoubleAttribute CreateDoubleAttribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, IHelpSource helpSource, double minimum, double maximum, double value, DoubleValueFormatter valueFormatter)
        {
            return new DoubleAttribute(accessBehavior, updateBehavior, helpSource, minimum, maximum, value, valueFormatter);
        }

        public static IDoubleAttribute CreateDoubleAttribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, IHelpSource helpSource, IUnits units, double minimum, double maximum, double value)
        {
            return new DoubleAttribute(accessBehavior, updateBehavior, helpSource, minimum, maximum, value, NumericValueFormatterFactory.CreateDoubleValueFormatter(units));
        }

        public static IDoubleAttribute CreateDoubleCoercibleAttribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, IHelpSource helpSource, double minimum, double maximum, double value, DoubleValueFormatter valueFormatter)
        {
            return new DoubleCoercibleAttribute(accessBehavior, updateBehavior, helpSource, minimum, maximum, value, DoubleAttribute.GetPercentageIntervalForValue(value, 0.05), valueFormatter);
        }

        public static IDoubleAttribute CreateDoubleCoercibleAttribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, IHelpSource helpSource, double minimum, double maximum, double value, double interval, DoubleValueFormatter valueFormatter)
        {
            return new DoubleCoercibleAttribute(accessBehavior, updateBehavior, helpSource, minimum, maximum, value, interval, valueFormatter);
        }

        public static IDoubleAttribute CreateDoubleCoercibleAttribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, IHelpSource helpSource, IUnits units, double minimum, double maximum, double value)
        {
            return new DoubleCoercibleAttribute(accessBehavior, updateBehavior, helpSource, minimum, maximum, value, DoubleAttribute.GetPercentageIntervalForValue(value, 0.05), NumericValueFormatterFactory.CreateDoubleValueFormatter(units));
        }

        public static IDoubleWaveformAttribute CreateDoubleWaveformAttribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, IHelpSource helpSource, double minimum, double maximum, IUnits units)
        {
            return new DoubleWaveformAttribute(accessBehavior, updateBehavior, helpSource, minimum, maximum, units);
        }

        public static IEnumAttribute<T> CreateEnumAttribute<T>(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, IHelpSource helpSource, IDictionary<T, string> supportedEnumValuePairs, T value)
        {
            return new EnumAttribute<T>(accessBehavior, updateBehavior, helpSource, EnumAttribute<T>.ConvertEnumStringPairsToInformationPairs(supportedEnumValuePairs), value);
        }

        public static IEnumAttribute<T> CreateEnumAttribute<T>(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, IHelpSource helpSource, IDictionary<T, IEnumValueInformation> supportedEnumValueInformationPairs, T value)
        {
            return new EnumAttribute<T>(accessBehavior, updateBehavior, helpSource, supportedEnumValueInformationPairs, value);
        }

        public static IIntegerAttribute CreateIntegerAttribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, IHelpSource helpSource, IUnits units, long minimum, long maximum, long value)
        {
            return new IntegerAttribute(accessBehavior, updateBehavior, helpSource, units, minimum, maximum, value);
        }

        public static IPointCollectionAttribute CreatePointCollectionAttribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, IHelpSource helpSource, PointCollection value)
        {
            return new PointCollectionAttribute(accessBehavior, updateBehavior, helpSource, value);
        }

        public static IStringAttribute CreateStringAttribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, IHelpSource helpSource, string value)
        {
            return new StringAttribute(accessBehavior, updateBehavior, helpSource, value);
        }

        public static ITimestampAttribute CreateTimestampAttribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, IHelpSource helpSource, PrecisionDateTime value)
        {
            return new TimestampAttribute(accessBehavior, updateBehavior, helpSource, value);
        }
    }
}

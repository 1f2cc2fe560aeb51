// Stand-in for the host application's graph controls: Graph, Axis, AxisDouble, the value range of an axis and the range and scale settings they use.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace NationalInstruments.Controls
{
    /// <summary>
    /// In this stub the graph holds only its Axes and Children collections; unlike the real graph
    /// control, it keeps no plots or data and renders nothing.
    /// </summary>
    public class Graph : Control
    {
        public Graph()
        {
            Axes = new Collection<Axis>();
            Children = new Collection<object>();
        }

        public Collection<Axis> Axes { get; }

        public Collection<object> Children { get; }
    }

    public abstract class Axis : FrameworkElement
    {
        public Orientation Orientation { get; set; }
    }

    public class AxisDouble : Axis
    {
        public RangeAdjuster Adjuster { get; set; }
    }

    /// <summary>
    /// These adjusters carry only a name and never change an axis range, whereas the real range
    /// adjusters fit an axis range to the plotted data.
    /// </summary>
    public sealed class RangeAdjuster
    {
        public static readonly RangeAdjuster None = new RangeAdjuster(nameof(None));
        public static readonly RangeAdjuster FitExactly = new RangeAdjuster(nameof(FitExactly));
        public static readonly RangeAdjuster FitVisibleLoosely = new RangeAdjuster(nameof(FitVisibleLoosely));

        private RangeAdjuster(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public sealed class RangeDivisionsMode
    {
        private RangeDivisionsMode(int count)
        {
            Count = count;
        }

        public int Count { get; }

        public static RangeDivisionsMode CreateCountMode(int count)
        {
            return new RangeDivisionsMode(count);
        }
    }

    public enum RangeScaleKind
    {
        Linear,
        LogarithmBase10
    }

    public enum ZoomDirection
    {
        ZoomIn,
        ZoomOut
    }

    public sealed class Range<T>
    {
        public Range(T minimum, T maximum)
        {
            Minimum = minimum;
            Maximum = maximum;
        }

        public T Minimum { get; }

        public T Maximum { get; }
    }

    public static class RangeExtensions
    {
        public static double GetMin(this Range<double> range)
        {
            return System.Math.Min(range.Minimum, range.Maximum);
        }

        public static double GetMax(this Range<double> range)
        {
            return System.Math.Max(range.Minimum, range.Maximum);
        }

        public static double GetSpan(this Range<double> range)
        {
            return range.GetMax() - range.GetMin();
        }

        public static double GetMidpoint(this Range<double> range)
        {
            return range.GetMin() + (range.GetSpan() / 2.0);
        }

        public static double GetRangeValueAtFraction(this Range<double> range, double fraction)
        {
            return range.GetMin() + (fraction * range.GetSpan());
        }
    }
}

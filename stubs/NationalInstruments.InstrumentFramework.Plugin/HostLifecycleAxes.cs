// Stand-in for the host application's instrument framework: axis configurations, axis specifications, the axis configuration manager and its observers, display container attributes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using NationalInstruments.Controls;
using NationalInstruments.InstrumentFramework.Converters;

namespace NationalInstruments.InstrumentFramework
{
    public sealed class DisplayContainerAttributes : IConfigurationExchange
    {
        public DisplayContainerAttributes(double maximumHeight)
        {
            Height = AttributeFactory.CreateDoubleAttribute(
                AttributeAccessBehavior.AlwaysReadWrite,
                UpdateBehavior.OnDemand,
                new HelpSource("DisplayContainer.Height"),
                0,
                maximumHeight,
                maximumHeight / 2,
                NumericValueFormatterFactory.CreateDoubleValueFormatter(UnitsFactory.CreateMetricUnits(NationalInstruments.Units.None)));
            IsContentCollapsed = AttributeFactory.CreateBooleanAttribute(
                AttributeAccessBehavior.AlwaysReadWrite,
                UpdateBehavior.OnDemand,
                new HelpSource("DisplayContainer.IsContentCollapsed"),
                false);
        }

        public IDoubleAttribute Height { get; }

        public IBooleanAttribute IsContentCollapsed { get; }

        public IEnumerable<IAttribute> CollectSynchronizedAttributes()
        {
            return new List<IAttribute> { Height, IsContentCollapsed };
        }

        public void ExchangeConfiguration(IConfigurationLexicon lexicon, Newtonsoft.Json.Linq.JContainer container, bool export)
        {
            lexicon.ExchangeConfiguration(container, "Height", Height, export);
            lexicon.ExchangeConfiguration(container, "Is Content Collapsed", IsContentCollapsed, export);
        }
    }
}

namespace NationalInstruments.InstrumentFramework.Axis
{
    public enum ScaleKind
    {
        Linear,
        LinearScale = Linear,
        Logarithmic
    }

    public abstract class AxisConfiguration
    {
        public static readonly Func<double, double> NoopUnitConverter = value => value;

        protected AxisConfiguration(int index, string label, string identifier, NationalInstruments.Units units, Orientation orientation)
        {
            ConfigurationIndex = AttributeFactory.CreateIntegerAttribute(
                AttributeAccessBehavior.AlwaysReadOnly,
                UpdateBehavior.OnDemand,
                new HelpSource("Axis.ConfigurationIndex"),
                UnitsFactory.CreateIntegerUnits(NationalInstruments.Units.None),
                0,
                int.MaxValue,
                index);
            Label = AttributeFactory.CreateStringAttribute(AttributeAccessBehavior.AlwaysReadWrite, UpdateBehavior.OnDemand, new HelpSource("Axis.Label"), label);
            Identifier = AttributeFactory.CreateStringAttribute(AttributeAccessBehavior.AlwaysReadOnly, UpdateBehavior.OnDemand, new HelpSource("Axis.Identifier"), identifier);
            Orientation = AttributeFactory.CreateEnumAttribute(
                AttributeAccessBehavior.AlwaysReadWrite,
                UpdateBehavior.OnDemand,
                new HelpSource("Axis.Orientation"),
                new Dictionary<Orientation, string>
                {
                    { System.Windows.Controls.Orientation.Horizontal, nameof(System.Windows.Controls.Orientation.Horizontal) },
                    { System.Windows.Controls.Orientation.Vertical, nameof(System.Windows.Controls.Orientation.Vertical) }
                },
                orientation);
            Units = units;
        }

        public IIntegerAttribute ConfigurationIndex { get; }

        public IStringAttribute Label { get; }

        public IStringAttribute Identifier { get; }

        public IEnumAttribute<Orientation> Orientation { get; }

        public NationalInstruments.Units Units { get; protected set; }

        public virtual IEnumerable<IAttribute> CollectSynchronizedAttributes()
        {
            return new List<IAttribute> { ConfigurationIndex, Label, Identifier, Orientation };
        }
    }

    public class DoubleAxisConfiguration : AxisConfiguration
    {
        public DoubleAxisConfiguration(string label, RangeAdjuster rangeAdjuster, double minimum, double maximum, Orientation orientation, NationalInstruments.Units units, bool autoScale)
            : this(0, label, label, units, Enumerable.Empty<MetricPrefix>(), orientation, rangeAdjuster, Axis.ScaleKind.LinearScale)
        {
            Minimum.CurrentValue = minimum;
            Maximum.CurrentValue = maximum;
            AutoScale.CurrentValue = autoScale;
        }

        public DoubleAxisConfiguration(int index, string label, string identifier, NationalInstruments.Units units, IEnumerable<MetricPrefix> supportedMetricPrefixes, Orientation orientation, RangeAdjuster rangeAdjuster, ScaleKind scaleKind)
            : base(index, label, identifier, units, orientation)
        {
            RangeAdjuster = rangeAdjuster;
            Minimum = CreateLimitAttribute("Axis.Minimum", 0, units, supportedMetricPrefixes);
            Maximum = CreateLimitAttribute("Axis.Maximum", 10, units, supportedMetricPrefixes);
            AutoScale = AttributeFactory.CreateBooleanAttribute(AttributeAccessBehavior.AlwaysReadWrite, UpdateBehavior.OnDemand, new HelpSource("Axis.AutoScale"), true);
            ScaleKind = AttributeFactory.CreateEnumAttribute(
                AttributeAccessBehavior.AlwaysReadWrite,
                UpdateBehavior.OnDemand,
                new HelpSource("Axis.ScaleKind"),
                Enum.GetValues(typeof(Axis.ScaleKind)).Cast<Axis.ScaleKind>().ToDictionary(kind => kind, kind => kind.ToString()),
                scaleKind);
        }

        public RangeAdjuster RangeAdjuster { get; }

        public IDoubleAttribute Minimum { get; }

        public IDoubleAttribute Maximum { get; }

        public IBooleanAttribute AutoScale { get; }

        public IEnumAttribute<ScaleKind> ScaleKind { get; }

        public void UpdateToNewUnits(NationalInstruments.Units units, Func<double, double> unitConverter)
        {
            Units = units;
            IUnits newUnits = UnitsFactory.CreateMetricUnits(units);
            double minimum = unitConverter(Minimum.CurrentValue);
            double maximum = unitConverter(Maximum.CurrentValue);
            Minimum.UpdateRange(double.MinValue, double.MaxValue, newUnits);
            Maximum.UpdateRange(double.MinValue, double.MaxValue, newUnits);
            Minimum.CurrentValue = minimum;
            Maximum.CurrentValue = maximum;
        }

        public void UpdateSupportedMetricPrefixForMinimumAndMaximum(IEnumerable<MetricPrefix> supportedMetricPrefixes)
        {
            Minimum.UpdateSupportedEntryPrefixes(supportedMetricPrefixes);
            Maximum.UpdateSupportedEntryPrefixes(supportedMetricPrefixes);
        }

        public override IEnumerable<IAttribute> CollectSynchronizedAttributes()
        {
            return base.CollectSynchronizedAttributes().Concat(new IAttribute[] { Minimum, Maximum, AutoScale, ScaleKind }).ToList();
        }

        private static IDoubleAttribute CreateLimitAttribute(string helpIdentifier, double value, NationalInstruments.Units units, IEnumerable<MetricPrefix> supportedMetricPrefixes)
        {
            IUnits metricUnits = UnitsFactory.CreateMetricUnits(units, supportedMetricPrefixes);
            IDoubleAttribute attribute = AttributeFactory.CreateDoubleAttribute(
                AttributeAccessBehavior.AlwaysReadWrite,
                UpdateBehavior.OnDemand,
                new HelpSource(helpIdentifier),
                double.MinValue,
                double.MaxValue,
                value,
                NumericValueFormatterFactory.CreateDoubleValueFormatter(metricUnits));
            return attribute;
        }
    }

    public sealed class TimeAxisConfiguration : AxisConfiguration
    {
        public TimeAxisConfiguration(int index, string identifier)
            : base(index, NationalInstruments.Units.Time.ToString(), identifier, NationalInstruments.Units.Time, System.Windows.Controls.Orientation.Horizontal)
        {
            ChartLengthInSeconds = AttributeFactory.CreateDoubleAttribute(
                AttributeAccessBehavior.AlwaysReadWrite,
                UpdateBehavior.OnDemand,
                new HelpSource("Axis.ChartLengthInSeconds"),
                1,
                3600,
                10,
                NumericValueFormatterFactory.CreateDoubleValueFormatter(UnitsFactory.CreateMetricUnits(NationalInstruments.Units.Seconds)));
        }

        public IDoubleAttribute ChartLengthInSeconds { get; }

        public override IEnumerable<IAttribute> CollectSynchronizedAttributes()
        {
            return base.CollectSynchronizedAttributes().Concat(new IAttribute[] { ChartLengthInSeconds }).ToList();
        }
    }

    public abstract class AxisSpecification
    {
        protected AxisSpecification(string identifier)
        {
            Identifier = identifier;
        }

        public string Identifier { get; }

        public abstract AxisConfiguration CreateAxisConfiguration();
    }

    public sealed class DoubleAxisSpecification : AxisSpecification
    {
        public DoubleAxisSpecification(int index, string label, string identifier, NationalInstruments.Units units, IEnumerable<MetricPrefix> supportedMetricPrefixes, RangeAdjuster rangeAdjuster, Orientation orientation, ScaleKind scaleKind)
            : base(identifier)
        {
            Index = index;
            Label = label;
            Units = units;
            SupportedMetricPrefixes = supportedMetricPrefixes.ToList();
            RangeAdjuster = rangeAdjuster;
            Orientation = orientation;
            ScaleKind = scaleKind;
        }

        public int Index { get; }

        public string Label { get; }

        public NationalInstruments.Units Units { get; }

        public IEnumerable<MetricPrefix> SupportedMetricPrefixes { get; }

        public RangeAdjuster RangeAdjuster { get; }

        public Orientation Orientation { get; }

        public ScaleKind ScaleKind { get; }

        public override AxisConfiguration CreateAxisConfiguration()
        {
            return new DoubleAxisConfiguration(Index, Label, Identifier, Units, SupportedMetricPrefixes, Orientation, RangeAdjuster, ScaleKind);
        }
    }

    public sealed class TimeAxisSpecification : AxisSpecification
    {
        public TimeAxisSpecification(string identifier)
            : base(identifier)
        {
        }

        public override AxisConfiguration CreateAxisConfiguration()
        {
            return new TimeAxisConfiguration(0, Identifier);
        }
    }

    public interface IAxisAttributeSourceObserver
    {
        void UpdateAttributeSource(IAxisConfigurationManager axisConfigurationManager, IEnumerable<AxisConfiguration> attributeSources);
    }

    public interface IAxisConfigurationObserver
    {
        void OnAddAxisConfigurations(IEnumerable<AxisConfiguration> addedAxisConfigurations);

        void OnRemoveAxisConfigurations(IEnumerable<AxisConfiguration> removedAxisConfigurations);
    }

    public interface IAxisConfigurationProvider
    {
        IEnumerable<AxisConfiguration> AddAxisConfigurationObserver(IAxisConfigurationObserver axisConfigurationObserver);

        void RemoveAxisConfigurationObserver(IAxisConfigurationObserver axisConfigurationObserver);
    }

    public interface IAxisConfigurationManager : IAttributeSourceManager
    {
        IEnumerable<AxisConfiguration> AxisConfigurations { get; }

        void AddAxisConfiguration(AxisSpecification axisSpecification);

        void RemoveAxisConfiguration(AxisConfiguration axisConfiguration);

        IEnumerable<AxisConfiguration> AddAttributeSourceObserver(IAxisAttributeSourceObserver observer);
    }

    public sealed class AxisConfigurationManager : IAxisConfigurationManager
    {
        private readonly List<AxisConfiguration> _axisConfigurations = new List<AxisConfiguration>();
        private readonly List<IAxisAttributeSourceObserver> _observers = new List<IAxisAttributeSourceObserver>();

        public IEnumerable<AxisConfiguration> AxisConfigurations => _axisConfigurations.ToList();

        public void AddAxisConfiguration(AxisSpecification axisSpecification)
        {
            if (_axisConfigurations.Any(configuration => configuration.Identifier.CurrentValue == axisSpecification.Identifier))
            {
                return;
            }

            _axisConfigurations.Add(axisSpecification.CreateAxisConfiguration());
            NotifyObservers();
        }

        public void RemoveAxisConfiguration(AxisConfiguration axisConfiguration)
        {
            if (_axisConfigurations.Remove(axisConfiguration))
            {
                NotifyObservers();
            }
        }

        public IEnumerable<AxisConfiguration> AddAttributeSourceObserver(IAxisAttributeSourceObserver observer)
        {
            _observers.Add(observer);
            return AxisConfigurations;
        }

        private void NotifyObservers()
        {
            IEnumerable<AxisConfiguration> axisConfigurations = AxisConfigurations;
            foreach (IAxisAttributeSourceObserver observer in _observers.ToList())
            {
                observer.UpdateAttributeSource(this, axisConfigurations);
            }
        }
    }

    public sealed class CompositeAxisConfigurationObserver : IAxisAttributeSourceObserver
    {
        private readonly List<IAxisConfigurationObserver> _observers = new List<IAxisConfigurationObserver>();
        private List<AxisConfiguration> _axisConfigurations = new List<AxisConfiguration>();

        public void AddObserver(IAxisConfigurationObserver observer)
        {
            _observers.Add(observer);
        }

        public void RemoveObserver(IAxisConfigurationObserver observer)
        {
            _observers.Remove(observer);
        }

        public void UpdateAttributeSource(IAxisConfigurationManager axisConfigurationManager, IEnumerable<AxisConfiguration> attributeSources)
        {
            List<AxisConfiguration> updated = attributeSources.ToList();
            List<AxisConfiguration> removed = _axisConfigurations.Except(updated).ToList();
            List<AxisConfiguration> added = updated.Except(_axisConfigurations).ToList();
            _axisConfigurations = updated;
            foreach (IAxisConfigurationObserver observer in _observers.ToList())
            {
                if (removed.Any())
                {
                    observer.OnRemoveAxisConfigurations(removed);
                }
                if (added.Any())
                {
                    observer.OnAddAxisConfigurations(added);
                }
            }
        }
    }
}

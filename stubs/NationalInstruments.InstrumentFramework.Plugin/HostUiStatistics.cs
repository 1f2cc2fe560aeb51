// Stand-in for the host application's UI framework: running statistics of a measured value, their view model and the range providers that tell the view the value's range.
using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.InstrumentFramework
{
    public interface IStatisticsValueSourceRangeProvider
    {
        double Range { get; }
    }

    public sealed class DoubleAttributeValueSourceRangeProvider : IStatisticsValueSourceRangeProvider
    {
        private readonly IDoubleAttribute _rangeAttribute;

        public DoubleAttributeValueSourceRangeProvider(IDoubleAttribute rangeAttribute, IAttributeUpdateStrategy attributeUpdateStrategy)
        {
            _rangeAttribute = rangeAttribute;
            AttributeUpdateStrategy = attributeUpdateStrategy;
        }

        public IAttributeUpdateStrategy AttributeUpdateStrategy { get; }

        public double Range => _rangeAttribute?.CurrentValue ?? double.NaN;
    }

    public sealed class EnumDoubleAttributeValueSourceRangeProvider : IStatisticsValueSourceRangeProvider
    {
        private readonly IEnumAttribute<double> _rangeAttribute;

        public EnumDoubleAttributeValueSourceRangeProvider(IEnumAttribute<double> rangeAttribute, IAttributeUpdateStrategy attributeUpdateStrategy)
        {
            _rangeAttribute = rangeAttribute;
            AttributeUpdateStrategy = attributeUpdateStrategy;
        }

        public IAttributeUpdateStrategy AttributeUpdateStrategy { get; }

        public double Range => _rangeAttribute?.CurrentValue ?? double.NaN;
    }

    public sealed class Statistics
    {
        private double _sum;

        public Statistics(IUnits units, DoubleFormattingMode formattingMode, int numberOfDigits, bool enabled)
        {
            var formatter = NumericValueFormatterFactory.CreateDoubleValueFormatter(units, formattingMode, numberOfDigits);
            Value = CreateValueAttribute("Statistics.Value", formatter);
            Minimum = CreateValueAttribute("Statistics.Minimum", formatter);
            Maximum = CreateValueAttribute("Statistics.Maximum", formatter);
            Mean = CreateValueAttribute("Statistics.Mean", formatter);
            Count = AttributeFactory.CreateIntegerAttribute(AttributeAccessBehavior.AlwaysReadOnly, UpdateBehavior.PropagateChanges, new HelpSource("Statistics.Count"), UnitsFactory.CreateIntegerUnits(NationalInstruments.Units.None), 0, long.MaxValue, 0);
            Enabled = AttributeFactory.CreateBooleanAttribute(AttributeAccessBehavior.AlwaysReadWrite, UpdateBehavior.PropagateChanges, new HelpSource("Statistics.Enabled"), enabled);
        }

        public IDoubleAttribute Value { get; }

        public IDoubleAttribute Minimum { get; }

        public IDoubleAttribute Maximum { get; }

        public IDoubleAttribute Mean { get; }

        public IIntegerAttribute Count { get; }

        public IBooleanAttribute Enabled { get; }

        public void UpdateWithValue(double value)
        {
            Value.CurrentValue = value;
            if (double.IsNaN(value))
            {
                return;
            }

            long count = Count.CurrentValue + 1;
            _sum += value;
            Minimum.CurrentValue = count == 1 ? value : Math.Min(Minimum.CurrentValue, value);
            Maximum.CurrentValue = count == 1 ? value : Math.Max(Maximum.CurrentValue, value);
            Mean.CurrentValue = _sum / count;
            Count.CurrentValue = count;
        }

        public void ResetStatistics()
        {
            _sum = 0;
            Count.CurrentValue = 0;
            Minimum.CurrentValue = double.NaN;
            Maximum.CurrentValue = double.NaN;
            Mean.CurrentValue = double.NaN;
        }

        public IEnumerable<IAttribute> CollectSynchronizedStatisticsAttributes()
        {
            return new List<IAttribute> { Value, Minimum, Maximum, Mean, Count, Enabled };
        }

        private static IDoubleAttribute CreateValueAttribute(string helpIdentifier, DoubleValueFormatter formatter)
        {
            return AttributeFactory.CreateDoubleAttribute(AttributeAccessBehavior.AlwaysReadOnly, UpdateBehavior.PropagateChanges, new HelpSource(helpIdentifier), double.MinValue, double.MaxValue, double.NaN, formatter);
        }
    }

    public class StatisticsViewModel : BaseViewModel
    {
        private readonly IInstrumentViewModel _instrumentViewModel;
        private readonly Statistics _statistics;
        private readonly IViewModelAttributeActionList _attributeActionList;
        private IStatisticsValueSourceRangeProvider _valueSourceRangeProvider;

        public StatisticsViewModel(IInstrumentViewModel instrumentViewModel, IChannel channel, Statistics statistics, string name)
        {
            _instrumentViewModel = instrumentViewModel;
            _statistics = statistics;
            Channel = channel;
            Name = name;
            _attributeActionList = AttributeActionListFactory.CreateViewModelAttributeActionList(NotifyPropertyChanged);
            _attributeActionList.AddMany(statistics.Value, nameof(Value));
            _attributeActionList.AddMany(statistics.Minimum, nameof(Minimum));
            _attributeActionList.AddMany(statistics.Maximum, nameof(Maximum));
            _attributeActionList.AddMany(statistics.Mean, nameof(Mean));
            _attributeActionList.AddMany(statistics.Count, nameof(Count));
            _attributeActionList.AddMany(statistics.Enabled, nameof(Enabled));
            _instrumentViewModel.AddAttributeActionList(_attributeActionList);
        }

        public IChannel Channel { get; }

        public string Name { get; }

        public IBooleanAttribute Enabled => _statistics.Enabled;

        public double Value => _statistics.Value.CurrentValue;

        public double Minimum => _statistics.Minimum.CurrentValue;

        public double Maximum => _statistics.Maximum.CurrentValue;

        public double Mean => _statistics.Mean.CurrentValue;

        public long Count => _statistics.Count.CurrentValue;

        public double ValueSourceRange => _valueSourceRangeProvider?.Range ?? double.NaN;

        public void UpdateValueSourceRangeAttribute(IStatisticsValueSourceRangeProvider valueSourceRangeProvider)
        {
            _valueSourceRangeProvider = valueSourceRangeProvider;
            NotifyPropertyChanged(nameof(ValueSourceRange));
        }

        public void UnregisterAttributeActionLists()
        {
            _instrumentViewModel.RemoveAttributeActionList(_attributeActionList);
        }
    }
}

// Stand-in for the host application's instrument framework: the attribute model (attributes hold a current value, coerce where ranged, and raise PropertyChanged on change).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using NationalInstruments.InstrumentFramework.Converters;

namespace NationalInstruments.InstrumentFramework
{
    public interface IRange
    {
        double Minimum { get; }

        double Maximum { get; }

        string Description { get; }
    }

    public enum AttributeAccess
    {
        ReadWrite,
        ReadOnly
    }

    public interface IAttribute : INotifyPropertyChanged
    {
        string Name { get; set; }

        AttributeAccess Access { get; }

        UpdateBehavior UpdateBehavior { get; }

        IHelpSource HelpSource { get; }

        bool Available { get; }

        string CurrentValueAsString { get; }

        void MarkDirty();

        void MarkReadOnly();

        void UpdateReadWriteAccess();

        void MarkAvailable();

        void MarkNotAvailable();

        void ModifyUpdateBehavior(UpdateBehavior updateBehavior);
    }

    public interface IAttribute<T> : IAttribute
    {
        T CurrentValue { get; set; }
    }

    public interface IBooleanAttribute : IAttribute<bool>
    {
        IBooleanAttribute Duplicate();
    }

    public interface IStringAttribute : IAttribute<string>
    {
        IStringAttribute Duplicate();
    }

    public interface IIntegerAttribute : IAttribute<long>
    {
        long Minimum { get; }

        long Maximum { get; }

        IUnits Units { get; }

        void UpdateRange(long minimum, long maximum);

        IIntegerAttribute Duplicate();
    }

    public interface IDoubleAttribute : IAttribute<double>
    {
        double Minimum { get; }

        double Interval { get; set; }

        IUnits Units { get; }

        string FormattedValueWithUnits { get; }

        IDoubleAttribute Duplicate();

        void UpdateRange(double minimum, double maximum, IUnits units);

        void UpdateRangeAndValue(double value, double minimum, double maximum, IUnits units);

        void CoerceAndUpdateValue(double value);

        void UpdateIntervalBasedOnCurrentValue();

        void UpdateDigitsOfPrecisionFormat(MetricPrefix metricPrefix, int digitsOfPrecision, int integralDigits);

        void UpdateSupportedEntryPrefixes(IEnumerable<MetricPrefix> prefixes);
    }

    public interface IArrayAttribute<T> : IAttribute<T[]>
    {
        int Length { get; }

        T[] GetCurrentValueOfArray();

        void AddRange(IEnumerable<T> values);

        IArrayAttribute<T> Duplicate();
    }

    public interface IDoubleArrayAttribute : IArrayAttribute<double>
    {
        double Minimum { get; }

        double Maximum { get; }

        IUnits Units { get; }

        string ColumnName { get; }

        IEnumerable<string> FormattedValueWithUnits { get; }

        new IDoubleArrayAttribute Duplicate();

        void UpdateRangeAndValue(double[] value, double minimum, double maximum, IUnits units);
    }

    public interface IEnumValueInformation
    {
        string ValueAsString { get; set; }

        bool Enabled { get; set; }
    }

    public class EnumValueInformation : IEnumValueInformation
    {
        public string ValueAsString { get; set; }

        public int Group { get; set; }

        public bool Enabled { get; set; } = true;
    }

    public interface IEnumAttribute<T> : IAttribute<T>
    {
        IDictionary<T, IEnumValueInformation> SupportedEnumValueInformationPairs { get; }

        IEnumAttribute<T> Duplicate();

        void CoerceAndUpdateValue(T value);

        void UpdateSupportedEnumValueInformationPairs(IDictionary<T, IEnumValueInformation> supportedEnumValueInformationPairs);

        void UpdateSupportedEnumValueInformationPairsAndValue(IDictionary<T, IEnumValueInformation> supportedEnumValueInformationPairs, T value);

        void UpdateSupportedEnumValuePairsAndValue(IDictionary<T, string> supportedEnumValuePairs, T value);
    }

    public abstract class Attribute<T> : IAttribute<T>, IEnumViewModelAttributeFactory
    {
        private T _currentValue;
        private bool _isReadOnly;

        protected Attribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, IHelpSource helpSource, T value)
        {
            AccessBehavior = accessBehavior;
            UpdateBehavior = updateBehavior;
            HelpSource = helpSource ?? new HelpSource();
            _currentValue = value;
            _isReadOnly = accessBehavior == AttributeAccessBehavior.AlwaysReadOnly;
            Available = true;
        }

        protected Attribute(Attribute<T> that)
        {
            if (that == null)
            {
                throw new ArgumentNullException(nameof(that));
            }
            AccessBehavior = that.AccessBehavior;
            UpdateBehavior = that.UpdateBehavior;
            HelpSource = new HelpSource(that.HelpSource.Identifier);
            Name = that.Name;
            _currentValue = that._currentValue;
            _isReadOnly = that._isReadOnly;
            Available = that.Available;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name { get; set; }

        public AttributeAccessBehavior AccessBehavior { get; }

        public UpdateBehavior UpdateBehavior { get; private set; }

        public IHelpSource HelpSource { get; }

        public bool IsReadOnly => _isReadOnly;

        public AttributeAccess Access => _isReadOnly ? AttributeAccess.ReadOnly : AttributeAccess.ReadWrite;

        public bool Available { get; private set; }

        public bool IsDirty { get; private set; }

        public virtual T CurrentValue
        {
            get
            {
                return _currentValue;
            }
            set
            {
                SetCurrentValue(value);
            }
        }

        public virtual string CurrentValueAsString => Convert.ToString(_currentValue, System.Globalization.CultureInfo.CurrentCulture);

        public void MarkDirty()
        {
            IsDirty = true;
            OnPropertyChanged(nameof(CurrentValue));
        }

        public void MarkReadOnly()
        {
            _isReadOnly = true;
            OnPropertyChanged(nameof(IsReadOnly));
        }

        public void UpdateReadWriteAccess()
        {
            _isReadOnly = AccessBehavior == AttributeAccessBehavior.AlwaysReadOnly;
            OnPropertyChanged(nameof(IsReadOnly));
        }

        public void MarkAvailable()
        {
            Available = true;
            OnPropertyChanged(nameof(Available));
        }

        public void MarkNotAvailable()
        {
            Available = false;
            OnPropertyChanged(nameof(Available));
        }

        public void ModifyUpdateBehavior(UpdateBehavior updateBehavior)
        {
            UpdateBehavior = updateBehavior;
        }

        protected void SetCurrentValue(T value)
        {
            if (EqualityComparer<T>.Default.Equals(_currentValue, value))
            {
                return;
            }
            _currentValue = value;
            IsDirty = true;
            OnPropertyChanged(nameof(CurrentValue));
            OnPropertyChanged(nameof(CurrentValueAsString));
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        IEnumViewModelAttribute IEnumViewModelAttributeFactory.CreateEnumViewModelAttribute(IAttributeUpdateStrategy attributeUpdater, IViewModelAttribute parent, string label, EnumControlType controlType, IViewModelAttributeStrategy strategy)
        {
            return new EnumViewModelAttribute<T>(this, attributeUpdater, parent, label, false, controlType, strategy, ViewModelAttributeOptions.None);
        }

        IEnumViewModelAttribute IEnumViewModelAttributeFactory.CreateReadOnlyEnumViewModelAttribute(IAttributeUpdateStrategy attributeUpdater, IViewModelAttribute parent, string label)
        {
            return new EnumViewModelAttribute<T>(this, attributeUpdater, parent, label, true, EnumControlType.ComboBox, null, ViewModelAttributeOptions.None);
        }
    }

    public class BooleanAttribute : Attribute<bool>, IBooleanAttribute, IBooleanViewModelAttributeFactory
    {
        public BooleanAttribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, IHelpSource helpSource, bool value, string trueValueAsString, string falseValueAsString)
            : base(accessBehavior, updateBehavior, helpSource, value)
        {
            TrueValueAsString = trueValueAsString;
            FalseValueAsString = falseValueAsString;
        }

        public BooleanAttribute(BooleanAttribute that)
            : base(that)
        {
            TrueValueAsString = that.TrueValueAsString;
            FalseValueAsString = that.FalseValueAsString;
        }

        public string TrueValueAsString { get; }

        public string FalseValueAsString { get; }

        public override string CurrentValueAsString => CurrentValue ? TrueValueAsString : FalseValueAsString;

        public virtual IBooleanAttribute Duplicate() => new BooleanAttribute(this);

        IBooleanViewModelAttribute IBooleanViewModelAttributeFactory.CreateBooleanViewModelAttribute(IAttributeUpdateStrategy attributeUpdater, IViewModelAttribute parent, string label, BooleanControlType controlType, IViewModelAttributeStrategy strategy)
        {
            return this.CreateBooleanViewModelAttribute(attributeUpdater, parent, label, controlType, strategy);
        }
    }

    public class StringAttribute : Attribute<string>, IStringAttribute
    {
        public StringAttribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, IHelpSource helpSource, string value)
            : base(accessBehavior, updateBehavior, helpSource, value)
        {
        }

        public StringAttribute(StringAttribute that)
            : base(that)
        {
        }

        public virtual IStringAttribute Duplicate() => new StringAttribute(this);
    }

    public class IntegerAttribute : Attribute<long>, IIntegerAttribute
    {
        public IntegerAttribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, IHelpSource helpSource, IUnits units, long minimum, long maximum, long value)
            : base(accessBehavior, updateBehavior, helpSource, Math.Min(maximum, Math.Max(minimum, value)))
        {
            Units = units;
            Minimum = minimum;
            Maximum = maximum;
        }

        public IntegerAttribute(IntegerAttribute that)
            : base(that)
        {
            Units = that.Units;
            Minimum = that.Minimum;
            Maximum = that.Maximum;
        }

        public long Minimum { get; private set; }

        public long Maximum { get; private set; }

        public IUnits Units { get; }

        public override long CurrentValue
        {
            get => base.CurrentValue;
            set => SetCurrentValue(Math.Min(Maximum, Math.Max(Minimum, value)));
        }

        public void UpdateRange(long minimum, long maximum)
        {
            Minimum = minimum;
            Maximum = maximum;
            CurrentValue = base.CurrentValue;
        }

        public virtual IIntegerAttribute Duplicate() => new IntegerAttribute(this);
    }

    public class DoubleAttribute : Attribute<double>, IDoubleAttribute, IDoubleViewModelAttributeFactory
    {
        public DoubleAttribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, IHelpSource helpSource, double minimum, double maximum, double value, DoubleValueFormatter valueFormatter)
            : this(accessBehavior, updateBehavior, helpSource, minimum, maximum, value, GetPercentageIntervalForValue(value, 0.05), valueFormatter)
        {
        }

        public DoubleAttribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, IHelpSource helpSource, double minimum, double maximum, double value, double interval, DoubleValueFormatter valueFormatter)
            : base(accessBehavior, updateBehavior, helpSource, value)
        {
            Minimum = minimum;
            Maximum = maximum;
            Interval = interval;
            ValueFormatter = valueFormatter;
        }

        public DoubleAttribute(DoubleAttribute that)
            : base(that)
        {
            Minimum = that.Minimum;
            Maximum = that.Maximum;
            Interval = that.Interval;
            ValueFormatter = that.ValueFormatter?.Duplicate();
        }

        public double Minimum { get; private set; }

        public double Maximum { get; private set; }

        public double Interval { get; set; }

        public IUnits Units => ValueFormatter?.Units;

        public DoubleValueFormatter ValueFormatter { get; }

        public string FormattedValueWithUnits => ValueFormatter == null ? CurrentValueAsString : ValueFormatter.FormatWithUnits(CurrentValue);

        public static double GetPercentageIntervalForValue(double defaultValue, double percentageForInterval = 0.05)
        {
            double interval = Math.Abs(defaultValue * percentageForInterval);
            return interval == 0 || double.IsNaN(interval) || double.IsInfinity(interval) ? Math.Abs(percentageForInterval) : interval;
        }

        public virtual IDoubleAttribute Duplicate() => new DoubleAttribute(this);

        IDoubleViewModelAttribute IDoubleViewModelAttributeFactory.CreateDoubleViewModelAttribute(IAttributeUpdateStrategy attributeUpdater, IViewModelAttribute parent, string label, global::NationalInstruments.Controls.NumericTextBoxInteractionModes numericTextBoxInteractionMode)
        {
            return this.CreateDoubleViewModelAttribute(attributeUpdater, parent, label, numericTextBoxInteractionMode);
        }

        IDoubleViewModelAttribute IDoubleViewModelAttributeFactory.CreateReadOnlyDoubleViewModelAttribute(IAttributeUpdateStrategy attributeUpdater, IViewModelAttribute parent, string label)
        {
            return this.CreateReadOnlyDoubleViewModelAttribute(attributeUpdater, parent, label);
        }

        public void UpdateRange(double minimum, double maximum, IUnits units)
        {
            Minimum = minimum;
            Maximum = maximum;
            if (ValueFormatter != null && units != null)
            {
                ValueFormatter.Units = units;
            }
            OnPropertyChanged(nameof(Minimum));
            OnPropertyChanged(nameof(Maximum));
            CoerceCurrentValue();
        }

        public void UpdateRangeAndValue(double value, double minimum, double maximum, IUnits units)
        {
            UpdateRange(minimum, maximum, units);
            CoerceAndUpdateValue(value);
        }

        public void CoerceAndUpdateValue(double value)
        {
            SetCurrentValue(Coerce(value));
        }

        public void UpdateIntervalBasedOnCurrentValue()
        {
            Interval = GetPercentageIntervalForValue(CurrentValue, 0.05);
        }

        public void UpdateDigitsOfPrecisionFormat(MetricPrefix metricPrefix, int digitsOfPrecision, int integralDigits)
        {
            if (ValueFormatter != null)
            {
                ValueFormatter.FormattingMode = DoubleFormattingMode.UseFixedPointFormat;
                ValueFormatter.NumberOfDigits = digitsOfPrecision;
            }
        }

        public void UpdateSupportedEntryPrefixes(IEnumerable<MetricPrefix> prefixes)
        {
            if (ValueFormatter?.Units is MetricUnits metricUnits)
            {
                metricUnits.SupportedPrefixes = prefixes.ToList();
            }
        }

        protected virtual void CoerceCurrentValue()
        {
        }

        protected double Coerce(double value)
        {
            if (double.IsNaN(value) || Minimum > Maximum)
            {
                return value;
            }
            return Math.Min(Maximum, Math.Max(Minimum, value));
        }
    }

    public class DoubleCoercibleAttribute : DoubleAttribute
    {
        public DoubleCoercibleAttribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, IHelpSource helpSource, double minimum, double maximum, double value, double interval, DoubleValueFormatter valueFormatter)
            : base(accessBehavior, updateBehavior, helpSource, minimum, maximum, value, interval, valueFormatter)
        {
        }

        public DoubleCoercibleAttribute(DoubleCoercibleAttribute that)
            : base(that)
        {
        }

        public override double CurrentValue
        {
            get => base.CurrentValue;
            set => SetCurrentValue(Coerce(value));
        }

        public override IDoubleAttribute Duplicate() => new DoubleCoercibleAttribute(this);

        public void UpdateCoercedValue()
        {
            SetCurrentValue(Coerce(CurrentValue));
        }

        protected override void CoerceCurrentValue()
        {
            UpdateCoercedValue();
        }
    }

    public class ArrayAttribute<T> : Attribute<T[]>, IArrayAttribute<T>
    {
        public ArrayAttribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, IHelpSource helpSource, T[] value)
            : base(accessBehavior, updateBehavior, helpSource, value ?? new T[0])
        {
        }

        public ArrayAttribute(ArrayAttribute<T> that)
            : base(that)
        {
            SetCurrentValue(that.CurrentValue?.ToArray());
        }

        public int Length => CurrentValue?.Length ?? 0;

        public T[] GetCurrentValueOfArray() => (T[])(CurrentValue ?? new T[0]).Clone();

        public void AddRange(IEnumerable<T> values)
        {
            CurrentValue = GetCurrentValueOfArray().Concat(values).ToArray();
        }

        public virtual IArrayAttribute<T> Duplicate() => new ArrayAttribute<T>(this);
    }

    public class DoubleArrayAttribute : ArrayAttribute<double>, IDoubleArrayAttribute
    {
        public DoubleArrayAttribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, IHelpSource helpSource, double minimum, double maximum, double[] value, DoubleValueFormatter valueFormatter, string columnName)
            : base(accessBehavior, updateBehavior, helpSource, value)
        {
            Minimum = minimum;
            Maximum = maximum;
            ValueFormatter = valueFormatter;
            ColumnName = columnName;
        }

        public DoubleArrayAttribute(DoubleArrayAttribute that)
            : base(that)
        {
            Minimum = that.Minimum;
            Maximum = that.Maximum;
            ValueFormatter = that.ValueFormatter?.Duplicate();
            ColumnName = that.ColumnName;
        }

        public IEnumerable<string> FormattedValueWithUnits => GetCurrentValueOfArray().Select(value => ValueFormatter == null ? value.ToString(System.Globalization.CultureInfo.CurrentCulture) : ValueFormatter.FormatWithUnits(value)).ToList();

        public override IArrayAttribute<double> Duplicate() => new DoubleArrayAttribute(this);

        IDoubleArrayAttribute IDoubleArrayAttribute.Duplicate() => new DoubleArrayAttribute(this);

        public double Minimum { get; private set; }

        public double Maximum { get; private set; }

        public IUnits Units => ValueFormatter?.Units;

        public DoubleValueFormatter ValueFormatter { get; }

        public string ColumnName { get; }

        public void UpdateRangeAndValue(double[] value, double minimum, double maximum, IUnits units)
        {
            Minimum = minimum;
            Maximum = maximum;
            if (ValueFormatter != null && units != null)
            {
                ValueFormatter.Units = units;
            }
            CurrentValue = value?.Select(v => double.IsNaN(v) ? v : Math.Min(maximum, Math.Max(minimum, v))).ToArray();
        }
    }

    public class EnumAttribute<T> : Attribute<T>, IEnumAttribute<T>
    {
        private IDictionary<T, IEnumValueInformation> _supportedEnumValueInformationPairs;

        public EnumAttribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, IHelpSource helpSource, IDictionary<T, IEnumValueInformation> supportedEnumPairs, T defaultValue)
            : base(accessBehavior, updateBehavior, helpSource, defaultValue)
        {
            _supportedEnumValueInformationPairs = new Dictionary<T, IEnumValueInformation>(supportedEnumPairs);
        }

        public EnumAttribute(EnumAttribute<T> that)
            : base(that)
        {
            _supportedEnumValueInformationPairs = new Dictionary<T, IEnumValueInformation>(that._supportedEnumValueInformationPairs);
        }

        public IDictionary<T, IEnumValueInformation> SupportedEnumValueInformationPairs => _supportedEnumValueInformationPairs;

        public override string CurrentValueAsString =>
            _supportedEnumValueInformationPairs.TryGetValue(CurrentValue, out IEnumValueInformation information) ? information.ValueAsString : base.CurrentValueAsString;

        public static IDictionary<T, IEnumValueInformation> ConvertEnumStringPairsToInformationPairs(IDictionary<T, string> enumStringPairs)
        {
            return enumStringPairs.ToDictionary(pair => pair.Key, pair => (IEnumValueInformation)new EnumValueInformation { ValueAsString = pair.Value, Enabled = true });
        }

        public virtual IEnumAttribute<T> Duplicate() => new EnumAttribute<T>(this);

        public void CoerceAndUpdateValue(T value)
        {
            if (_supportedEnumValueInformationPairs.ContainsKey(value) || _supportedEnumValueInformationPairs.Count == 0)
            {
                CurrentValue = value;
            }
            else
            {
                CurrentValue = _supportedEnumValueInformationPairs.Keys.First();
            }
        }

        public void UpdateSupportedEnumValueInformationPairs(IDictionary<T, IEnumValueInformation> supportedEnumValueInformationPairs)
        {
            _supportedEnumValueInformationPairs = new Dictionary<T, IEnumValueInformation>(supportedEnumValueInformationPairs);
            OnPropertyChanged(nameof(SupportedEnumValueInformationPairs));
            if (_supportedEnumValueInformationPairs.Count > 0 && !_supportedEnumValueInformationPairs.ContainsKey(CurrentValue))
            {
                CurrentValue = _supportedEnumValueInformationPairs.Keys.First();
            }
        }

        public void UpdateSupportedEnumValueInformationPairsAndValue(IDictionary<T, IEnumValueInformation> supportedEnumValueInformationPairs, T value)
        {
            _supportedEnumValueInformationPairs = new Dictionary<T, IEnumValueInformation>(supportedEnumValueInformationPairs);
            OnPropertyChanged(nameof(SupportedEnumValueInformationPairs));
            CoerceAndUpdateValue(value);
        }

        public void UpdateSupportedEnumValuePairsAndValue(IDictionary<T, string> supportedEnumValuePairs, T value)
        {
            UpdateSupportedEnumValueInformationPairsAndValue(ConvertEnumStringPairsToInformationPairs(supportedEnumValuePairs), value);
        }
    }

    public static class AttributeExtensions
    {
        public static double RoundToNearest(this IEnumAttribute<double> attribute, IDictionary<double, double> values, double value)
        {
            if (values.Count == 0)
            {
                return value;
            }
            return values.Keys.OrderBy(key => Math.Abs(key - value)).First();
        }

        public static IUpdateAction CreateUpdateAction<T>(this IAttribute<T> attribute, T value)
        {
            return new UpdateAction(() => attribute.CurrentValue = value, attribute.UpdateBehavior);
        }

        public static IRange DuplicateRange(this IRange range)
        {
            var clone = typeof(object).GetMethod("MemberwiseClone", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            return (IRange)clone.Invoke(range, null);
        }
    }
}

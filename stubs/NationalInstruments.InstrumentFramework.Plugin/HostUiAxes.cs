// Stand-in for the host application's UI framework: axis configuration view models (the view side of an axis configuration), the time origin of a graph and the timing a graph's cursors follow.
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.Controls;

namespace NationalInstruments.InstrumentFramework
{
    public enum TimeOrigin
    {
        Start,
        Centered,
        End
    }

    public sealed class TimingInformation
    {
        public TimingInformation(double triggerPosition, double centerTime, double timePerDivision, double captureTime, TimeOrigin timeOrigin)
        {
            TriggerPosition = triggerPosition;
            CenterTime = centerTime;
            TimePerDivision = timePerDivision;
            CaptureTime = captureTime;
            TimeOrigin = timeOrigin;
        }

        public double TriggerPosition { get; }

        public double CenterTime { get; }

        public double TimePerDivision { get; }

        public double CaptureTime { get; }

        public TimeOrigin TimeOrigin { get; }
    }
}

namespace NationalInstruments.InstrumentFramework.Axis
{
    public abstract class AxisConfigurationViewModel : BaseViewModel
    {
        protected AxisConfigurationViewModel(AxisConfiguration axisConfiguration, IInstrumentViewModel instrumentViewModel)
        {
            AxisConfiguration = axisConfiguration;
            InstrumentViewModel = instrumentViewModel;
            ActionList = AttributeActionListFactory.CreateViewModelAttributeActionList(NotifyPropertyChanged);
            InstrumentViewModel?.AddAttributeActionList(ActionList);
        }

        public AxisConfiguration AxisConfiguration { get; }

        public IStringAttribute Label => AxisConfiguration.Label;

        public IStringAttribute Identifier => AxisConfiguration.Identifier;

        protected IInstrumentViewModel InstrumentViewModel { get; }

        protected IViewModelAttributeActionList ActionList { get; }

        public virtual void FinalizeViewModel()
        {
            InstrumentViewModel.RemoveAttributeActionList(ActionList);
        }
    }

    public class DoubleAxisConfigurationViewModel : AxisConfigurationViewModel
    {
        private readonly DoubleAxisConfiguration _axisConfiguration;
        private RangeScaleKind _axisScaleKind;

        public DoubleAxisConfigurationViewModel(DoubleAxisConfiguration axisConfiguration, IInstrumentViewModel instrumentViewModel, IViewModelAttribute parent)
            : base(axisConfiguration, instrumentViewModel)
        {
            _axisConfiguration = axisConfiguration;
            IInstrument instrument = instrumentViewModel?.Instrument;
            AutoScale = axisConfiguration.AutoScale.CreateBooleanViewModelAttribute(instrument, parent, "Autoscale");
            Minimum = axisConfiguration.Minimum.CreateDoubleViewModelAttribute(instrument, parent, "Minimum");
            Maximum = axisConfiguration.Maximum.CreateDoubleViewModelAttribute(instrument, parent, "Maximum");
            ScaleKind = new EnumViewModelAttribute<ScaleKind>(axisConfiguration.ScaleKind, instrument, parent, "Scale");
            _axisScaleKind = axisConfiguration.ScaleKind.CurrentValue == Axis.ScaleKind.Logarithmic ? RangeScaleKind.LogarithmBase10 : RangeScaleKind.Linear;
            ActionList.AddMany(axisConfiguration.Minimum, nameof(Range));
            ActionList.AddMany(axisConfiguration.Maximum, nameof(Range));
        }

        public IBooleanViewModelAttribute AutoScale { get; }

        public IDoubleViewModelAttribute Minimum { get; }

        public IDoubleViewModelAttribute Maximum { get; }

        public EnumViewModelAttribute<ScaleKind> ScaleKind { get; }

        public RangeScaleKind AxisScaleKind
        {
            get
            {
                return _axisScaleKind;
            }

            set
            {
                SetBoundProperty(ref _axisScaleKind, value);
            }
        }

        public Range<double> Range => new Range<double>(_axisConfiguration.Minimum.CurrentValue, _axisConfiguration.Maximum.CurrentValue);

        public void UpdatePanZoomRange(double minimum, double maximum, bool autoScale)
        {
            InstrumentViewModel.Instrument.UpdateHardwareWithAction(new UpdateAction(() =>
            {
                _axisConfiguration.AutoScale.CurrentValue = autoScale;
                _axisConfiguration.Minimum.CurrentValue = minimum;
                _axisConfiguration.Maximum.CurrentValue = maximum;
            }));
            NotifyPropertyChanged(nameof(Range));
        }
    }

    public class TimeAxisConfigurationViewModel : AxisConfigurationViewModel
    {
        private readonly TimeAxisConfiguration _axisConfiguration;
        private double _startTime;

        public TimeAxisConfigurationViewModel(TimeAxisConfiguration axisConfiguration, IInstrumentViewModel instrumentViewModel, IViewModelAttribute parent)
            : base(axisConfiguration, instrumentViewModel)
        {
            _axisConfiguration = axisConfiguration;
            ChartLengthInSeconds = axisConfiguration.ChartLengthInSeconds.CreateDoubleViewModelAttribute(instrumentViewModel.Instrument, parent, "Chart length");
            ActionList.AddMany(axisConfiguration.ChartLengthInSeconds, nameof(Range));
        }

        public IDoubleViewModelAttribute ChartLengthInSeconds { get; }

        public double StartTime => _startTime;

        public Range<double> Range => new Range<double>(_startTime, _startTime + _axisConfiguration.ChartLengthInSeconds.CurrentValue);

        public void UpdateStartTime(double startTime)
        {
            if (SetBoundProperty(ref _startTime, startTime, nameof(StartTime)))
            {
                NotifyPropertyChanged(nameof(Range));
            }
        }
    }

    public static class AxisConfigurationViewModelFactory
    {
        public static AxisConfigurationViewModel CreateAxisConfigurationViewModel(this AxisConfiguration source, AxisConfiguration axisConfiguration, IInstrumentViewModel instrumentViewModel, IViewModelAttribute parent)
        {
            var configuration = axisConfiguration ?? source;
            if (configuration is DoubleAxisConfiguration doubleAxisConfiguration)
            {
                return new DoubleAxisConfigurationViewModel(doubleAxisConfiguration, instrumentViewModel, parent);
            }

            if (configuration is TimeAxisConfiguration timeAxisConfiguration)
            {
                return new TimeAxisConfigurationViewModel(timeAxisConfiguration, instrumentViewModel, parent);
            }

            throw new ArgumentException("No view model for axis configuration " + configuration.GetType().Name, nameof(axisConfiguration));
        }
    }
}

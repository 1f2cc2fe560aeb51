using System.Collections.Generic;
using System.Linq;
using System.Windows;
using NationalInstruments.Controls;
using NationalInstruments.InstrumentFramework.Axis;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// View model for one sweep graph. An SMU graph plots the measured quantity against the
    /// sourced one (current against voltage when sourcing voltage, and the reverse); an LCR graph
    /// plots one LCR measurement against the swept frequency or DC bias. The axes are taken from
    /// the sweep view model's axis configuration view models, keyed by measurement type.
    /// </summary>
    internal sealed class SweepGraphViewModel : BaseViewModel
    {
        private readonly SweepChannel _sweepChannel;

        /// <summary>
        /// The plotted LCR measurement, or null for the SMU graph.
        /// </summary>
        private readonly MeasurementType? _lcrMeasurementType;

        /// <summary>
        /// Shared with the sweep view model, which replaces its entries as axis configurations
        /// come and go; UpdateAxisConfigurationViewModels reads them again.
        /// </summary>
        private readonly IDictionary<MeasurementType, DoubleAxisConfigurationViewModel> _axisConfigurationViewModels;

        private IReadOnlyList<Point> _sweepData = new List<Point>();

        /// <summary>
        /// Initializes a new instance of the <see cref="SweepGraphViewModel"/> class for an LCR
        /// measurement.
        /// </summary>
        /// <param name="sweepChannel">The swept channel whose data is plotted.</param>
        /// <param name="measurementType">The LCR measurement plotted on the vertical axis.</param>
        /// <param name="axisConfigurationViewModels">The axis configuration view models by measurement type.</param>
        public SweepGraphViewModel(SweepChannel sweepChannel, MeasurementType measurementType, Dictionary<MeasurementType, DoubleAxisConfigurationViewModel> axisConfigurationViewModels)
            : this(sweepChannel, (MeasurementType?)measurementType, axisConfigurationViewModels)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SweepGraphViewModel"/> class for the SMU
        /// sweep.
        /// </summary>
        /// <param name="sweepChannel">The swept channel whose data is plotted.</param>
        /// <param name="axisConfigurationViewModels">The axis configuration view models by measurement type.</param>
        public SweepGraphViewModel(SweepChannel sweepChannel, Dictionary<MeasurementType, DoubleAxisConfigurationViewModel> axisConfigurationViewModels)
            : this(sweepChannel, null, axisConfigurationViewModels)
        {
        }

        private SweepGraphViewModel(SweepChannel sweepChannel, MeasurementType? lcrMeasurementType, IDictionary<MeasurementType, DoubleAxisConfigurationViewModel> axisConfigurationViewModels)
        {
            _sweepChannel = sweepChannel;
            _lcrMeasurementType = lcrMeasurementType;
            _axisConfigurationViewModels = axisConfigurationViewModels;

            if (_sweepChannel != null)
            {
                UpdateAxisConfigurationViewModels(true);
                UpdateSweepData();
            }
        }

        /// <summary>
        /// Gets the placeholder shown while there is nothing to plot. It has no channel and no
        /// data; its axes belong to no instrument and serve only the axis settings.
        /// </summary>
        public static SweepGraphViewModel Empty { get; } = new SweepGraphViewModel(null, null, new Dictionary<MeasurementType, DoubleAxisConfigurationViewModel>())
        {
            HorizontalAxisConfigurationViewModel = new DoubleAxisConfigurationViewModel(new DoubleAxisConfiguration(string.Empty, Constants.SweepModeRangeAdjuster, 0, 10, System.Windows.Controls.Orientation.Horizontal, Units.None, true), null, null),
            VerticalAxisConfigurationViewModel = new DoubleAxisConfigurationViewModel(new DoubleAxisConfiguration(string.Empty, Constants.SweepModeRangeAdjuster, 0, 10, System.Windows.Controls.Orientation.Vertical, Units.None, true), null, null)
        };

        /// <summary>
        /// Gets the measurement plotted on the vertical axis: the LCR measurement, or for the SMU
        /// graph the measured quantity of the channel's operating mode.
        /// </summary>
        public MeasurementType GraphMeasurementType => _lcrMeasurementType ?? (IsVoltageSourced ? MeasurementType.SmuCurrent : MeasurementType.SmuVoltage);

        /// <summary>
        /// Gets the axis configuration of the swept quantity.
        /// </summary>
        public DoubleAxisConfigurationViewModel HorizontalAxisConfigurationViewModel { get; private set; }

        /// <summary>
        /// Gets the axis configuration of the plotted measurement.
        /// </summary>
        public DoubleAxisConfigurationViewModel VerticalAxisConfigurationViewModel { get; private set; }

        /// <summary>
        /// Gets the plotted points, swept value as X and measured value as Y, in acquisition order.
        /// </summary>
        public IReadOnlyList<Point> SweepData
        {
            get => _sweepData;
            private set => SetBoundProperty(ref _sweepData, value, nameof(SweepData));
        }

        private bool IsVoltageSourced => _sweepChannel != null && _sweepChannel.OperatingMode.CurrentValue == OperatingMode.ConstantVoltage;

        /// <summary>
        /// The swept quantity of the channel's operating mode.
        /// </summary>
        private MeasurementType HorizontalMeasurementType
        {
            get
            {
                switch (_sweepChannel.OperatingMode.CurrentValue)
                {
                    case OperatingMode.LcrFrequencySweep:
                        return MeasurementType.LcrStimulusFrequency;
                    case OperatingMode.LcrDcBiasSweep:
                        return MeasurementType.LcrDcBias;
                    case OperatingMode.ConstantVoltage:
                        return MeasurementType.SmuVoltage;
                    default:
                        return MeasurementType.SmuCurrent;
                }
            }
        }

        /// <summary>
        /// Picks the horizontal and vertical axis configurations for the channel's current
        /// operating mode, so a mode change moves the graph to the other quantity's axes.
        /// </summary>
        /// <param name="updateScaleKind">
        /// <see langword="true"/> to also set the horizontal axis to the channel's sweep scale,
        /// as a newly picked axis may still have another scale.
        /// </param>
        public void UpdateAxisConfigurationViewModels(bool updateScaleKind = false)
        {
            if (_sweepChannel == null)
            {
                return;
            }

            _axisConfigurationViewModels.TryGetValue(HorizontalMeasurementType, out var horizontalAxisConfigurationViewModel);
            _axisConfigurationViewModels.TryGetValue(GraphMeasurementType, out var verticalAxisConfigurationViewModel);
            HorizontalAxisConfigurationViewModel = horizontalAxisConfigurationViewModel;
            VerticalAxisConfigurationViewModel = verticalAxisConfigurationViewModel;

            if (updateScaleKind && HorizontalAxisConfigurationViewModel != null)
            {
                var sweepScale = _sweepChannel.SweepScale.CurrentValue;
                HorizontalAxisConfigurationViewModel.AxisScaleKind = sweepScale == ScaleKind.Logarithmic ? RangeScaleKind.LogarithmBase10 : RangeScaleKind.Linear;
                HorizontalAxisConfigurationViewModel.ScaleKind.CurrentValueAsString = sweepScale.ToString();
            }

            NotifyPropertyChanged(nameof(HorizontalAxisConfigurationViewModel));
            NotifyPropertyChanged(nameof(VerticalAxisConfigurationViewModel));
        }

        /// <summary>
        /// Copies the channel's acquired points for this graph into <see cref="SweepData"/>.
        /// </summary>
        public void UpdateSweepData()
        {
            if (_sweepChannel == null)
            {
                return;
            }

            var pointCollection = _lcrMeasurementType.HasValue
                ? _sweepChannel.GetMeasurementConfiguration(_lcrMeasurementType.Value).Samples.CurrentValue
                : _sweepChannel.SmuSweepPointCollection.CurrentValue;
            SweepData = pointCollection.Points.ToList();
        }

        /// <summary>
        /// Removes the plotted points. The channel's data is left as it is.
        /// </summary>
        public void Clear()
        {
            SweepData = new List<Point>();
        }
    }
}

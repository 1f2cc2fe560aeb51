using NationalInstruments.Controls;
using NationalInstruments.InstrumentFramework.Controls;
using NationalInstruments.InstrumentFramework.Converters;
using NationalInstruments.InstrumentFramework.Vps.Resources;
using System;
using System.Collections.Generic;

namespace NationalInstruments.InstrumentFramework.Vps
{
    /// <summary>
    /// Represent useful constants.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Gets the identifier for the instance of <see cref="ChannelSettingsTierTwoWindow"/>.
        /// </summary>
        /// <remarks>
        /// This identifier is used to set and get properties of the instance of <see cref="ChannelSettingsTierTwoWindow"/>.
        /// </remarks>
        public const string ChannelSettingsTierTwoWindowIdentifier = "ChannelSettingsIdentifier";

        /// <summary>
        /// Gets the identifier for the instance of <see cref="HardwareSynchronizationSettingsPopUp"/>.
        /// </summary>
        /// <remarks>
        /// This identifier is used to set and get properties of the instance of <see cref="HardwareSynchronizationSettingsPopUp"/>.
        /// </remarks>
        public const string HardwareSynchronizationSettingsPopUpIdentifier = "HardwareSynchronizationSettingsIdentifier";

        /// <summary>
        /// Internal constant defining that aperture time range is not supported.
        /// </summary>
        public const double ApertureTimeNotSupported = double.NaN;

        /// <summary>
        /// Gets the threshold value for the number of channels in large capture time scenarios.
        /// </summary>
        public const int ChannelLimitForLargeCaptureTime = 3;

        /// <summary>
        /// Gets the threshold value for the number of channels in small capture time scenarios.
        /// </summary>
        public const int ChannelLimitForSmallCaptureTime = 5;

        /// <summary>
        /// The max number of permissible waveform plot sources that can exist at any given time.
        /// </summary>
        public const int MaximumNumberOfWaveformPlotSources = 5;

        /// <summary>
        /// Gets the value of capture time in seconds above which is considered as large capture time.
        /// </summary>
        public const double CaptureTimeThresholdInSeconds = 1;

        /// <summary>
        /// Gets the minimum value for number of measure records to fetch.
        /// </summary>
        public const int MinimumValueForMeasureRecordLength = 10;

        /// <summary>
        /// Gets the dummy value for measurement record length.
        /// </summary>
        public const int DummyValueForMeasureRecordLength = 2;

        /// <summary>
        /// Gets the value of maximum aperture time in waveform acquisition, in seconds.
        /// </summary>
        public const double MaxApertureTimeInWaveformAcquisitionInSeconds = 0.2;

        /// <summary>
        /// The boolean value that specifies true, when the aperture time mode is set to auto or false, when the aperture time mode is set to manual mode.
        /// </summary>
        public const bool AutoApertureTimeMode = true;

        /// <summary>
        /// The maximum permitted value (in seconds) for source delay in debug mode.
        /// </summary>
        public const double MaximumValueForSourceDelayInDebugModeInSeconds = 167.0;

        /// <summary>
        /// Gets the value specified for VPS attribute to seek power line frequency to use in the instrument.
        /// </summary>
        public const string VpsPowerLineFrequency = "VpsPowerLineFrequency";

        /// <summary>
        /// Gets the default capture time value (in seconds).
        /// </summary>
        public const double DefaultValueForCaptureTimeInSeconds = 0.1;

        /// <summary>
        /// The poll interval for fetchdata in source mode and measure mode.
        /// </summary>
        public const double PollIntervalForSourceAndSampleMode = 100.0d;

        /// <summary>
        /// The poll interval for fetch data in sweep mode.
        /// </summary>
        public const double PollIntervalForSweepMode = 40;

        /// <summary>
        /// The maximum number of sweep points allowed for the inner sweep axis with one sweep channel at each ganging configuration.
        /// </summary>
        public const int MaximumNumberOfSweepPointsForInnerChannel = 1000;

        /// <summary>
        /// The maximum number of sweep points allowed for the outer sweep axis with two separate sweep axes otherwise the systems would lock up.
        /// </summary>
        public const int MaximumNumberOfSweepPointsForOuterChannel = 25;

        /// <summary>
        /// The default source delay in seconds for sweep mode.
        /// </summary>
        public const double DefaultSourceDelayForSweepMode = 0.001;

        /// <summary>
        /// Number of digits allowed for input values.
        /// </summary>
        public const int NumberOfDigitsForInputValues = 6;

        /// <summary>
        /// The default double value.
        /// </summary>
        public const double DefaultDoubleValue = 0.0d;

        /// <summary>
        /// The absolute minimum graph time.
        /// </summary>
        public const double AbsoluteMinimumGraphTime = 0.0d;

        /// <summary>
        /// Gets the minimum observed data processing gap for charting graphs.
        /// </summary>
        public static readonly TimeSpan MinimumObservedDataProcessingGapForChartingGraphs = TimeSpan.FromMilliseconds(100.0d);

        /// <summary>
        /// Gets the minimum observed data processing gap for sweep graphs.
        /// </summary>
        public static readonly TimeSpan MinimumObservedDataProcessingGapForSweepGraphs = TimeSpan.FromMilliseconds(40.0d);

        /// <summary>
        /// Gets the max capture time for graph acquisition in seconds.
        /// Max value is set such that it can represent 100 frames of waveform data on the graph.
        /// </summary>
        public const double MaximumWaveformAcquisitionCaptureTimeInSeconds = 2.0d;

        /// <summary>
        /// Gets the minimum capture time for graph acquisition in seconds.
        /// Min value is driver specified minimum aperture time.
        /// </summary>
        public const double MinimumWaveformAcquisitionCaptureTimeInSeconds = 0.0001d;

        /// <summary>
        /// Gets the minimum number of steps in advanced sequence.
        /// </summary>
        public const int MinimumNumberOfStepsInAdvancedSequence = 1;

        /// <summary>
        /// Gets the maximum number of steps in advanced sequence.
        /// </summary>
        public const int MaximumNumberOfStepsInAdvancedSequence = 10000;

        /// <summary>
        /// Number of digits allowed for readback values.
        /// </summary>
        public const int NumberOfDigitsForReadbackValues = 6;
        /// <summary>
        /// Power readbacks use fewer significant digits than other readbacks, which use six.
        /// </summary>
        public const int NumberOfDigitsForPowerReadbackValue = 4;

        /// <summary>
        /// Gets the number of digits allowed for software limit values.
        /// </summary>
        public const int NumberOfDigitsForSoftwareLimitValue = 4;

        /// <summary>
        /// The default readback value.
        /// </summary>
        public const double DefaultReadbackValue = double.NaN;

        /// <summary>
        /// Defines fallback interval for voltage attribute.
        /// </summary>
        public const double VoltageAttributeFallbackInterval = 0.05;

        /// <summary>
        /// Defines fallback interval for amperage attribute.
        /// </summary>
        public const double AmperageAttributeFallbackIntervalPercentage = 0.05;

        /// <summary>
        /// The duration of step with 0 outputs in advanced sequence mode.
        /// </summary>
        public const double SequenceEndStepDuration = 0.001d;

        /// <summary>
        /// Gets the default plot thickness.
        /// </summary>
        public const int DefaultPlotThickness = 3;

        /// <summary>
        /// The max value for buffer multiplier for capture graph.
        /// </summary>
        public const int MaximumValueForBufferMultiplier = 3;

        /// <summary>
        /// The number of sweep Channels.
        /// </summary>
        public const int NumberOfSweepChannels = 2;

        /// <summary>
        /// The minimum number of sweep points needed for Vps.
        /// </summary>
        public const int MinimumNumberOfSweepPoints = 2;

        /// <summary>
        /// The starting plot color offset.
        /// </summary>
        public const int StartingPlotColorOffset = 3;

        /// <summary>
        /// The default <see cref="int"/> value.
        /// </summary>
        public const int DefaultIntValue = 0;

        /// <summary>
        /// The default value for measure record
        /// </summary>
        public const int DefaultValueForMeasureRecord = 1;

        /// <summary>
        /// Number of digits allowed for LCR measurement readback values.
        /// </summary>
        public const int NumberOfDigitsForLcrMeasurementReadbacks = 8;

        /// <summary>
        /// The value marking an invalid sum of step delta times.
        /// </summary>
        public const double InvalidSumOfStepDeltaTime = -1;

        /// <summary>
        /// Gets the string value to indicate that there are not automatically synchronized channels available.
        /// </summary>
        public const string NoChannelsAutoSynchronized = "";

        /// <summary>
        /// Gets the default value for pulse off time, in seconds.
        /// </summary>
        public const double DefaultPulseOffTimeInSeconds = 0.05;

        /// <summary>
        /// Gets the default value for pulse on time, in seconds.
        /// </summary>
        public const double DefaultPulseOnTimeInSeconds = 0.05;

        /// <summary>
        /// A constant that denotes the duration time for the sequence end value in advanced sequence mode, in seconds.
        /// </summary>
        public const double ListDurationForSequenceEndInSeconds = 0.001d;

        /// <summary>
        /// Gets the delimiter for values in string of DeltaTimes, SourceDelays, OutputValues that are exported to Test Stand.
        /// </summary>
        public const string ListValueDelimiterForTestStandExport = ", ";

        /// <summary>
        /// The Waveform acquisition time origin.
        /// </summary>
        /// <remarks>
        /// This is used to enable the visible graph area to include data prior to trigger.
        /// </remarks>
        public const TimeOrigin WaveformAcquisitionTimeOrigin = TimeOrigin.Start;

        /// <summary>
        /// A value for 1x ganging in all code paths where height of channels is not a factor in the code path behavior.
        /// </summary>
        public const GangingConfiguration ChannelGangingAgnostic = GangingConfiguration.X1;

        /// <summary>
        /// The minimum, only valid, conduction threshold voltage.
        /// </summary>
        public const double MinimumConductionVoltageOnThreshold = 0;

        /// <summary>
        /// The range adjuster for graphs in waveform mode.
        /// </summary>
        public static readonly RangeAdjuster WaveformModeRangeAdjuster = RangeAdjuster.FitVisibleLoosely;

        /// <summary>
        /// The range adjuster for graphs in charting mode.
        /// </summary>
        public static readonly RangeAdjuster ChartingModeRangeAdjuster = RangeAdjuster.FitVisibleLoosely;

        /// <summary>
        /// The range adjuster for graphs in sweep mode.
        /// </summary>
        public static readonly RangeAdjuster SweepModeRangeAdjuster = RangeAdjuster.FitExactly;

        /// <summary>
        /// The height of the Waveform Plot Sources toolbar, taken from the height of the Display section header.
        /// </summary>
        public static readonly double WaveformPlotSourcesToolbarHeight = (double)InstrumentPanelsResources.Instance["DisplaySectionHeaderHeight"];

        /// <summary>
        /// The Ordered Hardware Events.
        /// </summary>
        public static readonly IEnumerable<KeyValuePair<Event, string>> OrderedHardwareEvents = new KeyValuePair<Event, string>[]
        {
            new KeyValuePair<Event, string>(Event.SourceTrigger, Strings.SourceTrigger),
            new KeyValuePair<Event, string>(Event.SourceComplete, Strings.SourceCompleteEvent),
            new KeyValuePair<Event, string>(Event.MeasureTrigger, Strings.MeasureTrigger),
            new KeyValuePair<Event, string>(Event.MeasureComplete, Strings.MeasureCompleteEvent),
        };

        /// <summary>
        /// Gets the supported metric prefixes for the amperage.
        /// </summary>
        public static readonly IEnumerable<MetricPrefix> AmperageSupportedMetricPrefixes = new List<MetricPrefix>()
        {
            MetricPrefix.Pico,
            MetricPrefix.Nano,
            MetricPrefix.Micro,
            MetricPrefix.Milli,
            MetricPrefix.None,
        };

        /// <summary>
        /// Gets the supported metric prefixes for the voltage.
        /// </summary>
        public static readonly IEnumerable<MetricPrefix> VoltageSupportedMetricPrefixes = new List<MetricPrefix>()
        {
            MetricPrefix.Nano,
            MetricPrefix.Micro,
            MetricPrefix.Milli,
            MetricPrefix.None,
        };

        /// <summary>
        /// Gets the delimiter placed between channels in the synchronized channels tool tip.
        /// </summary>
        public static readonly string DelimiterForSynchronizedChannelsToolTip = Environment.NewLine;

        /// <summary>
        /// Gets the supported metric prefixes for the seconds.
        /// </summary>
        public static readonly IEnumerable<MetricPrefix> SecondsSupportedMetricPrefixes = new List<MetricPrefix>()
        {
            MetricPrefix.Micro,
            MetricPrefix.Milli,
            MetricPrefix.None,
        };

        /// <summary>
        /// Gets the supported metric prefixes for the hertz.
        /// </summary>
        public static readonly IEnumerable<MetricPrefix> HertzSupportedMetricPrefixes = new List<MetricPrefix>()
        {
            MetricPrefix.None,
            MetricPrefix.Kilo,
            MetricPrefix.Mega,
        };

        /// <summary>
        /// Gets the supported metric prefixes for the ohms.
        /// </summary>
        public static readonly IEnumerable<MetricPrefix> OhmsSupportedMetricPrefixes = new List<MetricPrefix>()
        {
            MetricPrefix.None,
            MetricPrefix.Milli,
            MetricPrefix.Kilo,
            MetricPrefix.Mega,
            MetricPrefix.Giga,
        };

        /// <summary>
        /// Gets the supported metric prefixes for the henry.
        /// </summary>
        public static readonly IEnumerable<MetricPrefix> HenrySupportedMetricPrefixes = new List<MetricPrefix>()
        {
            MetricPrefix.Nano,
            MetricPrefix.Micro,
            MetricPrefix.Milli,
            MetricPrefix.None,
            MetricPrefix.Kilo,
        };

        /// <summary>
        /// Gets the supported metric prefixes for the farad.
        /// </summary>
        public static readonly IEnumerable<MetricPrefix> FaradSupportedMetricPrefixes = new List<MetricPrefix>()
        {
            MetricPrefix.Pico,
            MetricPrefix.Nano,
            MetricPrefix.Micro,
            MetricPrefix.Milli,
            MetricPrefix.None,
            MetricPrefix.Kilo,
        };

        /// <summary>
        /// The value formatter for amperage values.
        /// </summary>
        public static readonly DoubleValueFormatter DoubleValueFormatterForAmperage = NumericValueFormatterFactory.CreateSignificantDigitsDoubleValueFormatter(
            UnitsFactory.CreateMetricUnits(MetricPrefix.Milli, NationalInstruments.InstrumentFramework.Converters.Units.Ampere),
            NumberOfDigitsForInputValues,
            MetricValueFormat.NotAsciiMetric);

        /// <summary>
        /// The value formatter for amperage RMS values.
        /// </summary>
        public static readonly DoubleValueFormatter DoubleValueFormatterForAmperageRms = NumericValueFormatterFactory.CreateSignificantDigitsDoubleValueFormatter(
            UnitsFactory.CreateMetricUnits(MetricPrefix.Milli, Units.AmpereRms),
            NumberOfDigitsForInputValues,
            MetricValueFormat.NotAsciiMetric);

        /// <summary>
        /// The value formatter for voltage values.
        /// </summary>
        public static readonly DoubleValueFormatter DoubleValueFormatterForVoltage = NumericValueFormatterFactory.CreateSignificantDigitsDoubleValueFormatter(
            UnitsFactory.CreateMetricUnits(NationalInstruments.InstrumentFramework.Converters.Units.Volt),
            NumberOfDigitsForInputValues,
            MetricValueFormat.NotAsciiMetric);

        /// <summary>
        /// The value formatter for voltage RMS values.
        /// </summary>
        public static readonly DoubleValueFormatter DoubleValueFormatterForVoltageRms = NumericValueFormatterFactory.CreateSignificantDigitsDoubleValueFormatter(
            UnitsFactory.CreateMetricUnits(Units.VoltRms),
            NumberOfDigitsForInputValues,
            MetricValueFormat.NotAsciiMetric);

        /// <summary>
        /// The value formatter for seconds values.
        /// </summary>
        public static readonly DoubleValueFormatter DoubleValueFormatterForSeconds = NumericValueFormatterFactory.CreateSignificantDigitsDoubleValueFormatter(
            UnitsFactory.CreateMetricUnits(NationalInstruments.InstrumentFramework.Converters.Units.Second, SecondsSupportedMetricPrefixes),
            NumberOfDigitsForInputValues,
            MetricValueFormat.NotAsciiMetric);

        /// <summary>
        /// The value formatter for software limit values for voltage.
        /// </summary>
        public static readonly DoubleValueFormatter DoubleValueFormatterForVoltageSoftwareLimits = NumericValueFormatterFactory.CreateSignificantDigitsDoubleValueFormatter(
            UnitsFactory.CreateMetricUnits(NationalInstruments.InstrumentFramework.Converters.Units.Volt),
            NumberOfDigitsForSoftwareLimitValue,
            true,
            MetricValueFormat.NotAsciiMetric);

        /// <summary>
        /// The value formatter for software limit values for amperage.
        /// </summary>
        public static readonly DoubleValueFormatter DoubleValueFormatterForAmperageSoftwareLimits = NumericValueFormatterFactory.CreateSignificantDigitsDoubleValueFormatter(
            UnitsFactory.CreateMetricUnits(NationalInstruments.InstrumentFramework.Converters.Units.Ampere),
            NumberOfDigitsForSoftwareLimitValue,
            true,
            MetricValueFormat.NotAsciiMetric);

        /// <summary>
        /// The value formatter for frequency values.
        /// </summary>
        public static readonly DoubleValueFormatter DoubleValueFormatterForFrequency = NumericValueFormatterFactory.CreateSignificantDigitsDoubleValueFormatter(
            UnitsFactory.CreateMetricUnits(Units.Hertz, HertzSupportedMetricPrefixes),
            NumberOfDigitsForReadbackValues,
            true,
            MetricValueFormat.NotAsciiMetric);

        /// <summary>
        /// The value formatter for impedance values.
        /// </summary>
        public static readonly DoubleValueFormatter DoubleValueFormatterForImpedance = NumericValueFormatterFactory.CreateSignificantDigitsDoubleValueFormatter(
            UnitsFactory.CreateMetricUnits(Units.Ohms, OhmsSupportedMetricPrefixes),
            NumberOfDigitsForReadbackValues,
            true,
            MetricValueFormat.NotAsciiMetric);

        /// <summary>
        /// The value formatter for resistance values.
        /// </summary>
        public static readonly DoubleValueFormatter DoubleValueFormatterForResistance = NumericValueFormatterFactory.CreateSignificantDigitsDoubleValueFormatter(
            UnitsFactory.CreateMetricUnits(Units.Ohms, OhmsSupportedMetricPrefixes),
            NumberOfDigitsForReadbackValues,
            true,
            MetricValueFormat.NotAsciiMetric);

        /// <summary>
        /// The value formatter for reactance values.
        /// </summary>
        public static readonly DoubleValueFormatter DoubleValueFormatterForReactance = NumericValueFormatterFactory.CreateSignificantDigitsDoubleValueFormatter(
            UnitsFactory.CreateMetricUnits(Units.Ohms, OhmsSupportedMetricPrefixes),
            NumberOfDigitsForReadbackValues,
            true,
            MetricValueFormat.NotAsciiMetric);

        /// <summary>
        /// The value formatter for the capacitance values.
        /// </summary>
        public static readonly DoubleValueFormatter DoubleValueFormatterForCapacitance = NumericValueFormatterFactory.CreateSignificantDigitsDoubleValueFormatter(
            UnitsFactory.CreateMetricUnits(Units.Farad, FaradSupportedMetricPrefixes),
            NumberOfDigitsForReadbackValues,
            true,
            MetricValueFormat.NotAsciiMetric);

        /// <summary>
        /// The value formatter for inductance values.
        /// </summary>
        public static readonly DoubleValueFormatter DoubleValueFormatterForInductance = NumericValueFormatterFactory.CreateSignificantDigitsDoubleValueFormatter(
            UnitsFactory.CreateMetricUnits(Units.Henry, HenrySupportedMetricPrefixes),
            NumberOfDigitsForReadbackValues,
            true,
            MetricValueFormat.NotAsciiMetric);

        /// <summary>
        /// The number of major divisions on the time axis of the waveform acquisition graph.
        /// </summary>
        public static readonly int WaveformAcquisitionGraphTimeAxisMajorDivisions = 10;

        /// <summary>
        /// The mode for setting the axis' divisions so that there are WaveformAcquisitionGraphTimeAxisMajorDivisions+1 division lines drawn.
        /// See <see cref="RangeDivisionsMode.CreateCountMode(int, bool)"/> for details.
        /// </summary>
        public static readonly RangeDivisionsMode WaveformAcquisitionGraphTimeAxisMajorDivisionsMode = RangeDivisionsMode.CreateCountMode(WaveformAcquisitionGraphTimeAxisMajorDivisions + 1);
    }
}

/*
 * Builds the axis descriptions used by the panel's charts: voltage and current axes, either as
 * configurations or as specifications with an identifier, plus a time axis for waveforms. It also
 * computes the point count a chart of a given length holds. The public voltage and current methods
 * fix the label, units and metric prefixes and pass them to two private factories, both of which
 * set a linear scale. The time axis is built with a different constructor and adjusted after
 * construction.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using NationalInstruments.Controls;
using NationalInstruments.InstrumentFramework.Axis;
using NationalInstruments.InstrumentFramework.Converters;
using NationalInstruments.InstrumentFramework.Vps.Resources;
using static NationalInstruments.InstrumentFramework.Vps.Constants;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal static class AxisUtilities
    {
        /// <summary>
        /// Passed to the time axis constructor as one of its numeric arguments.
        /// </summary>
        private const double PollIntervalInSeconds = .1;
        /// <summary>
        /// Points per second of chart length. Numerically this is 1 / PollIntervalInSeconds, but
        /// neither constant is derived from the other, so changing one leaves the other as it is.
        /// </summary>
        private const double SamplingMultiplier = 10;

        /// <summary>
        /// Rounds up, so a fractional count still gets a slot: 2.5 s gives 25, 2.53 s gives
        /// ceil(25.3) = 26, and 0 gives 0. A negative length is not rejected; -1 s gives -10.
        /// </summary>
        public static int GetMaximumChartBufferSize(double chartLengthInSeconds)
        {
            // This is the number of data points that can fit in the chart at any given time
            return (int)(System.Math.Ceiling(chartLengthInSeconds * SamplingMultiplier));
        }

        /// <summary>
        /// Label, Volts and VoltageSupportedMetricPrefixes are fixed here; the caller picks only
        /// the index, orientation and range adjuster.
        /// </summary>
        public static DoubleAxisConfiguration CreateVoltageAxisConfiguration(int index,
                                                                             Orientation orientation,
                                                                             RangeAdjuster rangeAdjuster)
        {
            return CreateDoubleAxisConfiguration(index,
                                                 Strings.VoltageAxisLabel,
                                                 Units.Volts,
                                                 VoltageSupportedMetricPrefixes,
                                                 orientation,
                                                 rangeAdjuster);
        }

        /// <summary>
        /// Same as the voltage version, but with the current label, Amperes and
        /// AmperageSupportedMetricPrefixes.
        /// </summary>
        public static DoubleAxisConfiguration CreateAmperageAxisConfiguration(int index,
                                                                              Orientation orientation,
                                                                              RangeAdjuster rangeAdjuster)
        {
            return CreateDoubleAxisConfiguration(index,
                                                 Strings.CurrentAxisLabel,
                                                 Units.Amperes,
                                                 AmperageSupportedMetricPrefixes,
                                                 orientation,
                                                 rangeAdjuster);
        }

        /// <summary>
        /// The identifier is identifierPrefix followed by the voltage label, so charts given
        /// different prefixes get different identifiers while showing the same label.
        /// </summary>
        public static DoubleAxisSpecification CreateVoltageAxisSpecification(int index,
                                                                             string identifierPrefix,
                                                                             Orientation orientation,
                                                                             RangeAdjuster rangeAdjuster)
        {
            return CreateDoubleAxisSpecification(index,
                                                 Strings.VoltageAxisLabel,
                                                 identifierPrefix + Strings.VoltageAxisLabel,
                                                 Units.Volts,
                                                 VoltageSupportedMetricPrefixes,
                                                 orientation,
                                                 rangeAdjuster);
        }

        /// <summary>
        /// Builds the identifier the same way as the voltage specification, but from the current
        /// label.
        /// </summary>
        public static DoubleAxisSpecification CreateAmperageAxisSpecification(int index,
                                                                              string identifierPrefix,
                                                                              Orientation orientation,
                                                                              RangeAdjuster rangeAdjuster)
        {
            return CreateDoubleAxisSpecification(index,
                                                 Strings.CurrentAxisLabel,
                                                 identifierPrefix + Strings.CurrentAxisLabel,
                                                 Units.Amperes,
                                                 AmperageSupportedMetricPrefixes,
                                                 orientation,
                                                 rangeAdjuster);
        }

        /// <summary>
        /// This axis is not routed through CreateDoubleAxisConfiguration, so it does not receive
        /// the linear scale argument that factory passes.
        /// </summary>
        public static DoubleAxisConfiguration CreateWaveformTimeAxisConfiguration(int index)
        {
            string label = Strings.TimeAxisLabel;
            // Limits the minimum and maximum fields to seconds, milliseconds and microseconds.
            List<MetricPrefix> supportedMetricPrefixes = new List<MetricPrefix>
            {
                MetricPrefix.None,
                MetricPrefix.Milli,
                MetricPrefix.Micro
            };
            
            // This constructor takes no index and starts the axis with Units.None. The values 0
            // and PollIntervalInSeconds are passed positionally.
            DoubleAxisConfiguration timeAxisConfiguration = new DoubleAxisConfiguration(
                label,
                RangeAdjuster.None,
                0,
                PollIntervalInSeconds,
                Orientation.Horizontal,
                Units.None,
                false);

            // The index and label are written onto the new axis's attributes after construction,
            // because the constructor above has no index parameter.
            timeAxisConfiguration.ConfigurationIndex.CurrentValue = index;
            timeAxisConfiguration.Label.CurrentValue = label;
            // Units become Time only after construction, with AxisConfiguration.NoopUnitConverter
            // passed. The prefix restriction is applied after that.
            timeAxisConfiguration.UpdateToNewUnits(Units.Time, AxisConfiguration.NoopUnitConverter);
            timeAxisConfiguration.UpdateSupportedMetricPrefixForMinimumAndMaximum(supportedMetricPrefixes);
            return timeAxisConfiguration;
        }
        
        /// <summary>
        /// The specification constructor takes rangeAdjuster before orientation, the reverse of the
        /// configuration constructor. The two parameters have different types, so a swap would not
        /// compile.
        /// </summary>
        private static DoubleAxisSpecification CreateDoubleAxisSpecification(int index,
                                                                             string label,
                                                                             string identifier,
                                                                             Units units,
                                                                             IEnumerable<MetricPrefix> metricPrefixes,
                                                                             Orientation orientation,
                                                                             RangeAdjuster rangeAdjuster)
        {
            return new DoubleAxisSpecification(index,
                                               label,
                                               identifier,
                                               units,
                                               metricPrefixes,
                                               rangeAdjuster,
                                               orientation,
                                               ScaleKind.LinearScale);
        }

        /// <summary>
        /// Passes label into two string parameters, because configurations, unlike specifications,
        /// get no separate prefixed identifier.
        /// </summary>
        private static DoubleAxisConfiguration CreateDoubleAxisConfiguration(int index,
                                                                             string label,
                                                                             Units units,
                                                                             IEnumerable<MetricPrefix> metricPrefixes,
                                                                             Orientation orientation,
                                                                             RangeAdjuster rangeAdjuster)
        {
            return new DoubleAxisConfiguration(index,
                                               label,
                                               label,
                                               units,
                                               metricPrefixes,
                                               orientation,
                                               rangeAdjuster,
                                               ScaleKind.LinearScale);
        }
    }
}

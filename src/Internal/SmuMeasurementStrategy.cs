using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.InstrumentFramework.Vps.Resources;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Measurement strategy for a source-measure unit channel. It owns the voltage and current
    /// measurement configurations and the compliance chart, and it writes readbacks and chart
    /// points from each SmuMeasurement.
    /// </summary>
    internal sealed class SmuMeasurementStrategy : IMeasurementStrategy, IConfigurationExchange
    {
        private readonly SourceAndSampleChannel _sourceAndSampleChannel;
        private IEnumerable<SourceAndSampleMeasurementConfiguration> _smuMeasurements;

        public SmuMeasurementStrategy(SourceAndSampleChannel sourceAndSampleChannel)
        {
            _sourceAndSampleChannel = sourceAndSampleChannel;

            VoltageMeasurementConfiguration = MeasurementConfigurationFactory.CreateSourceAndSampleMeasurementConfiguration(
                MeasurementType.SmuVoltage,
                DoubleFormattingMode.Autoscale,
                enabled: true);

            AmperageMeasurementConfiguration = MeasurementConfigurationFactory.CreateSourceAndSampleMeasurementConfiguration(
                MeasurementType.SmuCurrent,
                DoubleFormattingMode.Autoscale,
                enabled: true);

            // The chart buffer size is derived once here. Later resizing goes through
            // UpdateMeasurementSizes, not this value.
            int chartBufferSize = AxisUtilities.GetMaximumChartBufferSize(20d);
            var complianceMeasurements = AttributeFactory.CreateChartCollectionAttribute<PrecisionDateTime, bool>(
                AttributeAccessBehavior.AlwaysReadOnly,
                UpdateBehavior.OverrideAlways,
                new HelpSource("Vps.SourceAndSampleChannel.ComplianceMeasurements"),
                new NationalInstruments.Controls.ChartCollection<PrecisionDateTime, bool>(chartBufferSize));
            // The compliance chart holds one boolean per timestamp. It is appended in step with
            // the voltage and current charts so all three stay aligned by index.
            Compliance = new ComplianceConfiguration(Strings.Compliance, complianceMeasurements);
        }

        private SourceAndSampleMeasurementConfiguration VoltageMeasurementConfiguration { get; }

        private SourceAndSampleMeasurementConfiguration AmperageMeasurementConfiguration { get; }

        private ComplianceConfiguration Compliance { get; }

        /// <summary>
        /// Built lazily on first read and then cached, so every caller gets the same list instance.
        /// The order is always voltage, then current.
        /// </summary>
        public IEnumerable<SourceAndSampleMeasurementConfiguration> Measurements
        {
            get
            {
                var smuMeasurements = _smuMeasurements;
                if (smuMeasurements is null)
                {
                    _smuMeasurements = smuMeasurements = new List<SourceAndSampleMeasurementConfiguration>()
                    {
                        VoltageMeasurementConfiguration,
                        AmperageMeasurementConfiguration
                    };
                }
                return smuMeasurements;
            }
        }

        /// <summary>
        /// Expects an SmuMeasurement. Any other IMeasurement makes the cast yield null, and the
        /// first member access then throws.
        /// </summary>
        public void UpdateReadbackValues(IMeasurement measurement, bool isReadbackValueObsolete)
        {
            var smuSourceModelMeasurement = measurement as SmuMeasurement;
            _sourceAndSampleChannel.MeasurementReadbacks.GetReadback(
                MeasurementType.SmuVoltage).CurrentValue = smuSourceModelMeasurement.Voltage;
            _sourceAndSampleChannel.MeasurementReadbacks.GetReadback(
                MeasurementType.SmuCurrent).CurrentValue = smuSourceModelMeasurement.Amperage;

            // Power is derived as voltage times current. For example, 2 V at 0.5 A gives 1 W, and
            // a negative current gives negative power.
            _sourceAndSampleChannel.PowerMeasurementValue.CurrentValue =
                smuSourceModelMeasurement.Voltage * smuSourceModelMeasurement.Amperage;

            // we set CurrentValue = Measurement.InCompliance && OutputEnabled.
            // We do this because DAQmx allows you to call fetch without calling initiate. You do not need to start the task to retrieve the measured value.
            // However, the data may be stale if you fetch measurements from a task that has been aborted or stopped. In this case,
            // even though the SMU output may physically be disabled, the module's Measurement.InCompliance == true.
            // This property is set by RR to simply mirror the output of proxyPXIe_Fetch_SMU_InCompliance, so do not trust that it is reflecting the physical condition of the channel.
            // Note that the module works just fine when initialized in a disabled (tasks stopped) state. The filter is necessary for use cases like the following:
            // Init, then SetMode, then Enable, then Fetch -> This returns stale measurements. Measurement.InCompliance will be true, even though the channel not enabled (resulting in (0,0) voltage/current measurements).
            // When running in a slightly different manner, for example Init, then SetMode, then Enable, then Abort -> This returns valid Measurement.InCompliance == false, since it's read from the instrument.
            _sourceAndSampleChannel.InCompliance.CurrentValue = smuSourceModelMeasurement.InCompliance && _sourceAndSampleChannel.OutputEnabled.CurrentValue;

            // The timestamp and the obsolete flag are written after the values, so a listener on
            // either one sees readbacks that already match this measurement.
            _sourceAndSampleChannel.Timestamp.CurrentValue = smuSourceModelMeasurement.TimeStamp;

            _sourceAndSampleChannel.IsReadbackValueObsolete.CurrentValue = isReadbackValueObsolete;
        }

        /// <summary>
        /// Appends exactly one point per chart for every call, so the three charts keep equal
        /// lengths. An obsolete reading still adds a point, as NaN or false, which leaves a gap in
        /// the plot and does not repeat stale data.
        /// </summary>
        public void UpdateMeasurementValues(IMeasurement measurement, bool isReadbackValueObsolete)
        {
            var smuSourceModelMeasurement = measurement as SmuMeasurement;
            if (isReadbackValueObsolete)
            {
                VoltageMeasurementConfiguration.ChartCollection.Append(smuSourceModelMeasurement.TimeStamp, double.NaN);
                AmperageMeasurementConfiguration.ChartCollection.Append(smuSourceModelMeasurement.TimeStamp, double.NaN);
                Compliance.ChartCollectionAttribute.Append(smuSourceModelMeasurement.TimeStamp, false);
            }
            else
            {
                VoltageMeasurementConfiguration.ChartCollection.Append(smuSourceModelMeasurement.TimeStamp, smuSourceModelMeasurement.Voltage);
                AmperageMeasurementConfiguration.ChartCollection.Append(smuSourceModelMeasurement.TimeStamp, smuSourceModelMeasurement.Amperage);
                // Uses the filtered InCompliance readback, not the raw measurement flag. This
                // relies on UpdateReadbackValues having run first for the same measurement.
                Compliance.ChartCollectionAttribute.Append(smuSourceModelMeasurement.TimeStamp, _sourceAndSampleChannel.InCompliance.CurrentValue);
            }
        }

        /// <summary>
        /// Resizes all three charts together so their capacities, and so their aligned history,
        /// stay the same.
        /// </summary>
        public void UpdateMeasurementSizes(int newSize)
        {
            VoltageMeasurementConfiguration.ChartCollection.UpdateCapacity(newSize);
            AmperageMeasurementConfiguration.ChartCollection.UpdateCapacity(newSize);
            Compliance.ChartCollectionAttribute.UpdateCapacity(newSize);
        }

        public void ClearMeasurements()
        {
            VoltageMeasurementConfiguration.ChartCollection.Clear();
            AmperageMeasurementConfiguration.ChartCollection.Clear();
            Compliance.ChartCollectionAttribute.Clear();
        }

        /// <summary>
        /// Returns false when the timestamp is at or before the last plotted voltage point. A
        /// caller can use this to reject out-of-order or duplicate samples. The voltage chart alone
        /// stands in for all three, since they are appended together.
        /// </summary>
        public bool IsTimeStampMonotonic(PrecisionDateTime timeStamp)
        {
            if (VoltageMeasurementConfiguration.ChartCollection.CurrentValue.Any() &&
                VoltageMeasurementConfiguration.ChartCollection.CurrentValue.Count > 1 && // chart collection appends a dummy point so count will always be 1 prior to first acquisition
                VoltageMeasurementConfiguration.ChartCollection.CurrentValue.Last().Index >= timeStamp)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Update statistics attributes with provided values
        /// </summary>
        public void UpdateStatistics(IDriverOperations driverOperations)
        {
            // Statistics read the readback values rather than the measurement, so
            // UpdateReadbackValues must have run before this call.
            VoltageMeasurementConfiguration.Statistics.UpdateWithValue(
                _sourceAndSampleChannel.MeasurementReadbacks.GetReadback(MeasurementType.SmuVoltage).CurrentValue);
            AmperageMeasurementConfiguration.Statistics.UpdateWithValue(
                _sourceAndSampleChannel.MeasurementReadbacks.GetReadback(MeasurementType.SmuCurrent).CurrentValue);

            var channel = _sourceAndSampleChannel.Source.CurrentValue;
            // Range queries go to the driver only when autorange is supported and the channel
            // reports itself enabled. Otherwise the last known ranges are left untouched.
            if (_sourceAndSampleChannel.SupportsSmuMeasurementAutorange &&
                driverOperations.QueryChannelEnabled(channel))
            {
                var voltageAttribute = _sourceAndSampleChannel.ActualVoltageRangeForLastFetch;
                var amperageAttribute = _sourceAndSampleChannel.ActualAmperageRangeForLastFetch;

                var actualLastFetchVoltageRange = driverOperations.QueryActualVoltageRangeForLastFetch(channel);
                // The attribute is marked available before the value is assigned, so it is never
                // shown available without a current value and never holds a value while hidden.
                if (!voltageAttribute.Available)
                {
                    voltageAttribute.MarkAvailable();
                }
                _sourceAndSampleChannel.ActualVoltageRangeForLastFetch.CurrentValue = actualLastFetchVoltageRange;

                var actualLastFetchAmperageRange = driverOperations.QueryActualAmperageRangeForLastFetch(channel);
                if (!amperageAttribute.Available)
                {
                    amperageAttribute.MarkAvailable();
                }
                _sourceAndSampleChannel.ActualAmperageRangeForLastFetch.CurrentValue = actualLastFetchAmperageRange;
            }
        }

        public void ResetStatistics()
        {
            VoltageMeasurementConfiguration.Statistics.ResetStatistics();
            AmperageMeasurementConfiguration.Statistics.ResetStatistics();

            // NaN plus not-available clears the last-fetch ranges until the next enabled fetch
            // fills them again in UpdateStatistics.
            if (_sourceAndSampleChannel.SupportsSmuMeasurementAutorange)
            {
                _sourceAndSampleChannel.ActualVoltageRangeForLastFetch.CurrentValue = double.NaN;
                _sourceAndSampleChannel.ActualVoltageRangeForLastFetch.MarkNotAvailable();

                _sourceAndSampleChannel.ActualAmperageRangeForLastFetch.CurrentValue = double.NaN;
                _sourceAndSampleChannel.ActualAmperageRangeForLastFetch.MarkNotAvailable();
            }
        }

        #region IConfigurationExchange Members

        /// <summary>
        /// Export and import both walk Measurements in its fixed order. Each entry is keyed by its
        /// own LexiconKey, so the order does not affect matching.
        /// </summary>
        public void ExchangeConfiguration(IConfigurationLexicon lexicon, Newtonsoft.Json.Linq.JContainer container, bool export)
        {
            foreach (var measurement in Measurements)
            {
                lexicon.ExchangeConfiguration(container, measurement.LexiconKey, measurement, export);
            }
        }

        #endregion

        /// <summary>
        /// The compliance chart is listed first, followed by the synchronized attributes of each
        /// measurement.
        /// </summary>
        public IEnumerable<IAttribute> CollectSynchronizedAttributes()
        {
            var attributes = new List<IAttribute>
            {
                Compliance.ChartCollectionAttribute
            };
            attributes.AddRange(VoltageMeasurementConfiguration.CollectSynchronizedMeasurementAttributes());
            attributes.AddRange(AmperageMeasurementConfiguration.CollectSynchronizedMeasurementAttributes());
            return attributes;
        }

        /// <summary>
        /// Every SMU measurement counts as enabled, so this is the same cached list as
        /// Measurements.
        /// </summary>
        public IEnumerable<SourceAndSampleMeasurementConfiguration> EnabledMeasurements => Measurements;

        public IEnumerable<ComplianceConfiguration> ComplianceConfigurations => EnumerableHelper.ToEnumerable(Compliance);
    }
}

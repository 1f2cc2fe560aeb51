/*
 * Presents the pulse-voltage and pulse-current strategies as one ISmuOperatingModeStrategy. Most
 * calls are forwarded to the inner strategy that matches the channel's current operating mode.
 * This class owns the pulse on and off time attributes that both modes share, and it adds pulse
 * timing, autorange and LCR cable-length handling around the forwarded calls. Updates push the
 * active mode's settings before timing. Queries read the mode from the driver and defer attribute
 * writes into a batched setter. Configuration exchange and synchronized-attribute collection cover
 * both inner strategies whatever the active mode.
 */
using Newtonsoft.Json.Linq;
using NationalInstruments.InstrumentFramework.Vps.Resources;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.InstrumentFramework.Vps.Internal;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal sealed class CompositePulsingStrategy : ISmuOperatingModeStrategy
    {
        /// <summary>
        /// Holds only PulseVoltage and PulseCurrent, so a lookup with any other mode throws
        /// KeyNotFoundException.
        /// </summary>
        public IReadOnlyDictionary<OperatingMode, ISmuOperatingModeStrategy> StrategyForOperatingMode { get; }

        /// <summary>
        /// One full pulse period, for example 0.001 on plus 0.004 off gives a minimum capture time
        /// of 0.005.
        /// </summary>
        public double MinimumCaptureTime => PulseOnTime.CurrentValue + PulseOffTime.CurrentValue;

        /// <summary>
        /// Set to double.MaxValue, so this strategy puts no upper bound on the threshold.
        /// </summary>
        public double MaximumConductionVoltageOnThreshold { get; } = double.MaxValue;

        public IDoubleAttribute PulseOnTime { get; }

        public IDoubleAttribute PulseOffTime { get; }

        public bool IsWaveformPreviewAvailableInDebugControlMode => true;

        public bool UsesAdvancedSequences => false;

        /// <summary>
        /// Evaluated on every access, so changing the channel's OperatingMode redirects later calls
        /// without rebuilding anything.
        /// </summary>
        private ISmuOperatingModeStrategy ActivePulseOperatingModeStrategy => StrategyForOperatingMode[_sourceAndSampleChannel.OperatingMode.CurrentValue];

        private readonly SourceAndSampleChannel _sourceAndSampleChannel;

        public CompositePulsingStrategy(SourceAndSampleChannel sourceAndSampleChannel)
        {
            _sourceAndSampleChannel = sourceAndSampleChannel;
            SourceIdentificationInformation sourceIdInfo = sourceAndSampleChannel.SourceIdInfo;
            IDeviceCapabilities deviceCapabilities = sourceAndSampleChannel.DeviceCapabilities;
            // Each inner strategy receives this instance before PulseOnTime and PulseOffTime are
            // assigned, so those properties are still null while the inner constructors run.
            StrategyForOperatingMode = new Dictionary<OperatingMode, ISmuOperatingModeStrategy>
            {
                {OperatingMode.PulseVoltage, new PulseVoltageStrategy(sourceAndSampleChannel, this)},
                { OperatingMode.PulseCurrent, new PulseCurrentStrategy(sourceAndSampleChannel, this) }
            };
            PulseOnTime = DriverAttributeFactory.CreatePulseOnTimeAttribute(sourceIdInfo, deviceCapabilities, UpdateBehavior.ReconfigureSession);
            PulseOffTime = DriverAttributeFactory.CreatePulseOffTimeAttribute(sourceIdInfo, deviceCapabilities, UpdateBehavior.ReconfigureSession);
        }

        public void UpdateConfiguration(IDriverOperations driverOperations, IUpdateInformation updateInformation)
        {
            string resource = _sourceAndSampleChannel.SourceIdInfo.Source;
            // The active mode's settings are written first, then autorange, pulse timing and cable
            // length.
            ActivePulseOperatingModeStrategy.UpdateConfiguration(driverOperations, updateInformation);

            if (_sourceAndSampleChannel.SupportsSmuMeasurementAutorange)
            {
                // Measurement autorange is switched off in pulsing mode whenever the channel
                // supports it.
                driverOperations.ConfigureSmuMeasurementAutorange(resource, false);
            }

            // The third timing argument is always 0, and the matching value is discarded when
            // querying.
            driverOperations.ConfigurePulseTimingParameters(resource, PulseOnTime.CurrentValue, PulseOffTime.CurrentValue, 0);

            if (_sourceAndSampleChannel.SupportsLcrOperatingMode)
            {
                driverOperations.ConfigureLcrCableLength(resource, _sourceAndSampleChannel.LcrConfiguration.LcrCompensation.CableType.CurrentValue);
            }
        }

        public void QueryConfiguration(IDriverOperations driverOperations, BatchedAttributeSetter batchedAttributeSetter)
        {
            string resource = _sourceAndSampleChannel.SourceIdInfo.Source;
            // Uses the operating mode reported by the driver rather than the channel's attribute,
            // so the read-back follows the hardware even if the two differ.
            ISmuOperatingModeStrategy strategy = StrategyForOperatingMode[driverOperations.QueryOperatingMode(resource)];
            strategy.QueryConfiguration(driverOperations, batchedAttributeSetter);
            driverOperations.QueryPulseTimingParameters(resource, out double pulseOnTime, out double pulseOffTime, out _);

            // Stays ZeroMeters when LCR is unsupported, and in that case it is never applied
            // because the queued action checks the same flag.
            CableLength cableLength = CableLength.ZeroMeters;
            if (_sourceAndSampleChannel.SupportsLcrOperatingMode)
            {
                driverOperations.QueryLcrCableLength(resource, out cableLength);
            }

            // Driver reads happen immediately, but attribute writes are queued as one action on
            // the batch. Both values are set before either interval is updated.
            batchedAttributeSetter.AddAction(() =>
                                             {
                                                 PulseOnTime.CurrentValue = pulseOnTime;
                                                 PulseOffTime.CurrentValue = pulseOffTime;
                                                 PulseOnTime.UpdateIntervalBasedOnCurrentValue();
                                                 PulseOffTime.UpdateIntervalBasedOnCurrentValue();
                                                 if (_sourceAndSampleChannel.SupportsLcrOperatingMode)
                                                 {
                                                     _sourceAndSampleChannel.LcrConfiguration.LcrCompensation.CableType.CurrentValue = cableLength;
                                                 }
                                             }, true);
        }

        public void EndUpdateConfiguration(IDriverOperations driverOperations)
        {
            // Nothing to do
        }

        public void UpdateSetPointsBasedOnRange(ISourceCapabilities sourceCapabilities)
        {
            ActivePulseOperatingModeStrategy.UpdateSetPointsBasedOnRange(sourceCapabilities);
        }

        /// <summary>
        /// Asks only the active mode's strategy, so the result changes when the operating mode
        /// switches.
        /// </summary>
        public IEnumerable<IAttribute> GetAttributesCausingLayoutChange()
        {
            return ActivePulseOperatingModeStrategy.GetAttributesCausingLayoutChange();
        }

        public void UpdateMeasurementAttributesFormatting()
        {
            ActivePulseOperatingModeStrategy.UpdateMeasurementAttributesFormatting();
        }

        public IEnumerable<IAttribute> CollectSynchronizedChannelAttributes()
        {
            // Gathers attributes from both inner strategies, not just the active one, so the
            // inactive mode's settings stay synchronized too. The shared pulse timing attributes
            // are appended once at the end.
            return StrategyForOperatingMode
                   .SelectMany(strategy => strategy.Value.CollectSynchronizedChannelAttributes())
                   .Concat(new List<IAttribute>
                           {
                               PulseOnTime,
                               PulseOffTime
                           });
        }

        public IEnumerable<IAttributeDisplayInformation> CollectAttributesForTestStandExport(string source)
        {
            // Exports only the active mode's attributes, followed by the formatted on and off
            // times labelled for the given source.
            return ActivePulseOperatingModeStrategy.CollectAttributesForTestStandExport(source)
                                                   .Concat(new IAttributeDisplayInformation[]
                                                           {
                                                               AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(PulseOnTime.FormattedValueWithUnits, Strings.PulseOnTime, source),
                                                               AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(PulseOffTime.FormattedValueWithUnits, Strings.PulseOffTime, source)
                                                           });
        }

        public IReadOnlyList<WaveformPreviewSample> GetWaveformPreviewData(double totalDuration)
        {
            return ActivePulseOperatingModeStrategy.GetWaveformPreviewData(totalDuration);
        }

        public void ExchangeConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export)
        {
            // Both inner strategies take part, so an export keeps the settings of the inactive
            // mode and an import restores both.
            foreach (ISmuOperatingModeStrategy strategy in StrategyForOperatingMode.Values)
            {
                strategy.ExchangeConfiguration(lexicon, container, export);
            }

            // The cast throws InvalidCastException if the lexicon is not a ConfigurationLexicon,
            // and it runs after the inner strategies have already exchanged their values.
            ConfigurationLexicon sourceLexicon = (ConfigurationLexicon)lexicon;
            // Pulse timing is exchanged under the lexicon's own keys, once for the composite
            // rather than once per mode.
            lexicon.ExchangeConfiguration(container, sourceLexicon.PulseOnTime, PulseOnTime, export);
            lexicon.ExchangeConfiguration(container, sourceLexicon.PulseOffTime, PulseOffTime, export);
        }

        public void ChangeMonitorMode(IInstrumentMemento instrumentMemento, IDriverOperations driverOperations)
        {
            // Only the active mode's strategy handles the monitor mode change.
            ActivePulseOperatingModeStrategy.ChangeMonitorMode(instrumentMemento, driverOperations);
        }

        public IEnumAttribute<double> GetRangeAttribute(MeasurementType measurementType)
        {
            // Range attributes and providers come from the active mode, so callers that keep them
            // should fetch them again after the operating mode changes.
            return ActivePulseOperatingModeStrategy.GetRangeAttribute(measurementType);
        }

        public IStatisticsValueSourceRangeProvider CreateRangeProvider(MeasurementType measurementType, IAttributeUpdateStrategy attributeUpdateStrategy)
        {
            return ActivePulseOperatingModeStrategy.CreateRangeProvider(measurementType, attributeUpdateStrategy);
        }
    }
}

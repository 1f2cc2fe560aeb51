/*
 * Holds a channel's transient response setup: an enum attribute for the mode and six double
 * attributes. These give gain bandwidth, compensation frequency and pole-zero ratio for both the
 * voltage and the current loop. The constructor filters the device's supported modes into the enum
 * choices, and marks the mode not available when the device reports none. Exchange, configure,
 * query, mode update and both attribute lists first check that availability. Configure sends the
 * mode to the driver, refreshes the custom ranges from device capabilities and, for Custom, sends
 * the six values. QueryCustomParameters reads values back and applies them directly or through a
 * batched setter.
 */
using Newtonsoft.Json.Linq;
using NationalInstruments.InstrumentFramework.Resources;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Implements IConfigurationExchange so the mode, and for Custom the six parameters, move
    /// through the channel's saved configuration.
    /// </summary>
    internal sealed class TransientResponseConfiguration : IConfigurationExchange
    {
        /// <summary>
        /// Percentage of a value's power of ten that becomes the Interval of each custom parameter
        /// after a query; see GetPercentageIntervalForValue.
        /// </summary>
        private const double IntervalPercentageTrcParameters = 20.0;
        /// <summary>
        /// True only for source-and-sample channels whose device lists Custom. It decides whether
        /// Custom is offered, and whether ranges are updated and custom values queried.
        /// </summary>
        private readonly bool _supportsCustomTransientResponse;

        public TransientResponseConfiguration(SourceIdentificationInformation sourceIdInfo, IDeviceCapabilities deviceCapabilities, UpdateBehavior updateBehavior, ChannelFunction channelFunction)
        {
            var capabilities = (ISourceCapabilities)deviceCapabilities.CapabilitiesForSource(sourceIdInfo);
            // Must be set before CreateTransientResponseAttribute runs, because the mode filter
            // reads this flag to decide whether Custom is kept.
            _supportsCustomTransientResponse = channelFunction == ChannelFunction.SourceAndSample && capabilities.SupportedTransientResponseModes.Contains(Vps.TransientResponseMode.Custom);

            TransientResponseMode = CreateTransientResponseAttribute(capabilities.SupportedTransientResponseModes, updateBehavior);
            // The attribute still holds a Normal-only choice list here, because the filter never
            // returns an empty set.
            if (!capabilities.SupportedTransientResponseModes.Any())
            {
                TransientResponseMode.MarkNotAvailable();
            }

            // The six custom attributes are created even without custom support, so those
            // properties are never left null.
            CreateCustomTransientResponseAttributes();
        }

        /// <summary>
        /// Used by Duplicate. The support flag is copied as is, and each attribute is produced by
        /// its own Duplicate call.
        /// </summary>
        public TransientResponseConfiguration(TransientResponseConfiguration clone)
        {
            TransientResponseMode = clone.TransientResponseMode.Duplicate();
            VoltageGainBandwidth = clone.VoltageGainBandwidth.Duplicate();
            VoltageCompensationFrequency = clone.VoltageCompensationFrequency.Duplicate();
            VoltagePoleZeroRatio = clone.VoltagePoleZeroRatio.Duplicate();
            AmperageGainBandwidth = clone.AmperageGainBandwidth.Duplicate();
            AmperagePoleZeroRatio = clone.AmperagePoleZeroRatio.Duplicate();
            AmperageCompensationFrequency = clone.AmperageCompensationFrequency.Duplicate();
            _supportsCustomTransientResponse = clone._supportsCustomTransientResponse;
        }

        /// <summary>
        /// Private setters let only the constructors and CreateCustomTransientResponseAttributes
        /// assign the six custom attributes.
        /// </summary>
        public IDoubleAttribute VoltageGainBandwidth { get; private set; }

        public IDoubleAttribute VoltagePoleZeroRatio { get; private set; }

        public IDoubleAttribute VoltageCompensationFrequency { get; private set; }

        public IDoubleAttribute AmperageGainBandwidth { get; private set; }

        public IDoubleAttribute AmperagePoleZeroRatio { get; private set; }

        public IDoubleAttribute AmperageCompensationFrequency { get; private set; }

        public IEnumAttribute<TransientResponseMode> TransientResponseMode { get; }

        public TransientResponseConfiguration Duplicate()
        {
            return new TransientResponseConfiguration(this);
        }

        /// <summary>
        /// Does nothing while the mode is not available. The Custom check reads the mode after its
        /// own exchange call, so the six custom entries are exchanged only when that read gives
        /// Custom.
        /// </summary>
        public void ExchangeConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export)
        {
            // The cast throws if the lexicon is not the VPS ConfigurationLexicon; it is needed
            // only to reach the VPS-specific entry keys.
            var vpsLexicon = (ConfigurationLexicon)lexicon;
            if (TransientResponseMode.Available)
            {
                lexicon.ExchangeConfiguration(container, vpsLexicon.TransientResponseMode, TransientResponseMode, export);

                if (TransientResponseMode.CurrentValue == Vps.TransientResponseMode.Custom)
                {
                    lexicon.ExchangeConfiguration(container, vpsLexicon.VoltagePoleZeroRatio, VoltagePoleZeroRatio, export);
                    lexicon.ExchangeConfiguration(container, vpsLexicon.VoltageCompensationFrequency, VoltageCompensationFrequency, export);
                    lexicon.ExchangeConfiguration(container, vpsLexicon.VoltageGainBandwidth, VoltageGainBandwidth, export);
                    lexicon.ExchangeConfiguration(container, vpsLexicon.AmperageGainBandwidth, AmperageGainBandwidth, export);
                    lexicon.ExchangeConfiguration(container, vpsLexicon.AmperagePoleZeroRatio, AmperagePoleZeroRatio, export);
                    lexicon.ExchangeConfiguration(container, vpsLexicon.AmperageCompensationFrequency, AmperageCompensationFrequency, export);
                }
            }
        }

        /// <summary>
        /// Returns all seven attributes whenever the mode is available, whatever mode is selected,
        /// and an empty list otherwise.
        /// </summary>
        public IEnumerable<IAttribute> CollectAttributesCausingMeasurementReset()
        {
            List<IAttribute> attributes = new List<IAttribute>();

            if (TransientResponseMode.Available)
            {
                attributes.Add(TransientResponseMode);
                attributes.Add(VoltageGainBandwidth);
                attributes.Add(VoltagePoleZeroRatio);
                attributes.Add(VoltageCompensationFrequency);
                attributes.Add(AmperageGainBandwidth);
                attributes.Add(AmperagePoleZeroRatio);
                attributes.Add(AmperageCompensationFrequency);
            }

            return attributes;
        }

        /// <summary>
        /// Order matters: the mode is sent first, then ranges are refreshed from the device, then
        /// the custom values are sent if the mode is Custom. Nothing happens while the mode is not
        /// available.
        /// </summary>
        internal void Configure(Channel channel, IDriverOperations driverOperations, IUpdateInformation updateInformation)
        {
            if (TransientResponseMode.Available)
            {
                var sourceName = channel.Source.CurrentValue;

                driverOperations.ConfigureTransientResponse(sourceName, TransientResponseMode.CurrentValue);
                UpdateAttributeRanges(channel);

                if (TransientResponseMode.CurrentValue == Vps.TransientResponseMode.Custom)
                {
                    driverOperations.ConfigureCustomVoltageTransientResponseParameters(sourceName, VoltageGainBandwidth.CurrentValue, VoltageCompensationFrequency.CurrentValue, VoltagePoleZeroRatio.CurrentValue);
                    driverOperations.ConfigureCustomAmperageTransientResponseParameters(sourceName, AmperageGainBandwidth.CurrentValue, AmperageCompensationFrequency.CurrentValue, AmperagePoleZeroRatio.CurrentValue);
                }
            }
        }

        /// <summary>
        /// The driver-read mode is queued on the batched setter. The six custom values are queried
        /// whenever custom is supported, even when the read mode is not Custom.
        /// </summary>
        internal void QueryCustomParameters(Channel channel, IDriverOperations driverOperations, TransientResponseMode transientResponseMode, BatchedAttributeSetter attributeSetter)
        {
            // A NotSupported reading is ignored, so the displayed mode keeps its last value.
            if (TransientResponseMode.Available && transientResponseMode != Vps.TransientResponseMode.NotSupported)
            {
                attributeSetter.AddSetter(transientResponseMode, TransientResponseMode, true);
                if (_supportsCustomTransientResponse)
                {
                    QueryAndUpdateAttributes(driverOperations, channel.Source.CurrentValue, attributeSetter);
                }
            }
        }

        /// <summary>
        /// Same seven attributes and availability rule as CollectAttributesCausingMeasurementReset.
        /// </summary>
        internal IEnumerable<IAttribute> CollectSynchronizedAttributes()
        {
            List<IAttribute> attributes = new List<IAttribute>();

            if (TransientResponseMode.Available)
            {
                attributes.Add(TransientResponseMode);
                attributes.Add(VoltageGainBandwidth);
                attributes.Add(VoltagePoleZeroRatio);
                attributes.Add(VoltageCompensationFrequency);
                attributes.Add(AmperageGainBandwidth);
                attributes.Add(AmperagePoleZeroRatio);
                attributes.Add(AmperageCompensationFrequency);
            }

            return attributes;
        }

        /// <summary>
        /// Refreshes the mode choices from current capabilities, but the custom-support flag keeps
        /// its value from construction. The current mode is kept if it is still offered; otherwise
        /// the first filtered mode is used. For example, Custom on a device now listing Normal and
        /// Fast becomes Normal.
        /// </summary>
        internal void UpdateSupportedTransientResponseModes(IDeviceCapabilities deviceCapabilities, SourceIdentificationInformation sourceIdInfo)
        {
            if (!TransientResponseMode.Available)
            {
                return;
            }

            var capabilities = (ISourceCapabilities)deviceCapabilities.CapabilitiesForSource(sourceIdInfo);
            var supportedTransientResponseModes = GetFilteredTransientResponseModes(capabilities.SupportedTransientResponseModes);
            var currentValue = TransientResponseMode.CurrentValue;
            if (!supportedTransientResponseModes.ContainsKey(currentValue))
            {
                // First cannot fail here, because the filter always returns at least Normal.
                currentValue = supportedTransientResponseModes.First().Key;
            }

            TransientResponseMode.UpdateSupportedEnumValuePairsAndValue(supportedTransientResponseModes, currentValue);
        }

        private IEnumAttribute<TransientResponseMode> CreateTransientResponseAttribute(IEnumerable<TransientResponseMode> supportedTransientResponses, UpdateBehavior updateBehavior)
        {
            var filteredTransientResponseModes = GetFilteredTransientResponseModes(supportedTransientResponses);

            // The initial value is the first filtered mode, which is Normal whenever the device
            // lists Normal.
            return AttributeFactory.CreateEnumAttribute(AttributeAccessBehavior.MonitorModeReadOnly, updateBehavior,
                new HelpSource("Vps.Channel.TransientResponse"),
                filteredTransientResponseModes, filteredTransientResponseModes.Keys.First());
        }

        /// <summary>
        /// Both parameter triples are read from the driver right away. The attribute writes and
        /// interval updates run later through the batched setter if one is given, or at once if it
        /// is null.
        /// </summary>
        private void QueryAndUpdateAttributes(IDriverOperations driverOperations, string sourceName, BatchedAttributeSetter attributeSetter)
        {
            if (!_supportsCustomTransientResponse)
            {
                return;
            }
            driverOperations.QueryCustomVoltageTransientResponseParameters(sourceName, out double voltageGainBandwidth, out double voltageCompensationFrequency, out double voltagePoleZeroRatio);
            driverOperations.QueryCustomAmperageTransientResponseParameters(sourceName, out double amperageGainBandwidth, out double amperageCompensationFrequency, out double amperagePoleZeroRatio);

            // Intervals are computed from CurrentValue after each assignment, so they follow the
            // value the attribute actually holds.
            Action invokeAction = () =>
            {
                VoltageGainBandwidth.CurrentValue = voltageGainBandwidth;
                VoltageCompensationFrequency.CurrentValue = voltageCompensationFrequency;
                VoltagePoleZeroRatio.CurrentValue = voltagePoleZeroRatio;
                AmperageGainBandwidth.CurrentValue = amperageGainBandwidth;
                AmperageCompensationFrequency.CurrentValue = amperageCompensationFrequency;
                AmperagePoleZeroRatio.CurrentValue = amperagePoleZeroRatio;
                VoltagePoleZeroRatio.Interval = GetPercentageIntervalForValue(VoltagePoleZeroRatio.CurrentValue, IntervalPercentageTrcParameters);
                AmperagePoleZeroRatio.Interval = GetPercentageIntervalForValue(AmperagePoleZeroRatio.CurrentValue, IntervalPercentageTrcParameters);
                VoltageGainBandwidth.Interval = GetPercentageIntervalForValue(VoltageGainBandwidth.CurrentValue, IntervalPercentageTrcParameters);
                VoltageCompensationFrequency.Interval = GetPercentageIntervalForValue(VoltageCompensationFrequency.CurrentValue, IntervalPercentageTrcParameters);
                AmperageGainBandwidth.Interval = GetPercentageIntervalForValue(AmperageGainBandwidth.CurrentValue, IntervalPercentageTrcParameters);
                AmperageCompensationFrequency.Interval = GetPercentageIntervalForValue(AmperageCompensationFrequency.CurrentValue, IntervalPercentageTrcParameters);
            };

            if (attributeSetter != null)
            {
                attributeSetter.AddAction(invokeAction, true);
            }
            else
            {
                invokeAction();
            }
        }

        /// <summary>
        /// Skipped without custom support. Gain bandwidth has separate voltage and current ranges,
        /// while compensation frequency and pole-zero ratio use one range for both loops; units are
        /// kept.
        /// </summary>
        private void UpdateAttributeRanges(Channel channel)
        {
            if (!_supportsCustomTransientResponse)
            {
                return;
            }
            var deviceCapabilities = channel.DeviceCapabilities;

            var gainBandwidthVoltageForRange = deviceCapabilities.VoltageGainBandwidthRange(channel.SourceIdInfo);
            var gainBandwidthAmperageForRange = deviceCapabilities.AmperageGainBandwidthRange(channel.SourceIdInfo);
            VoltageGainBandwidth.UpdateRange(gainBandwidthVoltageForRange.Minimum, gainBandwidthVoltageForRange.Maximum, VoltageGainBandwidth.Units);
            AmperageGainBandwidth.UpdateRange(gainBandwidthAmperageForRange.Minimum, gainBandwidthAmperageForRange.Maximum, AmperageGainBandwidth.Units);

            var compensationFrequencyRange = deviceCapabilities.CompensationFrequencyRange(channel.SourceIdInfo);
            var poleZeroRatioRange = deviceCapabilities.PoleZeroRatioRange(channel.SourceIdInfo);
            VoltageCompensationFrequency.UpdateRange(compensationFrequencyRange.Minimum, compensationFrequencyRange.Maximum, VoltageCompensationFrequency.Units);
            AmperageCompensationFrequency.UpdateRange(compensationFrequencyRange.Minimum, compensationFrequencyRange.Maximum, AmperageCompensationFrequency.Units);
            VoltagePoleZeroRatio.UpdateRange(poleZeroRatioRange.Minimum, poleZeroRatioRange.Maximum, VoltagePoleZeroRatio.Units);
            AmperagePoleZeroRatio.UpdateRange(poleZeroRatioRange.Minimum, poleZeroRatioRange.Maximum, AmperagePoleZeroRatio.Units);
        }

        /// <summary>
        /// All six start at 0 with the full double range; UpdateAttributeRanges later narrows the
        /// range. Gain bandwidth and compensation frequency share one hertz formatter with kilo,
        /// mega and giga prefixes in exponential form. The pole-zero ratios use unitless metric
        /// units.
        /// </summary>
        private void CreateCustomTransientResponseAttributes()
        {
            var valueFormatter = NumericValueFormatterFactory.CreateSignificantDigitsDoubleValueFormatter(
                UnitsFactory.CreateMetricUnits(Converters.Units.Hertz, new List<Converters.MetricPrefix> { Converters.MetricPrefix.Kilo, Converters.MetricPrefix.Mega, Converters.MetricPrefix.Giga }),
                Constants.NumberOfDigitsForInputValues, Converters.MetricValueFormat.Exponential);

            VoltageGainBandwidth = AttributeFactory.CreateDoubleCoercibleAttribute(AttributeAccessBehavior.MonitorModeReadOnly, UpdateBehavior.CoercionUpdate,
                new HelpSource("Vps.Channel.VoltageGainBandwidth"),
                double.MinValue, double.MaxValue, 0, valueFormatter);
            VoltagePoleZeroRatio = AttributeFactory.CreateDoubleCoercibleAttribute(AttributeAccessBehavior.MonitorModeReadOnly, UpdateBehavior.CoercionUpdate,
                new HelpSource("Vps.Channel.VoltagePoleZeroRatio"),
                UnitsFactory.CreateMetricUnits(Converters.Units.Unspecified), double.MinValue, double.MaxValue, 0);
            VoltageCompensationFrequency = AttributeFactory.CreateDoubleCoercibleAttribute(AttributeAccessBehavior.MonitorModeReadOnly, UpdateBehavior.CoercionUpdate,
                new HelpSource("Vps.Channel.VoltageCompensationFrequency"),
                double.MinValue, double.MaxValue, 0, valueFormatter);

            AmperageGainBandwidth = AttributeFactory.CreateDoubleCoercibleAttribute(AttributeAccessBehavior.MonitorModeReadOnly, UpdateBehavior.CoercionUpdate,
                new HelpSource("Vps.Channel.AmperageGainBandwidth"),
                double.MinValue, double.MaxValue, 0, valueFormatter);
            AmperagePoleZeroRatio = AttributeFactory.CreateDoubleCoercibleAttribute(AttributeAccessBehavior.MonitorModeReadOnly, UpdateBehavior.CoercionUpdate,
                new HelpSource("Vps.Channel.AmperagePoleZeroRatio"),
                UnitsFactory.CreateMetricUnits(Converters.Units.Unspecified), double.MinValue, double.MaxValue, 0);
            AmperageCompensationFrequency = AttributeFactory.CreateDoubleCoercibleAttribute(AttributeAccessBehavior.MonitorModeReadOnly, UpdateBehavior.CoercionUpdate,
                new HelpSource("Vps.Channel.AmperageCompensationFrequency"),
                double.MinValue, double.MaxValue, 0, valueFormatter);
        }

        /// <summary>
        /// Keeps the fixed order Normal, Slow, Fast, Custom and drops Custom when custom is not
        /// supported; the result falls back to Normal alone when none of these four remain.
        /// </summary>
        private IDictionary<Vps.TransientResponseMode, string> GetFilteredTransientResponseModes(IEnumerable<Vps.TransientResponseMode> supportedTransientResponses)
        {
            // Empty input gives Normal alone, before the support filter is applied.
            if (!supportedTransientResponses.Any())
            {
                return new Dictionary<Vps.TransientResponseMode, string>()
                {
                    { Vps.TransientResponseMode.Normal, Vps.Resources.Strings.Normal }
                };
            }

            var filteredTransientResponseModes = new Dictionary<Vps.TransientResponseMode, string>();
            var transientResponseModes = new Dictionary<Vps.TransientResponseMode, string>()
            {
                { Vps.TransientResponseMode.Normal, Vps.Resources.Strings.Normal },
                { Vps.TransientResponseMode.Slow, Vps.Resources.Strings.Slow },
                { Vps.TransientResponseMode.Fast, Vps.Resources.Strings.Fast },
                { Vps.TransientResponseMode.Custom, Vps.Resources.Strings.Custom },
            };

            foreach (var transientResponseMode in transientResponseModes)
            {
                // Custom passes only when the device lists it and this channel supports custom.
                // For example, input {Fast, Custom} on a channel without custom support yields
                // {Fast}.
                if (supportedTransientResponses.Contains(transientResponseMode.Key)
                    && (transientResponseMode.Key != Vps.TransientResponseMode.Custom || _supportsCustomTransientResponse))
                {
                    filteredTransientResponseModes.Add(transientResponseMode.Key, transientResponseMode.Value);
                }
            }

            // This covers input that lists only modes outside the four known ones, or only Custom
            // without support.
            if (filteredTransientResponseModes.Count == 0)
            {
                filteredTransientResponseModes.Add(Vps.TransientResponseMode.Normal, Vps.Resources.Strings.Normal);
            }

            return filteredTransientResponseModes;
        }

        /// <summary>
        /// Scales the power of ten given by the value's metric exponent. For example, if the
        /// exponent for 2.5e6 is 6, then with 20 percent the interval is 1e6 × 20 / 100 = 2e5.
        /// </summary>
        private double GetPercentageIntervalForValue(double value, double intervalPercentage)
        {
            var interval = Math.Pow(10, Converters.MetricUnitsUtility.GetExponent(value)) * intervalPercentage / 100;
            // A value within tolerance of zero gets a fixed interval of 1, and the computed
            // interval is not used.
            if (value.EqualWithinTolerance(0))
            {
                return 1;
            }
            return interval;
        }
    }
}

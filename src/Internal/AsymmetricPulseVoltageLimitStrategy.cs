/*
 * Keeps a channel's asymmetric pulse voltage compliance limits in step between the settings panel
 * and the driver. It works on four limit attributes and one shared range attribute, all owned by
 * the PulseCurrentStrategy it is given. The tier builders expose those attributes, Configure
 * writes their current values to the driver in one call, and Query reads them back into a batched
 * action. UpdateSetpoint bounds the pulse pair and then the bias pair against the source's voltage
 * limit ranges. Query calls UpdateSetpoint itself, so the bounds follow a range read back from the
 * device.
 */
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.InstrumentFramework.Vps.Resources;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    sealed internal class AsymmetricPulseVoltageLimitStrategy : IComplianceLimitSymmetryStrategy
    {
        /// <summary>
        /// Supplies the source identity, the device capabilities, the range selection and setpoint
        /// helpers, and the tier one summary attribute.
        /// </summary>
        readonly SourceAndSampleChannel _sourceAndSampleChannel;
        /// <summary>
        /// Owns the pulse and bias voltage limit attributes and PulseVoltageLimitRange; this class
        /// only reads and writes them.
        /// </summary>
        readonly PulseCurrentStrategy _pulseCurrentStrategy;
        /// <summary>
        /// Filled once in the constructor with the attribute objects the pulse strategy exposed
        /// then.
        /// </summary>
        readonly IEnumerable<KeyValuePair<IDoubleAttribute, string>> _labelForLimitAttributes;

        public AsymmetricPulseVoltageLimitStrategy(SourceAndSampleChannel sourceAndSampleChannel,
                                                   PulseCurrentStrategy pulseCurrentStrategy)
        {
            _sourceAndSampleChannel = sourceAndSampleChannel;
            _pulseCurrentStrategy   = pulseCurrentStrategy;

            // Pulse limits are listed before bias limits, low before high, while the driver calls
            // below take the bias pair first.
            _labelForLimitAttributes = new KeyValuePair<IDoubleAttribute, string>[]
            {
                new KeyValuePair<IDoubleAttribute, string>(_pulseCurrentStrategy.PulseVoltageLimitLow, Strings.PulseVoltageLimitLow),
                new KeyValuePair<IDoubleAttribute, string>(_pulseCurrentStrategy.PulseVoltageLimitHigh, Strings.PulseVoltageLimitHigh),
                new KeyValuePair<IDoubleAttribute, string>(_pulseCurrentStrategy.PulseBiasVoltageLimitLow, Strings.PulseBiasVoltageLimitLow),
                new KeyValuePair<IDoubleAttribute, string>(_pulseCurrentStrategy.PulseBiasVoltageLimitHigh, Strings.PulseBiasVoltageLimitHigh)
            };
        }

        /// <summary>
        /// Tier one shows only the read-only summary, which Query rebuilds from the pulse low and
        /// high voltage limits, never from the bias limits.
        /// </summary>
        public void BuildTierOneSettings(ISettingsPanelViewModelAttributeBuilder builder)
        {
            builder.AddItem(_sourceAndSampleChannel.AsymmetricLimitsAttribute.CreateReadOnlyStringViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.Limit, StringControlType.SingleLine));
        }

        public void BuildTierTwoSettings(TierTwoViewModelAttributeBuilder builder, ChannelViewModel channelViewModel)
        {
            // The limit rows and the range combo box both land inside the Compliance group, which
            // ends when the using block disposes it.
            using (builder.AddGroup(NationalInstruments.InstrumentFramework.Vps.Resources.Strings.Compliance))
            {
                channelViewModel.AddLimitAttributes(
                    builder,
                    _labelForLimitAttributes,
                   _sourceAndSampleChannel.ComplianceLimitSymmetry,
                    _sourceAndSampleChannel.SupportsComplianceLimitSymmetry);

                // This single range attribute bounds both the pulse pair and the bias pair in
                // UpdateSetpoint.
                builder.AddItem(_pulseCurrentStrategy.PulseVoltageLimitRange.CreateEnumViewModelAttribute(builder.AttributeUpdater,
                                                                                                          builder.Parent,
                                                                                                          Strings.PulseVoltageLimitRange,
                                                                                                          EnumControlType.ComboBox));
            }
        }

        public void Configure(IDriverOperations driverOperations)
        {
            // The argument order is bias low, bias high, pulse low, pulse high, range. Every
            // argument is a double, so a swapped pair still compiles but sends the wrong limit.
            driverOperations.ConfigureAsymmetricPulseVoltageLimits(
                _sourceAndSampleChannel.SourceIdInfo.Source,
                _pulseCurrentStrategy.PulseBiasVoltageLimitLow.CurrentValue,
                _pulseCurrentStrategy.PulseBiasVoltageLimitHigh.CurrentValue,
                _pulseCurrentStrategy.PulseVoltageLimitLow.CurrentValue,
                _pulseCurrentStrategy.PulseVoltageLimitHigh.CurrentValue,
                _pulseCurrentStrategy.PulseVoltageLimitRange.CurrentValue);
        }

        public void Query(IDriverOperations driverOperations, NationalInstruments.InstrumentFramework.Vps.Internal.BatchedAttributeSetter batchedAttributeSetter)
        {
            // The driver is read right away; the captured out values are applied later, when the
            // batched action runs.
            driverOperations.QueryAsymmetricPulseVoltageLimits(
                _sourceAndSampleChannel.SourceIdInfo.Source,
                out double pulseBiasVoltageLimitLow,
                out double pulseBiasVoltageLimitHigh,
                out double pulseVoltageLimitLow,
                out double pulseVoltageLimitHigh,
                out double pulseVoltageLimitRange);

            batchedAttributeSetter.AddAction(() =>
            {
                // The range is written before UpdateSetpoint because UpdateSetpoint reads
                // PulseVoltageLimitRange. Writing it afterwards would bound the limits by the
                // range held before the query.
                _pulseCurrentStrategy.PulseVoltageLimitRange.CurrentValue   = pulseVoltageLimitRange;

                // The explicit cast throws InvalidCastException inside the action if the
                // capabilities object does not implement ISourceCapabilities.
                UpdateSetpoint((ISourceCapabilities)_sourceAndSampleChannel.DeviceCapabilities.CapabilitiesForSource(_sourceAndSampleChannel.SourceIdInfo));

                _pulseCurrentStrategy.PulseBiasVoltageLimitLow.CurrentValue     = pulseBiasVoltageLimitLow;
                _pulseCurrentStrategy.PulseBiasVoltageLimitHigh.CurrentValue    = pulseBiasVoltageLimitHigh;
                _pulseCurrentStrategy.PulseVoltageLimitLow.CurrentValue         = pulseVoltageLimitLow;
                _pulseCurrentStrategy.PulseVoltageLimitHigh.CurrentValue        = pulseVoltageLimitHigh;

                // Interval refreshes wait until all four values have been assigned.
                _pulseCurrentStrategy.PulseBiasVoltageLimitLow.UpdateIntervalBasedOnCurrentValue();
                _pulseCurrentStrategy.PulseBiasVoltageLimitHigh.UpdateIntervalBasedOnCurrentValue();
                _pulseCurrentStrategy.PulseVoltageLimitLow.UpdateIntervalBasedOnCurrentValue();
                _pulseCurrentStrategy.PulseVoltageLimitHigh.UpdateIntervalBasedOnCurrentValue();

                // Rebuilt last, from the pulse pair only, so the tier one text matches the values
                // just written.
                _sourceAndSampleChannel.UpdateAsymmetricLimitsAttribute(
                    _pulseCurrentStrategy.PulseVoltageLimitLow,
                    _pulseCurrentStrategy.PulseVoltageLimitHigh);
            },
            true);
        }

        /// <summary>
        /// Pulse limits are updated before bias limits; both passes select from the same range
        /// attribute.
        /// </summary>
        public void UpdateSetpoint(ISourceCapabilities sourceCapabilities)
        {
            UpdateSetpointForPulseLimitAttributes(sourceCapabilities);
            UpdateSetpointForBiasLimitAttributes(sourceCapabilities);
        }

        void UpdateSetpointForPulseLimitAttributes(ISourceCapabilities sourceCapabilities)
        {
            // Calls the static Channel.GetSupportedRanges with GangingConfiguration.X1, instead of
            // the channel instance helper used for current limits. It passes true here and false
            // in the bias pass, so the two pairs can be bounded by different lists.
            var supportedRanges = Channel.GetSupportedRanges(sourceCapabilities.VoltageLimitRanges.Cast<Range>(),
                                                             true,
                                                             GangingConfiguration.X1)
                                                         .ToList();

            // The RangeType changes below apply to the object returned by DuplicateRange. One
            // object is reused for both limits and retyped between the calls.
            var selectedRange = (Range)_sourceAndSampleChannel.GetSelectedRangeForAttribute(supportedRanges,
                                                                                            _pulseCurrentStrategy.PulseVoltageLimitRange)
                                                                                              .DuplicateRange();

            // The high limit is given RangeType UnipolarPositive and the low limit
            // UnipolarNegative. Both pass false as the third argument, since no autorange
            // attribute is involved.
            selectedRange.RangeType = RangeType.UnipolarPositive;
            _sourceAndSampleChannel.UpdateSetpointBasedOnRange(_pulseCurrentStrategy.PulseVoltageLimitHigh,
                                                               selectedRange,
                                                               false,
                                                               supportedRanges);

            selectedRange.RangeType = RangeType.UnipolarNegative;
            _sourceAndSampleChannel.UpdateSetpointBasedOnRange(_pulseCurrentStrategy.PulseVoltageLimitLow,
                                                               selectedRange,
                                                               false,
                                                               supportedRanges);
        }

        void UpdateSetpointForBiasLimitAttributes(ISourceCapabilities sourceCapabilities)
        {
            // Same as the pulse pass, except for the false flag and the bias high and low targets.
            var supportedRanges = Channel.GetSupportedRanges(sourceCapabilities.VoltageLimitRanges.Cast<Range>(),
                                                             false,
                                                             GangingConfiguration.X1)
                                                         .ToList();

            var selectedRange = (Range)_sourceAndSampleChannel.GetSelectedRangeForAttribute(supportedRanges,
                                                                                            _pulseCurrentStrategy.PulseVoltageLimitRange)
                                                                                              .DuplicateRange();

            selectedRange.RangeType = RangeType.UnipolarPositive;
            _sourceAndSampleChannel.UpdateSetpointBasedOnRange(_pulseCurrentStrategy.PulseBiasVoltageLimitHigh,
                                                               selectedRange,
                                                               false,
                                                               supportedRanges);

            selectedRange.RangeType = RangeType.UnipolarNegative;
            _sourceAndSampleChannel.UpdateSetpointBasedOnRange(_pulseCurrentStrategy.PulseBiasVoltageLimitLow,
                                                               selectedRange,
                                                               false,
                                                               supportedRanges);
        }
    }
}

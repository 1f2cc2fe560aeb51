/*
 * Keeps a channel's asymmetric pulse current compliance limits in step between the settings panel
 * and the driver. It works on four limit attributes and one shared range attribute, all owned by
 * the PulseVoltageStrategy it is given. The tier builders expose those attributes, Configure sends
 * their current values to the driver, and Query reads them back and applies them in one batched
 * action. UpdateSetpoint bounds each low and high pair against ranges taken from the source's
 * capabilities. Query calls UpdateSetpoint itself, so the bounds follow a range read back from the
 * device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.InstrumentFramework.Vps.Resources;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    sealed internal class AsymmetricPulseAmperageLimitStrategy : IComplianceLimitSymmetryStrategy
    {
        /// <summary>
        /// Supplies the source identity, the device capabilities, the range helpers and the summary
        /// attribute shown in tier one.
        /// </summary>
        readonly SourceAndSampleChannel _sourceAndSampleChannel;
        /// <summary>
        /// Owns the pulse and bias limit attributes and PulseAmperageLimitRange; this class reads
        /// and writes them but never creates them.
        /// </summary>
        readonly PulseVoltageStrategy _pulseVoltageStrategy;
        /// <summary>
        /// Built once in the constructor, so it holds the attribute objects the pulse strategy
        /// exposed at that moment.
        /// </summary>
        readonly IEnumerable<KeyValuePair<IDoubleAttribute, string>> _labelForLimitAttributes;

        public AsymmetricPulseAmperageLimitStrategy(SourceAndSampleChannel sourceAndSampleChannel,
                                                    PulseVoltageStrategy pulseVoltageStrategy)
        {
            _sourceAndSampleChannel     = sourceAndSampleChannel;
            _pulseVoltageStrategy       = pulseVoltageStrategy;

            // Pulse limits come before bias limits here, low before high in each pair; the driver
            // calls in Configure and Query group them the other way, bias first.
            _labelForLimitAttributes = new KeyValuePair<IDoubleAttribute, string>[]
            {
                new KeyValuePair<IDoubleAttribute, string>(_pulseVoltageStrategy.PulseAmperageLimitLow, Strings.PulseCurrentLimitLow),
                new KeyValuePair<IDoubleAttribute, string>(_pulseVoltageStrategy.PulseAmperageLimitHigh, Strings.PulseCurrentLimitHigh),
                new KeyValuePair<IDoubleAttribute, string>(_pulseVoltageStrategy.PulseBiasAmperageLimitLow, Strings.PulseBiasCurrentLimitLow),
                new KeyValuePair<IDoubleAttribute, string>(_pulseVoltageStrategy.PulseBiasAmperageLimitHigh, Strings.PulseBiasCurrentLimitHigh),
            };
        }

        /// <summary>
        /// Tier one gets a single read-only line showing AsymmetricLimitsAttribute, which Query
        /// rebuilds from the pulse low and high limits only, not from the bias limits.
        /// </summary>
        public void BuildTierOneSettings(ISettingsPanelViewModelAttributeBuilder builder)
        {
            builder.AddItem(_sourceAndSampleChannel.AsymmetricLimitsAttribute.CreateReadOnlyStringViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.Limit, StringControlType.SingleLine));
        }

        public void BuildTierTwoSettings(TierTwoViewModelAttributeBuilder builder, ChannelViewModel channelViewModel)
        {
            // Everything added below sits inside the Compliance group, which closes when the using
            // block disposes it.
            using (builder.AddGroup(NationalInstruments.InstrumentFramework.Vps.Resources.Strings.Compliance))
            {
                channelViewModel.AddLimitAttributes(
                    builder,
                    _labelForLimitAttributes,
                    _sourceAndSampleChannel.ComplianceLimitSymmetry,
                    _sourceAndSampleChannel.SupportsComplianceLimitSymmetry);

                // This one range attribute is what both the pulse pair and the bias pair are
                // bounded by in UpdateSetpoint.
                builder.AddItem(_pulseVoltageStrategy.PulseAmperageLimitRange.CreateEnumViewModelAttribute(builder.AttributeUpdater,
                                                                                                           builder.Parent,
                                                                                                           Strings.PulseCurrentLimitRange,
                                                                                                           EnumControlType.ComboBox));
            }
        }

        public void Configure(IDriverOperations driverOperations)
        {
            // All five values go in one call, using the source name from SourceIdInfo. The order
            // is bias low, bias high, pulse low, pulse high, range. Every argument is a double, so
            // swapping a pair here would still compile and would send a bias limit as a pulse
            // limit.
            driverOperations.ConfigureAsymmetricPulseAmperageLimits(
                _sourceAndSampleChannel.SourceIdInfo.Source,
                _pulseVoltageStrategy.PulseBiasAmperageLimitLow.CurrentValue,
                _pulseVoltageStrategy.PulseBiasAmperageLimitHigh.CurrentValue,
                _pulseVoltageStrategy.PulseAmperageLimitLow.CurrentValue,
                _pulseVoltageStrategy.PulseAmperageLimitHigh.CurrentValue,
                _pulseVoltageStrategy.PulseAmperageLimitRange.CurrentValue);
        }

        public void Query(IDriverOperations driverOperations, BatchedAttributeSetter batchedAttributeSetter)
        {
            // The driver is read at once, while the attribute writes are deferred into the batched
            // action, which captures the five out values.
            driverOperations.QueryAsymmetricPulseAmperageLimits(
                _sourceAndSampleChannel.SourceIdInfo.Source,
                out double pulseBiasAmperageLimitLow,
                out double pulseBiasAmperageLimitHigh,
                out double pulseAmperageLimitLow,
                out double pulseAmperageLimitHigh,
                out double pulseAmperageLimitRange);

            batchedAttributeSetter.AddAction(() =>

            {
                // The range is assigned first because UpdateSetpoint reads PulseAmperageLimitRange
                // to pick its range. Assigning it later would compute the setpoints from the range
                // the attribute held before the query.
                _pulseVoltageStrategy.PulseAmperageLimitRange.CurrentValue      = pulseAmperageLimitRange;

                // The capabilities are cast explicitly, so an object that does not implement
                // ISourceCapabilities throws InvalidCastException inside the batched action.
                UpdateSetpoint((ISourceCapabilities)_sourceAndSampleChannel.DeviceCapabilities.CapabilitiesForSource(_sourceAndSampleChannel.SourceIdInfo));

                _pulseVoltageStrategy.PulseBiasAmperageLimitLow.CurrentValue    = pulseBiasAmperageLimitLow;
                _pulseVoltageStrategy.PulseBiasAmperageLimitHigh.CurrentValue   = pulseBiasAmperageLimitHigh;
                _pulseVoltageStrategy.PulseAmperageLimitLow.CurrentValue        = pulseAmperageLimitLow;
                _pulseVoltageStrategy.PulseAmperageLimitHigh.CurrentValue       = pulseAmperageLimitHigh;

                // Intervals are refreshed only after all four values are assigned, each from its
                // own new value.
                _pulseVoltageStrategy.PulseBiasAmperageLimitLow.UpdateIntervalBasedOnCurrentValue();
                _pulseVoltageStrategy.PulseBiasAmperageLimitHigh.UpdateIntervalBasedOnCurrentValue();
                _pulseVoltageStrategy.PulseAmperageLimitLow.UpdateIntervalBasedOnCurrentValue();
                _pulseVoltageStrategy.PulseAmperageLimitHigh.UpdateIntervalBasedOnCurrentValue();

                // The summary is rebuilt last so that it shows the pulse low and high values just
                // written.
                _sourceAndSampleChannel.UpdateAsymmetricLimitsAttribute(
                    _pulseVoltageStrategy.PulseAmperageLimitLow,
                    _pulseVoltageStrategy.PulseAmperageLimitHigh);
            },
            true);
        }

        /// <summary>
        /// The pulse pair is updated before the bias pair; both read the same range attribute but
        /// request their supported ranges with a different flag.
        /// </summary>
        public void UpdateSetpoint(ISourceCapabilities sourceCapabilities)
        {
            UpdateSetpointForPulseLimitAttributes(sourceCapabilities);
            UpdateSetpointForBiasLimitAttributes(sourceCapabilities);
        }

        void UpdateSetpointForPulseLimitAttributes(ISourceCapabilities sourceCapabilities)
        {
            // The flag is true here and false in the bias pass. So even though both lists come
            // from AmperageLimitRanges, the pulse limits may be bounded by a different list than
            // the bias limits.
            var supportedRanges = _sourceAndSampleChannel.GetSupportedRanges(sourceCapabilities.AmperageLimitRanges.Cast<Range>(),
                                                                             true)
                                                         .ToList();

            // RangeType is set on the object that DuplicateRange returns, not on the one
            // GetSelectedRangeForAttribute returned. That same object serves both limits and is
            // retyped between the two calls.
            var selectedRange = (Range)_sourceAndSampleChannel.GetSelectedRangeForAttribute(supportedRanges,
                                                                                            _pulseVoltageStrategy.PulseAmperageLimitRange)
                                                                                              .DuplicateRange();

            // The high limit is set with RangeType UnipolarPositive and the low limit below with
            // UnipolarNegative. Both pass false as the third argument, because this strategy reads
            // no autorange attribute.
            selectedRange.RangeType = RangeType.UnipolarPositive;
            _sourceAndSampleChannel.UpdateSetpointBasedOnRange(_pulseVoltageStrategy.PulseAmperageLimitHigh,
                                                               selectedRange,
                                                               false,
                                                               supportedRanges);

            selectedRange.RangeType = RangeType.UnipolarNegative;
            _sourceAndSampleChannel.UpdateSetpointBasedOnRange(_pulseVoltageStrategy.PulseAmperageLimitLow,
                                                               selectedRange,
                                                               false,
                                                               supportedRanges);
        }

        void UpdateSetpointForBiasLimitAttributes(ISourceCapabilities sourceCapabilities)
        {
            // Same steps as the pulse pass, but with false as the flag, and applied to the bias
            // high and low limits.
            var supportedRanges = _sourceAndSampleChannel.GetSupportedRanges(sourceCapabilities.AmperageLimitRanges.Cast<Range>(),
                                                                             false)
                                                         .ToList();

            var selectedRange = (Range)_sourceAndSampleChannel.GetSelectedRangeForAttribute(supportedRanges,
                                                                                            _pulseVoltageStrategy.PulseAmperageLimitRange)
                                                                                              .DuplicateRange();

            selectedRange.RangeType = RangeType.UnipolarPositive;
            _sourceAndSampleChannel.UpdateSetpointBasedOnRange(_pulseVoltageStrategy.PulseBiasAmperageLimitHigh,
                                                               selectedRange,
                                                               false,
                                                               supportedRanges);

            selectedRange.RangeType = RangeType.UnipolarNegative;
            _sourceAndSampleChannel.UpdateSetpointBasedOnRange(_pulseVoltageStrategy.PulseBiasAmperageLimitLow,
                                                               selectedRange,
                                                               false,
                                                               supportedRanges);
        }
    }
}

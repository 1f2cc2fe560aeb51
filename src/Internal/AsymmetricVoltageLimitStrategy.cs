/*
 * Keeps a channel's asymmetric, non-pulsed voltage compliance limits in step with the driver and
 * the settings panel. The attributes involved are a low and high limit, a range and an autorange
 * flag, all owned by the SourceAndSampleChannel itself. The tier builders expose them, Configure
 * writes each limit with its own driver call, and Query reads them back and applies them in a
 * batched action. UpdateSetpoint bounds the pair by either an autorange or the chosen range.
 */
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.InstrumentFramework.Vps.Resources;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    sealed internal class AsymmetricVoltageLimitStrategy : IComplianceLimitSymmetryStrategy
    {
        readonly SourceAndSampleChannel _sourceAndSampleChannel;
        /// <summary>
        /// Holds just the low and high limits, since this strategy has no bias pair.
        /// </summary>
        readonly IEnumerable<KeyValuePair<IDoubleAttribute, string>> _labelForLimitAttributes;


        public AsymmetricVoltageLimitStrategy(SourceAndSampleChannel sourceAndSampleChannel)
        {
            _sourceAndSampleChannel = sourceAndSampleChannel;

            _labelForLimitAttributes = new KeyValuePair<IDoubleAttribute, string>[]
            {
                new KeyValuePair<IDoubleAttribute, string>(_sourceAndSampleChannel.VoltageLimitLow, Strings.VoltageLimitLow),
                new KeyValuePair<IDoubleAttribute, string>(_sourceAndSampleChannel.VoltageLimitHigh, Strings.VoltageLimitHigh)
            };
        }

        public void BuildTierOneSettings(ISettingsPanelViewModelAttributeBuilder builder)
        {
            // Tier one shows the read-only summary that Query rebuilds from the low and high
            // limits.
            builder.AddItem(_sourceAndSampleChannel.AsymmetricLimitsAttribute.CreateReadOnlyStringViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.Limit, StringControlType.SingleLine));
        }

        public void BuildTierTwoSettings(TierTwoViewModelAttributeBuilder builder, ChannelViewModel channelViewModel)
        {
            using (builder.AddGroup(NationalInstruments.InstrumentFramework.Vps.Resources.Strings.Compliance))
            {
                channelViewModel.AddLimitAttributes(
                    builder,
                    _labelForLimitAttributes,
                    _sourceAndSampleChannel.ComplianceLimitSymmetry,
                    _sourceAndSampleChannel.SupportsComplianceLimitSymmetry);

                // The range row is paired with VoltageLimitAutorange through
                // AddAutoRangeAttributes, instead of the plain combo box used by the pulse
                // strategies.
                channelViewModel.AddAutoRangeAttributes(builder, Strings.VoltageLimitRange, _sourceAndSampleChannel.VoltageLimitRange, _sourceAndSampleChannel.VoltageLimitAutorange);
            }

        }

        public void Configure(IDriverOperations driverOperations)
        {
            // The source name comes from Source.CurrentValue rather than SourceIdInfo; the low
            // limit is written before the high one, in two separate driver calls.
            string source = _sourceAndSampleChannel.Source.CurrentValue;
            driverOperations.ConfigureVoltageLimitLow(source, _sourceAndSampleChannel.VoltageLimitLow.CurrentValue);
            driverOperations.ConfigureVoltageLimitHigh(source, _sourceAndSampleChannel.VoltageLimitHigh.CurrentValue);
        }

        public void Query(IDriverOperations driverOperations, BatchedAttributeSetter batchedAttributeSetter)
        {
            string source = _sourceAndSampleChannel.Source.CurrentValue;
            driverOperations.QueryVoltageLimitLow(source, out double voltageLimitLow);
            driverOperations.QueryVoltageLimitHigh(source, out double voltageLimitHigh);

            batchedAttributeSetter.AddAction(() =>
            {
                // Both values are assigned before either interval is refreshed, and the summary is
                // rebuilt last so it shows the new pair.
                _sourceAndSampleChannel.VoltageLimitLow.CurrentValue  = voltageLimitLow;
                _sourceAndSampleChannel.VoltageLimitHigh.CurrentValue = voltageLimitHigh;
                _sourceAndSampleChannel.VoltageLimitLow.UpdateIntervalBasedOnCurrentValue();
                _sourceAndSampleChannel.VoltageLimitHigh.UpdateIntervalBasedOnCurrentValue();
                _sourceAndSampleChannel.UpdateAsymmetricLimitsAttribute(_sourceAndSampleChannel.VoltageLimitLow, _sourceAndSampleChannel.VoltageLimitHigh);
            },
            true);
        }

        public void UpdateSetpoint(ISourceCapabilities sourceCapabilities)
        {
            // Always requests supported ranges with false and GangingConfiguration.X1.
            var supportedRanges = Channel.GetSupportedRanges(sourceCapabilities.VoltageLimitRanges.Cast<Range>(),
                                                             false,
                                                             GangingConfiguration.X1)
                                                         .ToList();

            // When VoltageLimitAutorange is true, the range comes from CreateAutorange over the
            // supported list; otherwise it is the entry chosen by VoltageLimitRange. In both cases
            // RangeType is then set on the object that DuplicateRange returns.
            var selectedRange = (Range)(_sourceAndSampleChannel.VoltageLimitAutorange.CurrentValue ? _sourceAndSampleChannel.CreateAutorange(supportedRanges) :
                                                                                                     _sourceAndSampleChannel.GetSelectedRangeForAttribute(supportedRanges,
                                                                                                                                                          _sourceAndSampleChannel.VoltageLimitRange))
                                                                                                 .DuplicateRange();

            // The high limit uses UnipolarPositive and the low limit UnipolarNegative. Unlike the
            // pulse strategies, the autorange flag is passed through to both calls.
            selectedRange.RangeType = RangeType.UnipolarPositive;
            _sourceAndSampleChannel.UpdateSetpointBasedOnRange(_sourceAndSampleChannel.VoltageLimitHigh, selectedRange, _sourceAndSampleChannel.VoltageLimitAutorange.CurrentValue, supportedRanges);

            selectedRange.RangeType = RangeType.UnipolarNegative;
            _sourceAndSampleChannel.UpdateSetpointBasedOnRange(_sourceAndSampleChannel.VoltageLimitLow, selectedRange, _sourceAndSampleChannel.VoltageLimitAutorange.CurrentValue, supportedRanges);
        }
    }
}

/*
 * Compliance limit strategy that handles only the pulse voltage limit range held by the pulse
 * current strategy. Tier one adds a null item in place of an attribute, and tier two offers the
 * range as a text box. Configure writes the range to the driver for the channel's source, Query
 * reads it back, and UpdateSetpoint does nothing.
 */
using NationalInstruments.InstrumentFramework.Vps.Resources;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal sealed class NoVoltageLimitSupportPulseStrategy : IComplianceLimitSymmetryStrategy
    {
        public NoVoltageLimitSupportPulseStrategy(
            SourceAndSampleChannel sourceAndSampleChannel,
            PulseCurrentStrategy pulseCurrentStrategy)
        {
            _sourceAndSampleChannel = sourceAndSampleChannel;
            _pulseCurrentStrategy = pulseCurrentStrategy;
        }

        public void BuildTierOneSettings(ISettingsPanelViewModelAttributeBuilder builder)
        {
            builder.AddItem(null);
        }

        public void BuildTierTwoSettings(TierTwoViewModelAttributeBuilder builder, ChannelViewModel channelViewModel)
        {
            builder.AddItem(
                _pulseCurrentStrategy.PulseVoltageLimitRange.CreateEnumViewModelAttribute(
                    builder.AttributeUpdater,
                    null,
                    Strings.VoltageRange,
                    EnumControlType.TextBox));
        }

        public void Configure(IDriverOperations driverOperations)
        {
            driverOperations.ConfigurePulseVoltageLimitRange(
                _sourceAndSampleChannel.SourceIdInfo.Source,
                _pulseCurrentStrategy.PulseVoltageLimitRange.CurrentValue);
        }

        /// <summary>
        /// Of the three values QuerySymmetricPulseVoltageLimits returns, only the range is kept.
        /// The assignment is queued on the batched setter rather than applied here, and the lambda
        /// captures the local after the query has filled it.
        /// </summary>
        public void Query(IDriverOperations driverOperations, BatchedAttributeSetter batchedAttributeSetter)
        {
            double pulseVoltageLimitRange;

            driverOperations.QuerySymmetricPulseVoltageLimits(
                _sourceAndSampleChannel.SourceIdInfo.Source,
                out _,
                out _,
                out pulseVoltageLimitRange);

            batchedAttributeSetter.AddAction(() => _pulseCurrentStrategy.PulseVoltageLimitRange.CurrentValue = pulseVoltageLimitRange, true);
        }

        public void UpdateSetpoint(ISourceCapabilities sourceCapabilities)
        {
            // Do nothing
        }

        private readonly SourceAndSampleChannel _sourceAndSampleChannel;
        private readonly PulseCurrentStrategy _pulseCurrentStrategy;
    }
}

/*
 * Compliance limit strategy that shows the channel's voltage limit range as a text box in tier two
 * and a null item in tier one. It never talks to the driver: Configure, Query and UpdateSetpoint
 * are empty, so the range is neither written nor read here.
 */
using NationalInstruments.InstrumentFramework.Vps.Resources;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal sealed class NoVoltageLimitSupportStrategy : IComplianceLimitSymmetryStrategy
    {
        public NoVoltageLimitSupportStrategy(SourceAndSampleChannel sourceAndSampleChannel)
        {
            _sourceAndSampleChannel = sourceAndSampleChannel;
        }

        public void BuildTierOneSettings(ISettingsPanelViewModelAttributeBuilder builder)
        {
            // Adds null in place of an attribute, the same tier-one layout as the pulse variant.
            builder.AddItem(null);
        }

        public void BuildTierTwoSettings(TierTwoViewModelAttributeBuilder builder, ChannelViewModel channelViewModel)
        {
            builder.AddItem(
                _sourceAndSampleChannel.VoltageLimitRange.CreateEnumViewModelAttribute(
                    builder.AttributeUpdater,
                    null,
                    Strings.VoltageRange,
                    EnumControlType.TextBox));
        }

        public void Configure(IDriverOperations driverOperations)
        {
        }

        public void Query(IDriverOperations driverOperations, BatchedAttributeSetter batchedAttributeSetter)
        {
        }

        public void UpdateSetpoint(ISourceCapabilities sourceCapabilities)
        {
            // Do nothing
        }

        private readonly SourceAndSampleChannel _sourceAndSampleChannel;
    }
}

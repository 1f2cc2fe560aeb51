/*
 * Contract for a strategy that its owner calls to write settings to the driver, read them back
 * into a BatchedAttributeSetter, adjust setpoints to source capabilities, and add attributes to
 * tier-one and tier-two settings builders.
 */
using NationalInstruments.InstrumentFramework;
using NationalInstruments.InstrumentFramework.Internal;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal interface IComplianceLimitSymmetryStrategy
    {
        void Configure(IDriverOperations driverOperations);

        void Query(IDriverOperations driverOperations, BatchedAttributeSetter batchedAttributeSetter);

        void UpdateSetpoint(ISourceCapabilities sourceCapabilities);

        void BuildTierOneSettings(ISettingsPanelViewModelAttributeBuilder builder);

        void BuildTierTwoSettings(TierTwoViewModelAttributeBuilder builder, ChannelViewModel channelViewModel);
    }
}

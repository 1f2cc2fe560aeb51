/*
 * View model strategy for idle channels. Both layout properties return the idle row layouts, so an
 * idle channel still gets a row in the default and compact settings panel views. Every settings
 * builder, notification and registration method leaves its arguments unchanged. The only
 * collection it returns, the non-scrollable tier-two attribute list, is empty.
 */
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal sealed class IdleViewModelStrategy : IOperatingModeViewModelStrategy
    {
        /// <summary>
        /// The default view uses the standard idle row layout.
        /// </summary>
        public SettingsPanelRowLayoutInformation DefaultViewSettingsPanelRowLayoutInformation => SettingsPanelCustomRowLayoutInformation.IdleChannelRowLayoutInformation;

        /// <summary>
        /// The compact view uses its own idle row layout variant.
        /// </summary>
        public SettingsPanelRowLayoutInformation CompactViewSettingsPanelRowLayoutInformation => SettingsPanelCustomRowLayoutInformation.CompactViewIdleChannelRowLayoutInformation;

        public void BuildDefaultTierOneSettings(ISettingsPanelViewModelAttributeBuilder builder, InstrumentViewModel instrumentViewModel)
        { }

        public void BuildCompactTierOneHeader(ISettingsPanelViewModelAttributeBuilder builder, InstrumentViewModel instrumentViewModel)
        { }

        public void BuildCompactTierOneSettings(ISettingsPanelViewModelAttributeBuilder builder, InstrumentViewModel instrumentViewModel)
        { }

        public void BuildTierTwoSettings(TierTwoViewModelAttributeBuilder builder, InstrumentViewModel instrumentViewModel, ChannelViewModel channelViewModel)
        { }

        /// <summary>
        /// The list passed in is ignored, so no attribute changes are watched for idle channels.
        /// </summary>
        public void AddAttributeNotificationList(IViewModelAttributeActionList attributeNotificationList)
        { }

        public void UnregisterAttributeNotificationLists()
        { }

        public void AddTierTwoHostInformationDictionary(IDictionary<string, InstrumentPanelsTierTwoHostInformation> tierTwoInformationDictionary)
        { }

        public void CollectCommandSources(IList<InstrumentPanelsAuxiliaryTierTwoCommandSource> commandSources)
        { }

        public IEnumerable<IViewModelAttribute> CreateNonScrollableAttributeListCreatorDelegateForTierTwo()
        {
            return Enumerable.Empty<IViewModelAttribute>();
        }
    }
}

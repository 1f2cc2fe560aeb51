/*
 * Contract for the view-model side of an operating mode. It supplies row layouts for the default
 * and compact settings panels, fills tier-one and tier-two builders from the instrument and
 * channel view models, and contributes tier-two host information, command sources and a fixed
 * tier-two attribute list.
 */
using System.Collections.Generic;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal interface IOperatingModeViewModelStrategy
    {
        SettingsPanelRowLayoutInformation DefaultViewSettingsPanelRowLayoutInformation { get; }

        SettingsPanelRowLayoutInformation CompactViewSettingsPanelRowLayoutInformation { get; }

        void BuildDefaultTierOneSettings(ISettingsPanelViewModelAttributeBuilder builder, InstrumentViewModel instrumentViewModel);

        void BuildCompactTierOneHeader(ISettingsPanelViewModelAttributeBuilder builder, InstrumentViewModel instrumentViewModel);

        void BuildCompactTierOneSettings(ISettingsPanelViewModelAttributeBuilder builder, InstrumentViewModel instrumentViewModel);

        void BuildTierTwoSettings(TierTwoViewModelAttributeBuilder builder, InstrumentViewModel instrumentViewModel, ChannelViewModel channelViewModel);

        /// <summary>
        /// Takes a notification list to register; UnregisterAttributeNotificationLists is the
        /// matching call that removes them.
        /// </summary>
        void AddAttributeNotificationList(IViewModelAttributeActionList attributeNotificationList);

        void UnregisterAttributeNotificationLists();

        void AddTierTwoHostInformationDictionary(IDictionary<string, InstrumentPanelsTierTwoHostInformation> tierTwoInformationDictionary);

        void CollectCommandSources(IList<InstrumentPanelsAuxiliaryTierTwoCommandSource> commandSources);

        IEnumerable<IViewModelAttribute> CreateNonScrollableAttributeListCreatorDelegateForTierTwo();
    }
}

/*
 * Contract for the view-model side of a sweep instrument mode. It fills tier-one settings and
 * tier-two settings for a sweep channel, registers and unregisters its attribute notification
 * list, and contributes tier-two host information, command sources and a fixed tier-two attribute
 * list.
 */
using NationalInstruments.InstrumentFramework;
using NationalInstruments.InstrumentFramework.Internal;
using NationalInstruments.InstrumentFramework.Plugins;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Resources;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal interface ISweepInstrumentModeViewModelStrategy
    {
        void BuildTierOneSettings(ISettingsPanelViewModelAttributeBuilder builder);

        void BuildTierTwoSettings(TierTwoViewModelAttributeBuilder builder, SweepChannelViewModel sweepChannelViewModel);

        void RegisterAttributeNotificationList();

        void UnregisterAttributeNotificationList();

        void AddTierTwoHostInformationForChannels(IDictionary<string, InstrumentPanelsTierTwoHostInformation> tierTwoInformationDictionary);

        void CollectCommandSources(IList<InstrumentPanelsAuxiliaryTierTwoCommandSource> commandSources);

        IEnumerable<IViewModelAttribute> CreateNonScrollableAttributeListCreatorDelegateForTierTwo();
    }
}

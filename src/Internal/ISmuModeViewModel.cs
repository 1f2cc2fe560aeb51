/*
 * Contract for the view model of a source-measure mode. It gives the section and tier-two titles
 * and the minimum large-panel height, reacts to changed attributes, and fills settings, tier-two
 * items, host information and command sources for channels. It also clears the graph, handles
 * start and logs usage.
 */
using System.Collections.Generic;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal interface ISmuModeViewModel
    {
        string NonScrollableSectionHeaderTitle { get; }

        string TierTwoTitle { get; }

        void OnChangeAttributes(IReadOnlyCollection<IAttribute> attributes, InstrumentMemento instrumentMemento);

        double GetLargePanelMinimumHeight();

        void AddSettingsPanelViewModelAttributes(ISettingsPanelViewModelAttributeBuilder builder);

        void AddTierTwoListItemsForChannels(List<IInstrumentPanelsTierTwoListItem> tierTwoListItemsForChannels);

        void AddTierTwoHostInformationForChannels(IDictionary<string, InstrumentPanelsTierTwoHostInformation> tierTwoInformationDictionary);

        IEnumerable<InstrumentPanelsAuxiliaryTierTwoCommandSource> CollectChannelCommandSources();

        void ClearGraph();

        void OnStart();

        void LogSmuModeUsageCount();
    }
}

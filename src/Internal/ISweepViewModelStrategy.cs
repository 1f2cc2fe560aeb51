/*
 * Contract for how a sweep view presents itself: graph title, collapsibility, legend visibility,
 * header title and minimum large-panel height. It adds hooks that fill settings, tier-two items,
 * host information and channel command sources, and that update the plot legend from changed
 * attributes.
 */
using System.Collections.Generic;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal interface ISweepViewModelStrategy
    {
        string GraphTitle { get; }

        bool IsCollapsible { get; }

        bool IsPlotLegendVisible { get; }

        string NonScrollableSectionHeaderTitle { get; }

        double LargePanelMinimumHeight { get; }

        void AddSettingsPanelViewModelAttributes(ISettingsPanelViewModelAttributeBuilder builder);

        void AddTierTwoListItemsForChannels(List<IInstrumentPanelsTierTwoListItem> tierTwoListItemsForChannels);

        void AddTierTwoHostInformationForChannels(IDictionary<string, InstrumentPanelsTierTwoHostInformation> tierTwoInformationDictionary);

        void CollectChannelCommandSources(IList<InstrumentPanelsAuxiliaryTierTwoCommandSource> commandSources);

        void UpdatePlotLegend(IReadOnlyCollection<IAttribute> attributes);
    }
}

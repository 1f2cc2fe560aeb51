/*
 * Sweep view model strategy that contributes nothing. Titles are empty, the graph is not
 * collapsible, the plot legend is hidden and the minimum height is zero. Every method returns
 * without touching its argument, so the lists and dictionaries passed in come back unchanged.
 */
using System.Collections.Generic;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Represents the NoopSweepViewModelStrategy that provides a no operation strategy for the Magnus environment.
    /// </summary>
    internal sealed class NoopSweepViewModelStrategy : ISweepViewModelStrategy
    {
        public string GraphTitle => string.Empty;

        public bool IsCollapsible => false;

        public bool IsPlotLegendVisible => false;

        public string NonScrollableSectionHeaderTitle => string.Empty;

        /// <summary>
        /// Zero imposes no minimum height on the large panel.
        /// </summary>
        public double LargePanelMinimumHeight => 0;

        /// <inheritdoc cref="ISweepViewModelStrategy"/>
        public void AddSettingsPanelViewModelAttributes(ISettingsPanelViewModelAttributeBuilder builder)
        {
        }

        /// <inheritdoc cref="ISweepViewModelStrategy"/>
        public void AddTierTwoListItemsForChannels(
            List<IInstrumentPanelsTierTwoListItem> tierTwoListItemsForChannels)
        {
        }

        /// <inheritdoc cref="ISweepViewModelStrategy"/>
        public void AddTierTwoHostInformationForChannels(
            IDictionary<string, InstrumentPanelsTierTwoHostInformation> tierTwoInformationDictionary)
        {
        }

        /// <inheritdoc cref="ISweepViewModelStrategy"/>
        public void CollectChannelCommandSources(IList<InstrumentPanelsAuxiliaryTierTwoCommandSource> commandSources)
        {
        }

        /// <inheritdoc cref="ISweepViewModelStrategy"/>
        public void UpdatePlotLegend(IReadOnlyCollection<IAttribute> attributes)
        {
        }
    }
}

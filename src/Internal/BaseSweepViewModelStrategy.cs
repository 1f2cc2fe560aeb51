/*
 * Holds what all sweep-mode strategies share. It keeps the sweep view model passed to the
 * constructor and leaves titles, layout values, settings attributes, tier-two list items and
 * legend updates abstract. It gives empty defaults for the two optional channel hooks.
 */
using System.Collections.Generic;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// This is a base Sweep View Model strategy that can be derived from to provide sweep mode specific behaviors to the sweep view model
    /// </summary>
    internal abstract class BaseSweepViewModelStrategy : ISweepViewModelStrategy
    {
        /// <summary>
        /// Set once in the constructor so subclass overrides can read the sweep view model they
        /// serve.
        /// </summary>
        protected SweepViewModel SweepViewModel { get; }

        public BaseSweepViewModelStrategy(SweepViewModel sweepViewModel)
        {
            SweepViewModel = sweepViewModel;
        }
        public abstract string GraphTitle { get; }
        public abstract bool IsCollapsible { get; }
        public abstract string NonScrollableSectionHeaderTitle { get; }
        public abstract bool IsPlotLegendVisible { get; }
        public abstract double LargePanelMinimumHeight { get; }

        public abstract void AddSettingsPanelViewModelAttributes(ISettingsPanelViewModelAttributeBuilder builder);

        /// <summary>
        /// Empty by default, so a strategy that skips this leaves the dictionary unchanged.
        /// </summary>
        public virtual void AddTierTwoHostInformationForChannels(IDictionary<string, InstrumentPanelsTierTwoHostInformation> tierTwoInformationDictionary)
        {
        }

        public abstract void AddTierTwoListItemsForChannels(List<IInstrumentPanelsTierTwoListItem> tierTwoListItemsForChannels);

        /// <summary>
        /// Also empty by default, so the command source list stays as given unless a subclass
        /// overrides it.
        /// </summary>
        public virtual void CollectChannelCommandSources(IList<InstrumentPanelsAuxiliaryTierTwoCommandSource> commandSources)
        {
        }

        public abstract void UpdatePlotLegend(IReadOnlyCollection<IAttribute> attributes);
    }
}

using System.Collections.Generic;
using NationalInstruments.InstrumentFramework.Vps.Resources;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// The view model for a single channel sweep.
    /// </summary>
    internal sealed class SingleChannelSweepViewModelStrategy : BaseSweepViewModelStrategy
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SingleChannelSweepViewModelStrategy"/> class.
        /// </summary>
        /// <param name="sweepViewModel">The sweep viewmodel.</param>
        public SingleChannelSweepViewModelStrategy(SweepViewModel sweepViewModel)
            : base(sweepViewModel)
        {
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the graph title for single channel sweep.
        /// </summary>
        public override string GraphTitle
        {
            get
            {
                // LCR meter mode gets a generic sweep data title; every other mode is titled as an
                // I-V sweep.
                if (SweepViewModel.SingleOrInnerSweepChannel.SweepInstrumentMode.CurrentValue == SweepInstrumentMode.LcrMeter)
                {
                    return Strings.SweepData;
                }
                else
                {
                    return Strings.IVSweep;
                }
            }
        }

        /// <inheritdoc/>
        /// <remarks> The SMU sweep view is never collapsible, as it only has one channel. </remarks>
        public override bool IsCollapsible => false;

        /// <inheritdoc/>
        public override string NonScrollableSectionHeaderTitle => InstrumentFramework.Resources.Strings.Channel;

        /// <summary>
        /// Gets a boolean value indicating whether or not data plot legend is visible.
        /// </summary>
        public override bool IsPlotLegendVisible => false;

        /// <summary>
        /// Gets the large panel minimum height.
        /// </summary>
        public override double LargePanelMinimumHeight => 300;

        #endregion Properties

        #region Instance Methods

        /// <summary>
        /// Add settings panel view model attributes.
        /// </summary>
        /// <param name="builder"> The settings panel view model attribute builder. </param>
        public override void AddSettingsPanelViewModelAttributes(ISettingsPanelViewModelAttributeBuilder builder)
        {
            // The identifier is built from the single channel sweep mode name, so it stays
            // distinct from identifiers for other sweep modes.
            SweepViewModel.SingleOrInnerSweepChannelViewModel
                .AddSettingsPanelViewModelAttributes(builder, false, Strings.ChannelSource, "ChannelSettingsIdentifier" + SmuMode.SingleChannelSweep.ToString());
        }

        /// <summary>
        /// Add tier two list item for each channel.
        /// </summary>
        /// <param name="tierTwoListItemsForChannels">The list for tier two list items for channels.</param>
        public override void AddTierTwoListItemsForChannels(List<IInstrumentPanelsTierTwoListItem> tierTwoListItemsForChannels)
        {
            // Exactly one tier two item, for the single channel.
            tierTwoListItemsForChannels.Add(SweepViewModel.SingleOrInnerSweepChannelViewModel.CreateTierTwoListItem(Strings.SweepSource));
        }

        /// <summary>
        /// Add tier two host information for each channel.
        /// </summary>
        /// <param name="tierTwoInformationDictionary">The dictionary for tier two host information for each channel.</param>
        public override void AddTierTwoHostInformationForChannels(IDictionary<string, InstrumentPanelsTierTwoHostInformation> tierTwoInformationDictionary)
        {
            SweepViewModel.SingleOrInnerSweepChannelViewModel.AddTierTwoHostInformationForChannels(tierTwoInformationDictionary);
        }

        /// <summary>
        /// Collect channel command sources for each channel.
        /// </summary>
        /// <param name="commandSources">The collection for command sources.</param>
        public override void CollectChannelCommandSources(IList<InstrumentPanelsAuxiliaryTierTwoCommandSource> commandSources)
        {
            SweepViewModel.SingleOrInnerSweepChannelViewModel.CollectChannelCommandSources(commandSources);
        }

        /// <summary>
        /// Updates the plot legend.
        /// </summary>
        /// <param name="attributes">The attributes.</param>
        public override void UpdatePlotLegend(IReadOnlyCollection<IAttribute> attributes)
        {
        }
        #endregion Instance Methods
    }
}

using System.Collections.Generic;
using System.Linq;
using NationalInstruments.InstrumentFramework.Constants;
using Resources = NationalInstruments.InstrumentFramework.Vps.Resources;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
	/// <summary>
	/// A view model strategy for two channel sweep mode.
	/// </summary>
	internal sealed class TwoChannelSweepViewModelStrategy : BaseSweepViewModelStrategy
	{
		#region Constructor

		/// <summary>
		/// Constructs a view model strategy for two channel sweep mode.
		/// </summary>
		/// <param name="sweepViewModel">The sweep view model.</param>
		public TwoChannelSweepViewModelStrategy(SweepViewModel sweepViewModel)
			: base(sweepViewModel)
		{
		}

		#endregion

		#region SweepViewModelStrategy Overrides

		/// <summary>
		/// Gets the 'Graph' title for Two Channel IV Sweep.
		/// </summary>
		public override string GraphTitle
		{
			get
			{
				return Resources.Strings.TwoChannelIVSweep;
			}
		}

		/// <summary>
		/// Gets or sets whether the StackPanelDisplayContainer is collapsible.
		/// </summary>
		public override bool IsCollapsible
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Gets the instance header title of <see cref="StackPanelDisplayContainer" /> for settings.
		/// </summary>
		public override string NonScrollableSectionHeaderTitle
		{
			get
			{
				return Resources.Strings.Channels;
			}
		}

		/// <summary>
		/// Determines whether Plot Legend has a visible state or not.
		/// </summary>
		public override bool IsPlotLegendVisible
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Gets the minimum height in pixels of instrument panels displayed inside StackPanelDisplayContainer.
		/// </summary>
		public override double LargePanelMinimumHeight
		{
			get
			{
				// The minimum height is the graph minimum (300), plus the splitter, plus the
				// legend minimum (75). The base of zero only keeps the terms lined up.
				return 0
				+ SweepViewModel.GraphDisplayContainerViewModelAttributes.GetMinimumHeight(300)
				+ NationalInstruments.InstrumentFramework.Constants.InstrumentPanels.DisplayContainerSplitterHeight
				+ SweepViewModel.LegendDisplayContainerViewModelAttributes.GetMinimumHeight(75);
			}
		}

		/// <summary>
		/// Adds additional rows to the settings panel for Two Channel IV Sweep.
		/// </summary>
		/// <param name="builder">Container to add the view model attributes to.</param>
		public override void AddSettingsPanelViewModelAttributes(ISettingsPanelViewModelAttributeBuilder builder)
		{
			// Both channels share one settings identifier built from the mode name. The true
			// argument marks the inner channel and the false argument marks the outer one.
			SweepViewModel.SingleOrInnerSweepChannelViewModel.AddSettingsPanelViewModelAttributes(
				builder,
				true,
				Resources.Strings.SweepInnerChannelDescriptive,
				"ChannelSettingsIdentifier" + SmuMode.TwoChannelSweep.ToString());

			SweepViewModel.OuterSweepChannelViewModel.AddSettingsPanelViewModelAttributes(
				builder,
				false,
				Resources.Strings.SweepOuterChannelDescriptive,
				"ChannelSettingsIdentifier" + SmuMode.TwoChannelSweep.ToString());
		}

		/// <summary>
		/// Configures the tier two list view.
		/// </summary>
		/// <param name="tierTwoListItemsForChannels">The Tier Two list of items to populate.</param>
		public override void AddTierTwoListItemsForChannels(List<IInstrumentPanelsTierTwoListItem> tierTwoListItemsForChannels)
		{
			// Inner is added before outer, and this sets their order in the list.
			tierTwoListItemsForChannels.Add(SweepViewModel.SingleOrInnerSweepChannelViewModel.CreateTierTwoListItem(Resources.Strings.SweepInnerChannel));
			tierTwoListItemsForChannels.Add(SweepViewModel.OuterSweepChannelViewModel.CreateTierTwoListItem(Resources.Strings.SweepOuterChannel));
		}

		/// <summary>
		/// Updates the plot legend for TwoChannelSweep.
		/// </summary>
		/// <param name="attributes">Attributes that have changed.</param>
		public override void UpdatePlotLegend(IReadOnlyCollection<IAttribute> attributes)
		{
			// The outer channel name is refreshed on every call. The sweep legends are rebuilt
			// only when the outer sweep points are among the changed attributes.
			SweepViewModel.SweepPlotLegendViewModel.UpdateOuterChannelName(SweepViewModel.OuterSweepChannel.Source.CurrentValue);

			if (attributes.Contains(SweepViewModel.OuterSweepChannel.SmuSweepPointCollection))
			{
				SweepViewModel.SweepPlotLegendViewModel.UpdateSweepLegends(SweepViewModel.OuterSweepChannel);
			}
		}

		#endregion
	}
}

using System.Collections.Generic;
using NationalInstruments.InstrumentFramework.Vps.Resources;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// This type contains all the view model properties for a sweep channel. The panels it builds
    /// depend on the channel's sweep instrument mode: an SMU sweep or an LCR meter sweep, each
    /// built by its own strategy.
    /// </summary>
    internal sealed class SweepChannelViewModel : ChannelViewModel
    {
        private readonly SweepChannel _sweepChannel;

        /// <summary>
        /// One strategy per sweep instrument mode the channel supports; the LCR meter entry exists
        /// only on channels that support LCR.
        /// </summary>
        private readonly IDictionary<SweepInstrumentMode, ISweepInstrumentModeViewModelStrategy> _strategyForSweepInstrumentMode =
            new Dictionary<SweepInstrumentMode, ISweepInstrumentModeViewModelStrategy>();

        /// <summary>
        /// Initializes a new instance of the <see cref="SweepChannelViewModel"/> class.
        /// </summary>
        /// <param name="sweepChannel">
        /// The sweep channel, or <see langword="null"/> when the instrument has no channel in this
        /// role (the outer channel of an instrument with a single sweep channel).
        /// </param>
        /// <param name="instrumentViewModel">The instrument view model.</param>
        public SweepChannelViewModel(SweepChannel sweepChannel, InstrumentViewModel instrumentViewModel)
            : base(instrumentViewModel)
        {
            _sweepChannel = sweepChannel;

            // The sweep view model creates a view model for the outer role even when no channel
            // fills it; such a view model builds nothing.
            if (_sweepChannel == null)
            {
                return;
            }

            _strategyForSweepInstrumentMode.Add(
                SweepInstrumentMode.Smu,
                new SmuSweepInstrumentModeViewModelStrategy(_sweepChannel, instrumentViewModel, () => TierOneReadbackDisplayViewModel, () => TierTwoReadbackDisplayViewModel));
            if (_sweepChannel.SupportsLcrOperatingMode)
            {
                _strategyForSweepInstrumentMode.Add(SweepInstrumentMode.LcrMeter, new LcrSweepInstrumentModeViewModelStrategy(_sweepChannel, instrumentViewModel));
            }

            foreach (var strategy in _strategyForSweepInstrumentMode.Values)
            {
                strategy.RegisterAttributeNotificationList();
            }
        }

        /// <inheritdoc cref="ChannelViewModel.Channel"/>
        protected override Channel Channel => _sweepChannel;

        private ISweepInstrumentModeViewModelStrategy ActiveSweepInstrumentModeStrategy => _strategyForSweepInstrumentMode[_sweepChannel.SweepInstrumentMode.CurrentValue];

        /// <summary>
        /// Adds the channel's block to the settings panel: a header row with the channel and its
        /// tier two button, the sweep instrument mode on channels that support LCR, then the
        /// settings of the active sweep instrument mode.
        /// </summary>
        /// <param name="builder">The builder.</param>
        /// <param name="showBlockSeparator"><see langword="true"/> if a block separator should be shown;
        /// otherwise <see langword="false"/>.</param>
        /// <param name="description">The label of the channel in the header row, which names its role in the sweep.</param>
        /// <param name="tierTwoIdentifier">The identifier of the tier two window the header row opens.</param>
        public void AddSettingsPanelViewModelAttributes(ISettingsPanelViewModelAttributeBuilder builder, bool showBlockSeparator, string description, string tierTwoIdentifier)
        {
            using (builder.AddBlock(showBlockSeparator, _sweepChannel.DisplayColor.CurrentValue))
            {
                var tierTwoInformation = SettingsPanelGroupTierTwoInformationFactory.CreateSettingsPanelTierTwoInformation(
                    tierTwoIdentifier,
                    Channel.Name.CurrentValue,
                    new HelpSource("ChannelSettings"));

                using (builder.AddRow(SettingsPanelCustomRowLayoutInformation.SweepSourceRowLayoutInformation, tierTwoInformation))
                {
                    builder.AddItem(_sweepChannel.Alias.CreateReadOnlyStringViewModelAttribute(builder.AttributeUpdater, builder.Parent, description));
                }

                if (_strategyForSweepInstrumentMode.ContainsKey(SweepInstrumentMode.LcrMeter))
                {
                    using (builder.AddRow(SettingsPanelCustomRowLayoutInformation.LcrSweepInstrumentModeRowLayoutInformation))
                    {
                        builder.AddItem(_sweepChannel.SweepInstrumentMode.CreateEnumViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.SmuSweepMode));
                    }
                }

                ActiveSweepInstrumentModeStrategy.BuildTierOneSettings(builder);
            }
        }

        /// <summary>
        /// Adds the tier two hosts of every sweep instrument mode, so they exist before the user
        /// switches modes.
        /// </summary>
        /// <param name="tierTwoInformationDictionary">Dictionary to add tier two host information</param>
        public void AddTierTwoHostInformationForChannels(IDictionary<string, InstrumentPanelsTierTwoHostInformation> tierTwoInformationDictionary)
        {
            foreach (var strategy in _strategyForSweepInstrumentMode.Values)
            {
                strategy.AddTierTwoHostInformationForChannels(tierTwoInformationDictionary);
            }
        }

        /// <summary>
        /// Collects the auxiliary command sources of every sweep instrument mode.
        /// </summary>
        /// <param name="commandSources">The collection the command sources are added to.</param>
        public void CollectChannelCommandSources(IList<InstrumentPanelsAuxiliaryTierTwoCommandSource> commandSources)
        {
            foreach (var strategy in _strategyForSweepInstrumentMode.Values)
            {
                strategy.CollectCommandSources(commandSources);
            }
        }

        /// <inheritdoc cref="ChannelViewModel.CreateScrollableAttributeListCreatorDelegateForTierTwo()" />
        protected override ViewModelAttributeListCreatorDelegate CreateScrollableAttributeListCreatorDelegateForTierTwo() => () =>
        {
            var builder = new TierTwoViewModelAttributeBuilder(InstrumentViewModel.Instrument);
            ActiveSweepInstrumentModeStrategy.BuildTierTwoSettings(builder, this);
            return builder.ViewModelAttributes;
        };

        /// <inheritdoc cref="ChannelViewModel.CreateNonScrollableAttributeListCreatorDelegateForTierTwo()" />
        protected override ViewModelAttributeListCreatorDelegate CreateNonScrollableAttributeListCreatorDelegateForTierTwo() => () => ActiveSweepInstrumentModeStrategy.CreateNonScrollableAttributeListCreatorDelegateForTierTwo();

        /// <inheritdoc cref="ChannelViewModel.UnregisterAdditionalAttributeNotificationLists"/>
        protected override void UnregisterAdditionalAttributeNotificationLists()
        {
            foreach (var strategy in _strategyForSweepInstrumentMode.Values)
            {
                strategy.UnregisterAttributeNotificationList();
            }
        }
    }
}

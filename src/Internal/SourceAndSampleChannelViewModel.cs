/*
 * Builds the view model for a source-and-sample channel by keeping one view model strategy per
 * operating mode the device supports. Settings panel layout, tier two settings, command sources
 * and attribute notifications are handed to these strategies, and most per-mode work goes to the
 * strategy for the channel's current operating mode. The constructor creates the transient
 * response and tier-one indicator view models, then the strategy dictionary, then the notification
 * registration, because each later step uses what the earlier one built. Teardown through
 * UnregisterAdditionalAttributeNotificationLists undoes that registration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.Controls;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// This type contains all the view model properties for the source and sample channel.
    /// </summary>
    internal sealed class SourceAndSampleChannelViewModel : ChannelViewModel
    {
        #region Fields

        private readonly SourceAndSampleChannel _sourceAndSampleChannel;
        private readonly TransientResponseConfigurationViewModel _transientResponseConfigurationViewModel;
        private readonly TierOneIndicatorForTierTwoViewModel _tierOneIndicatorForTierTwoViewModel;

        /// <summary>
        /// Assigned once in the constructor by RegisterAttributeNotificationLists, which is why the
        /// unregister path dereferences it with the null-forgiving operator.
        /// </summary>
        private IViewModelAttributeActionList? _attributeNotificationList;
        /// <summary>
        /// Filled in the constructor. Idle, ConstantVoltage and ConstantCurrent are always present.
        /// Pulse, list and LCR entries are added only when the device capabilities report those
        /// modes.
        /// </summary>
        private IDictionary<OperatingMode, IOperatingModeViewModelStrategy>? _viewModelStrategyForOperatingModeDictionary;

        #endregion Fields

        #region Constructors

        public SourceAndSampleChannelViewModel(SourceAndSampleChannel sourceAndSampleChannel, InstrumentViewModel instrumentViewModel)
            : base(instrumentViewModel)
        {
            _sourceAndSampleChannel = sourceAndSampleChannel;
            // Both helper view models must exist before InitializeOperatingModeViewModelStrategies
            // runs, because the strategy constructor parameters take them.
            _transientResponseConfigurationViewModel = new TransientResponseConfigurationViewModel(sourceAndSampleChannel, instrumentViewModel);
            _tierOneIndicatorForTierTwoViewModel = new TierOneIndicatorForTierTwoViewModel(instrumentViewModel, sourceAndSampleChannel.GetAttributesForTierOneIndicatorForTierTwoView());
            // Must run before RegisterAttributeNotificationLists, which iterates the strategy
            // dictionary built here.
            InitializeOperatingModeViewModelStrategies(instrumentViewModel.InstrumentMemento);
            RegisterAttributeNotificationLists();
        }

        #endregion Constructors

        #region Properties

        /// <inheritdoc cref="SourceMeasureChannelViewModelBase.Channel"/>
        protected override Channel Channel => _sourceAndSampleChannel;

        /// <summary>
        /// Looked up again on every access, so a change to the channel's operating mode selects a
        /// different strategy on the next call. The current mode must be one of the keys added at
        /// construction, otherwise the indexer throws KeyNotFoundException.
        /// </summary>
        private IOperatingModeViewModelStrategy ActiveOperatingModeStrategy => _viewModelStrategyForOperatingModeDictionary![_sourceAndSampleChannel.OperatingMode.CurrentValue];

        #endregion Properties

        #region Methods

        /// <summary>
        /// Gets the tier two host information from all operating modes
        /// </summary>
        /// <param name="tierTwoInformationDictionary">Dictionary to add tier two host information</param>
        public void AddTierTwoHostInformations(IDictionary<string, InstrumentPanelsTierTwoHostInformation> tierTwoInformationDictionary)
        {
            // Walks every strategy, not only the active one, so the dictionary receives host
            // information for all supported modes at once.
            foreach (var strategy in _viewModelStrategyForOperatingModeDictionary!.Values)
            {
                strategy.AddTierTwoHostInformationDictionary(tierTwoInformationDictionary);
            }
        }

        /// <summary>
        /// Collects auxiliary command sources.
        /// </summary>
        /// <returns>Collection of AuxiliaryTierTwoCommandSources.</returns>
        public IEnumerable<InstrumentPanelsAuxiliaryTierTwoCommandSource> CollectChannelCommandSources()
        {
            // A single list is shared by all strategies, and each one appends its own command
            // sources to it. If no strategy adds anything, the result is an empty list.
            var commandSources = new List<InstrumentPanelsAuxiliaryTierTwoCommandSource>();

            foreach (var strategy in _viewModelStrategyForOperatingModeDictionary!.Values)
            {
                strategy.CollectCommandSources(commandSources);
            }

            return commandSources;
        }

        /// <inheritdoc cref="SourceMeasureChannelViewModelBase.CreateScrollableAttributeListCreatorDelegateForTierTwo()" />
        protected override ViewModelAttributeListCreatorDelegate CreateScrollableAttributeListCreatorDelegateForTierTwo() => () =>
        {
            // The delegate is run later by the caller, so the active strategy is resolved when the
            // list is built, not when the delegate is created.
            var builder = new TierTwoViewModelAttributeBuilder(InstrumentViewModel.Instrument);
            ActiveOperatingModeStrategy.BuildTierTwoSettings(builder, InstrumentViewModel, this);
            return builder.ViewModelAttributes;
        };

        /// <inheritdoc cref="SourceMeasureChannelViewModelBase.CreateNonScrollableAttributeListCreatorDelegateForTierTwo()" />
        protected override ViewModelAttributeListCreatorDelegate CreateNonScrollableAttributeListCreatorDelegateForTierTwo() => () => ActiveOperatingModeStrategy.CreateNonScrollableAttributeListCreatorDelegateForTierTwo();

        /// <inheritdoc cref="SourceMeasureChannelViewModelBase.UnregisterAdditionalAttributeNotificationLists"/>
        protected override void UnregisterAdditionalAttributeNotificationLists()
        {
            // Mirrors the registration in reverse. The helper view models and every strategy drop
            // their lists first, then this channel's own list is removed from the instrument view
            // model.
            _tierOneIndicatorForTierTwoViewModel.UnregisterAttributeNotificationLists();
            _transientResponseConfigurationViewModel.UnregisterAttributeNotificationLists();

            UnregisterAttributeNotificationListsForStrategies();

            InstrumentViewModel.RemoveAttributeActionList(_attributeNotificationList!);
        }

        private void RegisterAttributeNotificationLists()
        {
            // Each registered attribute change raises NotifyPropertyChanged. The
            // ShowPowerCalculation option additionally runs ToggleShowPowerCalculation.
            _attributeNotificationList = AttributeActionListFactory.CreateViewModelAttributeActionList(NotifyPropertyChanged);
            _attributeNotificationList.Add(_sourceAndSampleChannel.ChannelsViewOptions.ShowPowerCalculation, ToggleShowPowerCalculation);
            // Strategies append their entries to the same list before it is handed to the
            // instrument view model.
            RegisterAttributeNotificationsForStrategies(_attributeNotificationList);

            InstrumentViewModel.AddAttributeActionList(_attributeNotificationList);
        }

        private void RegisterAttributeNotificationsForStrategies(IViewModelAttributeActionList viewModelAttributeActionList)
        {
            foreach (var entry in _viewModelStrategyForOperatingModeDictionary!)
            {
                entry.Value.AddAttributeNotificationList(viewModelAttributeActionList);
            }
        }

        private void UnregisterAttributeNotificationListsForStrategies()
        {
            foreach (var entry in _viewModelStrategyForOperatingModeDictionary!)
            {
                entry.Value.UnregisterAttributeNotificationLists();
            }
        }

        /// <summary>
        /// Maps each operating mode to a view model strategy wrapping the matching model-side
        /// strategy from the channel. The readback display view models are passed as lambdas, so
        /// they are read when a strategy asks for them rather than at construction.
        /// </summary>
        private void InitializeOperatingModeViewModelStrategies(InstrumentMemento instrumentMemento)
        {
            // Create view model strategy constructor parameters.
            var viewModelStrategyConstructorParameters = new SmuOperatingModeViewModelStrategyConstructorParameters(
                _sourceAndSampleChannel,
                _transientResponseConfigurationViewModel,
                _tierOneIndicatorForTierTwoViewModel,
                InstrumentViewModel,
                () => TierOneReadbackDisplayViewModel,
                () => TierTwoReadbackDisplayViewModel);

            // Model-side strategies keyed by mode. Each entry is cast to the concrete type
            // expected for its mode, so a mismatched entry makes the cast throw
            // InvalidCastException.
            var operatingModeStrategiesInChannel = _sourceAndSampleChannel.StrategyForOperatingModeDictionary;

            // Add according operatingModeViewModelStrategies for all the supported operating modes.
            _viewModelStrategyForOperatingModeDictionary = new Dictionary<OperatingMode, IOperatingModeViewModelStrategy>
            {
                {OperatingMode.Idle, new IdleViewModelStrategy()},
                {OperatingMode.ConstantVoltage, new DcVoltageViewModelStrategy(viewModelStrategyConstructorParameters, (DcVoltageStrategy)operatingModeStrategiesInChannel[OperatingMode.ConstantVoltage])},
                {OperatingMode.ConstantCurrent, new DcCurrentViewModelStrategy(viewModelStrategyConstructorParameters, (DcCurrentStrategy)operatingModeStrategiesInChannel[OperatingMode.ConstantCurrent])},
            };

            // Support is decided only by PulseVoltage being listed, yet both PulseVoltage and
            // PulseCurrent entries are read. The channel's dictionary must therefore contain both
            // keys in that case.
            if (SupportsPulseOperatingMode())
            {
                //Accessing the individual strategies here, to avoid cast inside SmuOperatingModeViewmodelStrategy
                var pulseVoltageStrategy = ((CompositePulsingStrategy)operatingModeStrategiesInChannel[OperatingMode.PulseVoltage]).StrategyForOperatingMode[OperatingMode.PulseVoltage];
                // Each pulse entry is a composite strategy, and the inner strategy for the
                // specific mode is taken from its own StrategyForOperatingMode map.
                var pulseCurrentStrategy = ((CompositePulsingStrategy)operatingModeStrategiesInChannel[OperatingMode.PulseCurrent]).StrategyForOperatingMode[OperatingMode.PulseCurrent];
                _viewModelStrategyForOperatingModeDictionary.Add(OperatingMode.PulseVoltage, new PulseVoltageViewModelStrategy(viewModelStrategyConstructorParameters, (PulseVoltageStrategy)pulseVoltageStrategy));
                _viewModelStrategyForOperatingModeDictionary.Add(OperatingMode.PulseCurrent, new PulseCurrentViewModelStrategy(viewModelStrategyConstructorParameters, (PulseCurrentStrategy)pulseCurrentStrategy));
            }

            // True when either list mode is supported, and both list view model strategies are
            // then added. The channel's dictionary must hold both ListVoltage and ListCurrent.
            if (SupportsListOperatingMode())
            {
                _viewModelStrategyForOperatingModeDictionary.Add(OperatingMode.ListVoltage, new ListVoltageViewModelStrategy(viewModelStrategyConstructorParameters, (ListVoltageStrategy)operatingModeStrategiesInChannel[OperatingMode.ListVoltage], instrumentMemento));
                _viewModelStrategyForOperatingModeDictionary.Add(OperatingMode.ListCurrent, new ListCurrentViewModelStrategy(viewModelStrategyConstructorParameters, (ListCurrentStrategy)operatingModeStrategiesInChannel[OperatingMode.ListCurrent], instrumentMemento));
            }

            if (SupportsLcrOperatingMode())
            {
                // Unlike the other modes, the LCR strategy is built from the channel and
                // instrument view model directly, without the shared constructor parameters.
                _viewModelStrategyForOperatingModeDictionary.Add(OperatingMode.LCR, new LcrViewModelStrategy(_sourceAndSampleChannel, InstrumentViewModel));
            }
        }

        private void ToggleShowPowerCalculation()
        {
            // Copies the option's current value into the tier-one readback display whenever the
            // option's notification fires.
            TierOneReadbackDisplayViewModel.ShowPowerCalculationInTierOne = _sourceAndSampleChannel.ChannelsViewOptions.ShowPowerCalculation.CurrentValue;
        }

        /// <summary>
        /// Wraps an operating mode change in an update action. For example, choosing
        /// ConstantCurrent stops input and output, while choosing Idle stops only input.
        /// </summary>
        private IUpdateAction UpdateActionForOperatingModeAttribute(object newValueAsObject, Action completion)
        {
            var updateBehavior = UpdateBehavior.StopInputAndOutput;
            var newValue = (OperatingMode)newValueAsObject;

            // When switching to idle mode, we don't need to stop output since doing so will just turn output off.
            if (newValue == OperatingMode.Idle)
            {
                updateBehavior = UpdateBehavior.StopInput;
            }

            return new UpdateAction(() =>
            {
                // Autorange behavior is adjusted before the new mode is written, so it is already
                // in place when the mode change takes effect.
                UpdateAutorangeBehaviorForOperatingModeChange(newValue);

                _sourceAndSampleChannel.OperatingMode.CurrentValue = newValue;
            },
            completion,
            updateBehavior);
        }

        /// <summary>
        /// Default layout: one row holding the channel name and the operating mode drop-down,
        /// followed by the active strategy's tier-one settings outside that row.
        /// </summary>
        private void BuildDefaultSettingsPanelLayout(ISettingsPanelViewModelAttributeBuilder builder, ISettingsPanelGroupTierTwoInformation tierTwoInformation)
        {
            var defaultRowLayoutInformation = ActiveOperatingModeStrategy.DefaultViewSettingsPanelRowLayoutInformation;
            using (builder.AddRow(defaultRowLayoutInformation, tierTwoInformation))
            {
                _sourceAndSampleChannel.AddChannelNameToTier1SettingsPanel(builder);

                // Routes drop-down selections through UpdateActionForOperatingModeAttribute, so
                // the mode is changed with the matching stop behavior.
                var attributeStrategy = new EnumViewModelAttributeStrategy<OperatingMode>(_sourceAndSampleChannel.OperatingMode, UpdateActionForOperatingModeAttribute);
                builder.AddItem(_sourceAndSampleChannel.OperatingMode.CreateEnumViewModelAttribute(builder.AttributeUpdater, builder.Parent, string.Empty, EnumControlType.DropDownList, attributeStrategy));
            }

            ActiveOperatingModeStrategy.BuildDefaultTierOneSettings(builder, InstrumentViewModel);
        }

        /// <summary>
        /// Compact layout: the row holds the channel name plus a header from the active strategy,
        /// and the strategy's compact settings follow after the row.
        /// </summary>
        private void BuildCompactSettingsPanelLayout(ISettingsPanelViewModelAttributeBuilder builder, ISettingsPanelGroupTierTwoInformation tierTwoInformation)
        {
            var compactViewRowLayoutInformation = ActiveOperatingModeStrategy.CompactViewSettingsPanelRowLayoutInformation;
            using (builder.AddRow(compactViewRowLayoutInformation, tierTwoInformation))
            {
                _sourceAndSampleChannel.AddChannelNameToTier1SettingsPanel(builder);

                ActiveOperatingModeStrategy.BuildCompactTierOneHeader(builder, InstrumentViewModel);
            }

            ActiveOperatingModeStrategy.BuildCompactTierOneSettings(builder, InstrumentViewModel);
        }

        /// <summary>
        /// Adds attributes to the Settings Panel dictionary based on the CompactView setting.
        /// </summary>
        /// <param name="builder">The builder.</param>
        /// <param name="showBlockSeparator"><see langword="true"/> if a block separator should be shown;
        /// otherwise <see langword="false"/>.</param>
        public void AddSettingsPanelViewModelAttributes(ISettingsPanelViewModelAttributeBuilder builder, bool showBlockSeparator)
        {
            // The block is tinted with the channel's current display color. The using scope closes
            // the block after the layout is added.
            using (builder.AddBlock(showBlockSeparator, _sourceAndSampleChannel.DisplayColor.CurrentValue))
            {
                // The identifier suffix has only two outcomes. SmuMode SourceAndSample yields
                // "ChannelSettingsIdentifier" followed by SourceAndSample, and any other SMU mode
                // yields the WaveformAcquisition suffix.
                var tierTwoInformation = SettingsPanelGroupTierTwoInformationFactory.CreateSettingsPanelTierTwoInformation(
                    "ChannelSettingsIdentifier" + (InstrumentViewModel.InstrumentMemento.SmuMode.CurrentValue == SmuMode.SourceAndSample ? SmuMode.SourceAndSample : SmuMode.WaveformAcquisition),
                    Channel.Name.CurrentValue,
                    new HelpSource("ChannelSettings"));

                // The compact view option selects which layout builder fills the block.
                if (_sourceAndSampleChannel.ChannelsViewOptions.IsCompactView.CurrentValue)
                {
                    BuildCompactSettingsPanelLayout(builder, tierTwoInformation);
                }
                else
                {
                    BuildDefaultSettingsPanelLayout(builder, tierTwoInformation);
                }
            }
        }

        //Checks if the current instrument supports any type of list operating mode
        private bool SupportsListOperatingMode()
        {
            // Materialized with ToList because the sequence is checked twice, once for ListVoltage
            // and once for ListCurrent.
            var supportedOperatingModes = _sourceAndSampleChannel.DeviceCapabilities.GetSupportedOperatingModes(Channel.SourceIdInfo).ToList();
            return supportedOperatingModes.Contains(OperatingMode.ListVoltage) || supportedOperatingModes.Contains(OperatingMode.ListCurrent);
        }

        //Checks if the current instrument supports pulse operating mode
        private bool SupportsPulseOperatingMode()
        {
            // Only PulseVoltage is checked, and this single result gates both pulse modes.
            return _sourceAndSampleChannel.DeviceCapabilities.GetSupportedOperatingModes(Channel.SourceIdInfo).Contains(OperatingMode.PulseVoltage);
        }

        //Checks if the current instrument supports any type of LCR operating mode
        private bool SupportsLcrOperatingMode()
        {
            // Checks the device capabilities for this channel's source for the LCR mode.
            return _sourceAndSampleChannel.DeviceCapabilities.GetSupportedOperatingModes(Channel.SourceIdInfo).Contains(OperatingMode.LCR);
        }
        #endregion Methods
    }
}

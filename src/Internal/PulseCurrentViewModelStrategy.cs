/*
 * Builds the settings-panel items for an SMU channel in pulse-current mode, taking every attribute
 * from the PulseCurrentStrategy passed to the constructor. The tier-one and tier-two build methods
 * both add the pulse on/off times and the compliance-limit items from the strategy's active
 * symmetry strategy. Before adding anything, both build paths create the pulse-level and
 * bias-level configuration view models once and share them. They then register factories that
 * create one control per level and tier on first request and cache it.
 * UnregisterAttributeNotificationLists releases the action lists of whichever view models exist so
 * far.
 */
using System.Windows;
using NationalInstruments.Controls;
using NationalInstruments.InstrumentFramework.Controls;
using NationalInstruments.InstrumentFramework.Vps.Resources;
using NationalInstruments.Shell;


namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal sealed class PulseCurrentViewModelStrategy : SmuOperatingModeViewModelStrategy
    {
        /// <summary>
        /// Model-side strategy that supplies every attribute, software limit and the compliance
        /// symmetry strategy used by this view model strategy.
        /// </summary>
        private readonly PulseCurrentStrategy _pulseCurrentModelStrategy;

        /// <summary>
        /// The pulse-level view model is shared by the tier-one and tier-two pulse-level controls
        /// below, so edits in either tier act on the same object; all three fields stay null until
        /// the first build call.
        /// </summary>
        private SetPointLevelConfigurationControlViewModel _pulseAmperageLevelConfigurationControlViewModel;
        private SetPointLevelConfigurationTierOneControl _pulseAmperageLevelConfigurationTierOneControl;
        private SetPointLevelConfigurationTierTwoControl _pulseAmperageLevelConfigurationTierTwoControl;

        /// <summary>
        /// Bias-level counterparts of the pulse-level fields, with the same sharing and lazy
        /// creation.
        /// </summary>
        private SetPointLevelConfigurationControlViewModel _pulseBiasAmperageLevelConfigurationControlViewModel;
        private SetPointLevelConfigurationTierOneControl _pulseBiasAmperageLevelConfigurationTierOneControl;
        private SetPointLevelConfigurationTierTwoControl _pulseBiasAmperageLevelConfigurationTierTwoControl;

        /// <summary>
        /// This is read from the model strategy on every access, so each build call uses whichever
        /// symmetry strategy is active at that moment.
        /// </summary>
        private IComplianceLimitSymmetryStrategy ActiveComplianceLimitSymmetryStrategy => _pulseCurrentModelStrategy.ActiveComplianceLimitSymmetryStrategy;

        public PulseCurrentViewModelStrategy(SmuOperatingModeViewModelStrategyConstructorParameters parameters, PulseCurrentStrategy operatingModeStrategy) : base(parameters)
        {
            _pulseCurrentModelStrategy = operatingModeStrategy;
        }

        public override void BuildOperatingModeSpecificDefaultTierOneSettings(ISettingsPanelViewModelAttributeBuilder builder, InstrumentViewModel instrumentViewModel)
        {
            // Row order matters for layout: the pulse-level and bias-level controls come first,
            // then the output switch.
            using (builder.AddRow(SettingsPanelCustomRowLayoutInformation.OutputRowLayoutInformation))
            {
                CreateSetPointLevelConfigurationTierOneControls(builder, instrumentViewModel);

                //Output enabled attribute
                builder.AddItem(SourceAndSampleChannel.OutputEnabled.CreateBooleanViewModelAttribute(builder.AttributeUpdater, builder.Parent,
                    Strings.Output, BooleanControlType.Switch));
            }
            using (builder.AddRow())
            {
                // The second row holds the pulse on and off times, which are shown with 3 to 5
                // significant digits.
                builder.AddItem(_pulseCurrentModelStrategy.CompositePulsingStrategy.PulseOnTime.CreateDoubleViewModelAttribute(builder.AttributeUpdater, builder.Parent,
                    Strings.OnTime, NumericTextBoxInteractionModes.SignificantDigits35));
                builder.AddItem(_pulseCurrentModelStrategy.CompositePulsingStrategy.PulseOffTime.CreateDoubleViewModelAttribute(builder.AttributeUpdater, builder.Parent,
                    Strings.OffTime, NumericTextBoxInteractionModes.SignificantDigits35));

                // The compliance-limit items from the active symmetry strategy are appended to the
                // same row as the pulse times.
                ActiveComplianceLimitSymmetryStrategy.BuildTierOneSettings(builder);
            }
        }

        public override void BuildOperatingModeSpecificTierTwoSettings(TierTwoViewModelAttributeBuilder builder, InstrumentViewModel instrumentViewModel,
            ChannelViewModel channelViewModel)
        {
            // The shared level view models must exist before the tier-two controls are registered;
            // this call creates them if the tier-one build has not run yet.
            CreateSetPointLevelConfigurationTierTwoControls(builder, instrumentViewModel);

            builder.AddItem(_pulseCurrentModelStrategy.PulseAmperageLevelRange.CreateEnumViewModelAttribute(builder.AttributeUpdater, builder.Parent,
                Strings.PulseCurrentLevelRange, EnumControlType.List));
            builder.AddItem(_pulseCurrentModelStrategy.CompositePulsingStrategy.PulseOnTime.CreateDoubleViewModelAttribute(builder.AttributeUpdater, builder.Parent,
                Strings.PulseOnTime, NumericTextBoxInteractionModes.SignificantDigits35));
            builder.AddItem(_pulseCurrentModelStrategy.CompositePulsingStrategy.PulseOffTime.CreateDoubleViewModelAttribute(builder.AttributeUpdater, builder.Parent,
                Strings.PulseOffTime, NumericTextBoxInteractionModes.SignificantDigits35));

            // These channel-level attributes are added after the pulse items, so they appear below
            // them in the tier-two panel.
            channelViewModel.AddSenseModeViewModelAttribute(builder);
            channelViewModel.AddOutputEnabledViewModelAttribute(builder, SourceAndSampleChannel.OutputEnabled);
            channelViewModel.AddCableTypeAttributeToSettingsPanel(builder);
            ActiveComplianceLimitSymmetryStrategy.BuildTierTwoSettings(builder, channelViewModel);
        }

        public override void UnregisterAttributeNotificationLists()
        {
            // The null-conditional calls let this run before either build method has created the
            // view models; in that case it does nothing.
            _pulseAmperageLevelConfigurationControlViewModel?.UnregisterAttributeActionLists();
            _pulseBiasAmperageLevelConfigurationControlViewModel?.UnregisterAttributeActionLists();
        }

        private void CreateSetPointLevelConfigurationControlViewModels(IInstrumentViewModel instrumentViewModel)
        {
            // The existing instance is kept when present, so repeated or mixed tier-one and
            // tier-two builds never create a second view model that the controls could bind to
            // separately.
            _pulseAmperageLevelConfigurationControlViewModel = _pulseAmperageLevelConfigurationControlViewModel ??
                                                               new SetPointLevelConfigurationControlViewModel(
                                                                   _pulseCurrentModelStrategy.PulseAmperageLevelSoftwareLimitAttributes,
                                                                   _pulseCurrentModelStrategy.PulseAmperageLevel,
                                                                   Strings.PulseLevel,
                                                                   Strings.PulseCurrentLevel, instrumentViewModel);
            
            // The bias level uses its own software-limit attributes and labels; apart from that it
            // is built the same way as the pulse level.
            _pulseBiasAmperageLevelConfigurationControlViewModel = _pulseBiasAmperageLevelConfigurationControlViewModel ??
                                                             new SetPointLevelConfigurationControlViewModel(
                                                                 _pulseCurrentModelStrategy.PulseBiasAmperageLevelSoftwareLimitAttributes,
                                                                 _pulseCurrentModelStrategy.PulseBiasAmperageLevel,
                                                                 Strings.BiasLevel,
                                                                 Strings.PulseBiasCurrentLevel,
                                                                 instrumentViewModel);
        }

        private void CreateSetPointLevelConfigurationTierOneControls(ISettingsPanelViewModelAttributeBuilder builder, IInstrumentViewModel instrumentViewModel)
        {
            CreateSetPointLevelConfigurationControlViewModels(instrumentViewModel);

            // The factory defers creating the control until the panel requests the visual; the
            // cached field means later requests get the same control instance back.
            var customVisualFactory = new CustomVisualFactory(() =>
                _pulseAmperageLevelConfigurationTierOneControl ?? (_pulseAmperageLevelConfigurationTierOneControl =
                    new SetPointLevelConfigurationTierOneControl(_pulseAmperageLevelConfigurationControlViewModel)));
            builder.AddCustomItem(customVisualFactory);
            
            // In tier one the bias-level item is added after the pulse-level item, so it appears
            // second.
            var customOffVisualFactory = new CustomVisualFactory(() =>
                _pulseBiasAmperageLevelConfigurationTierOneControl ?? (_pulseBiasAmperageLevelConfigurationTierOneControl =
                    new SetPointLevelConfigurationTierOneControl(_pulseBiasAmperageLevelConfigurationControlViewModel)));
            builder.AddCustomItem(customOffVisualFactory);
        }

        private void CreateSetPointLevelConfigurationTierTwoControls(TierTwoViewModelAttributeBuilder builder, IInstrumentViewModel instrumentViewModel)
        {
            CreateSetPointLevelConfigurationControlViewModels(instrumentViewModel);

            // Tier two adds the bias level before the pulse level, which is the reverse of the
            // tier-one order; both items take automatic grid sizing.
            var customOffVisualFactory = new CustomVisualFactory(() =>
                _pulseBiasAmperageLevelConfigurationTierTwoControl ?? (_pulseBiasAmperageLevelConfigurationTierTwoControl =
                    new SetPointLevelConfigurationTierTwoControl(_pulseBiasAmperageLevelConfigurationControlViewModel)));
            builder.AddCustomItem(customOffVisualFactory, GridLength.Auto);
            
            var customVisualFactory = new CustomVisualFactory(() =>
                _pulseAmperageLevelConfigurationTierTwoControl ?? (_pulseAmperageLevelConfigurationTierTwoControl =
                    new SetPointLevelConfigurationTierTwoControl(_pulseAmperageLevelConfigurationControlViewModel)));
            builder.AddCustomItem(customVisualFactory, GridLength.Auto);
        }
    }
}

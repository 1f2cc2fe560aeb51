/*
 * Supplies the settings-panel content for the pulse-voltage operating mode of a source-measure
 * channel, reading every attribute it shows from the PulseVoltageStrategy passed in. The tier-one
 * and tier-two builders both go through CreateSetPointLevelConfigurationControlViewModels, which
 * creates the pulse-level and bias-level configuration view models once and shares them between
 * the two tiers. The custom controls that wrap those view models are created on first use inside
 * visual factories and cached in fields, so later builds reuse the same instances.
 * UnregisterAttributeNotificationLists releases the attribute subscriptions of the two shared view
 * models when the mode is torn down.
 */
using System.Windows;
using NationalInstruments.Controls;
using NationalInstruments.InstrumentFramework.Vps.Resources;
using NationalInstruments.Shell;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal sealed class PulseVoltageViewModelStrategy : SmuOperatingModeViewModelStrategy
    {
        /// <summary>
        /// Source of every pulse attribute shown here; it is set once in the constructor and never
        /// replaced.
        /// </summary>
        private readonly PulseVoltageStrategy _pulseVoltageModelStrategy;

        /// <summary>
        /// Pulse-level view model and its tier-one and tier-two controls. The view model is created
        /// on the first build of either tier, and each control only when its visual factory first
        /// runs.
        /// </summary>
        private SetPointLevelConfigurationControlViewModel _pulseVoltageLevelConfigurationControlViewModel;
        private SetPointLevelConfigurationTierOneControl _pulseVoltageLevelConfigurationTierOneControl;
        private SetPointLevelConfigurationTierTwoControl _pulseVoltageLevelConfigurationTierTwoControl;

        /// <summary>
        /// The same trio for the bias level, kept in step with the pulse-level fields above.
        /// </summary>
        private SetPointLevelConfigurationControlViewModel _pulseBiasVoltageLevelConfigurationControlViewModel;
        private SetPointLevelConfigurationTierOneControl _pulseBiasVoltageLevelConfigurationTierOneControl;
        private SetPointLevelConfigurationTierTwoControl _pulseBiasVoltageLevelConfigurationTierTwoControl;

        public PulseVoltageViewModelStrategy(SmuOperatingModeViewModelStrategyConstructorParameters parameters, PulseVoltageStrategy operatingModeStrategy)
            : base(parameters)
        {
            _pulseVoltageModelStrategy = operatingModeStrategy;
        }

        /// <summary>
        /// Read through on every access rather than cached, so each build uses whichever symmetry
        /// strategy the model strategy reports as active at that moment.
        /// </summary>
        private IComplianceLimitSymmetryStrategy ActiveComplianceLimitSymmetryStrategy
        {
            get { return _pulseVoltageModelStrategy.ActiveComplianceLimitSymmetryStrategy; }
        }

        public override void BuildOperatingModeSpecificDefaultTierOneSettings(ISettingsPanelViewModelAttributeBuilder builder, Internal.InstrumentViewModel instrumentViewModel)
        {
            // Output Row
            using (builder.AddRow(SettingsPanelCustomRowLayoutInformation.OutputRowLayoutInformation))
            {
                // Adds both level controls to the output row ahead of the Output button; the
                // helper makes sure the view models exist before the factory lambdas can run.
                CreateSetPointLevelConfigurationTierOneControls(builder, instrumentViewModel);

                builder.AddItem(SourceAndSampleChannel.OutputEnabled.CreateBooleanViewModelAttribute(builder.AttributeUpdater, builder.Parent,
                    Strings.Output, BooleanControlType.Button));
            }

            // The second row holds the pulse on and off times, followed by whatever tier-one items
            // the active compliance-limit symmetry strategy adds.
            using (builder.AddRow())
            {
                builder.AddItem(_pulseVoltageModelStrategy.CompositePulsingStrategy.PulseOnTime.CreateDoubleViewModelAttribute(builder.AttributeUpdater, builder.Parent,
                    Strings.OnTime, NumericTextBoxInteractionModes.MinimumDefaultMaximum));
                builder.AddItem(_pulseVoltageModelStrategy.CompositePulsingStrategy.PulseOffTime.CreateDoubleViewModelAttribute(builder.AttributeUpdater, builder.Parent,
                    Strings.OffTime, NumericTextBoxInteractionModes.MinimumDefaultMaximum));

                ActiveComplianceLimitSymmetryStrategy.BuildTierOneSettings(builder);
            }
        }

        public override void BuildOperatingModeSpecificTierTwoSettings(TierTwoViewModelAttributeBuilder builder, Internal.InstrumentViewModel instrumentViewModel, ChannelViewModel channelViewModel)
        {
            // The level controls are added first, before the range selector and the timing fields.
            CreateSetPointLevelConfigurationTierTwoControls(builder, instrumentViewModel);
            builder.AddItem(_pulseVoltageModelStrategy.PulseVoltageLevelRange.CreateEnumViewModelAttribute(builder.AttributeUpdater, builder.Parent,
                Strings.PulseVoltageLevelRange, EnumControlType.SegmentedButton));

            builder.AddItem(_pulseVoltageModelStrategy.CompositePulsingStrategy.PulseOnTime.CreateDoubleViewModelAttribute(builder.AttributeUpdater, builder.Parent,
                Strings.PulseOnTime, NumericTextBoxInteractionModes.MinimumDefaultMaximum));
            builder.AddItem(_pulseVoltageModelStrategy.CompositePulsingStrategy.PulseOffTime.CreateDoubleViewModelAttribute(builder.AttributeUpdater, builder.Parent,
                Strings.PulseOffTime, NumericTextBoxInteractionModes.MinimumDefaultMaximum));

            // Channel-wide items come from the channel view model, and the compliance-limit
            // symmetry strategy adds its items last.
            channelViewModel.AddSenseModeViewModelAttribute(builder);
            channelViewModel.AddOutputEnabledViewModelAttribute(builder, SourceAndSampleChannel.OutputEnabled);
            channelViewModel.AddCableTypeAttributeToSettingsPanel(builder);
            ActiveComplianceLimitSymmetryStrategy.BuildTierTwoSettings(builder, channelViewModel);
        }

        public override void UnregisterAttributeNotificationLists()
        {
            // The null-conditional calls make this a no-op for any view model that was never
            // created because no panel was built.
            _pulseVoltageLevelConfigurationControlViewModel?.UnregisterAttributeActionLists();
            _pulseBiasVoltageLevelConfigurationControlViewModel?.UnregisterAttributeActionLists();
        }

        private void CreateSetPointLevelConfigurationControlViewModels(IInstrumentViewModel instrumentViewModel)
        {
            // The ?? keeps an existing view model, so calling this from both tier builders yields
            // one shared instance per level rather than two, and the tier-one and tier-two
            // controls bind to the same object.
            _pulseVoltageLevelConfigurationControlViewModel = _pulseVoltageLevelConfigurationControlViewModel ??
                new SetPointLevelConfigurationControlViewModel(
                    _pulseVoltageModelStrategy.PulseVoltageLevelSoftwareLimitAttributes,
                    _pulseVoltageModelStrategy.PulseVoltageLevel,
                    Strings.PulseLevel,
                    Strings.PulseVoltageLevel,
                    instrumentViewModel);

            _pulseBiasVoltageLevelConfigurationControlViewModel = _pulseBiasVoltageLevelConfigurationControlViewModel ??
                new SetPointLevelConfigurationControlViewModel(
                    _pulseVoltageModelStrategy.PulseBiasVoltageLevelSoftwareLimitAttributes,
                    _pulseVoltageModelStrategy.PulseBiasVoltageLevel,
                    Strings.BiasLevel,
                    Strings.PulseBiasVoltageLevel,
                    instrumentViewModel);
        }

        private void CreateSetPointLevelConfigurationTierOneControls(ISettingsPanelViewModelAttributeBuilder builder, Internal.InstrumentViewModel instrumentViewModel)
        {
            // Must run before the factories below, because their lambdas read the view model
            // fields when the visual is first created.
            CreateSetPointLevelConfigurationControlViewModels(instrumentViewModel);

            // The lambda creates the control on its first call and stores it, so every later call
            // returns that same control bound to the pulse-level view model.
            var customVisualFactoryForSetPointLevelConfigurationTierOneControl = new Controls.CustomVisualFactory(() =>
                _pulseVoltageLevelConfigurationTierOneControl ?? (_pulseVoltageLevelConfigurationTierOneControl =
                    new SetPointLevelConfigurationTierOneControl(_pulseVoltageLevelConfigurationControlViewModel)));
            builder.AddCustomItem(customVisualFactoryForSetPointLevelConfigurationTierOneControl);

            // The bias-level control is added after the pulse-level one, so tier one shows pulse,
            // then bias.
            var customVisualFactoryForPulseBiasVoltageLevelConfigurationTierOneControl = new Controls.CustomVisualFactory(() =>
                _pulseBiasVoltageLevelConfigurationTierOneControl ?? (_pulseBiasVoltageLevelConfigurationTierOneControl =
                    new SetPointLevelConfigurationTierOneControl(_pulseBiasVoltageLevelConfigurationControlViewModel)));
            builder.AddCustomItem(customVisualFactoryForPulseBiasVoltageLevelConfigurationTierOneControl);
        }

        private void CreateSetPointLevelConfigurationTierTwoControls(TierTwoViewModelAttributeBuilder builder, IInstrumentViewModel instrumentViewModel)
        {
            CreateSetPointLevelConfigurationControlViewModels(instrumentViewModel);

            // Tier two adds the bias-level control before the pulse-level one, the reverse of tier
            // one, and both are added with GridLength.Auto sizing.
            var customVisualFactoryForPulseBiasVoltageLevelConfigurationTierTwoControl = new Controls.CustomVisualFactory(() =>
                _pulseBiasVoltageLevelConfigurationTierTwoControl ?? (_pulseBiasVoltageLevelConfigurationTierTwoControl =
                    new SetPointLevelConfigurationTierTwoControl(_pulseBiasVoltageLevelConfigurationControlViewModel)));
            builder.AddCustomItem(customVisualFactoryForPulseBiasVoltageLevelConfigurationTierTwoControl, GridLength.Auto);

            var customVisualFactoryForSetPointLevelConfigurationTierTwoControl = new Controls.CustomVisualFactory(() =>
                _pulseVoltageLevelConfigurationTierTwoControl ?? (_pulseVoltageLevelConfigurationTierTwoControl =
                    new SetPointLevelConfigurationTierTwoControl(_pulseVoltageLevelConfigurationControlViewModel)));
            builder.AddCustomItem(customVisualFactoryForSetPointLevelConfigurationTierTwoControl, GridLength.Auto);
        }
    }
}

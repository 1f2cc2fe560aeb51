/*
 * Builds the settings-panel UI for the constant-voltage DC mode on top of the model-side strategy.
 * Tier-one and tier-two panels get a setpoint-level control plus range, sense, output and cable
 * attributes. The current-limit parts come from whichever symmetry strategy is active when each
 * panel is built. The setpoint view model is created lazily and shared by both tier controls, and
 * each control is created once and then reused. UnregisterAttributeNotificationLists releases the
 * shared view model's action lists.
 */
using System.Windows;
using NationalInstruments.InstrumentFramework.Controls;
using NationalInstruments.InstrumentFramework.Vps.Resources;
using NationalInstruments.Shell;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal sealed class DcVoltageViewModelStrategy : SmuOperatingModeViewModelStrategy
    {
        private readonly DcVoltageStrategy _constantVoltageModelStrategy;
        /// <summary>
        /// Shared by both tier controls. It stays null until either control is first requested.
        /// </summary>
        private SetPointLevelConfigurationControlViewModel _setPointLevelConfigurationControlViewModel;
        private SetPointLevelConfigurationTierOneControl _setPointLevelConfigurationTierOneControl;
        private SetPointLevelConfigurationTierTwoControl _setPointLevelConfigurationTierTwoControl;

        public DcVoltageViewModelStrategy(SmuOperatingModeViewModelStrategyConstructorParameters parameters, DcVoltageStrategy operatingModeStrategy)
            : base(parameters)
        {
            _constantVoltageModelStrategy = operatingModeStrategy;
        }

        /// <summary>
        /// Read through the model strategy on each access, so panels built after a symmetry change
        /// use the new strategy.
        /// </summary>
        private IComplianceLimitSymmetryStrategy ActiveComplianceLimitSymmetryStrategy => _constantVoltageModelStrategy.ActiveComplianceLimitSymmetryStrategy;

        public override void BuildOperatingModeSpecificDefaultTierOneSettings(ISettingsPanelViewModelAttributeBuilder builder, InstrumentViewModel instrumentViewModel)
        {
            using (builder.AddRow(SettingsPanelCustomRowLayoutInformation.OutputRowLayoutInformation))
            {
                // The control is created only when the factory runs, not when the row is added.
                builder.AddCustomItem(new CustomVisualFactory(() => CreateSetPointLevelConfigurationTierOneControl(instrumentViewModel)));
                ActiveComplianceLimitSymmetryStrategy.BuildTierOneSettings(builder);
                builder.AddItem(SourceAndSampleChannel.OutputEnabled.CreateBooleanViewModelAttribute(builder.AttributeUpdater,
                                                                                                     builder.Parent,
                                                                                                     Strings.Output,
                                                                                                     BooleanControlType.Toggle /* Used for left side style toggle */));
            }
        }

        public override void BuildOperatingModeSpecificTierTwoSettings(TierTwoViewModelAttributeBuilder builder, InstrumentViewModel instrumentViewModel,
                                                                       ChannelViewModel channelViewModel)
        {
            builder.AddCustomItem(new CustomVisualFactory(() => CreateSetPointLevelConfigurationTierTwoControl(instrumentViewModel)), GridLength.Auto);
            channelViewModel.AddAutoRangeAttributes(builder, Strings.VoltageLevelRange, SourceAndSampleChannel.VoltageLevelRange, SourceAndSampleChannel.VoltageLevelAutorange);
            channelViewModel.AddSenseModeViewModelAttribute(builder);
            channelViewModel.AddOutputEnabledViewModelAttribute(builder, SourceAndSampleChannel.OutputEnabled);
            channelViewModel.AddCableTypeAttributeToSettingsPanel(builder);
            // The current-limit settings follow the cable type and precede the optional conduction
            // voltage settings.
            ActiveComplianceLimitSymmetryStrategy.BuildTierTwoSettings(builder, channelViewModel);

            // Conduction voltage settings are shown only when the model strategy reports device
            // support for this source.
            if (_constantVoltageModelStrategy.SupportsConductionVoltage)
            {
                BuildTierTwoConductionVoltageSettings(builder);
            }
        }

        public override void BuildSmuMeasurementAutorangeSettings(TierTwoViewModelAttributeBuilder builder, ChannelViewModel channelViewModel)
        {
            // The whole autorange group is left out in waveform acquisition mode.
            var isWaveformAcquisitionMode = SourceAndSampleChannel.SmuMode.CurrentValue == SmuMode.WaveformAcquisition;
            channelViewModel.AddSmuMeasurementAutorangeAttributes(builder, SourceAndSampleChannel, OperatingMode.ConstantVoltage, isWaveformAcquisitionMode);
        }

        public override void UnregisterAttributeNotificationLists()
        {
            // The null-conditional is needed because the view model exists only after a setpoint
            // control has been built.
            _setPointLevelConfigurationControlViewModel?.UnregisterAttributeActionLists();
        }

        private void CreateSetPointLevelConfigurationControlViewModel(IInstrumentViewModel instrumentViewModel)
        {
            // An existing view model is reused, so the instrumentViewModel passed on later calls
            // is ignored.
            _setPointLevelConfigurationControlViewModel = _setPointLevelConfigurationControlViewModel ?? new SetPointLevelConfigurationControlViewModel(
                _constantVoltageModelStrategy.VoltageLevelSoftwareLimitAttributes,
                SourceAndSampleChannel.VoltageLevel,
                Strings.Level,
                Strings.VoltageLevel,
                instrumentViewModel);
        }

        private SetPointLevelConfigurationTierOneControl CreateSetPointLevelConfigurationTierOneControl(IInstrumentViewModel instrumentViewModel)
        {
            CreateSetPointLevelConfigurationControlViewModel(instrumentViewModel);
            // The first control is cached, and later factory calls return that same instance. The
            // tier-two control below is cached the same way.
            return _setPointLevelConfigurationTierOneControl = _setPointLevelConfigurationTierOneControl ?? new SetPointLevelConfigurationTierOneControl(_setPointLevelConfigurationControlViewModel);
        }

        private SetPointLevelConfigurationTierTwoControl CreateSetPointLevelConfigurationTierTwoControl(IInstrumentViewModel instrumentViewModel)
        {
            CreateSetPointLevelConfigurationControlViewModel(instrumentViewModel);
            return _setPointLevelConfigurationTierTwoControl = _setPointLevelConfigurationTierTwoControl ?? new SetPointLevelConfigurationTierTwoControl(_setPointLevelConfigurationControlViewModel);
        }
    }
}

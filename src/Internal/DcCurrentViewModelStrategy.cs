/*
 * Builds the settings panel content for constant-current mode from the paired DcCurrentStrategy's
 * attributes and active compliance strategy. The tier-one and tier-two setpoint controls are
 * created lazily by factory callbacks. Both share one control view model, made on first use and
 * released through UnregisterAttributeNotificationLists.
 */
using System.Windows;
using NationalInstruments.InstrumentFramework.Controls;
using NationalInstruments.InstrumentFramework.Vps.Resources;


namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// View model strategy used when the SMU's operating mode is set to direct current.
    /// </summary>
    internal sealed class DcCurrentViewModelStrategy : SmuOperatingModeViewModelStrategy
    {
        /// <summary>
        /// The model strategy whose attributes, feature checks and active compliance strategy
        /// decide which rows are built.
        /// </summary>
        private readonly DcCurrentStrategy _constantCurrentModelStrategy;

        /// <summary>
        /// Shared by both setpoint controls; it stays null until either control is first requested.
        /// </summary>
        private SetPointLevelConfigurationControlViewModel _setPointLevelConfigurationControlViewModel;
        private SetPointLevelConfigurationTierOneControl _setPointLevelConfigurationTierOneControl;
        private SetPointLevelConfigurationTierTwoControl _setPointLevelConfigurationTierTwoControl;

        public DcCurrentViewModelStrategy(SmuOperatingModeViewModelStrategyConstructorParameters parameters, DcCurrentStrategy operatingModeStrategy) : base(parameters)
        {
            _constantCurrentModelStrategy = operatingModeStrategy;
        }

        /// <summary>
        /// Forwarded on each use, so the compliance rows follow the symmetry in effect when the
        /// panel is built.
        /// </summary>
        private IComplianceLimitSymmetryStrategy ActiveComplianceLimitSymmetryStrategy => _constantCurrentModelStrategy.ActiveComplianceLimitSymmetryStrategy;
        
        public override void BuildOperatingModeSpecificDefaultTierOneSettings(ISettingsPanelViewModelAttributeBuilder builder,
            InstrumentViewModel instrumentViewModel)
        {
            // Row order is the setpoint control, then the compliance-limit items, then the output
            // toggle.
            using (builder.AddRow(SettingsPanelCustomRowLayoutInformation.OutputRowLayoutInformation))
            {
                builder.AddCustomItem(new CustomVisualFactory(() => CreateSetPointLevelConfigurationTierOneControl(instrumentViewModel)));
                ActiveComplianceLimitSymmetryStrategy.BuildTierOneSettings(builder);
                builder.AddItem(SourceAndSampleChannel.OutputEnabled.CreateBooleanViewModelAttribute(builder.AttributeUpdater, builder.Parent,
                    Strings.Output));
            }
        }

        public override void BuildOperatingModeSpecificTierTwoSettings(TierTwoViewModelAttributeBuilder builder,
            InstrumentViewModel instrumentViewModel, ChannelViewModel channelViewModel)
        {
            builder.AddCustomItem(new CustomVisualFactory(() => CreateSetPointLevelConfigurationTierTwoControl(instrumentViewModel)));
            channelViewModel.AddAutoRangeAttributes(builder, Strings.AmperageLevelRange,
                SourceAndSampleChannel.AmperageLevelRange, SourceAndSampleChannel.AmperageLevelAutorange);
            channelViewModel.AddSenseModeViewModelAttribute(builder);
            channelViewModel.AddOutputEnabledViewModelAttribute(builder, SourceAndSampleChannel.OutputEnabled);
            channelViewModel.AddCableTypeAttributeToSettingsPanel(builder);   
            ActiveComplianceLimitSymmetryStrategy.BuildTierTwoSettings(builder, channelViewModel);

            // Slew rate and conduction voltage sections appear only when the model strategy
            // reports support, the same checks it uses when configuring the driver.
            if (_constantCurrentModelStrategy.SupportsCurrentSlewRate)
            {
                BuildTierTwoCurrentSlewSettings(builder);
            }

            if (_constantCurrentModelStrategy.SupportsConductionVoltage)
            {
                BuildTierTwoConductionVoltageSettings(builder);
            }
        }

        public override void BuildSmuMeasurementAutorangeSettings(TierTwoViewModelAttributeBuilder builder,
            ChannelViewModel channelViewModel)
        {
            // Whether waveform acquisition mode is active is passed along, since
            // UpdateConfiguration sends measurement autorange as off in that mode.
            var isWaveformAcquisitionMode = SourceAndSampleChannel.SmuMode.CurrentValue == SmuMode.WaveformAcquisition;
            channelViewModel.AddSmuMeasurementAutorangeAttributes(builder, SourceAndSampleChannel,
                OperatingMode.ConstantCurrent, isWaveformAcquisitionMode);
        }

        public override void UnregisterAttributeNotificationLists()
        {
            // Does nothing when no setpoint control was ever created.
            _setPointLevelConfigurationControlViewModel?.UnregisterAttributeActionLists();
        }

        private void CreateSetPointLevelConfigurationControlViewModel(IInstrumentViewModel instrumentViewModel)
        {
            // Created only once; later calls keep the first instance even if given a different
            // instrumentViewModel.
            _setPointLevelConfigurationControlViewModel = _setPointLevelConfigurationControlViewModel ??
                                                          new SetPointLevelConfigurationControlViewModel(
                                                              _constantCurrentModelStrategy.AmperageLevelSoftwareLimitAttributes,
                                                              SourceAndSampleChannel.AmperageLevel,
                                                              Strings.Level, Strings.AmperageLevel, instrumentViewModel);
        }

        private SetPointLevelConfigurationTierOneControl CreateSetPointLevelConfigurationTierOneControl(
            IInstrumentViewModel instrumentViewModel)
        {
            CreateSetPointLevelConfigurationControlViewModel(instrumentViewModel);
            // Cached after the first call, so repeated factory calls return the same control. Both
            // controls wrap the same shared view model.
            return _setPointLevelConfigurationTierOneControl ??
                   (_setPointLevelConfigurationTierOneControl =
                       new SetPointLevelConfigurationTierOneControl(_setPointLevelConfigurationControlViewModel));
        }

        private SetPointLevelConfigurationTierTwoControl CreateSetPointLevelConfigurationTierTwoControl(
            IInstrumentViewModel instrumentViewModel)
        {
            CreateSetPointLevelConfigurationControlViewModel(instrumentViewModel);
            return _setPointLevelConfigurationTierTwoControl ??
                   (_setPointLevelConfigurationTierTwoControl =
                       new SetPointLevelConfigurationTierTwoControl(_setPointLevelConfigurationControlViewModel));
        }
    }
}

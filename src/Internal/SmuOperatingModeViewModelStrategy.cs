/*
 * Builds the view-model attributes and custom views that a source-and-sample (SMU) channel shows
 * in the instrument panel's settings tiers. The abstract base fixes the build order for each tier.
 * A mode-specific step, supplied by a derived class through the abstract hooks, runs first. Shared
 * SMU items are then appended: waveform-mode indicators, the power readback display, timing,
 * autorange, transient response and event terminals. All dependencies arrive through one parameter
 * object, whose two delegates are invoked every time a readback display is built rather than once
 * at construction.
 */
using System.Collections.Generic;
using System.Windows;
using NationalInstruments.Controls;
using NationalInstruments.Core;
using NationalInstruments.InstrumentFramework.Controls;
using NationalInstruments.InstrumentFramework.Vps.Resources;
using NationalInstruments.Shell;
using static NationalInstruments.InstrumentFramework.Vps.Internal.SmuOperatingModeViewModelStrategyConstructorParameters;

#nullable enable

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal abstract class SmuOperatingModeViewModelStrategy : IOperatingModeViewModelStrategy
    {
        /// <summary>
        /// Input modes shared by every editable numeric field built here: spin buttons, arrow keys
        /// and typed text.
        /// </summary>
        private const NumericTextBoxInteractionModes TextBoxInteractionModes =
            NumericTextBoxInteractionModes.ButtonClicks
            | NumericTextBoxInteractionModes.ArrowKeys
            | NumericTextBoxInteractionModes.TextInput;

        /// <summary>
        /// Protected so derived strategies and the shared builders here read and bind the same
        /// channel.
        /// </summary>
        protected readonly SourceAndSampleChannel SourceAndSampleChannel;
        private readonly TransientResponseConfigurationViewModel _transientResponseConfigurationViewModel;
        private readonly InstrumentViewModel _instrumentViewModel;
        /// <summary>
        /// Stored as delegates rather than view models, so each tier-one or tier-two build asks for
        /// its readback display view model at that moment.
        /// </summary>
        private readonly GetReadbackDisplayViewModel _getTierOneReadbackDisplayViewModel;
        private readonly GetReadbackDisplayViewModel _getTierTwoReadbackDisplayViewModel;

        public SmuOperatingModeViewModelStrategy(SmuOperatingModeViewModelStrategyConstructorParameters parameters)
        {
            SourceAndSampleChannel = parameters.SourceAndSampleChannel;
            _transientResponseConfigurationViewModel = parameters.TransientResponseConfigurationViewModel;
            _instrumentViewModel = parameters.InstrumentViewModel;
            _getTierOneReadbackDisplayViewModel = parameters.GetTierOneReadbackDisplayViewModel;
            _getTierTwoReadbackDisplayViewModel = parameters.GetTierTwoReadbackDisplayViewModel;
        }

        public abstract void UnregisterAttributeNotificationLists();
        /// <summary>
        /// Hook for the mode-specific tier-one rows; BuildDefaultTierOneSettings calls it first, so
        /// the shared indicators and power row always follow its output.
        /// </summary>
        public abstract void BuildOperatingModeSpecificDefaultTierOneSettings(
            ISettingsPanelViewModelAttributeBuilder builder,
            InstrumentViewModel instrumentViewModel);

        public abstract void BuildOperatingModeSpecificTierTwoSettings(
            TierTwoViewModelAttributeBuilder builder,
            InstrumentViewModel instrumentViewModel,
            ChannelViewModel channelViewModel);

        public SettingsPanelRowLayoutInformation DefaultViewSettingsPanelRowLayoutInformation =>
            SettingsPanelCustomRowLayoutInformation.ChannelHeaderRowLayoutInformation;
        public SettingsPanelRowLayoutInformation CompactViewSettingsPanelRowLayoutInformation =>
            SettingsPanelCustomRowLayoutInformation.CompactViewChannelHeaderRowLayoutInformation;

        /// <summary>
        /// Order of the default tier one: mode-specific rows, then the waveform indicator row (only
        /// in waveform acquisition mode), then the power readback row last.
        /// </summary>
        public void BuildDefaultTierOneSettings(
            ISettingsPanelViewModelAttributeBuilder builder,
            InstrumentViewModel instrumentViewModel)
        {
            BuildOperatingModeSpecificDefaultTierOneSettings(builder, instrumentViewModel);
            AddWaveformModeTierOneIndicators(builder);
            AddSmuPowerCalculationToTierOne(builder);
        }

        /// <summary>
        /// Adds nothing unless the channel's SMU mode is WaveformAcquisition at build time; then a
        /// single row shows sample rate and measure record length, both read-only.
        /// </summary>
        public void AddWaveformModeTierOneIndicators(ISettingsPanelViewModelAttributeBuilder builder)
        {
            if (SourceAndSampleChannel.SmuMode.CurrentValue == SmuMode.WaveformAcquisition)
            {
                // Items added inside this using block go into the row it opens, laid out with the
                // tier-two display layout.
                using (builder.AddRow(SettingsPanelCustomRowLayoutInformation.TierTwoDisplayLayoutInformation))
                {
                    builder.AddItem(SourceAndSampleChannel.WaveformAcquisitionConfiguration.SampleRate.CreateReadOnlyDoubleViewModelAttribute(
                        builder.AttributeUpdater,
                        builder.Parent,
                        Strings.SampleRate));

                    builder.AddItem(SourceAndSampleChannel.WaveformAcquisitionConfiguration.MeasureRecordLength.CreateReadOnlyIntegerViewModelAttribute(
                        builder.AttributeUpdater,
                        builder.Parent,
                        Strings.RecordLength));
                }
            }
        }

        /// <summary>
        /// The compact header holds only the output-enable toggle, with an empty label and shown as
        /// a three-state button.
        /// </summary>
        public void BuildCompactTierOneHeader(
            ISettingsPanelViewModelAttributeBuilder builder,
            InstrumentViewModel instrumentViewModel)
        {
            builder.AddItem(
                SourceAndSampleChannel.OutputEnabled.CreateBooleanViewModelAttribute(
                    builder.AttributeUpdater,
                    builder.Parent,
                    string.Empty,
                    BooleanControlType.ThreeStateButton));
        }

        /// <summary>
        /// Compact tier one shows only the power readback row, without the mode-specific rows or
        /// waveform indicators of the default view.
        /// </summary>
        public void BuildCompactTierOneSettings(
            ISettingsPanelViewModelAttributeBuilder builder,
            InstrumentViewModel instrumentViewModel)
        {
            AddSmuPowerCalculationToTierOne(builder);
        }

        /// <summary>
        /// Mode-specific tier-two items come first, then the common SMU groups, timing through
        /// event terminals.
        /// </summary>
        public void BuildTierTwoSettings(
            TierTwoViewModelAttributeBuilder builder,
            InstrumentViewModel instrumentViewModel,
            ChannelViewModel channelViewModel)
        {
            BuildOperatingModeSpecificTierTwoSettings(builder, instrumentViewModel, channelViewModel);
            BuildTierTwoSmuCommonSettings(builder, channelViewModel);
        }

        /// <summary>
        /// Adds rising and falling current-level slew rate fields at the builder's current
        /// position, without opening a group of their own.
        /// </summary>
        public void BuildTierTwoCurrentSlewSettings(TierTwoViewModelAttributeBuilder builder)
        {
            builder.AddItem(SourceAndSampleChannel.CurrentLevelRisingSlewRate.CreateDoubleViewModelAttribute(
                builder.AttributeUpdater,
                builder.Parent,
                Strings.CurrentLevelRisingSlewRate,
                TextBoxInteractionModes));

            builder.AddItem(SourceAndSampleChannel.CurrentLevelFallingSlewRate.CreateDoubleViewModelAttribute(
                builder.AttributeUpdater,
                builder.Parent,
                Strings.CurrentLevelFallingSlewRate,
                TextBoxInteractionModes));
        }

        /// <summary>
        /// The threshold fields appear only when the conduction voltage mode is Automatic or
        /// Enabled; any other mode shows just the combo box. The mode is read once, when this group
        /// is built.
        /// </summary>
        public void BuildTierTwoConductionVoltageSettings(TierTwoViewModelAttributeBuilder builder)
        {
            using (builder.AddGroup(Strings.ConductionVoltageGroupLabel))
            {
                builder.AddItem(SourceAndSampleChannel.ConductionVoltageMode.CreateEnumViewModelAttribute(
                    builder.AttributeUpdater,
                    builder.Parent,
                    Strings.ConductionVoltageMode,
                    EnumControlType.ComboBox));

                if (SourceAndSampleChannel.ConductionVoltageMode.CurrentValue
                        == ConductionVoltageMode.Automatic
                    || SourceAndSampleChannel.ConductionVoltageMode.CurrentValue
                        == ConductionVoltageMode.Enabled)
                {
                    builder.AddItem(SourceAndSampleChannel.ConductionVoltageOnThreshold.CreateDoubleViewModelAttribute(
                        builder.AttributeUpdater,
                        builder.Parent,
                        Strings.ConductionVoltageOnThreshold,
                        TextBoxInteractionModes));

                    builder.AddItem(SourceAndSampleChannel.ConductionVoltageOffThreshold.CreateDoubleViewModelAttribute(
                        builder.AttributeUpdater,
                        builder.Parent,
                        Strings.ConductionVoltageOffThreshold,
                        TextBoxInteractionModes));
                }
            }
        }

        /// <summary>
        /// Virtual no-op; an override may register its own attribute notification list here.
        /// </summary>
        public virtual void AddAttributeNotificationList(IViewModelAttributeActionList attributeNotificationList) {}

        /// <summary>
        /// Empty: this strategy contributes no tier-two host information.
        /// </summary>
        public void AddTierTwoHostInformationDictionary(
            IDictionary<string, InstrumentPanelsTierTwoHostInformation> tierTwoInformationDictionary) { }

        /// <summary>
        /// Empty: this strategy contributes no auxiliary tier-two command sources.
        /// </summary>
        public void CollectCommandSources(IList<InstrumentPanelsAuxiliaryTierTwoCommandSource> commandSources) {}

        /// <summary>
        /// The tier-two non-scrollable area holds only the readback display built by
        /// CreateSmuNonScrollableAttributeList.
        /// </summary>
        public IEnumerable<IViewModelAttribute> CreateNonScrollableAttributeListCreatorDelegateForTierTwo() =>
            CreateSmuNonScrollableAttributeList();

        /// <summary>
        /// Virtual no-op called between the timing group and the transient response view; the base
        /// adds no autorange items.
        /// </summary>
        public virtual void BuildSmuMeasurementAutorangeSettings(
            TierTwoViewModelAttributeBuilder builder,
            ChannelViewModel channelViewModel) { }

        /// <summary>
        /// Shared tier-two content in a fixed order: the timing group, the autorange hook, the
        /// transient response view, then event destination terminals. The timing group is opened
        /// even if both of its conditional items are skipped.
        /// </summary>
        private void BuildTierTwoSmuCommonSettings(
            TierTwoViewModelAttributeBuilder builder,
            ChannelViewModel channelViewModel)
        {
            using (builder.AddGroup(InstrumentFramework.Resources.Strings.Timing))
            {
                // Source delay is checked for null, while aperture time below is checked through
                // its Available flag.
                if (SourceAndSampleChannel.SourceDelay != null)
                {
                    builder.AddItem(SourceAndSampleChannel.SourceDelay.CreateDoubleViewModelAttribute(
                        builder.AttributeUpdater,
                        builder.Parent,
                        Strings.SourceDelay,
                        TextBoxInteractionModes));
                }

                if (SourceAndSampleChannel.ApertureTime.Available)
                {
                    // Mode, unit and value are passed as three attribute and label pairs so the
                    // shared ChannelViewModel helper lays them out together.
                    ChannelViewModel.BuildTierTwoApertureTimeSettings(
                        builder,
                        SourceAndSampleChannel.ApertureTimeMode,
                        Strings.ApertureTimeMode,
                        SourceAndSampleChannel.ApertureTimeUnit,
                        Strings.ApertureTimeUnit,
                        SourceAndSampleChannel.ApertureTime,
                        Strings.ApertureTime);
                }
            }

            BuildSmuMeasurementAutorangeSettings(builder, channelViewModel);

            if (SourceAndSampleChannel.TransientResponseConfiguration.TransientResponseMode.Available)
            {
                // The factory creates the view through this delegate, binding it to the single
                // transient response view model passed in at construction.
                builder.AddCustomItem(
                    new CustomVisualFactory(() => new TransientResponseConfigurationView(_transientResponseConfigurationViewModel)),
                    GridLength.Auto);
            }

            // Event terminals are listed in the order given by Constants.OrderedHardwareEvents.
            SourceAndSampleChannel.EventsConfiguration.AddEventsDestinationTerminalViewModelAttributesForTierTwo(
                builder,
                Constants.OrderedHardwareEvents);
        }

        /// <summary>
        /// In tier one, whether power is shown follows the channel's ShowPowerCalculation view
        /// option as read at build time; tier two always shows it.
        /// </summary>
        private void AddSmuPowerCalculationToTierOne(ISettingsPanelViewModelAttributeBuilder builder)
        {
            using (builder.AddRow())
            {
                // A view model is requested on each build, and the power flag is set on it before
                // it is wrapped in the factory.
                var modelTierOne = _getTierOneReadbackDisplayViewModel.Invoke();
                modelTierOne.ShowPowerCalculationInTierOne = SourceAndSampleChannel.ChannelsViewOptions.ShowPowerCalculation.CurrentValue;
                builder.AddCustomItem(
                    new ReadbackDisplayViewFactory
                    {
                        ViewModel = modelTierOne,
                        ChannelFunction = ChannelFunction.SourceAndSample,
                        IsHostedInTierOne = true
                    }
                );
            }
        }

        private IEnumerable<IViewModelAttribute> CreateSmuNonScrollableAttributeList()
        {
            // A separate builder, bound to the instrument, collects the readback item so its
            // attributes can be returned instead of added to the caller's builder.
            var nonScrollableAttributeBuilder = new TierTwoViewModelAttributeBuilder(_instrumentViewModel.Instrument);

            var modelTierTwo = _getTierTwoReadbackDisplayViewModel.Invoke();

            // Tier two always has power visible
            modelTierTwo.ShowPowerCalculationInTierOne = true;
            // IsHostedInTierOne is false here, unlike the tier-one factory, even though the power
            // flag set above has the tier-one name.
            nonScrollableAttributeBuilder.AddCustomItem(
                new ReadbackDisplayViewFactory
                {
                    ViewModel = modelTierTwo,
                    ChannelFunction = ChannelFunction.SourceAndSample,
                    IsHostedInTierOne = false
                }
            );

            return nonScrollableAttributeBuilder.ViewModelAttributes;
        }
    }

    /// <summary>
    /// Bundles the six constructor inputs for SmuOperatingModeViewModelStrategy. It is imported
    /// with using static, so its nested delegate type is named without qualification in the base
    /// class.
    /// </summary>
    internal sealed class SmuOperatingModeViewModelStrategyConstructorParameters
    {
        public SmuOperatingModeViewModelStrategyConstructorParameters(
            SourceAndSampleChannel sourceAndSampleChannel,
            TransientResponseConfigurationViewModel transientResponseConfigurationViewModel,
            TierOneIndicatorForTierTwoViewModel tierOneIndicatorForTierTwoViewModel,
            InstrumentViewModel instrumentViewModel,
            GetReadbackDisplayViewModel getTierOneReadbackDisplayViewModel,
            GetReadbackDisplayViewModel getTierTwoReadbackDisplayViewModel)
        {
            SourceAndSampleChannel = sourceAndSampleChannel;
            TransientResponseConfigurationViewModel = transientResponseConfigurationViewModel;
            TierOneIndicatorForTierTwoViewModel = tierOneIndicatorForTierTwoViewModel;
            InstrumentViewModel = instrumentViewModel;
            GetTierOneReadbackDisplayViewModel = getTierOneReadbackDisplayViewModel;
            GetTierTwoReadbackDisplayViewModel = getTierTwoReadbackDisplayViewModel;
        }

        public SourceAndSampleChannel SourceAndSampleChannel { get; }
        public TransientResponseConfigurationViewModel TransientResponseConfigurationViewModel { get; }
        public TierOneIndicatorForTierTwoViewModel TierOneIndicatorForTierTwoViewModel { get; }
        public InstrumentViewModel InstrumentViewModel { get; }
        public GetReadbackDisplayViewModel GetTierOneReadbackDisplayViewModel { get; }
        public GetReadbackDisplayViewModel GetTierTwoReadbackDisplayViewModel { get; }

        /// <summary>
        /// Signature of the callbacks that supply a ReadbackDisplayViewModel whenever a readback
        /// display is built.
        /// </summary>
        public delegate ReadbackDisplayViewModel GetReadbackDisplayViewModel();
    }
}

/*
 * Builds the LCR operating-mode settings for one source-and-sample channel: the tier-one rows for
 * the default and compact views, the tier-two attribute list, and a separate non-scrollable
 * readback strip. The constructor creates every child view model and layout helper once, and the
 * build methods reuse them on each call. Those methods read current configuration values (SMU
 * mode, stimulus function, DC bias source) at build time to decide which attributes to add and
 * which row layouts to use. Two measurement configuration view models back different views: one
 * covers all LCR measurements, the other only parallel capacitance and parallel resistance.
 * Notification lists are registered and unregistered as a matching pair across the same four child
 * view models.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using Microsoft.Win32;
using NationalInstruments.Controls;
using NationalInstruments.Core;
using NationalInstruments.InstrumentFramework.Controls;
using NationalInstruments.Shell;

#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member (these are the method that are required to override in shipped code)
#pragma warning disable NIINT001 // mistakenly tagging this as a real DescriptionAttribute
namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Supplies LCR-specific content to the operating-mode view model contract; every field is
    /// readonly and set only in the constructor.
    /// </summary>
    internal sealed class LcrViewModelStrategy : IOperatingModeViewModelStrategy
    {
        /// <summary>
        /// Source of every attribute this class creates, through its LcrConfiguration,
        /// OutputEnabled and LcrMeasurements members.
        /// </summary>
        private readonly SourceAndSampleChannel _sourceAndSampleChannel;
        /// <summary>
        /// Covers the channel's full LcrMeasurements collection and is shared by the tier-two
        /// configuration view and the tier-one readback row.
        /// </summary>
        private readonly MeasurementsConfigurationViewModel _measurementsConfigurationViewModel;
        /// <summary>
        /// Limited to the parallel capacitance and parallel resistance measurements; only the
        /// non-scrollable readback strip uses it.
        /// </summary>
        private readonly MeasurementsConfigurationViewModel _nonScrollableMeasurementsConfigurationViewModel;
        /// <summary>
        /// Kept for its Instrument, which CreateLcrNonScrollableAttributeList passes to a new
        /// builder on each call.
        /// </summary>
        private readonly IInstrumentViewModel _instrumentViewModel;
        /// <summary>
        /// Adds the impedance range and load items, both inside the tier-one output row and in the
        /// tier-two list.
        /// </summary>
        private readonly LcrImpedanceRangeAndLoadConfigurationLayoutHelper _lcrImpedanceRangeAndLoadConfigurationLayoutHelper;

        // If you want to layout the settings differently for default vs. compact tier 1, you should create/use a separate compensation button view model
        // or modify this one to expose separate properties for  the shared max(edit) button and attribute list parameters
        private readonly LcrCompensationButtonsViewModel _lcrCompensationButtonsViewModel;
        /// <summary>
        /// Adds the compensation items for tier one and tier two, and supplies the compensation
        /// host information and command sources.
        /// </summary>
        private readonly LcrCompensationSettingsPanelLayoutHelper _lcrCompensationSettingsPanelLayoutHelper;

        /// <summary>
        /// Single throws when LcrMeasurements holds zero entries, or more than one entry, of
        /// parallel capacitance or parallel resistance, so construction fails unless the channel
        /// has exactly one of each.
        /// </summary>
        public LcrViewModelStrategy(SourceAndSampleChannel sourceAndSampleChannel, IInstrumentViewModel instrumentViewModel)
        {
            _sourceAndSampleChannel = sourceAndSampleChannel;
            _instrumentViewModel = instrumentViewModel;
            _measurementsConfigurationViewModel = new MeasurementsConfigurationViewModel(instrumentViewModel, sourceAndSampleChannel.LcrMeasurements, sourceAndSampleChannel);
            _nonScrollableMeasurementsConfigurationViewModel = new MeasurementsConfigurationViewModel(
                instrumentViewModel,
                new List<SourceAndSampleMeasurementConfiguration>()
                {
                    sourceAndSampleChannel.LcrMeasurements.Single(measurement => measurement.MeasurementType == MeasurementType.LcrParallelCapacitance),
                    sourceAndSampleChannel.LcrMeasurements.Single(measurement => measurement.MeasurementType == MeasurementType.LcrParallelResistance),
                },
                sourceAndSampleChannel);
            _lcrImpedanceRangeAndLoadConfigurationLayoutHelper = new LcrImpedanceRangeAndLoadConfigurationLayoutHelper(_sourceAndSampleChannel);
            // The compensation buttons view model must exist before the next line, because the
            // settings layout helper receives it and shares it.
            _lcrCompensationButtonsViewModel = new LcrCompensationButtonsViewModel(instrumentViewModel, _sourceAndSampleChannel.LcrConfiguration.LcrCompensation);
            _lcrCompensationSettingsPanelLayoutHelper = new LcrCompensationSettingsPanelLayoutHelper(instrumentViewModel, _sourceAndSampleChannel, _lcrCompensationButtonsViewModel);
        }

        /// <summary>
        /// Header row layout used for the default view; the compact view uses its own header layout
        /// below.
        /// </summary>
        public SettingsPanelRowLayoutInformation DefaultViewSettingsPanelRowLayoutInformation
        {
            get => SettingsPanelCustomRowLayoutInformation.ChannelHeaderRowLayoutInformation;
        }

        public SettingsPanelRowLayoutInformation CompactViewSettingsPanelRowLayoutInformation
        {
            get => SettingsPanelCustomRowLayoutInformation.CompactViewChannelHeaderRowLayoutInformation;
        }

        /// <summary>
        /// In waveform acquisition mode nothing is added. Otherwise the rows are built in this
        /// order: frequency and level, then the output row, then compensation and cable type, then
        /// the readback row.
        /// </summary>
        public void BuildDefaultTierOneSettings(ISettingsPanelViewModelAttributeBuilder builder, InstrumentViewModel instrumentViewModel)
        {
            if (instrumentViewModel.InstrumentMemento.SmuMode.CurrentValue == SmuMode.WaveformAcquisition)
            {
                return;
            }

            // The first row pairs frequency with a level field, and the level field is bound to
            // either voltage or amperage according to the stimulus function.
            using (builder.AddRow())
            {
                AddStimulusFrequencyAttributeToSettingsPanel(builder);
                AddLevelAttributeToSettingsPanel(builder);
            }

            // The bias source decides the row layout because AddOutputRowToSettingsPanel adds a
            // bias field only when the source is not Off. The Off row keeps the default layout,
            // and every other source uses the LCR output layout, which has room for the extra
            // field. If you change which sources add a bias field, keep this test in step with it.
            if (_sourceAndSampleChannel.LcrConfiguration.LcrDcBiasSource.CurrentValue == LcrDcBiasSource.Off)
            {
                using (builder.AddRow())
                {
                    AddOutputRowToSettingsPanel(builder);
                }
            }
            else
            {
                using (builder.AddRow(SettingsPanelCustomRowLayoutInformation.LcrOutputRowLayoutInformation))
                {
                    AddOutputRowToSettingsPanel(builder);
                }
            }

            // The compensation helper adds its own items or rows, so it runs after the output row
            // has been closed.
            _lcrCompensationSettingsPanelLayoutHelper.AddCompensationViewAndCableTypeToSettingsPanel(builder);
            AddMeasurementReadbacks(builder);
        }

        /// <summary>
        /// Adds only the output toggle, with an empty label. There is no SMU mode check here, so
        /// the toggle is added in every mode, including waveform acquisition.
        /// </summary>
        public void BuildCompactTierOneHeader(ISettingsPanelViewModelAttributeBuilder builder, InstrumentViewModel instrumentViewModel)
        {
            AddOutputEnableAttributeToSettingsPanel(builder, true);
        }

        /// <summary>
        /// Compact tier one leaves out the stimulus and output rows that the default view has; it
        /// shows only compensation, cable type and the readback row.
        /// </summary>
        public void BuildCompactTierOneSettings(ISettingsPanelViewModelAttributeBuilder builder, InstrumentViewModel instrumentViewModel)
        {
            if (instrumentViewModel.InstrumentMemento.SmuMode.CurrentValue == SmuMode.WaveformAcquisition)
            {
                return;
            }

            _lcrCompensationSettingsPanelLayoutHelper.AddCompensationViewAndCableTypeToSettingsPanel(builder);
            AddMeasurementReadbacks(builder);
        }

        /// <summary>
        /// Tier two lists every LCR setting in a fixed order. The stimulus function, bias source,
        /// both automatic level controls and the measurement time fields appear only here.
        /// </summary>
        public void BuildTierTwoSettings(TierTwoViewModelAttributeBuilder builder, InstrumentViewModel instrumentViewModel, ChannelViewModel channelViewModel)
        {
            if (instrumentViewModel.InstrumentMemento.SmuMode.CurrentValue == SmuMode.WaveformAcquisition)
            {
                return;
            }

            AddStimulusFrequencyAttributeToSettingsPanel(builder);
            AddStimulusFunctionAttributeToSettingsPanel(builder);
            AddLevelAttributeToSettingsPanel(builder);
            AddBiasSourceAttributeToSettingsPanel(builder);
            // The bias level is added only when the bias source is not Off, so the length of this
            // list changes with the bias source.
            AddBiasLevelAttributeToSettingsPanel(builder);
            AddAutomaticLevelControlAttributeToSettingsPanel(builder);
            AddDcBiasAutomaticLevelControlAttributeToSettingsPanel(builder);

            _lcrImpedanceRangeAndLoadConfigurationLayoutHelper.BuildTierTwoSettings(builder);

            AddMeasurementTimeAttributesToSettingsPanel(builder);

            // Output enable and cable type come from the channel view model here, not from this
            // class's own output toggle helper.
            channelViewModel.AddOutputEnabledViewModelAttribute(builder, _sourceAndSampleChannel.OutputEnabled);
            channelViewModel.AddCableTypeAttributeToSettingsPanel(builder);

            // One set of items for each compensation dialog type, in the order Open, Short, Load,
            // Custom, all in the Default tier-two mode.
            _lcrCompensationSettingsPanelLayoutHelper.AddCableCompensationViewModelAttributes(builder, CableCompensationDialogType.Open, InstrumentPanelsTierTwoMode.Default);
            _lcrCompensationSettingsPanelLayoutHelper.AddCableCompensationViewModelAttributes(builder, CableCompensationDialogType.Short, InstrumentPanelsTierTwoMode.Default);
            _lcrCompensationSettingsPanelLayoutHelper.AddCableCompensationViewModelAttributes(builder, CableCompensationDialogType.Load, InstrumentPanelsTierTwoMode.Default);
            _lcrCompensationSettingsPanelLayoutHelper.AddCableCompensationViewModelAttributes(builder, CableCompensationDialogType.Custom, InstrumentPanelsTierTwoMode.Default);

            // The factory delegate creates the view, so every view it produces shares the single
            // full-measurement view model.
            builder.AddCustomItem(new CustomVisualFactory(() => new MeasurementsConfigurationView(_measurementsConfigurationViewModel)));
        }

        /// <summary>
        /// Registers notification lists on the four child view models.
        /// UnregisterAttributeNotificationLists must undo each of these registrations.
        /// </summary>
        public void AddAttributeNotificationList(IViewModelAttributeActionList attributeNotificationList)
        {
            _lcrCompensationButtonsViewModel.AddAttributeNotificationLists();
            _lcrCompensationSettingsPanelLayoutHelper.RegisterAttributeActionLists();
            _measurementsConfigurationViewModel.RegisterAttributeNotificationLists();
            _nonScrollableMeasurementsConfigurationViewModel.RegisterAttributeNotificationLists();
        }

        /// <summary>
        /// Mirrors AddAttributeNotificationList on the same four children, in the same order.
        /// </summary>
        public void UnregisterAttributeNotificationLists()
        {
            _lcrCompensationButtonsViewModel.UnregisterAttributeNotificationLists();
            _lcrCompensationSettingsPanelLayoutHelper.UnregisterAttributeActionLists();
            _measurementsConfigurationViewModel.UnregisterAttributeNotificationLists();
            _nonScrollableMeasurementsConfigurationViewModel.UnregisterAttributeNotificationLists();
        }

        /// <summary>
        /// Only the compensation helper adds host information, so compensation is the only tier-two
        /// host this strategy supplies.
        /// </summary>
        public void AddTierTwoHostInformationDictionary(IDictionary<string, InstrumentPanelsTierTwoHostInformation> tierTwoInformationDictionary)
        {
            _lcrCompensationSettingsPanelLayoutHelper.AddTierTwoHostInformationDictionary(tierTwoInformationDictionary);
        }

        /// <summary>
        /// All command sources come from the compensation helper.
        /// </summary>
        public void CollectCommandSources(IList<InstrumentPanelsAuxiliaryTierTwoCommandSource> commandSources)
        {
            _lcrCompensationSettingsPanelLayoutHelper.CollectCommandSources(commandSources);
        }

        /// <summary>
        /// Each call builds a new attribute list through CreateLcrNonScrollableAttributeList
        /// instead of returning a cached one.
        /// </summary>
        public IEnumerable<IViewModelAttribute> CreateNonScrollableAttributeListCreatorDelegateForTierTwo()
        {
            return CreateLcrNonScrollableAttributeList();
        }

        /// <summary>
        /// Bias level, impedance range and load, then output enable. With an Off bias source the
        /// bias item is absent, which is why the caller picks the row layout from the same source.
        /// </summary>
        private void AddOutputRowToSettingsPanel(ISettingsPanelViewModelAttributeBuilder builder)
        {
            AddBiasLevelAttributeToSettingsPanel(builder);
            _lcrImpedanceRangeAndLoadConfigurationLayoutHelper.BuildTierOneSettings(builder);
            AddOutputEnableAttributeToSettingsPanel(builder, false);
        }

        /// <summary>
        /// The frequency field uses ChangeValueOnChange, the same interaction mode as the other
        /// numeric fields in this class.
        /// </summary>
        private void AddStimulusFrequencyAttributeToSettingsPanel(IViewModelAttributeBuilder builder)
        {
            var frequencyAttribute = _sourceAndSampleChannel.LcrConfiguration.LcrStimulusFrequency.CreateDoubleViewModelAttribute(
                builder.AttributeUpdater,
                builder.Parent,
                Vps.Resources.Strings.Frequency,
                numericTextBoxInteractionMode: NumericTextBoxInteractionModes.ChangeValueOnChange);

            builder.AddItem(frequencyAttribute);
        }

        private void AddStimulusFunctionAttributeToSettingsPanel(IViewModelAttributeBuilder builder)
        {
            // Shown only in tier two. Its current value decides which level property
            // AddLevelAttributeToSettingsPanel binds the next time the panel is built.
            var stimulusFunction = _sourceAndSampleChannel.LcrConfiguration.LcrStimulusFunction.CreateEnumViewModelAttribute(
                builder.AttributeUpdater,
                builder.Parent,
                Vps.Resources.Strings.LcrStimulusFunction,
                EnumControlType.ComboBox);

            builder.AddItem(stimulusFunction);
        }

        /// <summary>
        /// Example: with stimulus function Voltage the field edits LcrVoltageLevel; with any other
        /// value it edits LcrAmperageLevel. Both cases use the same Level label.
        /// </summary>
        private void AddLevelAttributeToSettingsPanel(IViewModelAttributeBuilder builder)
        {
            bool isVoltage = _sourceAndSampleChannel.LcrConfiguration.LcrStimulusFunction.CurrentValue == LcrStimulusFunction.Voltage;
            var levelAttribute = (isVoltage ? _sourceAndSampleChannel.LcrConfiguration.LcrVoltageLevel : _sourceAndSampleChannel.LcrConfiguration.LcrAmperageLevel).CreateDoubleViewModelAttribute(
                builder.AttributeUpdater,
                builder.Parent,
                Vps.Resources.Strings.Level,
                numericTextBoxInteractionMode: NumericTextBoxInteractionModes.ChangeValueOnChange);

            builder.AddItem(levelAttribute);
        }

        /// <summary>
        /// Its current value controls whether AddBiasLevelAttributeToSettingsPanel adds a field,
        /// and which bias level property that field edits.
        /// </summary>
        private void AddBiasSourceAttributeToSettingsPanel(IViewModelAttributeBuilder builder)
        {
            var lcrDcBiasSource = _sourceAndSampleChannel.LcrConfiguration.LcrDcBiasSource.CreateEnumViewModelAttribute(
                builder.AttributeUpdater,
                builder.Parent,
                Vps.Resources.Strings.LcrDcBiasSource,
                EnumControlType.ComboBox);
            builder.AddItem(lcrDcBiasSource);
        }

        private void AddBiasLevelAttributeToSettingsPanel(IViewModelAttributeBuilder builder)
        {
            // With an Off bias source no bias field is added at all, so the row holds one item
            // fewer than with a fixed source.
            bool isOff = _sourceAndSampleChannel.LcrConfiguration.LcrDcBiasSource.CurrentValue == LcrDcBiasSource.Off;
            if (!isOff)
            {
                // A Current bias source shows the amperage bias level; any other non-Off source
                // shows the voltage bias level.
                bool isCurrent = _sourceAndSampleChannel.LcrConfiguration.LcrDcBiasSource.CurrentValue == LcrDcBiasSource.Current;
                var biasAttribute = (isCurrent ? _sourceAndSampleChannel.LcrConfiguration.LcrAmperageBiasLevel : _sourceAndSampleChannel.LcrConfiguration.LcrVoltageBiasLevel).CreateDoubleViewModelAttribute(
                    builder.AttributeUpdater,
                    builder.Parent,
                    Vps.Resources.Strings.Bias,
                    numericTextBoxInteractionMode: NumericTextBoxInteractionModes.ChangeValueOnChange);

                builder.AddItem(biasAttribute);
            }
        }

        /// <summary>
        /// Tier two shows both automatic level controls, this one for the stimulus level and the
        /// next one for the DC bias.
        /// </summary>
        private void AddAutomaticLevelControlAttributeToSettingsPanel(IViewModelAttributeBuilder builder)
        {
            var lcrLevelControl = _sourceAndSampleChannel.LcrConfiguration.LcrAutomaticLevelControl.CreateEnumViewModelAttribute(
                builder.AttributeUpdater,
                builder.Parent,
                Vps.Resources.Strings.AutomaticLevelControl,
                EnumControlType.ComboBox);
            builder.AddItem(lcrLevelControl);
        }

        private void AddDcBiasAutomaticLevelControlAttributeToSettingsPanel(IViewModelAttributeBuilder builder)
        {
            var lcrdcBiasLevelControl = _sourceAndSampleChannel.LcrConfiguration.LcrDcBiasAutomaticLevelControl.CreateEnumViewModelAttribute(
                builder.AttributeUpdater,
                builder.Parent,
                Vps.Resources.Strings.DcBiasAutomaticLevelControl,
                EnumControlType.ComboBox);

            builder.AddItem(lcrdcBiasLevelControl);
        }

        /// <summary>
        /// When compactView is true the toggle gets an empty label, as in the compact header. When
        /// it is false the toggle is labelled with the Output string, as in the default output row.
        /// </summary>
        private void AddOutputEnableAttributeToSettingsPanel(IViewModelAttributeBuilder builder, bool compactView)
        {
            string outputLabel = compactView ? string.Empty : Vps.Resources.Strings.Output;
            var outputEnabledAttribute = _sourceAndSampleChannel.OutputEnabled.CreateBooleanViewModelAttribute(
                builder.AttributeUpdater,
                builder.Parent,
                outputLabel,
                BooleanControlType.Toggle);
            builder.AddItem(outputEnabledAttribute);
        }

        /// <summary>
        /// Both fields are always added, whatever measurement time is selected. The custom time
        /// field follows the combo box with an empty label.
        /// </summary>
        private void AddMeasurementTimeAttributesToSettingsPanel(IViewModelAttributeBuilder builder)
        {
            var lcrMeasurementTimeAttribute
                = _sourceAndSampleChannel.LcrConfiguration.LcrMeasurementTime.CreateEnumViewModelAttribute(
                    builder.AttributeUpdater,
                    builder.Parent,
                    Vps.Resources.Strings.LcrMeasurementTime,
                    EnumControlType.ComboBox);
            builder.AddItem(lcrMeasurementTimeAttribute);

            var lcrCustomMeasurementTimeAttribute
                = _sourceAndSampleChannel.LcrConfiguration.LcrCustomMeasurementTime.CreateDoubleViewModelAttribute(
                    builder.AttributeUpdater,
                    builder.Parent,
                    string.Empty,
                    numericTextBoxInteractionMode: NumericTextBoxInteractionModes.ChangeValueOnChange);
            builder.AddItem(lcrCustomMeasurementTimeAttribute);
        }

        /// <summary>
        /// Each call opens its own row, and the readback display is built over the full-measurement
        /// view model, so it shows every LCR measurement.
        /// </summary>
        private void AddMeasurementReadbacks(ISettingsPanelViewModelAttributeBuilder builder)
        {
            using (builder.AddRow())
            {
                builder.AddCustomItem(new CustomVisualFactory(() => new MeasurementsConfigurationReadbackDisplayView(_measurementsConfigurationViewModel)));
            }
        }

        /// <summary>
        /// Uses a new builder for the instrument and adds one custom item, so the returned list
        /// holds just the readback display for the two parallel measurements.
        /// </summary>
        private IEnumerable<IViewModelAttribute> CreateLcrNonScrollableAttributeList()
        {
            var builder = new TierTwoViewModelAttributeBuilder(_instrumentViewModel.Instrument);
            builder.AddCustomItem(new CustomVisualFactory(() => new NonScrollableReadbackDisplayView(_nonScrollableMeasurementsConfigurationViewModel)));
            return builder.ViewModelAttributes;
        }
    }
}

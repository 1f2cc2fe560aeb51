/*
 * Builds the settings panel layout of a sweep channel in its LCR sweep modes, choosing which
 * attributes to show from the channel's operating mode, DC bias source and stimulus function as
 * read at build time. Tier one arranges items in rows, while tier two produces a flat item list
 * plus a separate non-scrollable list holding only the parallel capacitance and resistance
 * readbacks. The constructor creates the helper view models once, all bound to the same sweep
 * channel and instrument view model. Notification registration, tier-two host information and
 * command sources are forwarded to those helpers.
 */
using System.Collections.Generic;
using NationalInstruments.InstrumentFramework.Controls;
using Strings = NationalInstruments.InstrumentFramework.Vps.Resources.Strings;

namespace NationalInstruments.InstrumentFramework.Vps.Internal;

/// <summary>
/// A sweep instrument mode view model strategy for LCR.
/// </summary>
internal sealed class LcrSweepInstrumentModeViewModelStrategy : ISweepInstrumentModeViewModelStrategy
{
    private readonly SweepChannel _sweepChannel;
    private readonly IInstrumentViewModel _instrumentViewModel;

    private readonly LcrImpedanceRangeAndLoadConfigurationLayoutHelper
        _lcrImpedanceRangeAndLoadConfigurationLayoutHelper;

    private readonly LcrCompensationButtonsViewModel _lcrCompensationButtonsViewModel;
    private readonly LcrCompensationSettingsPanelLayoutHelper _lcrCompensationSettingsPanelLayoutHelper;
    /// <summary>
    /// Covers the channel's full LcrMeasurements list and backs both the tier-one readback display
    /// and the tier-two measurements view.
    /// </summary>
    private readonly MeasurementsConfigurationViewModel _measurementsConfigurationViewModel;
    /// <summary>
    /// Covers only parallel capacitance and parallel resistance and backs the non-scrollable
    /// tier-two readback display.
    /// </summary>
    private readonly MeasurementsConfigurationViewModel _nonScrollableMeasurementsConfigurationViewModel;

    /// <summary>
    /// Initializes a new instance of the <see cref="LcrSweepInstrumentModeViewModelStrategy"/> class.
    /// </summary>
    /// <param name="sweepChannel">The relevant sweep channel.</param>
    /// <param name="instrumentViewModel">The relevant instrument view model.</param>
    public LcrSweepInstrumentModeViewModelStrategy(SweepChannel sweepChannel, IInstrumentViewModel instrumentViewModel)
    {
        _sweepChannel = sweepChannel;
        _instrumentViewModel = instrumentViewModel;
        _lcrImpedanceRangeAndLoadConfigurationLayoutHelper
            = new LcrImpedanceRangeAndLoadConfigurationLayoutHelper(_sweepChannel);
        // Created before the compensation layout helper because that helper is given this view
        // model.
        _lcrCompensationButtonsViewModel
            = new LcrCompensationButtonsViewModel(_instrumentViewModel, _sweepChannel.LcrConfiguration.LcrCompensation);
        _lcrCompensationSettingsPanelLayoutHelper = new LcrCompensationSettingsPanelLayoutHelper(
            _instrumentViewModel, _sweepChannel, _lcrCompensationButtonsViewModel);
        _measurementsConfigurationViewModel =
            new MeasurementsConfigurationViewModel(
                _instrumentViewModel,
                sweepChannel.LcrMeasurements,
                sweepChannel);
        // The list holds exactly two configurations fetched from the channel, parallel capacitance
        // first and then parallel resistance.
        _nonScrollableMeasurementsConfigurationViewModel =
            new MeasurementsConfigurationViewModel(
                _instrumentViewModel,
                new List<BaseMeasurementConfiguration>
                {
                    _sweepChannel.GetMeasurementConfiguration(
                        MeasurementType.LcrParallelCapacitance),
                    _sweepChannel.GetMeasurementConfiguration(
                        MeasurementType.LcrParallelResistance)
                },
                sweepChannel);
    }

    /// <summary>
    /// Builds tier one settings for LCR sweep mode.
    /// </summary>
    public void BuildTierOneSettings(ISettingsPanelViewModelAttributeBuilder builder)
    {
        // First row: start and stop of the swept quantity, then the point count. In a mode other
        // than the two LCR sweep modes the helper adds nothing, so the row holds only Points.
        using (builder.AddRow())
        {
            AddControlsForSweepStartAndStop(builder, _sweepChannel);
            builder.AddItem(
                _sweepChannel.NumberOfSweepPoints.CreateIntegerViewModelAttribute(builder.AttributeUpdater,
                    builder.Parent, Strings.Points));
        }

        using (builder.AddRow())
        {
            // Stays false in DC bias sweep mode and in any other mode, so the spacer below is
            // added only in frequency sweep mode with the bias source Off.
            var biasIsOff = false;
            if (_sweepChannel.OperatingMode.CurrentValue == OperatingMode.LcrFrequencySweep)
            {
                var dcBiasSource = _sweepChannel.LcrConfiguration.LcrDcBiasSource.CurrentValue;
                if (dcBiasSource == LcrDcBiasSource.Off)
                {
                    biasIsOff = true;
                }
                else
                {
                    // A Current source selects the amperage bias level; any other source that is
                    // not Off selects the voltage bias level.
                    var biasAttribute = dcBiasSource == LcrDcBiasSource.Current
                        ? _sweepChannel.LcrConfiguration.LcrAmperageBiasLevel
                        : _sweepChannel.LcrConfiguration.LcrVoltageBiasLevel;
                    builder.AddItem(
                        biasAttribute.CreateDoubleViewModelAttribute(builder.AttributeUpdater, builder.Parent,
                            Strings.Bias));
                }
            }
            else if (_sweepChannel.OperatingMode.CurrentValue == OperatingMode.LcrDcBiasSweep)
            {
                // In DC bias sweep mode the bias is set by the start and stop controls of the
                // first row, so the stimulus frequency is shown here instead.
                builder.AddItem(
                    _sweepChannel.LcrConfiguration.LcrStimulusFrequency.CreateDoubleViewModelAttribute(
                        builder.AttributeUpdater, builder.Parent, Strings.Frequency));
            }

            // Impedance range and load items follow the mode-dependent item within the same row.
            _lcrImpedanceRangeAndLoadConfigurationLayoutHelper.BuildTierOneSettings(builder);

            // when the DC Bias is off, an empty item is added to the UI to keep
            // the controls vertically aligned.
            if (biasIsOff)
            {
                builder.AddItem(null);
            }
        }

        using (builder.AddRow())
        {
            builder.AddItem(_sweepChannel.LcrConfiguration.LcrMeasurementTime.CreateEnumViewModelAttribute(
                builder.AttributeUpdater, builder.Parent, Strings.LcrMeasurementTime));
            // A Current stimulus function selects the amperage level; any other function selects
            // the voltage level.
            var levelAttribute = _sweepChannel.LcrConfiguration.LcrStimulusFunction.CurrentValue ==
                                 LcrStimulusFunction.Current
                ? _sweepChannel.LcrConfiguration.LcrAmperageLevel
                : _sweepChannel.LcrConfiguration.LcrVoltageLevel;
            builder.AddItem(levelAttribute.CreateDoubleViewModelAttribute(
                builder.AttributeUpdater, builder.Parent, Strings.Level));
        }

        // Compensation view and cable type are placed between the level row and the readback row.
        _lcrCompensationSettingsPanelLayoutHelper.AddCompensationViewAndCableTypeToSettingsPanel(builder);
        using (builder.AddRow())
        {
            // The lambda defers creating the readback view until the factory invokes it.
            builder.AddCustomItem(new CustomVisualFactory(() =>
                new MeasurementsConfigurationReadbackDisplayView(_measurementsConfigurationViewModel)));
        }
    }

    /// <summary>
    /// Builds tier two settings for the LCR sweep mode.
    /// </summary>
    public void BuildTierTwoSettings(
        TierTwoViewModelAttributeBuilder builder,
        SweepChannelViewModel sweepChannelViewModel)
    {
        // Uses the same start and stop helper as tier one, so both tiers show the same swept
        // range.
        AddControlsForSweepStartAndStop(builder, _sweepChannel);
        builder.AddItem(_sweepChannel.NumberOfSweepPoints.CreateIntegerViewModelAttribute(
            builder.AttributeUpdater, builder.Parent, Strings.Points));
        // Voltage level is the default and is replaced only in frequency sweep mode with a Current
        // stimulus function; in any other mode the level stays the voltage level even if the
        // stimulus function is Current.
        var levelAttribute = _sweepChannel.LcrConfiguration.LcrVoltageLevel;
        if (_sweepChannel.OperatingMode.CurrentValue == OperatingMode.LcrFrequencySweep)
        {
            builder.AddItem(
                _sweepChannel.LcrConfiguration.LcrStimulusFunction.CreateEnumViewModelAttribute(
                    builder.AttributeUpdater, builder.Parent, Strings.LcrStimulusFunction));
            if (_sweepChannel.LcrConfiguration.LcrStimulusFunction.CurrentValue == LcrStimulusFunction.Current)
            {
                levelAttribute = _sweepChannel.LcrConfiguration.LcrAmperageLevel;
            }
        }
        else
        {
            // Reached in DC bias sweep mode and in any other non-frequency-sweep mode, whereas
            // tier one adds the frequency only in DC bias sweep mode.
            builder.AddItem(
                _sweepChannel.LcrConfiguration.LcrStimulusFrequency.CreateDoubleViewModelAttribute(
                    builder.AttributeUpdater, builder.Parent, Strings.Frequency));
        }

        builder.AddItem(
            levelAttribute.CreateDoubleViewModelAttribute(builder.AttributeUpdater,
                builder.Parent, Strings.Level));
        // Bias source and bias level are hidden only in DC bias sweep mode, where the bias is the
        // swept quantity.
        if (_sweepChannel.OperatingMode.CurrentValue != OperatingMode.LcrDcBiasSweep)
        {
            builder.AddItem(
                _sweepChannel.LcrConfiguration.LcrDcBiasSource.CreateEnumViewModelAttribute(
                    builder.AttributeUpdater, builder.Parent, Strings.LcrDcBiasSource));

            // Off adds no bias item, and unlike tier one no spacer is added because this list has
            // no rows to align.
            var dcBiasSource = _sweepChannel.LcrConfiguration.LcrDcBiasSource.CurrentValue;
            if (dcBiasSource != LcrDcBiasSource.Off)
            {
                var dcBiasAttribute = dcBiasSource == LcrDcBiasSource.Current
                    ? _sweepChannel.LcrConfiguration.LcrAmperageBiasLevel
                    : _sweepChannel.LcrConfiguration.LcrVoltageBiasLevel;
                builder.AddItem(dcBiasAttribute.CreateDoubleViewModelAttribute(builder.AttributeUpdater, builder.Parent,
                    Strings.Bias));
            }
        }

        // Both automatic level control settings are added in every mode.
        builder.AddItem(
            _sweepChannel.LcrConfiguration.LcrAutomaticLevelControl.CreateEnumViewModelAttribute(
                builder.AttributeUpdater, builder.Parent, Strings.AutomaticLevelControl));
        builder.AddItem(
            _sweepChannel.LcrConfiguration.LcrDcBiasAutomaticLevelControl.CreateEnumViewModelAttribute(
                builder.AttributeUpdater, builder.Parent, Strings.DcBiasAutomaticLevelControl));

        _lcrImpedanceRangeAndLoadConfigurationLayoutHelper.BuildTierTwoSettings(builder);

        builder.AddItem(
            _sweepChannel.LcrConfiguration.LcrMeasurementTime.CreateEnumViewModelAttribute(builder.AttributeUpdater,
                builder.Parent, Strings.LcrMeasurementTime));
        // Added with an empty label directly after the measurement time selector.
        builder.AddItem(
            _sweepChannel.LcrConfiguration.LcrCustomMeasurementTime.CreateDoubleViewModelAttribute(
                builder.AttributeUpdater, builder.Parent, string.Empty));
        // Cable type comes from the channel view model passed in, whereas tier one gets it through
        // the compensation layout helper.
        sweepChannelViewModel.AddCableTypeAttributeToSettingsPanel(builder);
        // One call per compensation dialog type, in the order Open, Short, Load, Custom, each with
        // tier-two mode None.
        _lcrCompensationSettingsPanelLayoutHelper.AddCableCompensationViewModelAttributes(
            builder, CableCompensationDialogType.Open, InstrumentPanelsTierTwoMode.None);
        _lcrCompensationSettingsPanelLayoutHelper.AddCableCompensationViewModelAttributes(
            builder, CableCompensationDialogType.Short, InstrumentPanelsTierTwoMode.None);
        _lcrCompensationSettingsPanelLayoutHelper.AddCableCompensationViewModelAttributes(
            builder, CableCompensationDialogType.Load, InstrumentPanelsTierTwoMode.None);
        _lcrCompensationSettingsPanelLayoutHelper.AddCableCompensationViewModelAttributes(
            builder, CableCompensationDialogType.Custom, InstrumentPanelsTierTwoMode.None);

        // Uses the same measurements view model as the tier-one readback display.
        builder.AddCustomItem(new CustomVisualFactory(() => new MeasurementsConfigurationView(
            _measurementsConfigurationViewModel)));
    }

    /// <summary>
    /// Shared by both tiers through the common builder interface. It adds two items for frequency
    /// sweep (frequency start and stop), two for DC bias sweep (bias start and stop), and none for
    /// any other mode.
    /// </summary>
    private static void AddControlsForSweepStartAndStop(
        IViewModelAttributeBuilder builder,
        SweepChannel sweepChannel)
    {
        if (sweepChannel.OperatingMode.CurrentValue == OperatingMode.LcrFrequencySweep)
        {
            builder.AddItem(
                sweepChannel.LcrFrequencySweepStart.CreateDoubleViewModelAttribute(
                    builder.AttributeUpdater, builder.Parent, Strings.StartLevel));
            builder.AddItem(
                sweepChannel.LcrFrequencySweepStop.CreateDoubleViewModelAttribute(
                    builder.AttributeUpdater,
                    builder.Parent, Strings.StopLevel));
        }
        else if (sweepChannel.OperatingMode.CurrentValue == OperatingMode.LcrDcBiasSweep)
        {
            builder.AddItem(
                sweepChannel.LcrDcBiasSweepStart.CreateDoubleViewModelAttribute(
                    builder.AttributeUpdater, builder.Parent, Strings.StartLevel));
            builder.AddItem(
                sweepChannel.LcrDcBiasSweepStop.CreateDoubleViewModelAttribute(
                    builder.AttributeUpdater,
                    builder.Parent, Strings.StopLevel));
        }
    }

    /// <summary>
    /// Registers attribute notification list.
    /// </summary>
    public void RegisterAttributeNotificationList()
    {
        // Forwards to each of the four helper view models created in the constructor.
        _lcrCompensationButtonsViewModel.AddAttributeNotificationLists();
        _lcrCompensationSettingsPanelLayoutHelper.RegisterAttributeActionLists();
        _measurementsConfigurationViewModel.RegisterAttributeNotificationLists();
        _nonScrollableMeasurementsConfigurationViewModel.RegisterAttributeNotificationLists();
    }

    /// <summary>
    /// Unregister attribute notification list.
    /// </summary>
    public void UnregisterAttributeNotificationList()
    {
        // Calls the same four helpers, in the same order as RegisterAttributeNotificationList.
        _lcrCompensationButtonsViewModel.UnregisterAttributeNotificationLists();
        _lcrCompensationSettingsPanelLayoutHelper.UnregisterAttributeActionLists();
        _measurementsConfigurationViewModel.UnregisterAttributeNotificationLists();
        _nonScrollableMeasurementsConfigurationViewModel.UnregisterAttributeNotificationLists();
    }

    /// <summary>
    /// Adds tier two host information for channels.
    /// </summary>
    public void AddTierTwoHostInformationForChannels(
        IDictionary<string, InstrumentPanelsTierTwoHostInformation> tierTwoInformationDictionary)
    {
        // Host information comes entirely from the compensation layout helper.
        _lcrCompensationSettingsPanelLayoutHelper.AddTierTwoHostInformationDictionary(tierTwoInformationDictionary);
    }

    /// <summary>
    /// Collects command sources.
    /// </summary>
    public void CollectCommandSources(IList<InstrumentPanelsAuxiliaryTierTwoCommandSource> commandSources)
    {
        // Only the compensation layout helper contributes command sources.
        _lcrCompensationSettingsPanelLayoutHelper.CollectCommandSources(commandSources);
    }

    /// <summary>
    /// Creates non scrollable attribute list creator delegate for tier two.
    /// </summary>
    public IEnumerable<IViewModelAttribute> CreateNonScrollableAttributeListCreatorDelegateForTierTwo()
    {
        // A new builder is created on each call, so every call yields a fresh attribute list.
        var builder = new TierTwoViewModelAttributeBuilder(_instrumentViewModel.Instrument);

        builder.AddCustomItem(new CustomVisualFactory(() =>
            new NonScrollableReadbackDisplayView(_nonScrollableMeasurementsConfigurationViewModel)));
        // The list holds just the single custom readback display item.
        return builder.ViewModelAttributes;
    }
}

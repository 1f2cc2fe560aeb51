/*
 * Builds the LCR cable-compensation user interface for one channel. It covers the tier-one
 * settings row, which holds the compensation buttons and a read-only cable type, and one tier-two
 * group for each compensation type (open, short, load, custom). Each group holds an enable
 * checkbox, a data source, a last-performed date, any measured values and a perform button. The
 * constructor creates the four enable-checkbox view model attributes once,
 * RegisterAttributeActionLists adds their action lists to the instrument view model, and
 * UnregisterAttributeActionLists removes them. AddTierTwoHostInformationDictionary and
 * CollectCommandSources both key their entries by the same channel-name-prefixed identifiers,
 * which ties each popup toggle button to its popup host. The host content is built lazily by
 * AddCableCompensationViewModelAttributes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NationalInstruments.Controls;
using NationalInstruments.Controls.Shell;
using NationalInstruments.InstrumentFramework.Controls;
using NationalInstruments.InstrumentFramework.Vps.Resources;
using NationalInstruments.Shell;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Holds no UI state of its own beyond the four shared enable attributes and the registered
    /// action lists; every group, row and popup is rebuilt from the channel's LcrCompensation
    /// attributes each time a builder asks for it.
    /// </summary>
    internal sealed class LcrCompensationSettingsPanelLayoutHelper
    {
        /// <summary>
        /// Supplies the instrument, which serves as the update strategy for the enable attributes,
        /// the device manager for the simulation check, and the registration target for attribute
        /// action lists.
        /// </summary>
        private readonly IInstrumentViewModel _instrumentViewModel;
        private readonly Channel _channel;
        private readonly LcrCompensationButtonsViewModel _lcrCompensationButtonsViewModel;
        /// <summary>
        /// The four enable attributes are created once in the constructor and handed to every
        /// tier-two build, so popup and non-popup groups of the same type bind to the same
        /// attribute instance.
        /// </summary>
        private readonly IBooleanViewModelAttribute _openEnabledViewModelAttribute;
        private readonly IBooleanViewModelAttribute _shortEnabledViewModelAttribute;
        private readonly IBooleanViewModelAttribute _loadEnabledViewModelAttribute;
        private readonly IBooleanViewModelAttribute _customEnabledViewModelAttribute;
        /// <summary>
        /// Filled by RegisterAttributeActionLists and walked by UnregisterAttributeActionLists so
        /// exactly the registered lists are removed; nothing in this class clears it.
        /// </summary>
        private readonly IList<IViewModelAttributeActionList> _viewModelAttributeActionLists = new List<IViewModelAttributeActionList>();

        /// <summary>
        /// Only stores references and creates the enable attributes; nothing is registered with the
        /// instrument view model until RegisterAttributeActionLists is called.
        /// </summary>
        public LcrCompensationSettingsPanelLayoutHelper(IInstrumentViewModel instrumentViewModel, Channel channel, LcrCompensationButtonsViewModel lcrCompensationButtonsViewModel)
        {
            _instrumentViewModel = instrumentViewModel;
            _channel = channel;
            _lcrCompensationButtonsViewModel = lcrCompensationButtonsViewModel;

            // The instrument is passed below as the IAttributeUpdateStrategy for the enable
            // attributes, because no builder exists at construction time.
            IInstrument instrument = instrumentViewModel.Instrument;
            LcrCompensation lcrCompensation = channel.LcrConfiguration.LcrCompensation;

            _openEnabledViewModelAttribute = CreateConfigureCompensationEnabledViewModelAttribute(instrument, lcrCompensation.ConfigureOpenCableCompensationEnabled);
            _shortEnabledViewModelAttribute = CreateConfigureCompensationEnabledViewModelAttribute(instrument, lcrCompensation.ConfigureShortCableCompensationEnabled);
            _loadEnabledViewModelAttribute = CreateConfigureCompensationEnabledViewModelAttribute(instrument, lcrCompensation.ConfigureLoadCableCompensationEnabled);
            // Custom differs from the other three: its attribute routes value changes through
            // UpdateCableTypeOnCustomCableCompensationEnabledChanged so that toggling it also
            // switches the cable type.
            _customEnabledViewModelAttribute = CreateConfigureCustomCompensationEnabledViewModelAttribute(instrument, lcrCompensation.ConfigureShortCustomCableCompensationEnabled);
        }

        /// <summary>
        /// Identifiers are recomputed on each access from the channel's current name, so channels
        /// with different names get distinct keys; for a channel named "ch0" this yields "ch0
        /// OpenCompensationSettingsIdentifier".
        /// </summary>
        private string OpenCompensationTierTwoIdentifier => _channel.Name.CurrentValue + " OpenCompensationSettingsIdentifier";

        private string ShortCompensationTierTwoIdentifier => _channel.Name.CurrentValue + " ShortCompensationSettingsIdentifier";

        private string LoadCompensationTierTwoIdentifier => _channel.Name.CurrentValue + " LoadCompensationSettingsIdentifier";

        private string CustomCompensationTierTwoIdentifier => _channel.Name.CurrentValue + " CustomCompensationSettingsIdentifier";

        /// <summary>
        /// Must run after construction; it collects the action lists of all four enable attributes
        /// into the field first so the unregister pass can later remove the same instances.
        /// </summary>
        public void RegisterAttributeActionLists()
        {
            _viewModelAttributeActionLists.AddRange(_openEnabledViewModelAttribute.CreateViewModelAttributeActionLists());
            _viewModelAttributeActionLists.AddRange(_shortEnabledViewModelAttribute.CreateViewModelAttributeActionLists());
            _viewModelAttributeActionLists.AddRange(_loadEnabledViewModelAttribute.CreateViewModelAttributeActionLists());
            _viewModelAttributeActionLists.AddRange(_customEnabledViewModelAttribute.CreateViewModelAttributeActionLists());

            // Every collected list is added, including any collected by an earlier call, since the
            // field is never cleared.
            foreach (IViewModelAttributeActionList viewModelAttributeActionList in _viewModelAttributeActionLists)
            {
                _instrumentViewModel.AddAttributeActionList(viewModelAttributeActionList);
            }
        }

        /// <summary>
        /// Removes the lists stored by RegisterAttributeActionLists; the field keeps its contents
        /// afterwards, so a later register call appends to them.
        /// </summary>
        public void UnregisterAttributeActionLists()
        {
            foreach (IViewModelAttributeActionList viewModelAttributeActionList in _viewModelAttributeActionLists)
            {
                _instrumentViewModel.RemoveAttributeActionList(viewModelAttributeActionList);
            }
        }

        /// <summary>
        /// Tier-one entry point: places the compensation buttons view and the read-only cable type
        /// in a single row, and disposing the AddRow scope closes that row.
        /// </summary>
        public void AddCompensationViewAndCableTypeToSettingsPanel(ISettingsPanelViewModelAttributeBuilder builder)
        {
            using (builder.AddRow())
            {
                // The factory defers creating the view until the visual is requested, and it binds
                // to the shared buttons view model so the buttons reflect the same state as the
                // popups.
                builder.AddCustomItem(new CustomVisualFactory(() => new CompensationButtonsView(_lcrCompensationButtonsViewModel)));
                builder.AddItem(_channel.LcrConfiguration.LcrCompensation.CableType.CreateReadOnlyEnumViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.CableTypeLabel));
            }
        }

        /// <summary>
        /// Adds one compensation type's group to a tier-two builder. The switch gathers the
        /// type-specific attributes, the simulation check decides whether the enable attribute is
        /// made read-only or given a help identifier, and the mode selects the layout. NonPopupMode
        /// uses a builder group with the checkbox pulled up beside the header, while PopupMode uses
        /// a hand-built header row. A type outside the four switch cases leaves the null and empty
        /// defaults in place.
        /// </summary>
        public void AddCableCompensationViewModelAttributes(ITierTwoViewModelAttributeBuilder builder, CableCompensationDialogType compensationDialogType, InstrumentPanelsTierTwoMode mode)
        {
            var lcrCompensation = _channel.LcrConfiguration.LcrCompensation;
            IBooleanAttribute? configureCompensationEnabled  = null;
            IStringViewModelAttribute? compensationLastPerformedViewModelAttribute = null;
            IBooleanViewModelAttribute? configureCompensationEnabledViewModelAttribute = null;
            IEnumViewModelAttribute? dataSourceViewModelAttribute = null;

            // The error attribute is shared by every type and is handed only to the perform
            // button, which presumably shows it next to the button.
            IStringViewModelAttribute compensationErrorViewModelAttribute = lcrCompensation.CompensationError.CreateReadOnlyStringViewModelAttribute(builder.AttributeUpdater);
            // Created for all types, but Custom replaces it with its own data source and never
            // uses it.
            IEnumViewModelAttribute openShortLoadDataSourceViewModelAttribute = lcrCompensation.OpenShortLoadCompensationDataSource.CreateReadOnlyEnumViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.DataSource);
            List<IDoubleViewModelAttribute> measurementValueViewModelAttributes = new List<IDoubleViewModelAttribute>();
            // The perform button receives this queue; the open, short and load cases enqueue one
            // step each, while Custom substitutes a two-step queue.
            Queue<LcrCompensationStep> compensationSteps = new Queue<LcrCompensationStep>();
            // Empty-string defaults remain only if no switch case matches.
            string? groupHeader = string.Empty;
            string? helpIdentifier = string.Empty;
            string? shortHelpString = string.Empty;
            string? longHelpString = string.Empty;

            // Add compensation views based on the corresponding CableCompensationDialogType
            switch (compensationDialogType)
            {
                // Open reads the open-specific enable, perform and last-performed attributes, and
                // its measured values are the parallel capacitance and conductance.
                case CableCompensationDialogType.Open:
                    configureCompensationEnabled = lcrCompensation.ConfigureOpenCableCompensationEnabled;
                    compensationLastPerformedViewModelAttribute = CreateCompensationLastPerformedDateViewModelAttribute(builder, lcrCompensation.OpenCompensationLastPerformedDate);
                    configureCompensationEnabledViewModelAttribute = _openEnabledViewModelAttribute;
                    IBooleanViewModelAttribute performOpenCompensation = CreatePerformCompensationViewModelAttribute(builder, lcrCompensation.PerformOpenCableCompensation);
                    dataSourceViewModelAttribute = openShortLoadDataSourceViewModelAttribute;
                    groupHeader = Strings.OpenLcrCompensation;
                    helpIdentifier = "Vps.LcrCompensation.OpenCompensationPerform";
                    // The creator delegate comes from the buttons view model for the matching
                    // procedure type, so the step can build its own custom control attributes when
                    // it runs.
                    ViewModelAttributeListCreatorDelegate performOpenCompensationCreator = _lcrCompensationButtonsViewModel.ViewModelAttributeListCreatorDelegateForCompensationType(CableCompensationProcedureType.Open);
                    compensationSteps.Enqueue(new LcrCompensationStep(CableCompensationProcedureType.Open, performOpenCompensation, compensationLastPerformedViewModelAttribute, performOpenCompensationCreator));
                    measurementValueViewModelAttributes.AddRange(new IDoubleViewModelAttribute[]
                    {
                        lcrCompensation.LcrOpenCompensationParallelCapacitance.CreateReadOnlyDoubleViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.LcrOpenCompensationParallelCapacitance),
                        lcrCompensation.LcrOpenCompensationParallelConductance.CreateReadOnlyDoubleViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.LcrOpenCompensationParallelConductance)
                    });
                    // Both help identifiers are chosen here, but only one is applied below,
                    // depending on whether the enable attribute is read-only on a real device.
                    shortHelpString = "Vps.LcrCompensation.OpenCompensationNotAvailable";
                    longHelpString = "Vps.LcrCompensation.OpenCompensationEnabled";
                    break;
                // Short mirrors Open, using the short attributes and the series inductance and
                // resistance as measured values.
                case CableCompensationDialogType.Short:
                    configureCompensationEnabled = lcrCompensation.ConfigureShortCableCompensationEnabled;
                    compensationLastPerformedViewModelAttribute = CreateCompensationLastPerformedDateViewModelAttribute(builder, lcrCompensation.ShortCompensationLastPerformedDate);
                    configureCompensationEnabledViewModelAttribute = _shortEnabledViewModelAttribute;
                    IBooleanViewModelAttribute performShortCompensation = CreatePerformCompensationViewModelAttribute(builder, lcrCompensation.PerformShortCableCompensation);
                    dataSourceViewModelAttribute = openShortLoadDataSourceViewModelAttribute;
                    groupHeader = Strings.ShortLcrCompensation;
                    helpIdentifier = "Vps.LcrCompensation.ShortCompensationPerform";
                    ViewModelAttributeListCreatorDelegate performShortCompensationCreator = _lcrCompensationButtonsViewModel.ViewModelAttributeListCreatorDelegateForCompensationType(CableCompensationProcedureType.Short);
                    compensationSteps.Enqueue(new LcrCompensationStep(CableCompensationProcedureType.Short, performShortCompensation, compensationLastPerformedViewModelAttribute, performShortCompensationCreator));
                    measurementValueViewModelAttributes.AddRange(new IDoubleViewModelAttribute[] { 
                        lcrCompensation.LcrShortCompensationSeriesInductance.CreateReadOnlyDoubleViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.LcrShortCompensationSeriesInductance),
                        lcrCompensation.LcrShortCompensationSeriesResistance.CreateReadOnlyDoubleViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.LcrShortCompensationSeriesResistance)
                    });
                    shortHelpString = "Vps.LcrCompensation.ShortCompensationNotAvailable";
                    longHelpString = "Vps.LcrCompensation.ShortCompensationEnabled";
                    break;
                // Load mirrors Open, using the load attributes and the parallel capacitance and
                // dissipation factor as measured values.
                case CableCompensationDialogType.Load:
                    configureCompensationEnabled = lcrCompensation.ConfigureLoadCableCompensationEnabled;
                    compensationLastPerformedViewModelAttribute = CreateCompensationLastPerformedDateViewModelAttribute(builder, lcrCompensation.LoadCompensationLastPerformedDate);
                    configureCompensationEnabledViewModelAttribute = _loadEnabledViewModelAttribute;
                    IBooleanViewModelAttribute performLoadCompensation = CreatePerformCompensationViewModelAttribute(builder, lcrCompensation.PerformLoadCableCompensation);
                    dataSourceViewModelAttribute = openShortLoadDataSourceViewModelAttribute;
                    groupHeader = Strings.LoadLcrCompensation;
                    helpIdentifier = "Vps.LcrCompensation.LoadCompensationPerform";
                    ViewModelAttributeListCreatorDelegate performLoadCompensationCreator = _lcrCompensationButtonsViewModel.ViewModelAttributeListCreatorDelegateForCompensationType(CableCompensationProcedureType.Load);
                    compensationSteps.Enqueue(new LcrCompensationStep(CableCompensationProcedureType.Load, performLoadCompensation, compensationLastPerformedViewModelAttribute, performLoadCompensationCreator));
                    measurementValueViewModelAttributes.AddRange(new IDoubleViewModelAttribute[] {
                        lcrCompensation.LcrLoadCompensationParallelCapacitance.CreateReadOnlyDoubleViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.LcrLoadCompensationParallelCapacitance),
                        lcrCompensation.LcrLoadCompensationDissipationFactor.CreateReadOnlyDoubleViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.LcrLoadCompensationDissipationFactor),
                    });
                    shortHelpString = "Vps.LcrCompensation.LoadCompensationNotAvailable";
                    longHelpString = "Vps.LcrCompensation.LoadCompensationEnabled";
                    break;
                // Custom has no measured values, so measurementValueViewModelAttributes stays
                // empty and no value rows are added. Its step queue is replaced with a two-step
                // queue, open then short, and it reads its own data source rather than the shared
                // open/short/load one.
                case CableCompensationDialogType.Custom:
                    configureCompensationEnabled = lcrCompensation.ConfigureShortCustomCableCompensationEnabled;
                    // The group-level last-performed row for Custom shows the short-custom date;
                    // the open-custom date appears only in the first queued step.
                    compensationLastPerformedViewModelAttribute = CreateCompensationLastPerformedDateViewModelAttribute(builder, lcrCompensation.ShortCustomCableCompensationLastPerformedDate);
                    configureCompensationEnabledViewModelAttribute = _customEnabledViewModelAttribute;
                    // Custom reads its own data source attribute, so dataSourceViewModelAttribute
                    // no longer points at the shared open/short/load one.
                    dataSourceViewModelAttribute = lcrCompensation.CustomCableCompensationDataSource.CreateReadOnlyEnumViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.DataSource);
                    groupHeader = Strings.CustomCableCompensation;
                    helpIdentifier = "Vps.LcrCompensation.CustomCompensationPerform";
                    // Two creators are needed, OpenCustom and ShortCustom, one for each step in
                    // the queue built below.
                    ViewModelAttributeListCreatorDelegate performCustomOpenCompensationCreator = _lcrCompensationButtonsViewModel.ViewModelAttributeListCreatorDelegateForCompensationType(CableCompensationProcedureType.OpenCustom);
                    ViewModelAttributeListCreatorDelegate performCustomShortCompensationCreator = _lcrCompensationButtonsViewModel.ViewModelAttributeListCreatorDelegateForCompensationType(CableCompensationProcedureType.ShortCustom);
                    compensationSteps = CreateCompensationStepsForCustomCable(builder, lcrCompensation, performCustomOpenCompensationCreator, performCustomShortCompensationCreator);
                    shortHelpString = "Vps.LcrCompensation.ShortCustomCompensationNotAvailable";
                    longHelpString = "Vps.LcrCompensation.ShortCustomCompensationEnabled";
                    break;
            }

            // The device is looked up through the instrument's device manager using the channel's
            // DeviceIdInfo, and the result also controls the perform button.
            bool deviceIsSimulated = _instrumentViewModel.Instrument.DeviceManager.GetDeviceInformation(_channel.DeviceIdInfo).IsSimulated;
            if (deviceIsSimulated)
            {
                // On a simulated device the enable attribute is marked read-only and its help
                // identifier is left unchanged.
                configureCompensationEnabled?.MarkReadOnly();
            }
            else
            {
                // On real hardware the help identifier depends on access; for example, when the
                // Open enable attribute is ReadOnly it becomes
                // "Vps.LcrCompensation.OpenCompensationNotAvailable", and otherwise it becomes
                // "Vps.LcrCompensation.OpenCompensationEnabled".
                configureCompensationEnabled?.HelpSource.UpdateIdentifier((configureCompensationEnabled != null && configureCompensationEnabled.Access == AttributeAccess.ReadOnly) ? shortHelpString : longHelpString);
            }
            
            if (mode == InstrumentPanelsTierTwoMode.NonPopupMode)
            {
                // Alignment adjust values required in AddCableCompensationViewModelAttributes are necessary because ISettingsPanelViewModelAttributeBuilder and ITierTwoViewModelAttributeBuilder have different default Margin Thicknesses
                // and Paddings that cannot be modified from within this class since this method is public. As such we need to add Margin and Padding adjustments here in order for
                // the tier 1 and tier 2 versions to match.
                using (builder.AddGroup(groupHeader))
                {
                    // The checkbox is right-aligned and given a negative top margin of one
                    // TierTwoRowMaxHeight, which lifts it into the group header row instead of
                    // leaving it on a row of its own.
                    builder.AddCustomItem(
                    new CustomVisualFactory(() =>
                    {
                        FrameworkElement enableViewModelAttributeAsCheckBoxControl = InstrumentPanelsViewContentConverter.GetViewModelControlForSettingsPanel(configureCompensationEnabledViewModelAttribute, true);
                        enableViewModelAttributeAsCheckBoxControl.HorizontalAlignment = HorizontalAlignment.Right;
                        enableViewModelAttributeAsCheckBoxControl.Margin = new Thickness(0, -1 * (double)InstrumentPanelsResources.Instance["TierTwoRowMaxHeight"], 0, 0);
                        return enableViewModelAttributeAsCheckBoxControl;
                    }),
                        GridLength.Auto
                    );
                    // The data source and last-performed rows come first, before the measurement
                    // label and values, in both layouts.
                    builder.AddItem(dataSourceViewModelAttribute);
                    builder.AddItem(compensationLastPerformedViewModelAttribute);
                    if (compensationDialogType != CableCompensationDialogType.Custom)
                    {
                        builder.AddCustomItem(CreateCompensationMeasurementValuesLabel()); // The "Measurement Values" group label is only used for compensation types besides Custom
                    }
                    // For Custom this list is empty, so no value rows are added after the skipped
                    // label.
                    foreach (IDoubleViewModelAttribute measurementValueViewModelAttribute in measurementValueViewModelAttributes)
                    {
                        builder.AddItem(measurementValueViewModelAttribute);
                    }
                    // The button receives the step queue, the shared error attribute, the type's
                    // help identifier, full width, the non-popup TierTwoControlWidth and the
                    // simulation flag.
                    builder.AddCustomItem(new CustomVisualFactory(() => _lcrCompensationButtonsViewModel.CreatePerformCableCompensationButton(compensationSteps, compensationErrorViewModelAttribute, helpIdentifier, true,
                                                                                                                                                           (double)InstrumentPanelsResources.Instance["TierTwoControlWidth"], deviceIsSimulated)),
                                                                                                                                                                GridLength.Auto);
                }
            }
            else
            {
                // Popup mode has no group, so the header text and enable checkbox are built
                // together in a horizontal StackPanel that acts as the group header.
                builder.AddCustomItem(new CustomVisualFactory(() =>
                {
                    // Uses the same TierTwoGroupLabelStyle as the measurement values label, so
                    // both headings match.
                    TextBlock compensationGroupHeader = new TextBlock()
                    {
                        Text = groupHeader,
                        Style = (Style)InstrumentPanelsResources.Instance["TierTwoGroupLabelStyle"]
                    };
                    FrameworkElement enableViewModelAttributeAsCheckBoxControl = InstrumentPanelsViewContentConverter.GetViewModelControlForSettingsPanel(configureCompensationEnabledViewModelAttribute, true);
                    enableViewModelAttributeAsCheckBoxControl.Margin = new Thickness((double)InstrumentPanelsResources.Instance["NarrowMarginOrPadding"], 0, 0, 0); // Close the gap due to
                    enableViewModelAttributeAsCheckBoxControl.VerticalAlignment = VerticalAlignment.Top;                                                   // a difference in the default Margins/Padding in TierTwoRowResources vs SettingsPanelResources.
                    StackPanel compensationGroupHeaderLabel = new StackPanel()
                    {
                        Orientation = Orientation.Horizontal
                    };
                    compensationGroupHeaderLabel.Children.Add(compensationGroupHeader);
                    compensationGroupHeaderLabel.Children.Add(enableViewModelAttributeAsCheckBoxControl);
                    return compensationGroupHeaderLabel;
                }));
                // The rows below follow the same order as the non-popup branch and differ only in
                // width.
                builder.AddItem(dataSourceViewModelAttribute);
                builder.AddItem(compensationLastPerformedViewModelAttribute);
                if (compensationDialogType != CableCompensationDialogType.Custom)
                {
                    builder.AddCustomItem(CreateCompensationMeasurementValuesLabel()); // The "Measurement Values" group label is only used for compensation types besides Custom
                }
                foreach (IDoubleViewModelAttribute measurementValueViewModelAttribute in measurementValueViewModelAttributes)
                {
                    builder.AddItem(measurementValueViewModelAttribute);
                }
                // Identical to the non-popup button apart from the width, which here comes from
                // TierTwoPopupControlWidth.
                builder.AddCustomItem(new CustomVisualFactory(() => _lcrCompensationButtonsViewModel.CreatePerformCableCompensationButton(compensationSteps, compensationErrorViewModelAttribute, helpIdentifier, shouldBeFullWidth: true,
                                                                                                                                                       (double)InstrumentPanelsResources.Instance["TierTwoPopupControlWidth"], deviceIsSimulated)),
                                                                                                                                                            GridLength.Auto);
            }
        }

        /// <summary>
        /// Registers one popup host per compensation type, keyed by the channel-name-prefixed
        /// identifiers that CollectCommandSources also uses. Each host holds a single list item
        /// that builds its content only when requested. If the dictionary is a Dictionary, a second
        /// call, or a channel with the same name, makes Add throw on the duplicate key.
        /// </summary>
        public void AddTierTwoHostInformationDictionary(IDictionary<string, InstrumentPanelsTierTwoHostInformation> tierTwoInformationDictionary)
        {
            // Each list item captures its compensation type and identifier, and builds a fresh
            // popup-mode group through CreateCompensationTierTwoListItem each time its content is
            // requested.
            var openTierTwoListItems = new List<IInstrumentPanelsTierTwoListItem>() { CreateCompensationTierTwoListItem(CableCompensationDialogType.Open, OpenCompensationTierTwoIdentifier) };
            var shortTierTwoListItems = new List<IInstrumentPanelsTierTwoListItem>() { CreateCompensationTierTwoListItem(CableCompensationDialogType.Short, ShortCompensationTierTwoIdentifier) };
            var loadTierTwoListItems = new List<IInstrumentPanelsTierTwoListItem>() { CreateCompensationTierTwoListItem(CableCompensationDialogType.Load, LoadCompensationTierTwoIdentifier) };
            var customTierTwoListItems = new List<IInstrumentPanelsTierTwoListItem>() { CreateCompensationTierTwoListItem(CableCompensationDialogType.Custom, CustomCompensationTierTwoIdentifier) };
            tierTwoInformationDictionary.Add(OpenCompensationTierTwoIdentifier, new InstrumentPanelsTierTwoHostInformation(openTierTwoListItems, InstrumentPanelsTierTwoMode.PopupMode, string.Empty, null, -2, -2, null)); // -2 and -2, default alignment values are being supplied since we do not have any control parameters plugins to align to.
            tierTwoInformationDictionary.Add(ShortCompensationTierTwoIdentifier, new InstrumentPanelsTierTwoHostInformation(shortTierTwoListItems, InstrumentPanelsTierTwoMode.PopupMode, string.Empty, null, -2, -2, null)); // -2 and -2, default alignment values are being supplied since we do not have any control parameters plugins to align to.
            tierTwoInformationDictionary.Add(LoadCompensationTierTwoIdentifier, new InstrumentPanelsTierTwoHostInformation(loadTierTwoListItems, InstrumentPanelsTierTwoMode.PopupMode, string.Empty, null, -2, -2, null)); // -2 and -2, default alignment values are being supplied since we do not have any control parameters plugins to align to.
            tierTwoInformationDictionary.Add(CustomCompensationTierTwoIdentifier, new InstrumentPanelsTierTwoHostInformation(customTierTwoListItems, InstrumentPanelsTierTwoMode.PopupMode, string.Empty, null, -2, -2, null)); // -2 and -2, default alignment values are being supplied since we do not have any control parameters plugins to align to.
        }

        /// <summary>
        /// Pairs each type's popup toggle button from the buttons view model with the matching
        /// tier-two identifier, in the order open, short, load, custom. The identifier strings must
        /// match those registered by AddTierTwoHostInformationDictionary, or the button has no host
        /// to open.
        /// </summary>
        public void CollectCommandSources(IList<InstrumentPanelsAuxiliaryTierTwoCommandSource> commandSources)
        {
            InstrumentPanelsAuxiliaryTierTwoCommandSource openCompensationCommandSource = CreateTierTwoCommandSourceForCompensationType(_lcrCompensationButtonsViewModel.CompensationPopupButtonByCompensationType[CableCompensationDialogType.Open], OpenCompensationTierTwoIdentifier);
            InstrumentPanelsAuxiliaryTierTwoCommandSource shortCompensationCommandSource = CreateTierTwoCommandSourceForCompensationType(_lcrCompensationButtonsViewModel.CompensationPopupButtonByCompensationType[CableCompensationDialogType.Short], ShortCompensationTierTwoIdentifier);
            InstrumentPanelsAuxiliaryTierTwoCommandSource loadCompensationCommandSource = CreateTierTwoCommandSourceForCompensationType(_lcrCompensationButtonsViewModel.CompensationPopupButtonByCompensationType[CableCompensationDialogType.Load], LoadCompensationTierTwoIdentifier);
            InstrumentPanelsAuxiliaryTierTwoCommandSource customCompensationCommandSource = CreateTierTwoCommandSourceForCompensationType(_lcrCompensationButtonsViewModel.CompensationPopupButtonByCompensationType[CableCompensationDialogType.Custom], CustomCompensationTierTwoIdentifier);
            commandSources.Add(openCompensationCommandSource);
            commandSources.Add(shortCompensationCommandSource);
            commandSources.Add(loadCompensationCommandSource);
            commandSources.Add(customCompensationCommandSource);
        }

        /// <summary>
        /// Static so CreateCompensationStepsForCustomCable can use it; it produces a read-only
        /// long-string attribute labelled LastPerformed, parented to the builder.
        /// </summary>
        private static IStringViewModelAttribute CreateCompensationLastPerformedDateViewModelAttribute(IViewModelAttributeBuilder builder, IStringAttribute lastPerformedDateAttribute)
        {
            return lastPerformedDateAttribute.CreateReadOnlyStringViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.LastPerformed, StringControlType.LongString);
        }

        /// <summary>
        /// No parent and an empty label, because the text beside the checkbox comes from the group
        /// header in both layouts.
        /// </summary>
        private IBooleanViewModelAttribute CreateConfigureCompensationEnabledViewModelAttribute(IAttributeUpdateStrategy updateStrategy, IBooleanAttribute configureCompensationEnabledAttribute)
        {
            return configureCompensationEnabledAttribute.CreateBooleanViewModelAttribute(updateStrategy, null, string.Empty, BooleanControlType.CheckBox);
        }

        /// <summary>
        /// Same checkbox as the other types, but the BooleanViewModelAttributeStrategy sends user
        /// changes to UpdateCableTypeOnCustomCableCompensationEnabledChanged instead of writing the
        /// value directly.
        /// </summary>
        private IBooleanViewModelAttribute CreateConfigureCustomCompensationEnabledViewModelAttribute(IAttributeUpdateStrategy updateStrategy, IBooleanAttribute configureCompensationEnabledAttribute)
        {
            BooleanViewModelAttributeStrategy strategy = new BooleanViewModelAttributeStrategy(configureCompensationEnabledAttribute, UpdateCableTypeOnCustomCableCompensationEnabledChanged);
            return configureCompensationEnabledAttribute.CreateBooleanViewModelAttribute(updateStrategy, null, string.Empty, BooleanControlType.CheckBox, strategy);
        }

        /// <summary>
        /// A writable boolean built with the builder's updater; it is packed into a step and handed
        /// to the perform button, which is expected to set it to run the procedure.
        /// </summary>
        private IBooleanViewModelAttribute CreatePerformCompensationViewModelAttribute(IViewModelAttributeBuilder builder, IBooleanAttribute performCompensationAttribute)
        {
            return performCompensationAttribute.CreateBooleanViewModelAttribute(builder.AttributeUpdater);
        }

        /// <summary>
        /// Produces the update for toggling custom compensation. Enabling targets
        /// CustomOnboardStorage, while disabling targets the cable type saved in
        /// CableTypePreviousValue. The action then saves the current cable type as the previous
        /// value, applies the target and stores the flag. For example, with cable type X, enabling
        /// gives previous X and type CustomOnboardStorage, and disabling then gives previous
        /// CustomOnboardStorage and type X again.
        /// </summary>
        public IUpdateAction UpdateCableTypeOnCustomCableCompensationEnabledChanged(object newValueAsObject, System.Action completion)
        {
            // Unboxing throws InvalidCastException if the incoming value is not a bool.
            bool newValue = (bool)newValueAsObject;
            LcrCompensation lcrCompensation = _channel.LcrConfiguration.LcrCompensation;
            // The previous value is read here, before the action runs, because the action
            // overwrites CableTypePreviousValue before it assigns the cable type.
            CableLength cableType = lcrCompensation.CableTypePreviousValue.CurrentValue;

            if (newValue)
            {
                cableType = CableLength.CustomOnboardStorage;
            }

            // Updates the three attributes in order with OnlyThisAttribute behaviour, and invokes
            // the completion callback the caller passed in.
            return new UpdateAction(() =>
            {
                lcrCompensation.CableTypePreviousValue.CurrentValue = lcrCompensation.CableType.CurrentValue;
                lcrCompensation.CableType.CurrentValue = cableType;
                lcrCompensation.ConfigureShortCustomCableCompensationEnabled.CurrentValue = newValue;
            }, completion, UpdateBehavior.OnlyThisAttribute);
        }

        /// <summary>
        /// The lambda creates a new builder from the instrument on each invocation and always uses
        /// PopupMode, so each popup opening gets freshly created view model attributes.
        /// </summary>
        private IInstrumentPanelsTierTwoListItem CreateCompensationTierTwoListItem(CableCompensationDialogType compensationType, string identifier)
        {
            return InstrumentPanelsTierTwoListItemFactory.CreateInstrumentPanelsTierTwoListItem(identifier, () => {
                TierTwoViewModelAttributeBuilder builder = new TierTwoViewModelAttributeBuilder(_instrumentViewModel.Instrument);
                AddCableCompensationViewModelAttributes(builder, compensationType, InstrumentPanelsTierTwoMode.PopupMode);
                return builder.ViewModelAttributes;
            });
        }

        /// <summary>
        /// The 5-unit top padding separates the heading from the last-performed row above it.
        /// </summary>
        private CustomVisualFactory CreateCompensationMeasurementValuesLabel()
        {
            return new CustomVisualFactory(() => new TextBlock()
            {
                Text = Strings.MeasurementValues,
                Style = (Style)InstrumentPanelsResources.Instance["TierTwoGroupLabelStyle"],
                Padding = new Thickness(0, 5, 0, 0)
            });
        }

        /// <summary>
        /// The identifier is passed twice, in the second and third parameters.
        /// </summary>
        private InstrumentPanelsAuxiliaryTierTwoCommandSource CreateTierTwoCommandSourceForCompensationType(ShellToggleButton popupButton, string identifier)
        {
            return new InstrumentPanelsAuxiliaryTierTwoCommandSource(popupButton, identifier, identifier);
        }

        /// <summary>
        /// Builds the custom-cable queue in the order OpenCustom then ShortCustom, so dequeuing
        /// yields the open step first. Each step has its own perform attribute and its own
        /// last-performed date attribute. It is public and static, so it needs only a builder, the
        /// compensation model and the two creator delegates.
        /// </summary>
        public static Queue<LcrCompensationStep> CreateCompensationStepsForCustomCable(IViewModelAttributeBuilder builder, LcrCompensation lcrCompensation, ViewModelAttributeListCreatorDelegate openCustomCompensationViewModelAttributeCreator, ViewModelAttributeListCreatorDelegate shortCustomCompensationViewModelAttributeCreator)
        {
            Queue<LcrCompensationStep> compensationSteps = new Queue<LcrCompensationStep>();
            IBooleanViewModelAttribute performCustomOpenCompensation = lcrCompensation.PerformOpenCustomCableCompensation.CreateBooleanViewModelAttribute(builder.AttributeUpdater);
            IBooleanViewModelAttribute performCustomShortCompensation = lcrCompensation.PerformShortCustomCableCompensation.CreateBooleanViewModelAttribute(builder.AttributeUpdater);
            IStringViewModelAttribute customOpenSettingLastPerformedViewModelAttribute = CreateCompensationLastPerformedDateViewModelAttribute(builder, lcrCompensation.OpenCustomCableCompensationLastPerformedDate);
            // This is a separate attribute instance from the group-level short-custom date row,
            // although both read the same ShortCustomCableCompensationLastPerformedDate.
            IStringViewModelAttribute customShortSettingLastPerformedViewModelAttribute = CreateCompensationLastPerformedDateViewModelAttribute(builder, lcrCompensation.ShortCustomCableCompensationLastPerformedDate);
            compensationSteps.Enqueue(new LcrCompensationStep(CableCompensationProcedureType.OpenCustom, performCustomOpenCompensation, customOpenSettingLastPerformedViewModelAttribute, openCustomCompensationViewModelAttributeCreator));
            compensationSteps.Enqueue(new LcrCompensationStep(CableCompensationProcedureType.ShortCustom, performCustomShortCompensation, customShortSettingLastPerformedViewModelAttribute, shortCustomCompensationViewModelAttributeCreator));
            return compensationSteps;
        }
    }

    /// <summary>
    /// Immutable bundle describing one compensation step for the perform button: the procedure
    /// type, the boolean to set to perform it, the last-performed date to display, and the delegate
    /// that creates the step's custom control attributes.
    /// </summary>
    internal sealed class LcrCompensationStep
    {
        /// <summary>
        /// Values are stored as given, with no null checks, and all four properties are get-only,
        /// so a step cannot change after it is queued.
        /// </summary>
        public LcrCompensationStep(CableCompensationProcedureType compensationType, IBooleanViewModelAttribute performCompensationAttribute, IStringViewModelAttribute compensationLastPerformedAttribute, ViewModelAttributeListCreatorDelegate viewModelAttributeCreatorForCustomControl)
        {
            CompensationType = compensationType;
            PerformCompensationAttribute = performCompensationAttribute;
            CompensationLastPerformedAttribute = compensationLastPerformedAttribute;
            ViewModelAttributeCreatorForCustomControl = viewModelAttributeCreatorForCustomControl;
        }

        public CableCompensationProcedureType CompensationType { get; }
        public IBooleanViewModelAttribute PerformCompensationAttribute { get; }
        public IStringViewModelAttribute CompensationLastPerformedAttribute { get; }
        public ViewModelAttributeListCreatorDelegate ViewModelAttributeCreatorForCustomControl { get; }
    }
}

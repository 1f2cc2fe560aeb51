/*
 * Drives the VPS workspace: it builds the settings panels, tier-two popups, context menu and
 * chart/graph view for whichever SMU mode the instrument memento holds at the time of the call.
 * The three mode view models (charting, sweep, waveform acquisition) are created once in the
 * constructor and looked up per mode through a dictionary, so most members delegate to the view
 * model for InstrumentMemento.SmuMode.CurrentValue. Mode views, the acquisition control view and
 * the channels header view are built lazily on first use and then reused. A change to SmuMode runs
 * UpdateSmuModeAction through the attribute action list, which clears the new mode's graph and
 * raises ActiveSmuModeView so the bound view is swapped. Tier-two host entries and the buttons
 * that open them are paired through the shared identifier constants.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using NationalInstruments.Composition;
using NationalInstruments.InstrumentFramework.Constants;
using NationalInstruments.InstrumentFramework.Controls;
using NationalInstruments.InstrumentFramework.Controls.Menu;
using NationalInstruments.InstrumentFramework.Plugins;
using NationalInstruments.InstrumentFramework.Vps.Resources;
using NationalInstruments.Shell;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// The main workspace view model for the VPS plugin.
    /// </summary>
    internal sealed class InstrumentViewModel : BaseInstrumentPanelsInstrumentViewModel
    {
        /// <summary>
        /// These identifiers serve both as keys in the dictionary returned by
        /// CollectTierTwoInformation and as the identifiers passed with buttons in
        /// CollectAuxiliaryTierTwoCommandSources, so a button and a host entry built from the same
        /// constant belong together. The channel settings key is the exception: it gets the current
        /// SMU mode appended.
        /// </summary>
        private const string GraphXSettingsTierTwoIdentifier = "GraphXSettingsIdentifier";
        private const string GraphYSettingsTierTwoIdentifier = "GraphYSettingsIdentifier";
        private const string VoltageGraphSettingsTierTwoIdentifier = "VoltageGraphSettingsIdentifier";
        private const string AmperageGraphSettingsTierTwoIdentifier = "AmperageGraphSettingsIdentifier";
        private const string HardwareSynchronizationTierTwoIdentifier = "HardwareSynchronizationSettingsIdentifier";
        private const string ChannelSettingsTierTwoIdentifier = "ChannelSettingsIdentifier";

        /// <summary>
        /// Readonly and created in the constructor; the lazily built acquisition control view, the
        /// context menu's run commands and the run-stop content updates all work on this one
        /// instance.
        /// </summary>
        private readonly AcquisitionControlViewModel _acquisitionControlViewModel;
        private readonly CustomHeaderViewModel _customHeaderViewModel;
        private readonly ChannelsHeaderViewModel _channelsHeaderViewModel;

        /// <summary>
        /// Each is null until the matching private property is first read, then holds the view
        /// reused by every later settings panel rebuild.
        /// </summary>
        private FrameworkElement _acquisitionControlView;
        private ChannelsHeaderView _channelsHeaderView;

        /// <summary>
        /// Filled with four entries during construction and not changed afterwards; the keys decide
        /// which SMU modes ActiveSmuModeViewModel can resolve.
        /// </summary>
        private IDictionary<SmuMode, ISmuModeViewModel> _smuModeViewModels;
        /// <summary>
        /// Starts empty and is filled one mode at a time by GetActiveSmuModeView.
        /// </summary>
        private IDictionary<SmuMode, FrameworkElement> _smuModeViews;

        /// <summary>
        /// Holds the view last returned by GetActiveSmuModeView; it is also the out target of that
        /// method's TryGetValue.
        /// </summary>
        private FrameworkElement _activeSmuModeView;

        /// <summary>
        /// Created the first time the capture time row is built and kept for later rebuilds.
        /// </summary>
        private CaptureTimeViewModel _captureTimeViewModel;

        /// <summary>
        /// Initializes a new instance of <see cref="InstrumentViewModel"/>.
        /// </summary>
        /// <param name="instrument">The instrument associated with this view model.</param>
        /// <param name="host">The component composition host that hosts the VPS plugin.</param>
        public InstrumentViewModel(IInstrument instrument, ICompositionHost host) : base(instrument, host)
        {
            // All three mode view models must exist before the dictionaries at the end of the
            // constructor are filled, because the dictionary stores the references present at that
            // moment.
            SweepViewModel = new SweepViewModel(this);
            ChartingViewModel = new ChartingViewModel(this);
            WaveformAcquisitionViewModel = new WaveformAcquisitionViewModel(this,
                InstrumentMemento.WaveformAcquisitionAxisConfigurations);

            _acquisitionControlViewModel = new AcquisitionControlViewModel(this);
            _customHeaderViewModel = new CustomHeaderViewModel(this);
            // The channels header view model receives the memento's SmuMode and
            // ChannelsViewOptions attributes directly.
            _channelsHeaderViewModel = CreateChannelsHeaderViewModel();

            // The dictionaries must be built before UpdateSmuModeAction, which resolves
            // ActiveSmuModeViewModel through them; passing false skips clearing a graph during
            // construction while still logging usage and telling the acquisition control about the
            // starting mode.
            InitializeSmuModeViewAndViewModelDictionaries();
            UpdateSmuModeAction(false);
        }

        /// <inheritdoc/>
        public override string HeaderTitle => Strings.Vps;

        /// <inheritdoc/>
        public override IEnumerable<IChannel> ChannelsForHeaderSubtitle =>
            InstrumentMemento.Channels.OfType<SourceAndSampleChannel>();

        /// <summary>
        /// Gets the active SMU mode chart/graph view.
        /// </summary>
        public FrameworkElement ActiveSmuModeView
        {
            get
            {
                // Evaluated on every read, so once PropertyChanged is raised for this property a
                // binding receives the view for the new mode, created at that point if the mode
                // has not been shown before.
                return GetActiveSmuModeView(InstrumentMemento.SmuMode.CurrentValue);
            }
        }

        /// <inheritdoc/>
        public override string UnlocalizedInstrumentName => "NationalInstruments.InstrumentFramework.Vps";

        /// <inheritdoc/>
        public override bool CanCapture => true;

        /// <inheritdoc/>
        public override bool SupportsCapture => true;

        /// <inheritdoc/>
        public override InstrumentNotificationPresentationType InstrumentNotificationPresentationType =>
            InstrumentNotificationPresentationType.InstrumentPanels;

        /// <summary>
        /// Gets the instrument memento associated with this view model.
        /// </summary>
        public InstrumentMemento InstrumentMemento => (InstrumentMemento)Instrument.Memento;

        /// <summary>
        /// Gets the charting view model.
        /// </summary>
        public ChartingViewModel ChartingViewModel { get; }

        /// <summary>
        /// Gets the waveform acquisition view model.
        /// </summary>
        public WaveformAcquisitionViewModel WaveformAcquisitionViewModel { get; }

        /// <summary>
        /// Gets the sweep view model.
        /// </summary>
        public SweepViewModel SweepViewModel { get; }

        /// <inheritdoc/>
        public override bool SupportsPinSelection => _channelsHeaderViewModel.SupportsPinSelection;

        /// <inheritdoc/>
        public ChannelsHeaderViewModel ChannelsHeaderViewModel => _channelsHeaderViewModel;

        /// <summary>
        /// Looks up the view model for the current mode on every access; a mode that is not one of
        /// the four dictionary keys makes the indexer throw KeyNotFoundException.
        /// </summary>
        private ISmuModeViewModel ActiveSmuModeViewModel => _smuModeViewModels[InstrumentMemento.SmuMode.CurrentValue];

        /// <summary>
        /// Created on first read; the CustomVisualFactory lambdas in
        /// CreateNonScrollableSettingsPanelViewModelAttributes read these properties, so each
        /// rebuilt panel gets the same view instance rather than a new one.
        /// </summary>
        private FrameworkElement AcquisitionControlView => _acquisitionControlView ?? (_acquisitionControlView =
            new AcquisitionControlView(_acquisitionControlViewModel));

        private ChannelsHeaderView ChannelsHeaderView =>
            _channelsHeaderView ?? (_channelsHeaderView = new ChannelsHeaderView(_channelsHeaderViewModel));

        /// <inheritdoc/>
        public override IInstrumentView CreateVisualizationView()
        {
            // Each call returns a new InstrumentView whose DataContext is this view model.
            return new InstrumentView(this);
        }

        /// <inheritdoc/>
        public override void OnChangeAttributes(IInstrument instrument, IReadOnlyCollection<IAttribute> attributes)
        {
            // The base class handles the change first, then the active mode view model processes
            // the same attribute set against the memento.
            base.OnChangeAttributes(instrument, attributes);

            ActiveSmuModeViewModel.OnChangeAttributes(attributes, InstrumentMemento);

            var booleanAttributes = attributes.OfType<IBooleanAttribute>();

            // Only Enabled and OutputEnabled are checked below, both boolean attributes, so a
            // change set without any boolean attribute cannot affect the hidden pin count.
            if (!booleanAttributes.Any())
            {
                return;
            }

            // The hidden pin count text is refreshed when a hidden channel's Enabled changed or,
            // for a SourceAndSampleChannel, its OutputEnabled changed; these are the two flags
            // IsPinAwareChannelIdle reads.
            if (HiddenMappedPinAwareChannels.Any(ch => booleanAttributes.Contains(ch.Enabled)) ||
                HiddenMappedPinAwareChannels.OfType<SourceAndSampleChannel>().Any(ch =>
                    booleanAttributes.Contains(ch.OutputEnabled)))
            {
                NotifyPropertyChanged(nameof(HiddenPinCountsText));
            }
        }

        /// <inheritdoc/>
        public override void OnStart(IInstrument instrument)
        {
            base.OnStart(instrument);
            // Only the view model of the active mode is told that the instrument started.
            ActiveSmuModeViewModel.OnStart();
        }

        /// <inheritdoc/>
        public override void Initialize()
        {
            // Overwrites whatever acquisition type the memento held: a Large panel gets
            // hardware-timed multi-point acquisition, every other presentation gets single point.
            InstrumentMemento.WaveformSettings.WaveformAcquisitionType.CurrentValue = PanelPresentation ==
                NationalInstruments.InstrumentFramework.Plugins.PanelPresentation.Large
                    ? WaveformAcquisitionType.HardwareTimedMultiPoint
                    : WaveformAcquisitionType.SinglePoint;
        }

        /// <inheritdoc/>
        public override FrameworkElement CreateHeaderPanelCustomSection()
        {
            return new CustomHeaderView(_customHeaderViewModel);
        }

        /// <inheritdoc/>
        public override IEnumerable<IViewModelAttribute> CreateNonScrollableSettingsPanelViewModelAttributes()
        {
            var builder = new SettingsPanelViewModelAttributeBuilder(Instrument);

            using (builder.AddBlock())
            {
                // The first block always holds the acquisition control row, whatever the SMU mode.
                builder.AddCustomRow(new CustomVisualFactory(() => AcquisitionControlView));

                // The capture time section needs both conditions; for example WaveformAcquisition
                // mode with SinglePoint acquisition shows no capture time row.
                if (InstrumentMemento.WaveformSettings.WaveformAcquisitionType.CurrentValue ==
                    WaveformAcquisitionType.HardwareTimedMultiPoint &&
                    InstrumentMemento.SmuMode.CurrentValue == SmuMode.WaveformAcquisition)
                {
                    using (builder.AddSection(NationalInstruments.InstrumentFramework.Resources.Strings.HorizontalAndAcquisition))
                    {
                        using (builder.AddBlock())
                        {
                            using (builder.AddRow())
                            {
                                // The view model is cached in the field, while the factory builds
                                // a new CaptureTimeView around it each time it is invoked.
                                var viewModel = _captureTimeViewModel ?? (_captureTimeViewModel = new CaptureTimeViewModel(this));

                                builder.AddCustomItem(new CustomVisualFactory(() => new CaptureTimeView(viewModel)));
                                builder.AddItem(null);
                            }
                        }
                    }
                }
            }

            // The section title comes from the active mode view model, so it follows the SMU mode;
            // the channels header view inside it is the cached instance.
            builder.AddCustomSection(ActiveSmuModeViewModel.NonScrollableSectionHeaderTitle, null, 
                new CustomVisualFactory(() => ChannelsHeaderView), true);

            // In pin-aware mode the hidden pin count text is added after the channels header
            // section.
            if (IsInPinAwareMode)
            {
                AddHiddenPinCountsTextBlock(builder);
            }

            return builder.ViewModelAttributes;
        }

        /// <inheritdoc/>
        public override IEnumerable<IViewModelAttribute> CreateSettingsPanelViewModelAttributes()
        {
            var builder = new SettingsPanelViewModelAttributeBuilder(Instrument);

            // The pin-aware path builds the panel through the base class helper; otherwise the
            // active mode view model supplies the whole scrollable panel.
            if (IsInPinAwareMode)
            {
                CreateSettingsPanelViewModelAttributesForPinAware(builder);
            }
            else
            {
                ActiveSmuModeViewModel.AddSettingsPanelViewModelAttributes(builder);
            }

            return builder.ViewModelAttributes;
        }

        /// <inheritdoc/>
        public bool IsInPinAwareMode =>
            PinMapService.FileIsValid && (InstrumentMemento.SmuMode.CurrentValue == SmuMode.SourceAndSample ||
                                          InstrumentMemento.SmuMode.CurrentValue == SmuMode.WaveformAcquisition);

        /// <inheritdoc/>
        public override IEnumerable<IChannel> PinAwareChannels
        {
            get
            {
                // Returns nothing outside pin-aware mode, for example in either sweep mode even
                // when the pin map file is valid.
                if (!IsInPinAwareMode)
                {
                    return Enumerable.Empty<IChannel>();
                }

                // Which channels qualify is decided by the memento for the active SMU mode before
                // the idle filter is applied.
                var qualifyingChannels = InstrumentMemento.GetQualifyingChannelsForActiveSmuMode();

                if (!InstrumentMemento.ChannelsViewOptions.ShowIdleChannels.CurrentValue)
                {
                    // When idle channels are hidden, channels whose operating mode is Idle are
                    // dropped.
                    qualifyingChannels =
                        qualifyingChannels.Where(x => x.OperatingMode.CurrentValue != OperatingMode.Idle);
                }

                return qualifyingChannels;
            }
        }

        /// <inheritdoc/>
        public override IReadOnlyDictionary<string, InstrumentPanelsTierTwoHostInformation> CollectTierTwoInformation()
        {
            // The hardware synchronization entry holds one list item; the attribute-creating
            // method is passed as a delegate, not called here.
            var hardwareSyncItemsList =
                new List<IInstrumentPanelsTierTwoListItem>
                {
                    InstrumentPanelsTierTwoListItemFactory.CreateInstrumentPanelsTierTwoListItem(HardwareSynchronizationTierTwoIdentifier,
                        _channelsHeaderViewModel.HardwareSynchronizationViewModel
                            .GetHardwareSynchronizationSettingsViewModelAttributes)
                };

            // The channel settings window lists items supplied by the active mode view model, is
            // titled for pins when the pin map file is valid and by the mode's own title
            // otherwise, and logs charting measurements with the ChannelSettingsClosed source when
            // closed.
            var channelHostInformation = new InstrumentPanelsTierTwoHostInformation(CreateTierTwoListItemsForChannels(), (InstrumentPanelsTierTwoMode)0, PinMapService.FileIsValid ? InstrumentPanelsTierTwo.TierTwoWindowTitleForPins : ActiveSmuModeViewModel.TierTwoTitle, null, -2.0, 558.0, ()=>LogChartingMeasurements(VpsCeipLogger.MeasurementsSnapshotSource.ChannelSettingsClosed));

            // Appending the mode gives each SMU mode its own channel settings key; in
            // SourceAndSample mode the key becomes "ChannelSettingsIdentifierSourceAndSample".
            var tierTwoInformationDictionary = new Dictionary<string, InstrumentPanelsTierTwoHostInformation>
            {
                [ChannelSettingsTierTwoIdentifier + InstrumentMemento.SmuMode.CurrentValue] = channelHostInformation,
                [HardwareSynchronizationTierTwoIdentifier] = new InstrumentPanelsTierTwoHostInformation(hardwareSyncItemsList, (InstrumentPanelsTierTwoMode)1, string.Empty, null, -2.0, -2.0, null)
            };

            // The active mode view model may add its own entries here; because the axis popups are
            // written afterwards with indexer assignment, a popup entry replaces any entry already
            // stored under the same key.
            ActiveSmuModeViewModel.AddTierTwoHostInformationForChannels(tierTwoInformationDictionary);

            // Add popup configuration items if available
            if (ActiveSmuModeViewModel is ICombinedAxisSettingsViewModel)
            {
                // A view model with combined axes gets X and Y popups; one implementing both axis
                // interfaces gets all four popup entries.
                AddPopupTierTwoHostInformation(tierTwoInformationDictionary,
                GraphXSettingsTierTwoIdentifier,
                ((ICombinedAxisSettingsViewModel)ActiveSmuModeViewModel).GetXAxisConfigurationAttributes);
                AddPopupTierTwoHostInformation(tierTwoInformationDictionary,
                GraphYSettingsTierTwoIdentifier,
                ((ICombinedAxisSettingsViewModel)ActiveSmuModeViewModel).GetYAxisConfigurationAttributes);
            }

            if (ActiveSmuModeViewModel is IDividedAxisSettingsViewModel)
            {
                // A view model with divided axes gets separate voltage and amperage popups.
                AddPopupTierTwoHostInformation(tierTwoInformationDictionary,
                    VoltageGraphSettingsTierTwoIdentifier,
                    ((IDividedAxisSettingsViewModel)ActiveSmuModeViewModel).GetVoltageAxisConfigurationAttributes);
                AddPopupTierTwoHostInformation(tierTwoInformationDictionary,
                    AmperageGraphSettingsTierTwoIdentifier,
                    ((IDividedAxisSettingsViewModel)ActiveSmuModeViewModel).GetAmperageAxisConfigurationAttributes);
            }

            return tierTwoInformationDictionary;
        }

        /// <inheritdoc />
        public void LogChartingMeasurements(VpsCeipLogger.MeasurementsSnapshotSource source)
        {
            ((Instrument)Instrument).LogChartingMeasurements(source);
        }

        /// <summary>
        /// Wraps one list item in a host entry; indexer assignment replaces an existing entry under
        /// the same identifier instead of throwing as Dictionary.Add would.
        /// </summary>
        private static void AddPopupTierTwoHostInformation(Dictionary<string, InstrumentPanelsTierTwoHostInformation> tierTwoInformationDictionary, string uniqueIdentifier, ViewModelAttributeListCreatorDelegate viewModelAttributeListCreator)
        {
            var itemsList =
                new List<IInstrumentPanelsTierTwoListItem>
                {
                    InstrumentPanelsTierTwoListItemFactory.CreateInstrumentPanelsTierTwoListItem(uniqueIdentifier, viewModelAttributeListCreator)
                };

            tierTwoInformationDictionary[uniqueIdentifier] = new InstrumentPanelsTierTwoHostInformation(itemsList, (InstrumentPanelsTierTwoMode)1,
                string.Empty, null, -2.0, -2.0, null);
        }

        /// <inheritdoc/>
        public override IEnumerable<IAttribute> GetAttributesCausingTierTwoClear()
        {
            // Changing the SMU mode or the monitor mode is what clears tier two, since the channel
            // settings key and its contents depend on the mode.
            return new List<IAttribute> { InstrumentMemento.SmuMode, InstrumentMemento.MonitorMode };
        }

        /// <inheritdoc/>
        public override double GetLargePanelMinimumHeight()
        {
            // The minimum is the document border thickness plus the active mode's own minimum, so
            // it changes with the SMU mode, which is why SmuMode is listed in
            // GetAttributesCausingMinimumHeightChange.
            var baseMinimumHeight = InstrumentPanels.DocumentBorderThickness;
            return baseMinimumHeight + ActiveSmuModeViewModel.GetLargePanelMinimumHeight();
        }

        /// <inheritdoc/>
        public override IEnumerable<IAttribute> GetAttributesCausingMinimumHeightChange()
        {
            // Lists the SMU mode and the collapse flags of the charting, sweep and waveform
            // containers as the attributes whose changes are reported as minimum height changes.
            var graphVisivilityAttributes = new List<IAttribute>
            {
                InstrumentMemento.SmuMode,
                InstrumentMemento.ChartingGraphsContainerAttributes.IsContentCollapsed,
                InstrumentMemento.ChartingStatisticsContainerAttributes.IsContentCollapsed,
                InstrumentMemento.SweepGraphsContainerAttributes.IsContentCollapsed,
                InstrumentMemento.SweepLegendContainerAttributes.IsContentCollapsed,
                InstrumentMemento.WaveformSettings.VoltageDisplayContainerAttributes.IsContentCollapsed,
                InstrumentMemento.WaveformSettings.AmperageDisplayContainerAttributes.IsContentCollapsed
            };

            return graphVisivilityAttributes;
        }

        /// <inheritdoc/>
        public override IEnumerable<InstrumentPanelsAuxiliaryTierTwoCommandSource> CollectAuxiliaryTierTwoCommandSources()
        {
            // The hardware synchronization button is always first; mode-specific axis buttons
            // follow, then the active mode's channel command sources.
            var hardwareSyncSettingsButtonSources = new List<InstrumentPanelsAuxiliaryTierTwoCommandSource>
            {
                new InstrumentPanelsAuxiliaryTierTwoCommandSource(
                    _channelsHeaderViewModel.HardwareSynchronizationViewModel.HardwareSynchronizationSettingsButton,
                    HardwareSynchronizationTierTwoIdentifier, HardwareSynchronizationTierTwoIdentifier)
            };

            // Fetching the view creates it if needed so its buttons exist; the casts below match
            // the view types GetActiveSmuModeView creates for each mode.
            var activeSmuModeView = GetActiveSmuModeView(InstrumentMemento.SmuMode.CurrentValue);

            // SourceAndSample uses the ChartingView X/Y buttons, sweep modes the SweepView X/Y
            // buttons, and any other mode the WaveformAcquisitionView voltage and amperage
            // buttons, each paired with the identifier used for the matching popup in
            // CollectTierTwoInformation.
            if (InstrumentMemento.SmuMode.CurrentValue == SmuMode.SourceAndSample)
            {
                hardwareSyncSettingsButtonSources.Add(
                    new InstrumentPanelsAuxiliaryTierTwoCommandSource(((ChartingView)activeSmuModeView).XAxisSettingsButton,
                        GraphXSettingsTierTwoIdentifier, GraphXSettingsTierTwoIdentifier));

                hardwareSyncSettingsButtonSources.Add(
                    new InstrumentPanelsAuxiliaryTierTwoCommandSource(((ChartingView)activeSmuModeView).YAxisSettingsButton,
                        GraphYSettingsTierTwoIdentifier, GraphYSettingsTierTwoIdentifier));
            }
            else if (InstrumentMemento.SmuMode.CurrentValue.IsSweepMode())
            {
                hardwareSyncSettingsButtonSources.Add(
                    new InstrumentPanelsAuxiliaryTierTwoCommandSource(((SweepView)activeSmuModeView).XAxisSettingsButton,
                        GraphXSettingsTierTwoIdentifier, GraphXSettingsTierTwoIdentifier));

                hardwareSyncSettingsButtonSources.Add(
                    new InstrumentPanelsAuxiliaryTierTwoCommandSource(((SweepView)activeSmuModeView).YAxisSettingsButton,
                        GraphYSettingsTierTwoIdentifier, GraphYSettingsTierTwoIdentifier));
            }
            else
            {
                hardwareSyncSettingsButtonSources.Add(
                    new InstrumentPanelsAuxiliaryTierTwoCommandSource(((WaveformAcquisitionView)activeSmuModeView).VoltageAxisSettingsButton,
                        VoltageGraphSettingsTierTwoIdentifier, VoltageGraphSettingsTierTwoIdentifier));

                hardwareSyncSettingsButtonSources.Add(
                    new InstrumentPanelsAuxiliaryTierTwoCommandSource(((WaveformAcquisitionView)activeSmuModeView).AmperageAxisSettingsButton,
                        AmperageGraphSettingsTierTwoIdentifier, AmperageGraphSettingsTierTwoIdentifier));
            }

            // Channel command sources from the active mode view model are appended last.
            hardwareSyncSettingsButtonSources.AddRange(ActiveSmuModeViewModel.CollectChannelCommandSources());

            return hardwareSyncSettingsButtonSources;

        }

        /// <summary>
        /// Registered in the action list for InstrumentDebugState, so it runs whenever the debug
        /// state changes.
        /// </summary>
        private void OnInstrumentDebugStatusChanged()
        {
            UpdateOperatingModesBasedOnInstrumentDebugStatus();
        }

        /// <summary>
        /// The active mode view model fills the list; if it adds nothing the channel settings host
        /// gets an empty list.
        /// </summary>
        private IEnumerable<IInstrumentPanelsTierTwoListItem> CreateTierTwoListItemsForChannels()
        {
            var channelTierTwoItemsList = new List<IInstrumentPanelsTierTwoListItem>();

            ActiveSmuModeViewModel.AddTierTwoListItemsForChannels(channelTierTwoItemsList);

            return channelTierTwoItemsList;
        }

        /// <summary>
        /// Changes to single acquisition mode.
        /// </summary>
        public void ChangeToSingleAcquisitionMode()
        {
            // When the instrument can start, the run mode is set to WaitingOnSingle before
            // StartInstrument is called; otherwise the same assignment is handed to
            // UpdateHardwareWithAction as an UpdateAction instead of being written directly.
            if (CanStartInstrument)
            {
                InstrumentMemento.RunMode.CurrentValue = RunMode.WaitingOnSingle;
                Instrument.StartInstrument();
            }
            else
            {
                Instrument.UpdateHardwareWithAction(new UpdateAction(() =>
                    InstrumentMemento.RunMode.CurrentValue = RunMode.WaitingOnSingle));
            }
        }

        /// <summary>
        /// Changes to continuous acquisition mode.
        /// </summary>
        public void ChangeToContinuousAcquisitionMode()
        {
            // Running is written in both cases, before the instrument is started or stopped
            // depending on CanStartInstrument.
            InstrumentMemento.RunMode.CurrentValue = RunMode.Running;

            if (CanStartInstrument)
            {
                Instrument.StartInstrument();
            }
            else
            {
                Instrument.StopInstrument();
            }
        }

        /// <summary>
        /// Runs from the SmuMode action with clearGraph true and from the constructor with false.
        /// ActiveSmuModeViewModel already reflects the new mode when this runs, so the graph
        /// cleared and the usage counted belong to the newly selected mode.
        /// </summary>
        private void UpdateSmuModeAction(bool clearGraph = true)
        {
            if (clearGraph)
            {
                ActiveSmuModeViewModel.ClearGraph();
            }

            ActiveSmuModeViewModel.LogSmuModeUsageCount();

            _acquisitionControlViewModel.ChangeSmuMode();
            // Raising this last makes bindings re-read ActiveSmuModeView only after the
            // acquisition control has been told about the mode.
            NotifyPropertyChanged(nameof(ActiveSmuModeView));
        }

        private void OnRunStopContentChanged()
        {
            // Skips the update when the acquisition control view model has not been assigned.
            if (_acquisitionControlViewModel != null)
            {
                _acquisitionControlViewModel.RunStopContent = InstrumentMemento.RunStopContent.CurrentValueAsString;
            }
        }

        /// <inheritdoc/>
        public void AddAxisConfigurationAttributesForTierTwo(TierTwoViewModelAttributeBuilder builder,
            NationalInstruments.InstrumentFramework.Axis.DoubleAxisConfigurationViewModel doubleAxisConfigurationViewModel,
            string axisHeaderFormat, string mode)
        {
            // The mode is substituted into the header format; for example format "{0} Axis" with
            // mode "Voltage" gives the group header "Voltage Axis".
            AddAxisConfigurationAttributesForTierTwo(builder, doubleAxisConfigurationViewModel,
                string.Format(axisHeaderFormat, mode)
            );
        }

        /// <inheritdoc/>
        public void AddAxisConfigurationAttributesForTierTwo(TierTwoViewModelAttributeBuilder builder,
            NationalInstruments.InstrumentFramework.Axis.DoubleAxisConfigurationViewModel doubleAxisConfigurationViewModel,
            string axisHeader)
        {
            // Every axis group lists auto scale, minimum, maximum and scale kind, in that order.
            using (builder.AddGroup(axisHeader))
            {
                builder.AddItem(doubleAxisConfigurationViewModel.AutoScale);
                builder.AddItem(doubleAxisConfigurationViewModel.Minimum);
                builder.AddItem(doubleAxisConfigurationViewModel.Maximum);
                builder.AddItem(doubleAxisConfigurationViewModel.ScaleKind);
            }
        }

        /// <inheritdoc/>
        protected override IEnumerable<IMenuItem> CollectInstrumentSpecificContextMenuItems(object commandParameter)
        {
            var builder = new MenuBuilder();

            var smuMode = InstrumentMemento.SmuMode.CurrentValue;
            // Sweep modes label the command Run/Stop; all other modes label it Run/Pause.
            var label = smuMode.IsSweepMode() ? NationalInstruments.InstrumentFramework.Resources.Strings.RunStop : Strings.RunPause;

            builder.AddMenu(MenuItemFactory.CreateMenuItem(_acquisitionControlViewModel.RunStopCommand, label, 0.2,
                this));

            // The single acquisition entry exists only in WaveformAcquisition mode.
            if (smuMode == SmuMode.WaveformAcquisition)
            {
                builder.AddMenu(MenuItemFactory.CreateMenuItem(_acquisitionControlViewModel.RunOnceCommand, Strings.SingleAcquisitionLabel, 0.2,
                    this));
            }

            builder.AddMenu(MenuItemFactory.CreateSeparator(0.299));

            return builder.MenuItems;
        }

        /// <inheritdoc/>
        protected override IEnumerable<IMenuItem> CollectInstrumentSpecificDynamicMenuItems(object commandParameter)
        {
            // This view model contributes no dynamic menu items.
            return Enumerable.Empty<IMenuItem>();
        }

        /// <inheritdoc/>
        protected override IModelAttributeActionList CreateModelAttributeActionList()
        {
            // NotifyPropertyChanged is the factory's default handler; three attributes get extra
            // actions. SmuMode is wired through a lambda because UpdateSmuModeAction takes a
            // parameter and so cannot bind as a parameterless action; the lambda uses its default
            // clearGraph of true.
            var actionList = AttributeActionListFactory.CreateModelAttributeActionList(NotifyPropertyChanged);

            // Wire up supplementary variables
            actionList.Add(InstrumentMemento.SmuMode, () => UpdateSmuModeAction());
            actionList.Add(InstrumentMemento.RunStopContent, OnRunStopContentChanged);
            actionList.Add(InstrumentMemento.DebugConfiguration.InstrumentDebugState, OnInstrumentDebugStatusChanged);

            return actionList;
        }

        /// <inheritdoc/>
        protected override IEnumerable<IAttribute> GetAttributesCausingLayoutChange()
        {
            // Layout changes are triggered by the monitor mode, the SMU mode and whatever
            // attributes the channel view options report.
            return new List<IAttribute> { InstrumentMemento.MonitorMode, InstrumentMemento.SmuMode }
                .Concat(InstrumentMemento.ChannelsViewOptions.GetAttributesCausingLayoutChange());
        }

        /// <inheritdoc/>
        protected override void AddSettingsPanelViewModelAttributesForChannelForPinAware(
            ISettingsPanelViewModelAttributeBuilder builder, IChannel channel, bool showBlockSeparator)
        {
            var sourceAndSampleViewModel = ActiveSmuModeViewModel as SourceAndSampleViewModel;
            var sourceAndSampleChannel = channel as SourceAndSampleChannel;

            // Channels the active SMU mode does not support are skipped, adding nothing to the
            // panel.
            if (!sourceAndSampleChannel.SupportedInActiveSmuMode.CurrentValue)
            {
                return;
            }

            sourceAndSampleViewModel.AddSettingsPanelViewModelAttributesForChannel(sourceAndSampleChannel, builder,
                showBlockSeparator);
        }

        /// <inheritdoc/>
        protected override void UpdateForPinAware()
        {
            // Entering or leaving pin-aware mode refreshes the displayed charting statistics and
            // the pin selection header.
            ChartingViewModel.ResultsAreaViewModel.NotifyDisplayedStatisticsChanged();
            _channelsHeaderViewModel.PinSelectionHeaderViewModel.UpdateForPinAware();
        }

        /// <inheritdoc/>
        protected override bool IsPinAwareChannelIdle(IChannel channel)
        {
            // Since && binds tighter than ||, a channel is idle when disabled, or when it is a
            // SourceAndSampleChannel with output off; an enabled SourceAndSampleChannel with
            // output off is idle, while other channel types are judged by Enabled alone.
            return !channel.Enabled.CurrentValue
                   || channel is SourceAndSampleChannel sourceAndSampleChannel &&
                   !sourceAndSampleChannel.OutputEnabled.CurrentValue;
        }

        private System.Windows.FrameworkElement GetActiveSmuModeView(SmuMode smuMode)
        {
            // A cached view is returned as is; on a miss one view is built for the mode. Each
            // sweep mode gets its own SweepView, but both wrap the same SweepViewModel.
            if (!_smuModeViews.TryGetValue(smuMode, out _activeSmuModeView))
            {
                switch (smuMode)
                {
                    case SmuMode.SourceAndSample:
                        _smuModeViews[smuMode] = new ChartingView(ChartingViewModel);
                        break;

                    case SmuMode.SingleChannelSweep:
                    case SmuMode.TwoChannelSweep:
                        _smuModeViews[smuMode] = new SweepView(SweepViewModel);
                        break;

                    case SmuMode.WaveformAcquisition:
                        _smuModeViews[smuMode] = new WaveformAcquisitionView(ContextMenuProvider, WaveformAcquisitionViewModel);
                        break;

                    default:
                        Core.Log.ReportError($"{smuMode} does not have a view.");
                        break;
                }

                _activeSmuModeView = _smuModeViews[smuMode];
            }

            return _activeSmuModeView;
        }
        private ChannelsHeaderViewModel CreateChannelsHeaderViewModel()
        {
            return new ChannelsHeaderViewModel(
                this, 
                InstrumentMemento.SmuMode, 
                InstrumentMemento.ChannelsViewOptions);
        }
        private void UpdateOperatingModesBasedOnInstrumentDebugStatus()
        {
            // Nothing is updated while the monitor mode is None.
            if (InstrumentMemento.MonitorMode.CurrentValue == Converters.MonitorMode.None) return;

            foreach (var channel in InstrumentMemento.Channels.OfType<SourceAndSampleChannel>())
            {
                // Each SourceAndSampleChannel rebuilds its operating mode list from the current
                // debug state.
                channel.UpdateOperatingModeListBasedOnDebugState(InstrumentMemento.DebugConfiguration.InstrumentDebugState.CurrentValue);
            }
        }

        private void InitializeSmuModeViewAndViewModelDictionaries()
        {
            // Both sweep modes map to the same SweepViewModel instance, so four keys resolve to
            // three view models.
            _smuModeViewModels = new Dictionary<SmuMode, ISmuModeViewModel>
            {
                {SmuMode.SourceAndSample, ChartingViewModel},
                {SmuMode.SingleChannelSweep, SweepViewModel},
                {SmuMode.TwoChannelSweep, SweepViewModel},
                {SmuMode.WaveformAcquisition, WaveformAcquisitionViewModel}
            };

            // Starts empty; views are created only when a mode is first displayed or its buttons
            // are collected.
            _smuModeViews = new Dictionary<SmuMode, FrameworkElement>();
        }
    }
}

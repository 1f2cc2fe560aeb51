/*
 * Drives the sweep display of an SMU instrument panel. It finds the inner and outer sweep
 * channels, builds up to three sweep graphs and the LCR plot-visibility list, and keeps them in
 * step with attribute changes. Mode-dependent titles, layout and panel content come from a
 * strategy looked up from the memento's current SMU mode on each access, with a no-op strategy for
 * other modes. Channel updates re-resolve the channels and rebuild the graphs. Axis configurations
 * whose identifier names a sweep channel become axis view models in a dictionary keyed by
 * measurement type, which is passed to every graph created here. OnChangeAttributes routes each
 * batch of changed attributes to scale, data, mode, visibility and legend updates.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NationalInstruments.Controls;
using NationalInstruments.InstrumentFramework.Axis;
using NationalInstruments.InstrumentFramework.Converters;
using NationalInstruments.InstrumentFramework.Plugins;
using NationalInstruments.InstrumentFramework.Resources;
using NationalInstruments.InstrumentFramework.Vps.Resources;
using Strings = NationalInstruments.InstrumentFramework.Vps.Resources.Strings;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Represents the view model for the sweep channel collection
    /// </summary>
    internal sealed class SweepViewModel : BaseSmuModeViewModel, IChannelCollectionObserver, IFinalizeViewModelObserver, ICombinedAxisSettingsViewModel, IAxisConfigurationObserver
    {
        /// <summary>
        /// Cap on the entries in SweepGraphViewModelObjects. AddOrRemoveGraph and the
        /// plot-visibility checks compare the count against it, so once three graphs are shown,
        /// further measurements get no graph and unchecked visibility items are disabled.
        /// </summary>
        private const int MaximumNumberOfGraphs = 3;
        private readonly InstrumentViewModel _instrumentViewModel;
        /// <summary>
        /// Only the two sweep modes have entries; ActiveSweepViewModelStrategy looks them up on
        /// every access.
        /// </summary>
        private readonly IReadOnlyDictionary<SmuMode, ISweepViewModelStrategy> _strategyForSmuMode;
        /// <summary>
        /// Returned for any SMU mode not in the map, so the delegating members always have a
        /// strategy to call.
        /// </summary>
        private readonly ISweepViewModelStrategy _noopSweepViewModelStrategy;
        /// <summary>
        /// Axis view models keyed by the measurement type they belong to. The map is filled from
        /// axis-configuration callbacks, pruned on removal, and passed to every graph created here;
        /// a later configuration for the same type replaces the earlier entry.
        /// </summary>
        private readonly Dictionary<MeasurementType, DoubleAxisConfigurationViewModel> _axisConfigurationViewModels =
               new Dictionary<MeasurementType, DoubleAxisConfigurationViewModel>();

        /// <summary>
        /// Sweep Graphs in display container.
        /// </summary>
        public ObservableCollection<object> SweepGraphViewModelObjects { get; } = new ObservableCollection<object>();

        /// <summary>
        /// LCR Measurements (Z, Rs, Rp, etc).
        /// </summary>
        public IList<PlotVisibilityItem> PlotVisibilityItemsSource { get; } = new List<PlotVisibilityItem>();

        /// <summary>
        /// Creates a new instance of <see cref="SweepViewModel"/>.
        /// </summary>
        public SweepViewModel(InstrumentViewModel instrumentViewModel)
        {
            _instrumentViewModel = instrumentViewModel;
            // Registers this view model as finalize, channel-collection and axis-configuration
            // observer; FinalizeViewModel removes the latter two again.
            _instrumentViewModel.AddFinalizeObserver(this);
            _instrumentViewModel.Instrument.AddChannelCollectionObserver(this);
            _noopSweepViewModelStrategy = new NoopSweepViewModelStrategy();
            // Each strategy is built with a reference to this view model.
            _strategyForSmuMode = new Dictionary<SmuMode, ISweepViewModelStrategy>()
            {
                { SmuMode.SingleChannelSweep, new SingleChannelSweepViewModelStrategy(this) },
                { SmuMode.TwoChannelSweep, new TwoChannelSweepViewModelStrategy(this) }
            };

            SweepPlotLegendViewModel = new SweepPlotLegendViewModel();

            var instrumentMemento = _instrumentViewModel.InstrumentMemento;

            // The graph container and the legend container each wrap their own attribute set from
            // the instrument memento.
            GraphDisplayContainerViewModelAttributes = new DisplayContainerViewModelAttributes(
                instrumentViewModel,
                instrumentMemento.SweepGraphsContainerAttributes);
            LegendDisplayContainerViewModelAttributes = new DisplayContainerViewModelAttributes(
                instrumentViewModel,
                instrumentMemento.SweepLegendContainerAttributes);

            RegisterAttributeNotificationLists();

            // The configurations returned by the registration call are turned into view models at
            // once; when none are returned, nothing is built until OnAddAxisConfigurations runs.
            var axisConfiguration = instrumentViewModel.Instrument.AddAxisConfigurationObserver(this);
            if (axisConfiguration.Any())
            {
                UpdateAxisConfigurations(axisConfiguration);
            }
        }

        /// <summary>
        /// Set by SetSweepChannels from the channel whose SweepChannelType is Inner; it is null
        /// before any channel callback or when no such channel exists.
        /// </summary>
        public SweepChannel SingleOrInnerSweepChannel { get; private set; }

        /// <summary>
        /// Set by SetSweepChannels from the channel whose SweepChannelType is Outer, and null when
        /// there is none.
        /// </summary>
        public SweepChannel OuterSweepChannel { get; private set; }

        /// <summary>
        /// Replaced on every channel add or update by CreateViewModels.
        /// </summary>
        public SweepChannelViewModel SingleOrInnerSweepChannelViewModel { get; private set; }

        public SweepChannelViewModel OuterSweepChannelViewModel { get; private set; }

        public override string NonScrollableSectionHeaderTitle => ActiveSweepViewModelStrategy.NonScrollableSectionHeaderTitle;

        public override string TierTwoTitle => Strings.TierTwoSweepChannelConfiguration;

        public string GraphTitle => ActiveSweepViewModelStrategy.GraphTitle;

        public bool IsCollapsible => ActiveSweepViewModelStrategy.IsCollapsible;

        public bool IsPlotLegendVisible => ActiveSweepViewModelStrategy.IsPlotLegendVisible;

        /// <summary>
        /// True only when the inner channel's instrument mode is LcrMeter; OnChangeAttributes
        /// raises its change notification when that mode attribute changes.
        /// </summary>
        public bool IsLcrMode => SingleOrInnerSweepChannel.SweepInstrumentMode.CurrentValue == SweepInstrumentMode.LcrMeter;

        /// <summary>
        /// Return the DisplayContainerViewModelAttributes of the graphs
        /// </summary>
        public DisplayContainerViewModelAttributes GraphDisplayContainerViewModelAttributes { get; }

        /// <summary>
        /// Return the DisplayContainerViewModelAttributes
        /// </summary>
        public DisplayContainerViewModelAttributes LegendDisplayContainerViewModelAttributes { get; }

        /// <summary>
        /// Typed view of the graph collection; Cast throws InvalidCastException if an entry is not
        /// a SweepGraphViewModel.
        /// </summary>
        public IEnumerable<SweepGraphViewModel> SweepGraphViewModels => SweepGraphViewModelObjects.Cast<SweepGraphViewModel>();

        public SweepPlotLegendViewModel SweepPlotLegendViewModel { get; }

        /// <summary>
        /// True exactly when three entries are shown; UpdatePlotVisibilityEnabledStates raises its
        /// notification. The Empty entry counts, but it only ever appears alone, so it cannot bring
        /// the count to three.
        /// </summary>
        public bool ShowGraphLimitReachedWarning => SweepGraphViewModelObjects.Count == MaximumNumberOfGraphs;

        private ISweepViewModelStrategy ActiveSweepViewModelStrategy
        {
            get
            {
                // Read on every access, so the strategy follows SmuMode without extra bookkeeping.
                // For example, after a switch to TwoChannelSweep every delegating member uses the
                // two-channel strategy on its next call.
                var smuMode = _instrumentViewModel.InstrumentMemento.SmuMode.CurrentValue;
                if (!_strategyForSmuMode.TryGetValue(smuMode, out var strategy))
                {
                    strategy = _noopSweepViewModelStrategy;
                }

                return strategy;
            }
        }

        public void OnAddChannels(IChannelCollection channelCollection, IEnumerable<IChannel> newChannels)
        {
            // Channels are resolved and graphs rebuilt before the channel view models are created,
            // because CreateViewModels reads the channel properties.
            SetSweepChannels(channelCollection);
            CreateViewModels();
        }

        public void OnRemoveChannels(IChannelCollection channelCollection, IEnumerable<IChannel> removedChannels)
        {
        }

        public void UpdateChannels(IChannelCollection channelCollection, IEnumerable<IChannel> updatedChannels)
        {
            // Updates take the same path as additions, so any change re-resolves both channels and
            // replaces the graphs and channel view models.
            SetSweepChannels(channelCollection);
            CreateViewModels();
        }

        /// <summary>
        /// Performs final cleanup before shutting down a running instrument.
        /// </summary>
        public void FinalizeViewModel()
        {
            // The channel-collection and axis-configuration observers are detached here.
            _instrumentViewModel.Instrument.RemoveChannelCollectionObserver(this);
            _instrumentViewModel.Instrument.RemoveAxisConfigurationObserver(this);
        }

        /// <summary>
        /// Invokes registered sweep update in response to attribute changes.
        /// </summary>
        public override void OnChangeAttributes(IReadOnlyCollection<IAttribute> attributes, InstrumentMemento instrumentMemento)
        {
            // On a scale change, Logarithmic maps to a base-10 range scale and any other value
            // maps to linear. Every graph's horizontal axis gets both the range scale kind and the
            // scale name as text.
            if (attributes.Contains(SingleOrInnerSweepChannel.SweepScale))
            {
                string scaleKindString;
                RangeScaleKind scaleKind;
                var sweepScaleValue = SingleOrInnerSweepChannel.SweepScale.CurrentValue;
                scaleKindString = sweepScaleValue.ToString();
                scaleKind = SingleOrInnerSweepChannel.SweepScale.CurrentValue == ScaleKind.Logarithmic ?
                    RangeScaleKind.LogarithmBase10 : RangeScaleKind.Linear;

                foreach (var graph in SweepGraphViewModels)
                {
                    graph.HorizontalAxisConfigurationViewModel.AxisScaleKind = scaleKind;
                    graph.HorizontalAxisConfigurationViewModel.ScaleKind.CurrentValueAsString = scaleKindString;
                }
            }

            // Update plots only if we are getting values
            if (attributes.Contains(SingleOrInnerSweepChannel.SmuSweepPointCollection) ||
                attributes.Intersect(SingleOrInnerSweepChannel.LcrMeasurements.Select(x => x.Samples)).Any())
            {
                foreach (var graph in SweepGraphViewModels)
                {
                    // This will update all plots on the graphs.
                    graph.UpdateSweepData();
                }
            }

            // An instrument mode change rebuilds the graphs from scratch, then notifies the title
            // and the LCR flag, which both depend on that mode.
            if (attributes.Contains(SingleOrInnerSweepChannel.SweepInstrumentMode))
            {
                RecreateGraphs();
                NotifyPropertyChanged(nameof(GraphTitle));
                NotifyPropertyChanged(nameof(IsLcrMode));
            }

            // Runs on every batch. It returns at once outside LCR mode and otherwise reacts only
            // to Enabled or IsPlotVisible attributes.
            UpdateDisplayedGraphsBasedOnEnabledMeasurements(attributes);

            // The axis refresh and the legend update are skipped while the instrument is stopped.
            if (!_instrumentViewModel.Instrument.IsStopped)
            {
                if (attributes.Contains(SingleOrInnerSweepChannel.OperatingMode))
                {
                    foreach (var sweepGraphViewModel in SweepGraphViewModels)
                    {
                        sweepGraphViewModel.UpdateAxisConfigurationViewModels(true);
                    }

                    // After an operating mode change the axes are refreshed first, and then all
                    // graph data and legends are cleared.
                    ClearGraph();
                }

                ActiveSweepViewModelStrategy.UpdatePlotLegend(attributes);
            }
        }

        public override double GetLargePanelMinimumHeight()
        {
            return ActiveSweepViewModelStrategy.LargePanelMinimumHeight;
        }

        public override void AddSettingsPanelViewModelAttributes(ISettingsPanelViewModelAttributeBuilder builder)
        {
            ActiveSweepViewModelStrategy.AddSettingsPanelViewModelAttributes(builder);
        }

        public override void AddTierTwoListItemsForChannels(List<IInstrumentPanelsTierTwoListItem> tierTwoListItemsForChannels)
        {
            ActiveSweepViewModelStrategy.AddTierTwoListItemsForChannels(tierTwoListItemsForChannels);
        }

        public override void AddTierTwoHostInformationForChannels(IDictionary<string, InstrumentPanelsTierTwoHostInformation> tierTwoInformationDictionary)
        {
            ActiveSweepViewModelStrategy.AddTierTwoHostInformationForChannels(tierTwoInformationDictionary);
        }

        public override IEnumerable<InstrumentPanelsAuxiliaryTierTwoCommandSource> CollectChannelCommandSources()
        {
            // Each call returns a new list that the active strategy fills.
            var commandSources = new List<InstrumentPanelsAuxiliaryTierTwoCommandSource>();
            ActiveSweepViewModelStrategy.CollectChannelCommandSources(commandSources);
            return commandSources;
        }

        /// <summary>
        /// Clears the graphs.
        /// </summary>
        public override void ClearGraph()
        {
            // Legends are cleared first, then the contents of each graph; the graph entries
            // themselves stay in the collection.
            SweepPlotLegendViewModel.ClearPlotLegends();
            foreach (var graph in SweepGraphViewModels)
            {
                graph.Clear();
            }
        }

        /// <summary>
        /// Invoked when the instrument changes to the running state.
        /// </summary>
        public override void OnStart()
        {
            // Base start handling runs before the axis refresh of every graph.
            base.OnStart();
            foreach (var sweepGraphViewModel in SweepGraphViewModels)
            {
                sweepGraphViewModel.UpdateAxisConfigurationViewModels(true);
            }
        }

        public IEnumerable<IViewModelAttribute> GetXAxisConfigurationAttributes()
        {
            var viewModelAttributeBuilder = new TierTwoViewModelAttributeBuilder(_instrumentViewModel.Instrument);
            // With no inner channel or no graph entries, the still-empty attribute set of a fresh
            // builder is returned.
            if (NoSweepConfigurationAttributes())
            {
                return viewModelAttributeBuilder.ViewModelAttributes;
            }

            // X-axis attributes come from the first graph only and are labelled with that graph's
            // horizontal axis label.
            _instrumentViewModel.AddAxisConfigurationAttributesForTierTwo(
                viewModelAttributeBuilder,
                SweepGraphViewModels.First().HorizontalAxisConfigurationViewModel,
                Strings.XAxisHeader,
                SweepGraphViewModels.First().HorizontalAxisConfigurationViewModel.Label.CurrentValue);

            return viewModelAttributeBuilder.ViewModelAttributes;
        }

        public IEnumerable<IViewModelAttribute> GetYAxisConfigurationAttributes()
        {
            var viewModelAttributeBuilder = new TierTwoViewModelAttributeBuilder(_instrumentViewModel.Instrument);
            if (NoSweepConfigurationAttributes())
            {
                return viewModelAttributeBuilder.ViewModelAttributes;
            }

            // Unlike the X axis, one block of Y-axis attributes is added per graph under its
            // vertical axis label, so three LCR graphs yield three blocks.
            foreach (var graph in SweepGraphViewModels)
            {
                _instrumentViewModel.AddAxisConfigurationAttributesForTierTwo(
                    viewModelAttributeBuilder,
                    graph.VerticalAxisConfigurationViewModel,
                    Strings.YAxisHeader,
                    graph.VerticalAxisConfigurationViewModel.Label.CurrentValue);
            }

            return viewModelAttributeBuilder.ViewModelAttributes;
        }

        public override void LogSmuModeUsageCount()
        {
        }

        private void SetSweepChannels(IChannelCollection channelCollection)
        {
            // FirstOrDefault yields null when no sweep channel of that type exists; if several
            // match, the first in collection order wins.
            SingleOrInnerSweepChannel = channelCollection.Channels
                .OfType<SweepChannel>()
                .FirstOrDefault(channel => channel.SweepChannelType.CurrentValue == SweepChannelType.Inner);

            OuterSweepChannel = channelCollection.Channels
                .OfType<SweepChannel>()
                .FirstOrDefault(channel => channel.SweepChannelType.CurrentValue == SweepChannelType.Outer);

            // The rebuild follows channel resolution so it uses the newly found inner channel.
            RecreateGraphs();
        }

        private void RecreateGraphs()
        {
            // Both collections are emptied first so the rebuild starts from nothing; the
            // visibility list is refilled only in LCR mode.
            SweepGraphViewModelObjects.Clear();
            PlotVisibilityItemsSource.Clear();

            // SMU mode gets exactly one graph.
            if (SingleOrInnerSweepChannel.SweepInstrumentMode.CurrentValue == SweepInstrumentMode.Smu)
            {
                SweepGraphViewModelObjects.Add(CreateSmuSweepGraphViewModel());
            }
            else if (SingleOrInnerSweepChannel.SweepInstrumentMode.CurrentValue == SweepInstrumentMode.LcrMeter)
            {
                // In LCR mode every enabled measurement gets a visibility item, but only
                // measurements marked visible get graphs, up to the cap. For example, four enabled
                // and visible measurements give four items and three graphs, because
                // AddOrRemoveGraph refuses the fourth.
                foreach (var measurement in SingleOrInnerSweepChannel.LcrMeasurements.Where(m => m.Enabled.CurrentValue))
                {
                    PlotVisibilityItemsSource.Add(CreatePlotVisibilityItem(measurement));
                    if (measurement.IsPlotVisible.CurrentValue)
                    {
                        AddOrRemoveGraph(measurement);
                    }
                }

                // Item enable states are refreshed once after the loop, when the graph count is
                // final.
                UpdatePlotVisibilityEnabledStates();
            }

            // Keeps at least one entry. Empty is added when no graph was created, for example in
            // LCR mode with no visible measurement or in any other instrument mode.
            if (SweepGraphViewModelObjects.Count == 0)
            {
                SweepGraphViewModelObjects.Add(SweepGraphViewModel.Empty);
            }

            // Raises a property change for the whole collection in addition to its own collection
            // events.
            NotifyPropertyChanged(nameof(SweepGraphViewModelObjects));
        }

        private SweepGraphViewModel CreateLcrSweepGraphViewModel(MeasurementType measurementType)
        {
            // Both factories pass the inner channel and the shared axis dictionary; the LCR
            // version also names the measurement type the graph plots.
            return new SweepGraphViewModel(SingleOrInnerSweepChannel, measurementType, _axisConfigurationViewModels);
        }

        private SweepGraphViewModel CreateSmuSweepGraphViewModel()
        {
            return new SweepGraphViewModel(SingleOrInnerSweepChannel, _axisConfigurationViewModels);
        }

        private void UpdateDisplayedGraphsBasedOnEnabledMeasurements(IReadOnlyCollection<IAttribute> attributes)
        {
            if (SingleOrInnerSweepChannel.SweepInstrumentMode.CurrentValue != SweepInstrumentMode.LcrMeter)
            {
                return;
            }

            // someChanged records that the graph set may have changed. someStateChanged records an
            // Enabled change, which is the only thing that affects the chart-limit notification.
            var someChanged = false;
            var someStateChanged = false;

            foreach (var measurement in SingleOrInnerSweepChannel.LcrMeasurements)
            {
                // An Enabled change first syncs the visibility list and IsPlotVisible, then falls
                // through to AddOrRemoveGraph. An IsPlotVisible change goes straight there, and
                // any other measurement is skipped.
                if (attributes.Contains(measurement.Enabled))
                {
                    UpdatePlotVisibilityForMeasurement(measurement);
                    someStateChanged = true;
                }
                else if (!attributes.Contains(measurement.IsPlotVisible))
                {
                    continue;
                }

                AddOrRemoveGraph(measurement);
                someChanged = true;
            }

            if (someChanged)
            {
                UpdatePlotVisibilityEnabledStates();
                // Removals can empty the collection, so Empty is added again to keep one entry.
                if (SweepGraphViewModelObjects.Count == 0)
                {
                    SweepGraphViewModelObjects.Add(SweepGraphViewModel.Empty);
                }
            }

            if (someStateChanged)
            {
                UpdatePlotVisibilityWarning();
            }
        }

        private void UpdatePlotVisibilityWarning()
        {
            // The warning applies when more measurements are enabled than the three graphs
            // allowed. For example, four enabled measurements add the notification, and going back
            // to three removes it.
            if (SingleOrInnerSweepChannel.LcrMeasurements.Where(x => x.Enabled.CurrentValue)
                        .HasMoreThan(3))
            {
                // In a collapsed panel it returns without adding a notification, and also without
                // removing an existing one.
                if (_instrumentViewModel.PanelPresentation == PanelPresentation.Collapsed)
                {
                    // No notification since there really is nothing the user can do to solve the issue.
                    return;
                }

                var notification = NotificationFactory.AnnounceFromWarning(string.Empty, InstrumentFramework.Resources.Strings.ChartLimitReachedWarningMessage,
                    _instrumentViewModel.Instrument.NotificationCollection, NotificationIdentifier.LcrChartLimitReached);
                _instrumentViewModel.Instrument.NotificationCollection.Add(notification);
            }
            else
            {
                // With three or fewer enabled measurements, the notification with this identifier
                // is removed.
                _instrumentViewModel.Instrument.NotificationCollection.Remove(NotificationIdentifier.LcrChartLimitReached);
            }
        }

        private void AddOrRemoveGraph(SweepMeasurementConfiguration measurement)
        {
            // Hiding a measurement removes the graph for its type; if no such graph exists, the
            // removal changes nothing.
            if (!measurement.IsPlotVisible.CurrentValue)
            {
                var graphToRemove = SweepGraphViewModels
                    .FirstOrDefault(s => s.GraphMeasurementType == measurement.MeasurementType);
                SweepGraphViewModelObjects.Remove(graphToRemove);

                return;
            }

            // Adding needs room under the cap and no graph of the same type, so repeated calls for
            // one measurement never create a duplicate. The count includes Empty, so when only
            // Empty is shown the check sees one entry.
            var allowed = SweepGraphViewModelObjects.Count < MaximumNumberOfGraphs;
            var graphAlreadyExists = SweepGraphViewModels.Any(s => s.GraphMeasurementType == measurement.MeasurementType);
            if (allowed && !graphAlreadyExists)
            {
                // Empty is cleared before the first real graph is added, so it never sits beside
                // real graphs.
                if (SweepGraphViewModels.FirstOrDefault() == SweepGraphViewModel.Empty)
                {
                    SweepGraphViewModelObjects.Clear();
                }

                // AddGraphViewModel
                var sweepGraphViewModel = CreateLcrSweepGraphViewModel(measurement.MeasurementType);
                SweepGraphViewModelObjects.Add(sweepGraphViewModel);
            }
        }

        private void UpdatePlotVisibilityForMeasurement(SweepMeasurementConfiguration measurement)
        {
            // dirty becomes true only when an item is added or removed, and only then is
            // IsPlotVisible reset.
            var dirty = false;
            if (measurement.Enabled.CurrentValue)
            {
                // Items are matched by alias, which CreatePlotVisibilityItem takes from
                // NameWithUnits, so each measurement gets at most one item.
                if (!PlotVisibilityItemsSource.Any(i => i.Alias == measurement.NameWithUnits))
                {
                    PlotVisibilityItemsSource.Add(CreatePlotVisibilityItem(measurement));
                    dirty = true;
                }
            }
            else
            {
                dirty = PlotVisibilityItemsSource.RemoveWhere(i => i.Alias == measurement.NameWithUnits);
            }

            if (dirty)
            {
                // For example, enabling a measurement while two graphs exist sets IsPlotVisible to
                // true, and with three graphs it is set to false; disabling a measurement always
                // sets it to false.
                measurement.IsPlotVisible.CurrentValue = measurement.Enabled.CurrentValue &&
                    SweepGraphViewModelObjects.Count < MaximumNumberOfGraphs;
            }
        }

        private void UpdatePlotVisibilityEnabledStates()
        {
            foreach (var item in PlotVisibilityItemsSource)
            {
                // Items already shown stay enabled so they can be hidden; the rest are enabled
                // only while fewer than three graph entries exist.
                if (item.PlotVisible.CurrentValue != true)
                {
                    item.EnabledInPlotVisibilityList = SweepGraphViewModelObjects.Count < MaximumNumberOfGraphs;
                }
            }

            NotifyPropertyChanged(nameof(ShowGraphLimitReachedWarning));
        }

        private void CreateViewModels()
        {
            // Both channel view models are replaced on every call, using whatever SetSweepChannels
            // last found.
            SingleOrInnerSweepChannelViewModel = new SweepChannelViewModel(SingleOrInnerSweepChannel, _instrumentViewModel);
            OuterSweepChannelViewModel = new SweepChannelViewModel(OuterSweepChannel, _instrumentViewModel);
        }

        private void RegisterAttributeNotificationLists()
        {
            // The list is created with NotifyPropertyChanged as its action and ties the SmuMode
            // attribute to the three properties, because all of them come from the strategy that
            // the mode selects.
            var viewModelAttributeActionList = AttributeActionListFactory.CreateViewModelAttributeActionList(NotifyPropertyChanged);
            viewModelAttributeActionList.Add(_instrumentViewModel.InstrumentMemento.SmuMode,
                                        () => IsPlotLegendVisible);
            viewModelAttributeActionList.Add(_instrumentViewModel.InstrumentMemento.SmuMode,
                                        () => GraphTitle);
            viewModelAttributeActionList.Add(_instrumentViewModel.InstrumentMemento.SmuMode,
                                        () => IsCollapsible);
            _instrumentViewModel.AddAttributeActionList(viewModelAttributeActionList);
        }

        private void CreateAxisConfigurationViewModel(IEnumerable<AxisConfiguration> addedAxisConfiguration)
        {
            MeasurementType? axisMeasurementType;
            foreach (var axisConfiguration in addedAxisConfiguration)
            {
                // Only configurations whose identifier contains the text "SweepChannel" are
                // considered.
                if (axisConfiguration.Identifier.CurrentValue.Contains(nameof(SweepChannel)))
                {
                    // Drops as many leading characters as "SweepChannel" has (12); for an
                    // identifier that starts with it, the rest is the axis text compared below.
                    var channelAxisText = axisConfiguration.Identifier.CurrentValue[nameof(SweepChannel).Length..];
                    // The fixed axis labels map to SMU current, SMU voltage, LCR DC bias or LCR
                    // frequency. Any other text is matched against the inner channel's LCR
                    // measurement names with units, and yields null when nothing matches.
                    axisMeasurementType = channelAxisText switch
                    {
                        var value when value == Strings.CurrentAxisLabel => MeasurementType.SmuCurrent,
                        var value when value == Strings.VoltageAxisLabel => MeasurementType.SmuVoltage,
                        var value when value == Strings.DcBiasAxisLabel => MeasurementType.LcrDcBias,
                        var value when value == Strings.FrequencyAxisLabel => MeasurementType.LcrStimulusFrequency,
                        _ => SingleOrInnerSweepChannel.LcrMeasurements.FirstOrDefault(x => x.NameWithUnits == channelAxisText)?.MeasurementType,
                    };

                    // Unmatched identifiers are ignored. A match creates a view model and stores
                    // it under its type, replacing any earlier one.
                    if (axisMeasurementType.HasValue)
                    {
                        var newConfigViewModel = (DoubleAxisConfigurationViewModel)axisConfiguration.CreateAxisConfigurationViewModel(axisConfiguration, _instrumentViewModel, null);
                        _axisConfigurationViewModels[axisMeasurementType.Value] = newConfigViewModel;
                    }
                }
            }

            // Every graph then refreshes its axis view models from the updated dictionary.
            foreach (var graph in SweepGraphViewModels)
            {
                graph.UpdateAxisConfigurationViewModels();
            }
        }

        public void OnAddAxisConfigurations(IEnumerable<AxisConfiguration> addedAxisConfiguration)
        {
            CreateAxisConfigurationViewModel(addedAxisConfiguration);
        }

        public void OnRemoveAxisConfigurations(IEnumerable<AxisConfiguration> removedAxisConfigurations)
        {
            // Entries whose configuration is among the removed ones are finalized and dropped.
            // ToList takes a snapshot first, because removing from a Dictionary while enumerating
            // it throws InvalidOperationException.
            foreach (var viewModels in _axisConfigurationViewModels
                .Where(x => removedAxisConfigurations.Contains(x.Value.AxisConfiguration))
                .ToList())
            {
                viewModels.Value.FinalizeViewModel();
                _axisConfigurationViewModels.Remove(viewModels.Key);
            }
        }

        public void UpdateAxisConfigurations(IEnumerable<AxisConfiguration> axisConfiguration)
        {
            // Same handling as OnAddAxisConfigurations; the constructor also calls it.
            CreateAxisConfigurationViewModel(axisConfiguration);
        }

        private PlotVisibilityItem CreatePlotVisibilityItem(SweepMeasurementConfiguration measurementConfiguration)
        {
            // The item wraps the measurement's IsPlotVisible attribute, and its alias comes from a
            // delegate that reads NameWithUnits.
            return new PlotVisibilityItem(
                SingleOrInnerSweepChannel,
                measurementConfiguration.IsPlotVisible,
                _instrumentViewModel,
                string.Empty,
                string.Empty,
                () => measurementConfiguration.NameWithUnits,
                NationalInstruments.InstrumentFramework.Converters.PlotType.XYPlot);
        }

        private bool NoSweepConfigurationAttributes()
        {
            // Guard for the axis attribute getters, true when there is no inner channel or no
            // graph entry.
            return SingleOrInnerSweepChannel == null || SweepGraphViewModelObjects.Count == 0;
        }
    }
}

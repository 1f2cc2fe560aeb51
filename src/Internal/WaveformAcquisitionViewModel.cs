/*
 * Drives the waveform acquisition view: it builds voltage, current and time axis view models,
 * cursor collections, display attributes and plot source view models, and holds one voltage and
 * one amperage waveform collection indexed by plot slot. Channel Index values map to plot slots
 * through ChannelIndexToPlotDictionary, and ClearGraph rebuilds that map together with the
 * waveform and compliance collections. ClearGraph must therefore run before UpdateWaveformGraphs
 * or OnChangeAttributes write into those collections. Attribute action lists registered on the
 * instrument view model raise TimeCursorOffset changes and push preview waveforms into their
 * slots. Time pan and zoom stay within zero and the capture time, and a separate set per graph
 * tracks dragged items so their completion commands run when the pan ends.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using NationalInstruments.Controls;
using NationalInstruments.Core;
using NationalInstruments.InstrumentFramework.Axis;
using NationalInstruments.InstrumentFramework.Constants;
using NationalInstruments.InstrumentFramework.Controls;
using NationalInstruments.InstrumentFramework.Controls.Menu;
using NationalInstruments.InstrumentFramework.Cursors;
using NationalInstruments.InstrumentFramework.Resources;
using PropertyChangedEventArgs = System.ComponentModel.PropertyChangedEventArgs;
using PropertyChangingEventArgs = System.ComponentModel.PropertyChangingEventArgs;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
   internal sealed class WaveformAcquisitionViewModel : SourceAndSampleViewModel, IDividedAxisSettingsViewModel
   {
      /// <summary>
      /// Smallest time-axis span, in the units of the capture time, that Zoom will apply; if the
      /// clamped span is narrower, Zoom returns and leaves the axis as it was.
      /// </summary>
      private const double MinimumReasonableRange = 1e-12;
      /// <summary>
      /// Items on the voltage graph dragged since the last EndVoltageGraphPan; PanGraphItem adds an
      /// item on its first move, and EndPan runs each item's completion command and then empties
      /// the set.
      /// </summary>
      private readonly ISet<PannableItemImmutableInformation> _pannableVoltageItemsBeingPanned = new HashSet<PannableItemImmutableInformation>();
      /// <summary>
      /// Same role as the voltage set, but for the amperage graph, so ending a pan on one graph
      /// never completes items dragged on the other.
      /// </summary>
      private readonly ISet<PannableItemImmutableInformation> _pannableAmperageItemsBeingPanned = new HashSet<PannableItemImmutableInformation>();
      /// <summary>
      /// Maps each preview channel's AssociatedChannelName to the action list registered for it, so
      /// removal can unregister that exact list; Dictionary.Add throws if a name is added twice,
      /// and UpdateChannels avoids this by checking ContainsKey first.
      /// </summary>
      private readonly IDictionary<string, IViewModelAttributeActionList> _viewModelAttributeActionForPreviewChannelName = new Dictionary<string, IViewModelAttributeActionList>();
      /// <summary>
      /// Set to true at construction and by ClearGraph; the parameterless
      /// UpdateWaveformPreviewInGraph pushes every preview once and then clears the flag, so a full
      /// preview refresh happens only once after each clear.
      /// </summary>
      private bool _shouldUpdateWaveformPreviews = true;

      public WaveformAcquisitionViewModel(InstrumentViewModel instrumentViewModel, IEnumerable<AxisConfiguration> axisConfigurations)
         : base(instrumentViewModel)
      {
         // Axis view models must exist before RegisterAttributeNotificationLists runs, because it
         // reads TimeAxisConfigurationViewModel.Minimum and Maximum; moving these calls later
         // would dereference a null property.
         CreateVerticalAxisConfigurationViewModels(axisConfigurations);
         CreateTimeAxisConfigurationViewModel(axisConfigurations);
         PlotSettingsViewModel = new PlotSettingsViewModel(instrumentViewModel);

         var waveformSettings = instrumentViewModel.InstrumentMemento.WaveformSettings;
         VoltageCursorCollectionViewModel = new CursorCollectionViewModel(instrumentViewModel, waveformSettings.Cursors.VoltageCursors, PlaceVoltageCursorHandler);
         AmperageCursorCollectionViewModel = new CursorCollectionViewModel(instrumentViewModel, waveformSettings.Cursors.AmperageCursors, PlaceAmperageCursorHandler);
         VoltageDisplayContainerViewModelAttributes = new DisplayContainerViewModelAttributes(instrumentViewModel, waveformSettings.VoltageDisplayContainerAttributes);
         AmperageDisplayContainerViewModelAttributes = new DisplayContainerViewModelAttributes(instrumentViewModel, waveformSettings.AmperageDisplayContainerAttributes);
         RegisterAttributeNotificationLists();
         WaveformPlotSourcesViewModels = CreateWaveformPlotSourcesViewModels(waveformSettings);

         AmperageGraphContextMenuService = new ContextMenuService(
            contextMenuRoutedEvenArgs => GetGraphContextMenu(contextMenuRoutedEvenArgs, AmperageCursorCollectionViewModel));

         VoltageGraphContextMenuService = new ContextMenuService(
            contextMenuRoutedEvenArgs => GetGraphContextMenu(contextMenuRoutedEvenArgs, VoltageCursorCollectionViewModel));
      }

      /// <summary>
      /// Keys are channel Index values and values are slots in VoltageWaveforms, AmperageWaveforms
      /// and WaveformCompliance; it stays null until ClearGraph runs.
      /// </summary>
      public IReadOnlyDictionary<int, int> ChannelIndexToPlotDictionary { get; private set; }

      public DoubleAxisConfigurationViewModel VoltageAxisConfigurationViewModel { get; private set; }

      public DoubleAxisConfigurationViewModel AmperageAxisConfigurationViewModel { get; private set; }

      public DoubleAxisConfigurationViewModel TimeAxisConfigurationViewModel { get; private set; }

      public PlotSettingsViewModel PlotSettingsViewModel { get; }

      public CursorCollectionViewModel VoltageCursorCollectionViewModel { get; }

      public DisplayContainerViewModelAttributes VoltageDisplayContainerViewModelAttributes { get; }

      public CursorCollectionViewModel AmperageCursorCollectionViewModel { get; }

      public DisplayContainerViewModelAttributes AmperageDisplayContainerViewModelAttributes { get; }

      public IEnumerable<WaveformPlotSourcesViewModel> WaveformPlotSourcesViewModels { get; }

      public IDivisionInformation GraphDivisions => new GraphDivisions(Constants.WaveformAcquisitionGraphTimeAxisMajorDivisions, Constants.WaveformAcquisitionGraphTimeAxisMajorDivisions);

      /// <summary>
      /// Distance from the midpoint of the visible time range to the midpoint of the capture, in
      /// major time divisions. Example: capture 10 s and range 0 to 4 give (5 - 2) = 3 s; with N
      /// divisions a division is 4 / N s, so the result is 0.75·N.
      /// </summary>
      public double TimeCursorOffset
      {
         get
         {
            double captureTimeInSeconds = InstrumentViewModel.InstrumentMemento.WaveformSettings.WaveformAcquisitionCaptureTime.CurrentValue;
            var timeAxisRange = TimeAxisConfigurationViewModel.Range;

            double offsetInSeconds = (captureTimeInSeconds / 2.0) - timeAxisRange.GetMidpoint();
            double secondsPerMajorDivision = timeAxisRange.GetSpan() / Constants.WaveformAcquisitionGraphTimeAxisMajorDivisions;
            return offsetInSeconds / secondsPerMajorDivision;
         }
      }

      private ObservableCollection<AnalogWaveform<double>> _voltageWaveforms;

      public ObservableCollection<AnalogWaveform<double>> VoltageWaveforms
      {
         get
         {
            return _voltageWaveforms;
         }

         set
         {
            _voltageWaveforms = value;
            // Swapping in a new collection raises VoltageWaveforms so bindings attach to it;
            // writes to single slots in UpdateWaveformGraphs rely on the collection's own change
            // events instead.
            NotifyPropertyChanged("VoltageWaveforms");
         }
      }

      private ObservableCollection<AnalogWaveform<double>> _amperageWaveforms;

      public ObservableCollection<AnalogWaveform<double>> AmperageWaveforms
      {
         get
         {
            return _amperageWaveforms;
         }

         set
         {
            _amperageWaveforms = value;
            // Same replacement and notification as VoltageWaveforms, for the current graph.
            NotifyPropertyChanged("AmperageWaveforms");
         }
      }

      /// <summary>
      /// One entry per source-and-sample channel, filled from each channel's compliance attribute
      /// once its fetch completes; preview channels take slots after these, so the list has no
      /// entries for them.
      /// </summary>
      public IList<bool[]> WaveformCompliance { get; private set; }

      public ContextMenuService AmperageGraphContextMenuService { get; }

      public ContextMenuService VoltageGraphContextMenuService { get; }

      public override void LogSmuModeUsageCount()
      {
         // Reports use of the waveform acquisition mode to the usage logger.
         VpsCeipLogger.LogSmuWaveformAcquisitionModeUsed();
      }

      public override void OnChangeAttributes(IReadOnlyCollection<IAttribute> attributes, InstrumentMemento instrumentMemento)
      {
         // Pushes pending preview waveforms first; this does nothing unless ClearGraph has
         // re-armed the preview flag.
         UpdateWaveformPreviewInGraph();

         // Scans every enabled channel on each call, whatever attributes changed, and copies
         // results only where a hardware-timed multipoint fetch has completed.
         foreach (var channel in this.InstrumentViewModel.InstrumentMemento.EnabledChannels)
         {
            WaveformAcquisitionConfiguration configuration = channel.WaveformAcquisitionConfiguration;

            if (configuration.WaveformFetchCompleted.CurrentValue &&
               configuration.WaveformAcquisitionType.CurrentValue == WaveformAcquisitionType.HardwareTimedMultiPoint)
            {
               int channelIndex = (int)channel.Index.CurrentValue;
               UpdateWaveformGraphs(channelIndex, configuration.VoltageWaveformAttribute.CurrentValue, configuration.AmperageWaveformAttribute.CurrentValue);
               // Relies on ClearGraph having built the map; a channel Index missing from it throws
               // KeyNotFoundException.
               WaveformCompliance[ChannelIndexToPlotDictionary[channelIndex]] = configuration.WaveformComplianceAttribute.CurrentValue;
            }
         }
      }

      public override double GetLargePanelMinimumHeight()
      {
         // Sum of the toolbar height, the minimum height of each display container given 300, and
         // the splitter between them; the leading 0 adds nothing.
         return 0 + Constants.WaveformPlotSourcesToolbarHeight + VoltageDisplayContainerViewModelAttributes.GetMinimumHeight(300) +
            NationalInstruments.InstrumentFramework.Constants.InstrumentPanels.DisplayContainerSplitterHeight +
            AmperageDisplayContainerViewModelAttributes.GetMinimumHeight(300);
      }

      public override void OnAddChannels(IChannelCollection channelCollection, IEnumerable<IChannel> addedChannels)
      {
         // The base class handles the added channels first; only WaveformPreviewChannel instances
         // also get an action list here.
         base.OnAddChannels(channelCollection, addedChannels);
         foreach (var channel in addedChannels.OfType<WaveformPreviewChannel>())
         {
            OnAddWaveformPreviewChannel(channel);
         }
      }

      /// <summary>
      /// The base class runs first, then each removed preview channel's action list is unregistered
      /// and forgotten.
      /// </summary>
      public override void OnRemoveChannels(IChannelCollection channelCollection, IEnumerable<IChannel> removedChannels)
      {
         base.OnRemoveChannels(channelCollection, removedChannels);
         foreach (var channel in removedChannels.OfType<WaveformPreviewChannel>())
         {
            OnRemoveWaveformPreviewChannel(channel);
         }
      }

      public override void UpdateChannels(IChannelCollection channelCollection, IEnumerable<IChannel> channels)
      {
         base.UpdateChannels(channelCollection, channels);

         // Registers only preview channels that are not yet tracked, so repeated calls add no
         // duplicate lists; channels absent from the argument are not removed here.
         foreach (var channel in channels.OfType<WaveformPreviewChannel>())
         {
            if (!_viewModelAttributeActionForPreviewChannelName.ContainsKey(channel.AssociatedChannelName))
            {
               OnAddWaveformPreviewChannel(channel);
            }
         }
      }

      public override void ClearGraph()
      {
         int channelCount = this.InstrumentViewModel.InstrumentMemento.Channels.OfType<SourceAndSampleChannel>().Count();
         // Sized to source-and-sample channels only; Enumerable.Repeat puts the same empty array
         // in every entry, and entries are later replaced rather than changed in place.
         WaveformCompliance = new List<bool[]>(Enumerable.Repeat(new bool[0], channelCount));

         // Waveform slots also cover preview channels, in the order
         // CreateChannelIndexToPlotDictionary uses; for example, two source-and-sample channels
         // and one preview give three slots, and the preview gets slot 2.
         channelCount += this.InstrumentViewModel.InstrumentMemento.WaveformPreviewChannels.Count();
         CreateChannelIndexToPlotDictionary();
         // Every slot starts as one shared placeholder waveform created with 0;
         // UpdateWaveformGraphs replaces slots one at a time.
         VoltageWaveforms = new ObservableCollection<AnalogWaveform<double>>(Enumerable.Repeat(new AnalogWaveform<double>(0), channelCount));
         AmperageWaveforms = new ObservableCollection<AnalogWaveform<double>>(Enumerable.Repeat(new AnalogWaveform<double>(0), channelCount));
         // Re-arms the preview refresh so that the next attribute change, or a switch into
         // waveform acquisition mode, fills the new slots with preview waveforms.
         _shouldUpdateWaveformPreviews = true;
      }

      public IEnumerable<IViewModelAttribute> GetVoltageAxisConfigurationAttributes()
      {
         // Builds the tier-two attributes for the voltage axis under the Y axis and Voltage labels
         // and returns what the builder collected.
         var builder = new TierTwoViewModelAttributeBuilder(InstrumentViewModel.Instrument);
         InstrumentViewModel.AddAxisConfigurationAttributesForTierTwo(builder, VoltageAxisConfigurationViewModel, Strings.YAxis, Vps.Resources.Strings.Voltage);
         return builder.ViewModelAttributes;
      }

      public IEnumerable<IViewModelAttribute> GetAmperageAxisConfigurationAttributes()
      {
         // Same as the voltage version, but for the current axis under the Current label.
         var builder = new TierTwoViewModelAttributeBuilder(InstrumentViewModel.Instrument);
         InstrumentViewModel.AddAxisConfigurationAttributesForTierTwo(builder, AmperageAxisConfigurationViewModel, Strings.YAxis, Vps.Resources.Strings.Current);
         return builder.ViewModelAttributes;
      }

      public void UpdateWaveformGraphs(int channelIndex, AnalogWaveform<double> voltageWaveform, AnalogWaveform<double> amperageWaveform)
      {
         // Translates the channel Index into a plot slot; an unknown index throws, and assigning
         // through the indexer raises a replace event on each collection.
         int plotIndex = ChannelIndexToPlotDictionary[channelIndex];
         VoltageWaveforms[plotIndex] = voltageWaveform;
         AmperageWaveforms[plotIndex] = amperageWaveform;
      }

      public void Zoom(ZoomDirection zoomDirection, double mousePositionInPercentageOfGraphWidth)
      {
         // The utility returns a range zoomed about the mouse fraction; the code below clamps it
         // to the capture, so a result of -2 to 12 with a 10 s capture becomes 0 to 10.
         var zoomedRange = GraphPanZoomInteractionsUtility.GetZoomedRange(zoomDirection, mousePositionInPercentageOfGraphWidth, TimeAxisConfigurationViewModel.Range);
         double graphMinimum = zoomedRange.GetMin();
         double graphMaximum = zoomedRange.GetMax();

         if (graphMinimum < 0)
         {
            graphMinimum = 0;
         }

         double captureTime = InstrumentViewModel.InstrumentMemento.WaveformSettings.WaveformAcquisitionCaptureTime.CurrentValue;
         if (graphMaximum > captureTime)
         {
            graphMaximum = captureTime;
         }

         // Don't zoom more than a reasonable minimum.
         if (graphMaximum - graphMinimum < MinimumReasonableRange)
         {
            return;
         }

         TimeAxisConfigurationViewModel.UpdatePanZoomRange(graphMinimum, graphMaximum, false);
      }

      /// <summary>
      /// Unlike Zoom, the bounds 0 and capture time go to the utility here, and TimeCursorOffset is
      /// raised explicitly after the range changes.
      /// </summary>
      public void PanHorizontal(double fractionChanged)
      {
         double captureTime = InstrumentViewModel.InstrumentMemento.WaveformSettings.WaveformAcquisitionCaptureTime.CurrentValue;
         var panRange = GraphPanZoomInteractionsUtility.GetHorizontallyPannedRange(fractionChanged, TimeAxisConfigurationViewModel.Range, 0, captureTime);
         TimeAxisConfigurationViewModel.UpdatePanZoomRange(panRange.GetMin(), panRange.GetMax(), false);

         NotifyPropertyChanged("TimeCursorOffset");
      }

      public void VoltageAxisPanVertical(double fractionChanged)
      {
         // Vertical pans have no lower-bound argument and use double.MaxValue as the upper limit,
         // so they are not clamped the way the time axis is.
         AxisPanVertical(VoltageAxisConfigurationViewModel, fractionChanged);
      }

      public void CurrentAxisPanVertical(double fractionChanged)
      {
         AxisPanVertical(AmperageAxisConfigurationViewModel, fractionChanged);
      }

      public void PanVoltageGraphItem(PannableItemImmutableInformation pannableItem, double fractionOfGraph)
      {
         // Voltage items use the voltage pan set, so only that graph's EndVoltageGraphPan
         // completes them.
         PanGraphItem(pannableItem, fractionOfGraph, _pannableVoltageItemsBeingPanned);
      }

      public void PanAmperageGraphItem(PannableItemImmutableInformation pannableItem, double fractionOfGraph)
      {
         PanGraphItem(pannableItem, fractionOfGraph, _pannableAmperageItemsBeingPanned);
      }

      public void EndVoltageGraphPan()
      {
         EndPan(_pannableVoltageItemsBeingPanned);
      }

      public void EndAmperageGraphPan()
      {
         EndPan(_pannableAmperageItemsBeingPanned);
      }

      public void ResetTimeAxis()
      {
         // Shows the whole capture, from 0 to the current capture time.
         double min = 0.0;
         double max = InstrumentViewModel.InstrumentMemento.WaveformSettings.WaveformAcquisitionCaptureTime.CurrentValue;

         TimeAxisConfigurationViewModel.UpdatePanZoomRange(min, max, false);
      }

      /// <summary>
      /// Runs PositionChangeCompletedCommand once for each item dragged since the previous call,
      /// passing null, then empties the set; with an empty set it returns at once.
      /// </summary>
      private static void EndPan(ISet<PannableItemImmutableInformation> pannableItemsBeingPanned)
      {
         if (!pannableItemsBeingPanned.Any())
         {
            return;
         }

         foreach (var pannableItem in pannableItemsBeingPanned)
         {
            pannableItem.GraphPositionViewModel.PositionChangeCompletedCommand.Execute(null);
         }

         pannableItemsBeingPanned.Clear();
      }

      /// <summary>
      /// Handle a click to the "Place ___ cursor here" menu option for the voltage cursors.
      /// </summary>
      /// <param name="cursorViewModel">The cursor where the right click happened</param>
      /// <param name="channelString">The channel string</param>
      /// <param name="contextMenuRoutedEventArgs">The context menu event from which we can get the position</param>
      private void PlaceVoltageCursorHandler(CursorViewModel cursorViewModel, string channelString, CreateContextMenuRoutedEventArgs contextMenuRoutedEventArgs)
      {
         PlaceCursorHandler(cursorViewModel, VoltageCursorCollectionViewModel, channelString, contextMenuRoutedEventArgs);
      }

      /// <summary>
      /// Handle a click to the "Place ___ cursor here" menu option for the amperage cursors.
      /// </summary>
      /// <param name="cursorViewModel">The cursor where the right click happened</param>
      /// <param name="channelString">The channel string</param>
      /// <param name="contextMenuRoutedEventArgs">The context menu event from which we can get the position</param>
      private void PlaceAmperageCursorHandler(CursorViewModel cursorViewModel, string channelString, CreateContextMenuRoutedEventArgs contextMenuRoutedEventArgs)
      {
         PlaceCursorHandler(cursorViewModel, AmperageCursorCollectionViewModel, channelString, contextMenuRoutedEventArgs);
      }

      /// <summary>
      /// Handle a click to the "Place ___ cursor here" menu option..
      /// </summary>
      /// <param name="cursorViewModel">The cursor where the right click happened</param>
      /// <param name="cursorCollectionViewModel">The view model for the set of cursors being used</param>
      /// <param name="channelString">The channel string</param>
      /// <param name="contextMenuRoutedEventArgs">The context menu event from which we can get the position</param>
      private void PlaceCursorHandler(CursorViewModel cursorViewModel, CursorCollectionViewModel cursorCollectionViewModel, string channelString, CreateContextMenuRoutedEventArgs contextMenuRoutedEventArgs)
      {
         // Gets the right-click point as fractions of the source visual's width and height.
         var (xPercent, yPercent) = CursorCollectionViewModel.PointOfRightClickAsPercentagesRelativeToSourceVisual(contextMenuRoutedEventArgs);

         // xPercent is mapped through the time axis, yPercent through the vertical axis of the graph
         // that owns the cursors.
         var verticalAxisConfiguration = cursorCollectionViewModel == VoltageCursorCollectionViewModel ? VoltageAxisConfigurationViewModel : AmperageAxisConfigurationViewModel;
         // X goes through GetTargetPosition, so cursors land in the same position units as panned
         // items, not in raw seconds.
         double xValue = GetTargetPosition(xPercent);
         // Y stays a raw value on the owning graph's vertical axis.
         double yValue = verticalAxisConfiguration.Range.GetRangeValueAtFraction(yPercent);

         cursorCollectionViewModel.PlaceCursors(cursorViewModel, xValue, yValue, channelString);
      }

      /// <summary>
      /// Pan the axis to a specific value.
      /// </summary>
      /// <param name="axisConfiguration">The view model for the configuration of the axis to move</param>
      /// <param name="fractionChanged">The amount (relative to the current extent) to move the axis</param>
      private void AxisPanVertical(DoubleAxisConfigurationViewModel axisConfiguration, double fractionChanged)
      {
         // The utility shifts the current range by the given fraction of its extent, with
         // double.MaxValue passed as the limit.
         var panRange = GraphPanZoomInteractionsUtility.GetVerticallyPannedRange(fractionChanged, axisConfiguration.Range, double.MaxValue);

         // On any scale that is not linear, a panned range whose minimum is not positive is
         // rejected and the axis stays unchanged; the negated comparison also rejects a NaN
         // minimum.
         if (!axisConfiguration.AxisScaleKind.Equals(RangeScaleKind.Linear) &&
             !(panRange.GetMin() > 0))
         {
            return;
         }

         axisConfiguration.UpdatePanZoomRange(panRange.GetMin(), panRange.GetMax(), false);
      }

      private void CreateTimeAxisConfigurationViewModel(IEnumerable<AxisConfiguration> axisConfigurations)
      {
         // First throws InvalidOperationException when no configuration has the time axis
         // identifier, and the cast throws if the created view model is not a
         // DoubleAxisConfigurationViewModel.
         var timeAxCfg = axisConfigurations.First(x => x.Identifier.CurrentValue.Equals(Vps.Resources.Strings.TimeAxisLabel));
         TimeAxisConfigurationViewModel = (DoubleAxisConfigurationViewModel)timeAxCfg.CreateAxisConfigurationViewModel(timeAxCfg, InstrumentViewModel, null);
      }

      private void CreateVerticalAxisConfigurationViewModels(IEnumerable<AxisConfiguration> axisConfigurations)
      {
         // Identifiers are matched against resource strings; other configurations are ignored, a
         // missing match leaves that axis property null, and a repeated identifier means the last
         // match wins.
         foreach (var axisConfiguration in axisConfigurations)
         {
            if (axisConfiguration.Identifier.CurrentValue.Equals(Vps.Resources.Strings.VoltageAxisLabel))
            {
               VoltageAxisConfigurationViewModel = (DoubleAxisConfigurationViewModel)axisConfiguration.CreateAxisConfigurationViewModel(axisConfiguration, InstrumentViewModel, null);
               NotifyPropertyChanged("VoltageAxisConfigurationViewModel");
            }
            else if (axisConfiguration.Identifier.CurrentValue.Equals(Vps.Resources.Strings.CurrentAxisLabel))
            {
               AmperageAxisConfigurationViewModel = (DoubleAxisConfigurationViewModel)axisConfiguration.CreateAxisConfigurationViewModel(axisConfiguration, InstrumentViewModel, null);
               NotifyPropertyChanged("AmperageAxisConfigurationViewModel");
            }
         }
      }

      private void RegisterAttributeNotificationLists()
      {
         // Notifications from this list go through NotifyPropertyChanged; TimeCursorOffset depends
         // on the capture time and both time-axis bounds, so each of them is tied to it.
         var waveformAttributeNotificationList = AttributeActionListFactory.CreateViewModelAttributeActionList(NotifyPropertyChanged);

         waveformAttributeNotificationList.Add(this.InstrumentViewModel.InstrumentMemento.WaveformSettings.WaveformAcquisitionCaptureTime, () => TimeCursorOffset);
         waveformAttributeNotificationList.Add(TimeAxisConfigurationViewModel.Minimum, () => TimeCursorOffset);
         waveformAttributeNotificationList.Add(TimeAxisConfigurationViewModel.Maximum, () => TimeCursorOffset);

         // Entering waveform acquisition mode refreshes previews, still subject to the one-shot
         // flag.
         waveformAttributeNotificationList.Add(InstrumentViewModel.InstrumentMemento.SmuMode, () =>
         {
            if (InstrumentViewModel.InstrumentMemento.SmuMode.CurrentValue == SmuMode.WaveformAcquisition)
            {
               UpdateWaveformPreviewInGraph();
            }
         });

         this.InstrumentViewModel.AddAttributeActionList(waveformAttributeNotificationList);
      }

      private void OnAddWaveformPreviewChannel(WaveformPreviewChannel channel)
      {
         // Each preview channel gets its own list, so a change to either of its waveform
         // attributes re-pushes that channel alone and bypasses the one-shot flag.
         var waveformPreviewKeyList = AttributeActionListFactory.CreateViewModelAttributeActionList(NotifyPropertyChanged);
         waveformPreviewKeyList.Add(channel.AmperageWaveformAttribute, () => { UpdateWaveformPreviewInGraph(channel); });
         waveformPreviewKeyList.Add(channel.VoltageWaveformAttribute, () => { UpdateWaveformPreviewInGraph(channel); });

         this.InstrumentViewModel.AddAttributeActionList(waveformPreviewKeyList);
         // Stored under the associated channel name so OnRemoveWaveformPreviewChannel can
         // unregister this same list.
         _viewModelAttributeActionForPreviewChannelName.Add(channel.AssociatedChannelName, waveformPreviewKeyList);
      }

      private void OnRemoveWaveformPreviewChannel(WaveformPreviewChannel channel)
      {
         // The indexer throws KeyNotFoundException for a channel that was never registered.
         var viewModelAttributeActionList = _viewModelAttributeActionForPreviewChannelName[channel.AssociatedChannelName];
         this.InstrumentViewModel.RemoveAttributeActionList(viewModelAttributeActionList);
         _viewModelAttributeActionForPreviewChannelName.Remove(channel.AssociatedChannelName);
      }

      private void UpdateWaveformPreviewInGraph()
      {
         // One-shot: after one full pass the flag stays false until ClearGraph sets it again.
         if (_shouldUpdateWaveformPreviews)
         {
            foreach (var waveformPreviewChannel in this.InstrumentViewModel.InstrumentMemento.WaveformPreviewChannels)
            {
               UpdateWaveformPreviewInGraph(waveformPreviewChannel);
            }

            _shouldUpdateWaveformPreviews = false;
         }
      }

      private void UpdateWaveformPreviewInGraph(WaveformPreviewChannel waveformPreviewChannel)
      {
         // Pushes waveforms only when the memento says a preview is available, using the preview
         // channel's own Index, which must be in the plot map.
         if (waveformPreviewChannel.IsWaveformPreviewAvailable(this.InstrumentViewModel.InstrumentMemento))
         {
            UpdateWaveformGraphs((int)waveformPreviewChannel.Index.CurrentValue, waveformPreviewChannel.VoltageWaveformAttribute.CurrentValue, waveformPreviewChannel.AmperageWaveformAttribute.CurrentValue);
         }
      }

      private void PanGraphItem(PannableItemImmutableInformation pannableItem, double fractionOfGraph, ISet<PannableItemImmutableInformation> pannableItemsBeingPanned)
      {
         double targetPosition = GetTargetPosition(fractionOfGraph);
         var graphPositionViewModel = pannableItem.GraphPositionViewModel;
         // True only on an item's first move since the last EndPan; that call adds the item to the
         // set, and later moves pass false.
         bool doNotRaiseCompletedCommand = !pannableItemsBeingPanned.Contains(pannableItem);

         if (doNotRaiseCompletedCommand)
         {
            pannableItemsBeingPanned.Add(pannableItem);
         }

         GraphPanZoomInteractionsUtility.PanItem(graphPositionViewModel, doNotRaiseCompletedCommand, targetPosition);
      }

      private double GetTargetPosition(double fractionOfGraph)
      {
         // Maps the graph fraction to a time inside the visible range, then sizes one major
         // division from the current span.
         double timeValue = TimeAxisConfigurationViewModel.Range.GetRangeValueAtFraction(fractionOfGraph);
         double secondsPerMajorDivision = TimeAxisConfigurationViewModel.Range.GetSpan() / Constants.WaveformAcquisitionGraphTimeAxisMajorDivisions;
         // Converts that time to a position measured from the end of the capture, in divisions of
         // the current zoom, so positions shift as the zoom changes.
         return TimePositionConversionUtility.ConvertTimeToPosition(TimeOrigin.End, timeValue, secondsPerMajorDivision, InstrumentViewModel.InstrumentMemento.WaveformSettings.WaveformAcquisitionCaptureTime.CurrentValue);
      }

      private IEnumerable<WaveformPlotSourcesViewModel> CreateWaveformPlotSourcesViewModels(WaveformSettings waveformSettings)
      {
         var waveformPlotSourcesViewModels = new List<WaveformPlotSourcesViewModel>();
         // One plot-source view model per entry, in the order of WaveformPlotSources; the list is
         // built once, in the constructor.
         foreach (var waveformPlotSourceAttribute in waveformSettings.WaveformPlotSources)
         {
            waveformPlotSourcesViewModels.Add(new WaveformPlotSourcesViewModel(this.InstrumentViewModel, waveformPlotSourceAttribute));
         }

         return waveformPlotSourcesViewModels;
      }

      // Create a dictionary to associate the index to the plot in graph.
      // The key of the dictionary stands for the index of the channel.
      // The value of the dictionary indicates its index in the graph.
      private void CreateChannelIndexToPlotDictionary()
      {
         var channelIndexToPlotDictionary = new Dictionary<int, int>();
         var allChannels = new List<BaseChannel>();
         // Source-and-sample channels come first and preview channels after them, and each slot is
         // the running count; ClearGraph sizes its collections in this same order.
         allChannels.AddRange(InstrumentViewModel.InstrumentMemento.Channels.OfType<SourceAndSampleChannel>());
         allChannels.AddRange(InstrumentViewModel.InstrumentMemento.WaveformPreviewChannels);
         int plotSourceIndex = 0;

         foreach (var channel in allChannels)
         {
            // A repeated channel Index makes Dictionary.Add throw ArgumentException.
            channelIndexToPlotDictionary.Add((int)channel.Index.CurrentValue, plotSourceIndex++);
         }

         ChannelIndexToPlotDictionary = channelIndexToPlotDictionary;
      }

      private IEnumerable<IMenuItem> GetGraphContextMenu(CreateContextMenuRoutedEventArgs contextMenuRoutedEventArgs, CursorCollectionViewModel cursorCollectionViewModel)
      {
         // Instrument-wide menu items are merged with the cursor items for the graph whose service
         // made the call.
         return MenuBuilder.MergeMenuLists(this.InstrumentViewModel.ContextMenuProvider.GetContextMenuItems(), BuildGraphContextMenu(contextMenuRoutedEventArgs, cursorCollectionViewModel));
      }

      private IEnumerable<IMenuItem> BuildGraphContextMenu(CreateContextMenuRoutedEventArgs contextMenuRoutedEventArgs, CursorCollectionViewModel cursorCollectionViewModel)
      {
         var menu = new MenuBuilder();

         // Offers only channels that have view models, are plotted and are enabled; the query is
         // deferred, so Count and the enumeration below each evaluate it.
         IEnumerable<SourceAndSampleChannel> checkedChannels = ChannelViewModels.Keys.Where(channel => this.InstrumentViewModel.InstrumentMemento.WaveformSettings.IsChannelPlotted(channel) && channel.Enabled.CurrentValue);

         cursorCollectionViewModel.BuildPlaceCursorCommands(menu, contextMenuRoutedEventArgs, checkedChannels.Count(), checkedChannels);

         // Ends the graph-specific items with a separator.
         menu.AddMenu(MenuItemFactory.CreateSeparator(0.199));
         return menu.MenuItems;
      }
   }
}

/*
 * Keeps the charts in step with the measurements of each SourceAndSampleChannel that are both
 * active and plot-visible. It does this by observing the instrument's channel collection. When a
 * channel arrives, it builds one ChartingMeasurementViewModel per measurement and registers an
 * attribute action list for the channel. Each visible, active measurement is then placed on the
 * chart whose axis matches its base type with units; a new chart is created only while fewer than
 * MaxCharts exist. Every add or remove ends by pruning empty charts and adding a placeholder if
 * needed. The two channel-keyed dictionaries must hold an entry before any measurement lookup for
 * that channel.
 */
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.InstrumentFramework.Axis;
using NationalInstruments.InstrumentFramework.Charting;
using NationalInstruments.InstrumentFramework.Resources;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal sealed partial class CompositeChartViewModel : BaseCompositeChartViewModel, IChannelCollectionObserver, IChartInformation, IAxisConfigurationObserver
    {
        /// <summary>
        /// Registers as a channel collection observer. FinalizeCompositeChartViewModel undoes this
        /// registration.
        /// </summary>
        public CompositeChartViewModel(InstrumentViewModel instrumentViewModel) : base(instrumentViewModel, instrumentViewModel.Instrument)
        {
            _instrumentViewModel = instrumentViewModel;
            _instrumentViewModel.Instrument.AddChannelCollectionObserver(this);
        }

        public void OnAddChannels(IChannelCollection channelCollection,
            IEnumerable<IChannel> addedChannels)
        {
            UpdateViewModelForAddedChannels(addedChannels);
        }

        /// <summary>
        /// Each measurement is taken off its chart before the channel's dictionary entries are
        /// removed, because that lookup indexes _measurementViewModelsForChannel. A channel that
        /// was never added would make these dictionary lookups throw KeyNotFoundException.
        /// </summary>
        public void OnRemoveChannels(IChannelCollection channelCollection,
            IEnumerable<IChannel> removedChannels)
        {
            foreach (var channel in removedChannels.OfType<SourceAndSampleChannel>())
            {
                foreach (var measurement in channel.ActiveMeasurements)
                {
                    RemoveMeasurementFromChartViewModel(channel, measurement);
                }

                foreach (var viewmodel in _measurementViewModelsForChannel[channel])
                {
                    viewmodel.UnregisterPlotVisibilityItemAttributeActionLists();
                }

                _measurementViewModelsForChannel.Remove(channel);
                _instrumentViewModel.RemoveAttributeActionList(_attributeActionListLookup[channel]);
                _attributeActionListLookup.Remove(channel);
            }

            // Pruning and the placeholder check run once, after all removed channels have been
            // handled.
            RemoveUnusedChartViewModels();
            AddDummyChartIfNeeded();
        }

        /// <summary>
        /// Takes the same path as adding channels, so each channel's view models and action list
        /// are rebuilt and their dictionary entries replaced.
        /// </summary>
        public void UpdateChannels(IChannelCollection channelCollection,
            IEnumerable<IChannel> channels)
        {
            UpdateViewModelForAddedChannels(channels);
        }

        protected override void FinalizeCompositeChartViewModel()
        {
            _instrumentViewModel.Instrument.RemoveChannelCollectionObserver(this);
        }

        public bool CanTogglePlotVisibilityForMeasurement(SourceAndSampleMeasurementConfiguration measurement)
        {
            // Returns true when an existing chart's axis already matches this measurement's type,
            // or when there is room for another chart. For example, with 3 charts for three
            // different units, a measurement of a fourth unit returns false.
            return ChartViewModels.Any(chartViewModel => chartViewModel.DoesMeasurementTypeMatchAxisLabel(measurement.BaseMeasurementTypeWithUnits)) || ChartViewModels.Count < MaxCharts;
        }

        private void RemoveMeasurementFromChartViewModel(SourceAndSampleChannel channel, SourceAndSampleMeasurementConfiguration measurement)
        {
            // Single throws unless exactly one view model of the channel wraps this configuration.
            var existingMeasurementViewModel = GetChartingMeasurementViewModelForMeasurementConfiguration(channel, measurement);
            var existingChartViewModel =
                ChartViewModels.OfType<ChartViewModel>().FirstOrDefault(chartViewModel =>
                    chartViewModel.ActiveChartingMeasurementViewModels.Contains(existingMeasurementViewModel));
            // A measurement that is on no chart is left alone.
            existingChartViewModel?.RemoveMeasurementViewModel(existingMeasurementViewModel);
        }

        public ChartingMeasurementViewModel GetChartingMeasurementViewModelForMeasurementConfiguration(
            SourceAndSampleChannel channel,
            SourceAndSampleMeasurementConfiguration measurement)
        {
            return _measurementViewModelsForChannel[channel].Single(m => m.MeasurementConfiguration == measurement);
        }

        /// <summary>
        /// Gives every chart fresh data collections and sets a flag.
        /// UpdateAxisStartTimeIfChartsCleared later uses that flag once to move the time axis
        /// start.
        /// </summary>
        public void ClearGraph()
        {
            ReassignChartDataCollections();
            ChartCleared = true;
        }

        public void UpdateAxisStartTimeIfChartsCleared()
        {
            if (ChartCleared)
            {
                this.SynchronizedTimeAxisConfigurationViewModel.UpdateStartTime(this.GetAxisStartTimeAsDouble());
                ChartCleared = false;
            }
        }

        /// <summary>
        /// Clears the chart-limit notification once this measurement could be shown again. It is
        /// plotted only if it is both marked visible and currently active; otherwise it is taken
        /// off its chart.
        /// </summary>
        private void UpdatePlotsAndChartViewModelsForMeasurement(SourceAndSampleChannel channel, SourceAndSampleMeasurementConfiguration measurement)
        {
            if (CanTogglePlotVisibilityForMeasurement(measurement))
            {
                _instrumentViewModel.Instrument.NotificationCollection.Remove(SourceMeterNotificationIdentifier.MaximumChartsAlreadyReached);
            }

            var shouldPlotMeasurement = (measurement.IsPlotVisible.CurrentValue) && channel.ActiveMeasurements.Contains(measurement);
            if (shouldPlotMeasurement)
            {
                AddMeasurementToChartViewModel(channel, measurement);
            }
            else
            {
                RemoveMeasurementFromChartViewModel(channel, measurement);
            }

            RemoveUnusedChartViewModels();
            AddDummyChartIfNeeded();
        }

        /// <summary>
        /// Marks the plot visible first, then turns it back off if no matching chart exists and the
        /// limit is reached. In that case chartViewModel stays null, so the final add does nothing.
        /// The warning is only posted in Debug presentation.
        /// </summary>
        private void AddMeasurementToChartViewModel(SourceAndSampleChannel channel, SourceAndSampleMeasurementConfiguration measurement)
        {
            var chartViewModel = FindExistingChartViewModel(measurement);
            measurement.IsPlotVisible.CurrentValue = true;
            if (chartViewModel == null)
            {
                // into new chart
                if (ChartViewModels.Count == MaxCharts)
                {
                    measurement.IsPlotVisible.CurrentValue = false;
                    if (_instrumentViewModel.PanelPresentation == Plugins.PanelPresentation.Debug)
                    {
                        var warningNotification = NotificationFactory.AnnounceFromWarning(
                            string.Empty,
                            Strings.ChartLimitReachedWarningMessage,
                            _instrumentViewModel.Instrument.NotificationCollection,
                            SourceMeterNotificationIdentifier.MaximumChartsAlreadyReached);
                        _instrumentViewModel.Instrument.NotificationCollection.Add(warningNotification);
                    }
                }
                else
                {
                    // The new chart's axis is labeled with the measurement's base type with units.
                    // FindExistingChartViewModel matches later measurements against that label.
                    chartViewModel = new ChartViewModel(this, measurement.BaseMeasurementTypeWithUnits, "SourceAndSampleChannel");
                    ChartViewModels.Add(chartViewModel);
                }
            }

            var measurementViewModel = GetChartingMeasurementViewModelForMeasurementConfiguration(
                channel, measurement);
            chartViewModel?.AddMeasurementViewModel(measurementViewModel);
        }

        private void UpdatePlotsAndChartViewModelsForActiveChannelMeasurements(SourceAndSampleChannel channel)
        {
            foreach (var measurement in channel.ActiveMeasurements)
            {
                UpdatePlotsAndChartViewModelsForMeasurement(channel, measurement);
            }
        }

        /// <summary>
        /// Takes every enabled measurement of the channel off the charts, not just the active ones.
        /// The active ones are re-placed afterwards unless the new mode is Idle, which leaves the
        /// channel with nothing plotted.
        /// </summary>
        private void UpdatePlotsAndChartViewModelsOnOperatingModeChanged(SourceAndSampleChannel channel)
        {
            var measurementsToRemove = channel.AllMeasurements.Where(m => m.Enabled.CurrentValue);
            foreach (var measurement in measurementsToRemove)
            {
                RemoveMeasurementFromChartViewModel(channel, measurement);
            }

            RemoveUnusedChartViewModels();
            AddDummyChartIfNeeded();

            if (channel.OperatingMode.CurrentValue == OperatingMode.Idle)
            {
                return;
            }

            UpdatePlotsAndChartViewModelsForActiveChannelMeasurements(channel);
        }

        #region Ensure charts are in the appropriate locations in the UI
        private ChartViewModel FindExistingChartViewModel(SourceAndSampleMeasurementConfiguration measurement)
        {
            return GetChartViewModelForBaseMeasurementTypeWithUnitsOrDefault(measurement.BaseMeasurementTypeWithUnits) as ChartViewModel;
        }

        /// <summary>
        /// Re-adding a channel replaces its view model list and its action-list entry, then places
        /// its active measurements.
        /// </summary>
        private void UpdateViewModelForAddedChannels(IEnumerable<IChannel> channels)
        {
            foreach (var channel in channels.OfType<SourceAndSampleChannel>())
            {
                // When a channel is added, (re)initialize its measurement view models.
                var chartingMeasurementViewModelsForChannel = channel.AllMeasurements
                    .Select(measurement => new ChartingMeasurementViewModel(_instrumentViewModel, channel, measurement)).ToList();
                _measurementViewModelsForChannel[channel] = chartingMeasurementViewModelsForChannel;

                var attributeActionListForChannel = CollectAttributeNotificationListForChannel(channel);
                _attributeActionListLookup[channel] = attributeActionListForChannel;
                _instrumentViewModel.AddAttributeActionList(attributeActionListForChannel);

                UpdatePlotsAndChartViewModelsForActiveChannelMeasurements(channel);
            }
        }
        #endregion Ensure charts are in the appropriate locations in the UI

        /// <summary>
        /// Only ChartViewModel instances are refreshed; any other chart types are skipped.
        /// </summary>
        private void ReassignChartDataCollections()
        {
            foreach (var chartViewModel in ChartViewModels.OfType<ChartViewModel>())
            {
                chartViewModel.ReassignChartDataCollections();
            }
        }

        /// <summary>
        /// Upper bound on charts.
        /// </summary>
        private const int MaxCharts = 3;

        private readonly InstrumentViewModel _instrumentViewModel;

        /// <summary>
        /// One attribute action list per channel, kept so it can be removed from the instrument
        /// view model when the channel goes away.
        /// </summary>
        private readonly IDictionary<IChannel, IViewModelAttributeActionList> _attributeActionListLookup = new Dictionary<IChannel, IViewModelAttributeActionList>();

        /// <summary>
        /// Per channel, one ChartingMeasurementViewModel for each of its measurements. Lookups by
        /// configuration expect exactly one match.
        /// </summary>
        private readonly IDictionary<IChannel, IEnumerable<ChartingMeasurementViewModel>> _measurementViewModelsForChannel = new Dictionary<IChannel, IEnumerable<ChartingMeasurementViewModel>>();
    }
}

/*
 * Keeps the plot visibility list in step with the instrument's source-and-sample channels and
 * their active measurements. It observes the channel collection and registers an attribute action
 * list per channel. Changes to operating mode or to a measurement's Enabled flag rebuild the list,
 * while a change to IsPlotVisible only refreshes which items may be toggled and their order. The
 * enabled state of each item comes from the composite chart, and the limit warning is derived from
 * it.
 */
using NationalInstruments.Controls;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.InstrumentFramework.Charting;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal sealed class ChartingPlotSettingsViewModel : BaseViewModel, IChannelCollectionObserver, IFinalizeViewModelObserver
    {
        private readonly InstrumentViewModel _instrumentViewModel;
        private readonly CompositeChartViewModel _compositeChartViewModel;
        /// <summary>
        /// Holds each channel's action list so it can be removed later; a channel can be registered
        /// only once, because Dictionary.Add throws on a duplicate key.
        /// </summary>
        private readonly IDictionary<Channel, IViewModelAttributeActionList> _attributeActionListsForChannel = new Dictionary<Channel, IViewModelAttributeActionList>();
        /// <summary>
        /// Rebuilt from scratch on every full update, and used afterwards to ask the composite
        /// chart about each measurement.
        /// </summary>
        private readonly IDictionary<SourceAndSampleMeasurementConfiguration, PlotVisibilityItem> _plotVisibilityItemForMeasurement = new Dictionary<SourceAndSampleMeasurementConfiguration, PlotVisibilityItem>();

        /// <summary>
        /// The same list instance is cleared and refilled in place, so a change notification is
        /// raised by name after each rebuild.
        /// </summary>
        public List<IPlotVisibilityItemViewModel> PlotVisibilityItemsSource { get; } = new List<IPlotVisibilityItemViewModel>();

        public ChartingPlotSettingsViewModel(InstrumentViewModel instrumentViewModel, CompositeChartViewModel compositeChartViewModel)
        {
            _instrumentViewModel = instrumentViewModel;
            _compositeChartViewModel = compositeChartViewModel;

            // Registers for finalization and channel changes; FinalizeViewModel removes only the
            // channel collection observer.
            _instrumentViewModel.AddFinalizeObserver(this);
            _instrumentViewModel.Instrument.AddChannelCollectionObserver(this);
        }

        /// <summary>
        /// True when at least one item cannot be toggled; an empty list gives false.
        /// </summary>
        public bool ShowChartLimitReachedWarning => PlotVisibilityItemsSource.Any((plotItem) => plotItem.EnabledInPlotVisibilityList == false);

        public void OnAddChannels(IChannelCollection channelCollection, IEnumerable<IChannel> channels)
        {
            // Channels of any other type are filtered out and get no action list.
            RegisterAttributeNotificationListsForChannels(channels.OfType<SourceAndSampleChannel>());
            UpdatePlotSettingsViewModelProperties();
        }

        public void OnRemoveChannels(IChannelCollection channelCollection, IEnumerable<IChannel> channels)
        {
            UnregisterAttributeNotificationListsForChannels(channels.OfType<SourceAndSampleChannel>());
            UpdatePlotSettingsViewModelProperties();
        }

        public void UpdateChannels(IChannelCollection channelCollection, IEnumerable<IChannel> channels)
        {
            RegisterAttributeNotificationListsForChannels(channels.OfType<SourceAndSampleChannel>());
            UpdatePlotSettingsViewModelProperties();
        }

        public void FinalizeViewModel()
        {
            _instrumentViewModel.Instrument.RemoveChannelCollectionObserver(this);
        }

        private void RegisterAttributeNotificationListsForChannels(IEnumerable<SourceAndSampleChannel> channels)
        {
            foreach (var channel in channels)
            {
                // retain a reference to the attribute action list to make it easier to
                // remove them in UnregisterAttributeNotificationListsForChannels
                var attributeActionList = CollectAttributeNotificationListForChannel(channel);
                _attributeActionListsForChannel.Add(channel, attributeActionList);
                _instrumentViewModel.AddAttributeActionList(attributeActionList);
            }
        }

        private IViewModelAttributeActionList CollectAttributeNotificationListForChannel(SourceAndSampleChannel channel)
        {
            // Attribute changes are reported through NotifyPropertyChanged in addition to the
            // handlers added below.
            IViewModelAttributeActionList attributeActionList = AttributeActionListFactory.CreateViewModelAttributeActionList(NotifyPropertyChanged);
            // An operating mode change triggers a full rebuild of the item list.
            attributeActionList.Add(channel.OperatingMode, UpdatePlotSettingsViewModelProperties);

            foreach (var measurement in channel.AllMeasurements)
            {
                // Visibility changes only re-evaluate enablement and order, because the set of
                // items stays the same.
                attributeActionList.Add(measurement.IsPlotVisible, OnMeasurementIsPlotVisibleChanged);
                attributeActionList.Add(measurement.Enabled, UpdatePlotSettingsViewModelProperties);
            }

            return attributeActionList;
        }

        private void UnregisterAttributeNotificationListsForChannels(IEnumerable<IChannel> channels)
        {
            foreach (var channel in channels)
            {
                // The cast and indexer throw if the channel was never registered here.
                _instrumentViewModel.RemoveAttributeActionList(_attributeActionListsForChannel[(Channel)channel]);
                _attributeActionListsForChannel.Remove((Channel)channel);
            }
        }

        private void UpdatePlotSettingsViewModelProperties()
        {
            // Order matters: the measurement map is refilled first, then UpdateEnabledPlotItems
            // reads it, and sorting runs last on the final list.
            UpdateActivePlotVisibilityItems();
            UpdateEnabledPlotItems();
            CompositePlotItemSortingUtility.ReorderPlotVisibilityItemsSource(PlotVisibilityItemsSource, _compositeChartViewModel);
        }

        private void OnMeasurementIsPlotVisibleChanged()
        {
            UpdateEnabledPlotItems();
            CompositePlotItemSortingUtility.ReorderPlotVisibilityItemsSource(PlotVisibilityItemsSource, _compositeChartViewModel);
        }

        private void UpdateActivePlotVisibilityItems()
        {
            // Both collections are cleared so measurements that are no longer active drop out.
            PlotVisibilityItemsSource.Clear();
            _plotVisibilityItemForMeasurement.Clear();

            foreach (var channel in _instrumentViewModel.InstrumentMemento.Channels.OfType<SourceAndSampleChannel>())
            {
                foreach (var measurementConfiguration in channel.ActiveMeasurements)
                {
                    // Taking the item from the composite chart's view model means the list and the
                    // chart share the same PlotVisibilityItem instance.
                    var chartingMeasurementViewModel = _compositeChartViewModel.GetChartingMeasurementViewModelForMeasurementConfiguration(channel, measurementConfiguration);

                    PlotVisibilityItemsSource.Add(chartingMeasurementViewModel.PlotVisibilityItem);
                    _plotVisibilityItemForMeasurement[measurementConfiguration] = chartingMeasurementViewModel.PlotVisibilityItem;
                }
            }

            NotifyPropertyChanged(nameof(PlotVisibilityItemsSource));
        }

        private void UpdateEnabledPlotItems()
        {
            foreach (var plotItem in _plotVisibilityItemForMeasurement)
            {
                plotItem.Value.EnabledInPlotVisibilityList = _compositeChartViewModel.CanTogglePlotVisibilityForMeasurement(plotItem.Key);
            }

            // The warning depends on the EnabledInPlotVisibilityList flags just set, so it is
            // re-announced after them.
            NotifyPropertyChanged(nameof(ShowChartLimitReachedWarning));
        }
    }
}

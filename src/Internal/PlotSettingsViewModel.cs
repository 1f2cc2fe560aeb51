/*
 * Keeps one combined list of plot visibility items, with a voltage and a current entry for each
 * source-and-sample channel and each waveform preview channel. Voltage and amperage subsets of
 * that list are exposed for binding. The constructor registers the view model as a
 * channel-collection observer. Any add, remove or update of channels rebuilds the whole list from
 * the instrument memento and raises change notifications for the derived properties. Finalizing
 * stops the channel callbacks.
 */
using NationalInstruments.InstrumentFramework.Controls;
using NationalInstruments.InstrumentFramework.Vps.Resources;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal sealed class PlotSettingsViewModel : BaseViewModel, IChannelCollectionObserver, IFinalizeViewModelObserver
    {
        /// <summary>
        /// Every item is tagged with one of these group IDs, and the voltage and amperage views
        /// filter on them.
        /// </summary>
        private const string VoltagePlotGroupID = "Voltage";
        private const string AmperagePlotGroupID = "Amperage";

        private readonly InstrumentViewModel instrumentViewModel;

        /// <summary>
        /// This list instance is never replaced, only cleared and refilled on each rebuild.
        /// </summary>
        public IList<PlotVisibilityItem> CombinedPlotVisibilityItemsSource { get; } = new List<PlotVisibilityItem>();

        public PlotSettingsViewModel(InstrumentViewModel instrumentViewModel)
        {
            this.instrumentViewModel = instrumentViewModel;
            instrumentViewModel.AddFinalizeObserver(this);
            instrumentViewModel.Instrument.AddChannelCollectionObserver(this);
        }

        /// <summary>
        /// Each read filters the combined list into a new list, so callers get a snapshot in
        /// combined-list order.
        /// </summary>
        public IList<PlotVisibilityItem> VoltagePlotVisibilityItemsSource =>
            CombinedPlotVisibilityItemsSource.Where(source => source.PlotVisibilityGroupID == VoltagePlotGroupID).ToList();

        public IList<PlotVisibilityItem> AmperagePlotVisibilityItemsSource =>
            CombinedPlotVisibilityItemsSource.Where(source => source.PlotVisibilityGroupID == AmperagePlotGroupID).ToList();

        /// <summary>
        /// Yields one plot view model per voltage item, in the same order.
        /// </summary>
        public IEnumerable<IPlotViewModel> VoltagePlotViewModels =>
            VoltagePlotVisibilityItemsSource.Select(o => o.PlotViewModel);

        public IEnumerable<IPlotViewModel> AmperagePlotViewModels =>
            AmperagePlotVisibilityItemsSource.Select(o => o.PlotViewModel);


        /// <summary>
        /// All three observer callbacks ignore their arguments and rebuild everything from the
        /// memento.
        /// </summary>
        public void OnAddChannels(IChannelCollection channelCollection, IEnumerable<IChannel> channels)
        {
            UpdateViewModelProperties();
        }

        public void OnRemoveChannels(IChannelCollection channelCollection, IEnumerable<IChannel> channels)
        {
            UpdateViewModelProperties();
        }

        public void UpdateChannels(IChannelCollection channelCollection, IEnumerable<IChannel> channels)
        {
            UpdateViewModelProperties();
        }

        /// <summary>
        /// Removes only the channel-collection registration made in the constructor.
        /// </summary>
        public void FinalizeViewModel()
        {
            instrumentViewModel.Instrument.RemoveChannelCollectionObserver(this);
        }

        private void UpdateViewModelProperties()
        {
            // Existing items have their attribute action lists unregistered before the list is
            // cleared, so discarded items are released first.
            foreach (var existingCombinedItem in CombinedPlotVisibilityItemsSource)
            {
                existingCombinedItem.UnregisterAttributeActionLists();
            }

            CombinedPlotVisibilityItemsSource.Clear();

            // fill with new values
            foreach (var channel in instrumentViewModel.InstrumentMemento.Channels.OfType<SourceAndSampleChannel>())
            {
                // For each channel the voltage item is added before the amperage item, and
                // source-and-sample channels come before waveform preview channels.
                var voltageItem = CreatePlotVisibilityItem(channel, channel.VoltagePlotVisible, VoltagePlotGroupID, Strings.VoltageAxisLabel, Converters.PlotType.SAS);
                CombinedPlotVisibilityItemsSource.Add(voltageItem);

                var amperageItem = CreatePlotVisibilityItem(channel, channel.AmperagePlotVisible, AmperagePlotGroupID, Strings.CurrentAxisLabel, Converters.PlotType.SAS);
                CombinedPlotVisibilityItemsSource.Add(amperageItem);
            }

            // Preview channels reuse the same groups but are marked with the WaveformPreview plot
            // type.
            foreach (var waveformPreviewChannel in instrumentViewModel.InstrumentMemento.WaveformPreviewChannels)
            {
                var voltageItem = CreatePlotVisibilityItem(waveformPreviewChannel, waveformPreviewChannel.VoltagePlotVisible, VoltagePlotGroupID, Strings.VoltageAxisLabel, Converters.PlotType.WaveformPreview);
                CombinedPlotVisibilityItemsSource.Add(voltageItem);

                var amperageItem = CreatePlotVisibilityItem(waveformPreviewChannel, waveformPreviewChannel.AmperagePlotVisible, AmperagePlotGroupID, Strings.CurrentAxisLabel, Converters.PlotType.WaveformPreview);
                CombinedPlotVisibilityItemsSource.Add(amperageItem);
            }

            // All four derived properties are recomputed from the combined list on read, so each
            // one is notified after a rebuild.
            NotifyPropertyChanged(nameof(VoltagePlotViewModels));
            NotifyPropertyChanged(nameof(AmperagePlotViewModels));
            NotifyPropertyChanged(nameof(VoltagePlotVisibilityItemsSource));
            NotifyPropertyChanged(nameof(AmperagePlotVisibilityItemsSource));
        }

        /// <summary>
        /// The alias is passed as a delegate, so the item reads the channel's current alias each
        /// time rather than its value at creation.
        /// </summary>
        private PlotVisibilityItem CreatePlotVisibilityItem(BaseChannel channel,
                                                            IBooleanAttribute plotVisible,
                                                            string groupId,
                                                            string groupLabel,
                                                            Converters.PlotType plotType)
        {
            return new PlotVisibilityItem(
                channel,
                plotVisible,
                instrumentViewModel,
                groupId,
                groupLabel,
                () => channel.Alias.CurrentValue,
                plotType);
        }
    }
}

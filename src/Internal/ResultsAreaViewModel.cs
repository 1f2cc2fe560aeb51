/*
 * Keeps a statistics view model for each source-and-sample channel and exposes the statistics of
 * the channels currently shown in the results area. It observes the instrument's channel
 * collection: added or updated channels get a ChannelStatisticsViewModel, removed ones have theirs
 * unregistered and dropped, and each change raises DisplayedStatistics so the UI refreshes.
 * Resetting pushes a statistics reset to the source-and-sample channels through a synchronous
 * hardware update.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using NationalInstruments.InstrumentFramework.Vps.Resources;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal sealed class ResultsAreaViewModel : BaseViewModel, IChannelCollectionObserver, IFinalizeViewModelObserver
    {
        private readonly IInstrumentViewModel _instrumentViewModel;
        /// <summary>
        /// Keyed by channel; entries exist only for source-and-sample channels, and other channel
        /// types are filtered out wherever channels arrive.
        /// </summary>
        private readonly IDictionary<SourceAndSampleChannel, ChannelStatisticsViewModel> _statisticsViewModelsForChannels = new Dictionary<SourceAndSampleChannel, ChannelStatisticsViewModel>();

        public ResultsAreaViewModel(IInstrumentViewModel instrumentViewModel)
        {
            Verifier.VerifyArgumentIsNotNull(instrumentViewModel, "instrumentViewModel");
            _instrumentViewModel = instrumentViewModel;

            _instrumentViewModel.AddFinalizeObserver(this);
            _instrumentViewModel.Instrument.AddChannelCollectionObserver(this);
        }

        public ICommand ResetStatisticsCommand
        {
            get
            {
                return new RelayCommand(param => ResetStatistics());
            }
        }

        /// <summary>
        /// Builds a fresh read-only list on each read, in dictionary order, from the active
        /// statistics of channels that are both enabled and match the user filter. A disabled
        /// channel keeps its view model but contributes nothing.
        /// </summary>
        public IEnumerable<StatisticsViewModel> DisplayedStatistics
        {
            get
            {
                List<StatisticsViewModel> displayedStatistics = new List<StatisticsViewModel>();
                foreach (KeyValuePair<SourceAndSampleChannel, ChannelStatisticsViewModel> channelToStatisticsViewModelPair in _statisticsViewModelsForChannels)
                {
                    SourceAndSampleChannel channel = channelToStatisticsViewModelPair.Key;
                    ChannelStatisticsViewModel channelStatisticsViewModel = channelToStatisticsViewModelPair.Value;
                    if (channel.Enabled.CurrentValue && channel.MatchesUserFilter)
                    {
                        displayedStatistics.AddRange(channelStatisticsViewModel.ActiveStatisticsViewModels);
                    }
                }
                return displayedStatistics.AsReadOnly();
            }
        }

        public void OnAddChannels(IChannelCollection channelCollection, IEnumerable<IChannel> channels)
        {
            UpdateViewModels(channels);
        }

        public void OnRemoveChannels(IChannelCollection channelCollection, IEnumerable<IChannel> channels)
        {
            foreach (SourceAndSampleChannel channel in channels.OfType<SourceAndSampleChannel>())
            {
                // Channels without an entry are skipped. The statistics view model is unregistered
                // before its entry is removed.
                if (_statisticsViewModelsForChannels.ContainsKey(channel))
                {
                    _statisticsViewModelsForChannels[channel].UnregisterAll();
                    _statisticsViewModelsForChannels.Remove(channel);
                }
            }
            NotifyDisplayedStatisticsChanged();
        }

        public void UpdateChannels(IChannelCollection channelCollection, IEnumerable<IChannel> channels)
        {
            UpdateViewModels(channels);
        }

        public void FinalizeViewModel()
        {
            // Stops the add, remove and update channel callbacks into this view model.
            _instrumentViewModel.Instrument.RemoveChannelCollectionObserver(this);
        }

        /// <summary>
        /// Notify the property change on DisplayedStatistics attribute to let UI know that it should be refreshed.
        /// </summary>
        public void NotifyDisplayedStatisticsChanged()
        {
            NotifyPropertyChanged(nameof(DisplayedStatistics));
        }

        private void UpdateViewModels(IEnumerable<IChannel> channels)
        {
            // The Where filter is evaluated lazily during the loop, so a channel listed twice is
            // created once, because ContainsKey is true by its second occurrence. Channels that
            // already have an entry keep their view models, so for them only the notification
            // below has an effect.
            foreach (SourceAndSampleChannel channel in channels.OfType<SourceAndSampleChannel>().Where(channel => !_statisticsViewModelsForChannels.ContainsKey(channel)))
            {
                // Each statistics view model receives NotifyDisplayedStatisticsChanged as a
                // callback for raising the results area's change notification.
                _statisticsViewModelsForChannels[channel] = new ChannelStatisticsViewModel(channel, _instrumentViewModel, NotifyDisplayedStatisticsChanged);
            }

            NotifyDisplayedStatisticsChanged();
        }

        private void ResetStatistics()
        {
            UpdateAction updateAction = new UpdateAction(() =>
            {
                // Iterates the memento's channels rather than the dictionary, so disabled and
                // filtered-out source-and-sample channels are reset too.
                foreach (SourceAndSampleChannel channel in _instrumentViewModel.Instrument.Memento.Channels.OfType<SourceAndSampleChannel>())
                {
                    channel.ResetStatistics();
                }
            }, UpdateBehavior.Synchronous);
            _instrumentViewModel.Instrument.UpdateHardwareWithAction(updateAction);
        }
    }
}

/*
 * Keeps one channel view model per source-and-sample channel and builds the settings panel and
 * tier-two lists from them. The constructor subscribes to channel collection changes, and the add,
 * update and remove callbacks keep the channel-to-view-model dictionary in step with the
 * instrument. The panel and tier-two methods look up each qualifying channel in that dictionary,
 * so a channel must already have an entry. FinalizeViewModel stops the channel subscription and
 * then runs a hook that subclasses can override.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.InstrumentFramework.Constants;
using NationalInstruments.InstrumentFramework.Controls;
using NationalInstruments.InstrumentFramework.Resources;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal abstract class SourceAndSampleViewModel : BaseSmuModeViewModel, IChannelCollectionObserver, IFinalizeViewModelObserver
    {
        /// <summary>
        /// The dictionary indexer throws for a channel that has no entry, and Add throws if the
        /// channel already has one.
        /// </summary>
        protected readonly IDictionary<SourceAndSampleChannel, SourceAndSampleChannelViewModel> ChannelViewModels
            = new Dictionary<SourceAndSampleChannel, SourceAndSampleChannelViewModel>();

        protected SourceAndSampleViewModel(InstrumentViewModel instrumentViewModel)
        {
            // Assigned before registering because the observer callbacks read InstrumentViewModel
            // as soon as channels arrive.
            InstrumentViewModel = instrumentViewModel;
            InstrumentViewModel.AddFinalizeObserver(this);
            InstrumentViewModel.Instrument.AddChannelCollectionObserver(this);
        }

        public override string NonScrollableSectionHeaderTitle
        {
            get
            {
                // When a valid pin map file is loaded, the section is titled by pins instead of
                // channels.
                return InstrumentViewModel.PinMapService.FileIsValid ? Strings.Pins : Vps.Resources.Strings.Channels;
            }
        }

        public override string TierTwoTitle
        {
            get { return InstrumentPanelsTierTwo.TierTwoWindowTitleForChannels; }
        }

        protected InstrumentViewModel InstrumentViewModel { get; }

        public override void AddSettingsPanelViewModelAttributes(ISettingsPanelViewModelAttributeBuilder builder)
        {
            var qual_chans = InstrumentViewModel.InstrumentMemento.GetQualifyingChannelsForActiveSmuMode();

            // Hiding idle channels also affects where device headings and separators fall below,
            // since those depend on neighbouring channels in this filtered sequence.
            if (!InstrumentViewModel.InstrumentMemento.ChannelsViewOptions.ShowIdleChannels.CurrentValue)
            {
                qual_chans = qual_chans.Where(x => x.OperatingMode.CurrentValue != OperatingMode.Idle);
            }

            // With no channels to show, the method returns before touching any attributes.
            if (!qual_chans.Any())
            {
                // do not updated UiEnableCondition as it might cause crash if attribute is not already created
                return;
            }

            var isBlockHeaderAddedOnce = false;
            // The loop counts the sequence and calls ElementAt by index, so qual_chans is
            // enumerated again on each pass.
            for (var index = 0; index < qual_chans.Count(); index++)
            {
                var channel = qual_chans.ElementAt(index);
                // A device heading is added at the first channel and wherever the device name
                // changes from the previous channel. For devices A, A, B, headings go before index
                // 0 and index 2.
                if (index == 0 || channel.Source.CurrentValue.GetDeviceNameFromChannelSource() != qual_chans.ElementAt(index - 1).Source.CurrentValue.GetDeviceNameFromChannelSource())
                {
                    var specialBadgeText = channel.DeviceCapabilities.SpecialDeviceBadgeText(channel.SourceIdInfo);
                    // The negated flag is true only for the first heading added in this call.
                    InstrumentViewModel.AddDeviceHeadingToSettingsPanel(builder, channel, !isBlockHeaderAddedOnce, specialBadgeText);
                    isBlockHeaderAddedOnce = true;
                }

                // Example with devices A, A, B: index 0 gets true because the next channel is also
                // on A, index 1 gets false because the next is on B, and index 2 gets false
                // because it is last.
                var isDeviceChannelHeaderNeeded = false;

                // If any device follows the current device
                if (index + 1 != qual_chans.Count())
                {
                    var nextChannel = qual_chans.ElementAt(index + 1);
                    // if the current device is the same as the next device
                    if (channel.Source.CurrentValue.GetDeviceNameFromChannelSource() == nextChannel.Source.CurrentValue.GetDeviceNameFromChannelSource())
                    {
                        isDeviceChannelHeaderNeeded = true;
                    }
                }

                AddSettingsPanelViewModelAttributesForChannel(channel, builder, isDeviceChannelHeaderNeeded);
            }
        }

        public override void AddTierTwoListItemsForChannels(List<IInstrumentPanelsTierTwoListItem> tierTwoListItemsForChannels)
        {
            // When the pin map is valid, the pin-aware filter narrows the qualifying channels.
            var qualifyingChannels = GetQualifyingChannelsForTierTwo();
            foreach (SourceAndSampleChannel channel in qualifyingChannels)
            {
                tierTwoListItemsForChannels.Add(ChannelViewModels[channel].CreateTierTwoListItem(channel.Alias.CurrentValue));
            }
        }

        public override IEnumerable<InstrumentPanelsAuxiliaryTierTwoCommandSource> CollectChannelCommandSources()
        {
            var qualifyingChannels = GetQualifyingChannelsForTierTwo();
            var channelCommandSources = new List<InstrumentPanelsAuxiliaryTierTwoCommandSource>();
            foreach (SourceAndSampleChannel channel in qualifyingChannels)
            {
                channelCommandSources.AddRange(ChannelViewModels[channel].CollectChannelCommandSources());
            }

            return channelCommandSources;
        }

        public override void AddTierTwoHostInformationForChannels(IDictionary<string, InstrumentPanelsTierTwoHostInformation> tierTwoInformationDictionary)
        {
            var qualifyingChannels = GetQualifyingChannelsForTierTwo();
            foreach (SourceAndSampleChannel channel in qualifyingChannels)
            {
                ChannelViewModels[channel].AddTierTwoHostInformations(tierTwoInformationDictionary);
            }
        }

        public override void LogSmuModeUsageCount()
        {
        }

        // IChannels Collection Observer methods must be overridden if they need additional logic
        public virtual void OnAddChannels(IChannelCollection channelCollection, IEnumerable<IChannel> channels)
        {
            var newChannels = channels.OfType<SourceAndSampleChannel>();
            // The graph is cleared only if at least one source-and-sample channel is being added.
            if (newChannels.Any())
            {
                ClearGraph();
            }

            foreach (var channel in newChannels)
            {
                // Adding a channel that already has a view model throws.
                ChannelViewModels.Add(channel, new SourceAndSampleChannelViewModel(channel, InstrumentViewModel));
            }
        }

        public virtual void OnRemoveChannels(IChannelCollection channelCollection, IEnumerable<IChannel> channels)
        {
            var channelsRemoved = channels.OfType<SourceAndSampleChannel>();
            if (channelsRemoved.Any())
            {
                // The graph is cleared only if at least one source-and-sample channel is being
                // removed.
                ClearGraph();
            }

            foreach (var channel in channelsRemoved)
            {
                // The view model stops its attribute notifications before it leaves the
                // dictionary, so a removed channel no longer reaches it.
                ChannelViewModels[channel].UnregisterAttributeNotificationLists();
                ChannelViewModels.Remove(channel);
            }
        }

        // IChannels Collection Observer methods must be overridden if they need additional logic
        public virtual void UpdateChannels(IChannelCollection channelCollection, IEnumerable<IChannel> channels)
        {
            // Only channels without an entry are added here; existing view models are kept and
            // none are removed.
            foreach (var channel in channels.OfType<SourceAndSampleChannel>())
            {
                if (!ChannelViewModels.ContainsKey(channel))
                {
                    ChannelViewModels.Add(channel, new SourceAndSampleChannelViewModel(channel, InstrumentViewModel));
                }
            }
        }

        // IFinalizeViewModelObserver members
        public void FinalizeViewModel()
        {
            // Stops further add and remove callbacks before the subclass cleanup runs.
            InstrumentViewModel.Instrument.RemoveChannelCollectionObserver(this);
            FinalizeSourceAndSampleViewModel();
        }

        /// <summary>
        /// Empty by default; subclasses put their own cleanup here.
        /// </summary>
        protected virtual void FinalizeSourceAndSampleViewModel()
        {
        }

        private IEnumerable<IChannel> GetQualifyingChannelsForTierTwo()
        {
            var qualifyingChannels = InstrumentViewModel.InstrumentMemento.GetQualifyingChannelsForActiveSmuMode();
            return InstrumentViewModel.PinMapService.FileIsValid ?
                InstrumentViewModel.GetFilteredChannelsForTierTwoForPinAware(qualifyingChannels) : qualifyingChannels;
        }

        public void AddSettingsPanelViewModelAttributesForChannel(SourceAndSampleChannel channel, ISettingsPanelViewModelAttributeBuilder builder, bool showBlockSeparator)
        {
            // Passes the separator flag on to the channel's own view model, which adds that
            // channel's attributes.
            ChannelViewModels[channel].AddSettingsPanelViewModelAttributes(builder, showBlockSeparator);
        }
    }
}

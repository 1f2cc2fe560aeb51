/*
 * Backs the view options popup: it wraps the three stored display settings as view-model
 * attributes and computes whether the power calculation check box should appear. Because that
 * answer depends on each channel's operating mode, it observes the instrument's channel collection
 * and, for each source-and-sample channel added or updated, registers an action list that raises
 * property-changed for ShowPowerCalculationCheckBox when the mode changes. Those lists are kept
 * per channel so removal can unregister exactly the one that was added. FinalizeViewModel stops
 * observing the channel collection.
 */
using System.Collections.Generic;
using System.Linq;
using static NationalInstruments.PropertyName;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Represents the view model for the ChannelsViewOptionsView.
    /// </summary>
    internal sealed class ChannelsViewOptionsViewModel : BaseViewModel, IChannelCollectionObserver, IFinalizeViewModelObserver
    {
        private readonly InstrumentViewModel _instrumentViewModel;
        /// <summary>
        /// Maps each registered channel to its action list; entries are added on channel add or
        /// update and removed on channel removal.
        /// </summary>
        private readonly Dictionary<Channel, IViewModelAttributeActionList> _attributeActionListsForChannel = new Dictionary<Channel, IViewModelAttributeActionList>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ChannelsViewOptionsViewModel"/> class.
        /// </summary>
        /// <param name="instrumentViewModel">The view model of instrument.</param>
        /// <param name="channelsViewOptions">The channels view options.</param>
        public ChannelsViewOptionsViewModel(IInstrumentViewModel instrumentViewModel, ChannelsViewOptions channelsViewOptions)
        {
            _instrumentViewModel = (InstrumentViewModel)instrumentViewModel;
            // Each view-model attribute wraps the corresponding stored setting, bound to this
            // instrument.
            IsCompactView = channelsViewOptions.IsCompactView.CreateBooleanViewModelAttribute(instrumentViewModel.Instrument);
            ShowIdleChannels = channelsViewOptions.ShowIdleChannels.CreateBooleanViewModelAttribute(instrumentViewModel.Instrument);
            ShowPowerCalculation = channelsViewOptions.ShowPowerCalculation.CreateBooleanViewModelAttribute(instrumentViewModel.Instrument);
            RegisterAttributeActionLists(instrumentViewModel);
            // Observing the collection lets later channel additions, updates and removals reach
            // the handlers below; FinalizeViewModel removes this observer.
            _instrumentViewModel.Instrument.AddChannelCollectionObserver(this);
            _instrumentViewModel.AddFinalizeObserver(this);
        }

        #region Properties

        /// <summary>
        /// Gets the instance of boolean attribute for compact view display.
        /// </summary>
        public IBooleanViewModelAttribute IsCompactView { get; }

        /// <summary>
        /// Gets the instance of boolean attribute for displaying idle channels.
        /// </summary>
        public IBooleanViewModelAttribute ShowIdleChannels { get; }

        /// <summary>
        /// Gets the instance of boolean attribute for displaying the power calculation
        /// button in the statistics controls.
        /// </summary>
        public IBooleanViewModelAttribute ShowPowerCalculation { get; }

        /// <summary>
        /// Gets a value indicating whether it shows Power calculation Check Box.
        /// </summary>
        public bool ShowPowerCalculationCheckBox
        {
            get
            {
                // Sweep mode always shows the check box.
                var showCheckBox = true;

                if (!_instrumentViewModel.InstrumentMemento.SmuMode.CurrentValue.IsSweepMode())
                {
                    // Outside sweep mode the box shows only if some enabled channel is not in LCR
                    // mode. Example: two enabled channels, both in LCR mode, give false; with no
                    // enabled channels Any also returns false.
                    showCheckBox = _instrumentViewModel.InstrumentMemento.EnabledChannels.Any(ch => !ch.OperatingMode.CurrentValue.IsLcrMode());
                }

                return showCheckBox;
            }
        }

        #endregion properties

        #region Private methods

        private void RegisterAttributeActionLists(IInstrumentViewModel instrumentViewModel)
        {
            // Each attribute supplies a sequence of action lists, and every list in it is added to
            // the instrument view model.
            foreach (var attributeActionList in IsCompactView.CreateViewModelAttributeActionLists())
            {
                instrumentViewModel
                    .AddAttributeActionList(attributeActionList);
            }

            foreach (var attributeActionList in ShowIdleChannels.CreateViewModelAttributeActionLists())
            {
                instrumentViewModel
                    .AddAttributeActionList(attributeActionList);
            }

            foreach (var attributeActionList in ShowPowerCalculation.CreateViewModelAttributeActionLists())
            {
                instrumentViewModel
                    .AddAttributeActionList(attributeActionList);
            }
        }

        #endregion

        #region IFinalizeViewModelObserver implementation

        /// <inheritdoc />
        public void FinalizeViewModel()
        {
            _instrumentViewModel.Instrument.RemoveChannelCollectionObserver(this);
        }

        #endregion

        #region IChannelCollectionObserver implementation

        /// <inheritdoc />
        public void OnAddChannels(IChannelCollection channelCollection, IEnumerable<IChannel> channels)
        {
            // Only source-and-sample channels get a list; other channel types are filtered out.
            RegisterAttributeNotificationListsForChannels(channels.OfType<SourceAndSampleChannel>());
        }

        /// <inheritdoc />
        public void OnRemoveChannels(IChannelCollection channelCollection, IEnumerable<IChannel> channels)
        {
            UnregisterAttributeNotificationListsForChannels(channels.OfType<SourceAndSampleChannel>());
        }

        /// <inheritdoc />
        public void UpdateChannels(IChannelCollection channelCollection, IEnumerable<IChannel> channels)
        {
            // Updates register the same way as additions.
            RegisterAttributeNotificationListsForChannels(channels.OfType<SourceAndSampleChannel>());
        }

        private void RegisterAttributeNotificationListsForChannels(IEnumerable<SourceAndSampleChannel> channels)
        {
            foreach (var channel in channels)
            {
                var attributeActionList = CollectAttributeNotificationListForChannel(channel);
                // Dictionary.Add requires that the channel has no list yet; a second registration
                // for the same channel throws.
                _attributeActionListsForChannel.Add(channel, attributeActionList);
                _instrumentViewModel.AddAttributeActionList(attributeActionList);
            }
        }

        private IViewModelAttributeActionList CollectAttributeNotificationListForChannel(SourceAndSampleChannel channel)
        {
            var attributeActionList = AttributeActionListFactory.CreateViewModelAttributeActionList(NotifyPropertyChanged);
            // A change in this channel's operating mode raises property-changed for
            // ShowPowerCalculationCheckBox so bindings re-read it.
            attributeActionList.AddMany(channel.OperatingMode, PropertyName.Of(() => ShowPowerCalculationCheckBox));
            return attributeActionList;
        }

        private void UnregisterAttributeNotificationListsForChannels(IEnumerable<IChannel> channels)
        {
            foreach (Channel channel in channels)
            {
                // The indexer requires the channel to have been registered, otherwise it throws
                // KeyNotFoundException; the list is removed from the instrument view model before
                // the map entry is dropped.
                _instrumentViewModel.RemoveAttributeActionList(_attributeActionListsForChannel[channel]);
                _attributeActionListsForChannel.Remove(channel);
            }
        }

        #endregion
    }
}

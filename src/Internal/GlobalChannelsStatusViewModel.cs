/*
 * Backs a status view that sums up all of an instrument's channels: whether any channel is in
 * compliance, with a tooltip naming them, whether any readback is obsolete, and the output
 * generation status icon and help identifier. It follows attribute changes through action lists
 * registered with the instrument view model, one for instrument-level attributes and one per
 * channel, and each list turns an attribute change into property-change notifications. Per-channel
 * lists are created when the channel collection reports added or updated channels, and they are
 * dropped when channels are removed. The SMU mode decides which channels count, so mode and
 * operating-mode changes re-raise every aggregate property.
 */
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Windows.Shapes;
using Binding = System.Windows.Data.Binding;
using Resx = NationalInstruments.InstrumentFramework.Vps.Resources.Strings;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal sealed class GlobalChannelsStatusViewModel : BaseViewModel, IChannelCollectionObserver, IFinalizeViewModelObserver
    {
        private readonly InstrumentViewModel _instrumentViewModel;
        private readonly IEnumAttribute<OutputGenerationStatus> _outputGenerationStatus;
        /// <summary>
        /// Maps each channel to the action list registered for it, so that list can be removed from
        /// the instrument view model when the channel goes away.
        /// </summary>
        private readonly IDictionary<IChannel, IViewModelAttributeActionList> _viewModelAttributeActionListForChannel
            = new Dictionary<IChannel, IViewModelAttributeActionList>();

        /// <summary>
        /// Style resource key for each output status; the indexer throws for a status that is not
        /// one of these four entries.
        /// </summary>
        private static readonly IReadOnlyDictionary<OutputGenerationStatus, string> _resourceKeyForOutputGenerationStatus =
            new Dictionary<OutputGenerationStatus, string>
            {
                { OutputGenerationStatus.Generating, "GeneratingIconStyle" },
                { OutputGenerationStatus.NotGenerating, "TriggerStoppedIconStyle" },
                { OutputGenerationStatus.WaitingForTrigger, "TriggerWaitingIconStyle" },
                { OutputGenerationStatus.Unknown, "UnknownGenerationStatusIconStyle" },
            };

        private static readonly IReadOnlyDictionary<OutputGenerationStatus, string> _helpIdentifierForOutputGenerationStatus =
            new Dictionary<OutputGenerationStatus, string>
            {
                { OutputGenerationStatus.Generating, "Vps.GeneratingOutputStatus" },
                { OutputGenerationStatus.NotGenerating, "Vps.NotGeneratingOutputStatus" },
                { OutputGenerationStatus.WaitingForTrigger, "Vps.WaitingForTriggerOutputStatus" },
                { OutputGenerationStatus.Unknown, "Vps.UnknownOutputStatus" },
            };

        /// <summary>
        /// Created on the first read of OutputGenerationStatusIndicator and reused on every later
        /// read.
        /// </summary>
        private FrameworkElement _outputGenerationStatusIndicator;

        public GlobalChannelsStatusViewModel(InstrumentViewModel instrumentViewModel)
        {
            _instrumentViewModel = instrumentViewModel;
            _outputGenerationStatus = instrumentViewModel.InstrumentMemento.OutputGenerationStatus;

            _instrumentViewModel.AddFinalizeObserver(this);
            _instrumentViewModel.Instrument.AddChannelCollectionObserver(this);
            RegisterAttributeActionLists(instrumentViewModel);
        }

        #region Compliance interface

        /// <summary>
        /// Any() stops at the first matching channel, so the query from GetChannelsInCompliance is
        /// evaluated only as far as needed.
        /// </summary>
        public bool IsAnyChannelInCompliance => GetChannelsInCompliance().Any();

        /// <summary>
        /// Picks the candidate channels by SMU mode. Source-and-sample and waveform modes check the
        /// enabled channels that pass the user filter, single-channel sweep checks only Inner sweep
        /// channels, and two-channel sweep checks every sweep channel whose type is not None; any
        /// other mode yields nothing. The result is a deferred query that is evaluated again on
        /// each enumeration.
        /// </summary>
        private IEnumerable<Channel> GetChannelsInCompliance()
        {
            var memento = _instrumentViewModel.InstrumentMemento;
            switch (_instrumentViewModel.InstrumentMemento.SmuMode.CurrentValue)
            {
                case SmuMode.SourceAndSample:
                case SmuMode.WaveformAcquisition:
                    return memento.EnabledChannels.Where(ch => ch.MatchesUserFilter && ch.InCompliance.CurrentValue);
                case SmuMode.SingleChannelSweep:
                    return memento.Channels.OfType<SweepChannel>()
                        .Where(ch => ch.SweepChannelType.CurrentValue == SweepChannelType.Inner && ch.InCompliance.CurrentValue);
                case SmuMode.TwoChannelSweep:
                    return memento.Channels.OfType<SweepChannel>()
                        .Where(ch => ch.SweepChannelType.CurrentValue != SweepChannelType.None && ch.InCompliance.CurrentValue);
                default:
                    return Enumerable.Empty<Channel>();
            }
        }

        public string ComplianceToolTip
        {
            get
            {
                // Materialized once, so the empty check, the count and the formatting below all
                // see the same set of channels.
                var channelsInCompliance = GetChannelsInCompliance().ToList();
                if (!channelsInCompliance.Any())
                {
                    return string.Empty;
                }

                var inSweepMode = _instrumentViewModel.InstrumentMemento.SmuMode.CurrentValue.IsSweepMode();
                // Exactly one channel produces a single sentence naming it; two or more produce a
                // header followed by grouped name lists.
                return channelsInCompliance.Count == 1 ? GetComplianceToolTipForSingleChannel(channelsInCompliance.First(), inSweepMode) : GetComplianceToolTipForMultipleChannels(channelsInCompliance, inSweepMode);
            }
        }

        /// <summary>
        /// The combined AC-and-DC case is tested first, so a channel in both gets the combined
        /// message rather than either single one, and a channel in neither gets the general
        /// message. Each branch has a sweep variant, and in that variant the channel is named by
        /// its source.
        /// </summary>
        private static string GetComplianceToolTipForSingleChannel(Channel channel, bool inSweepMode)
        {
            var inAcCompliance = channel.InAcCompliance.CurrentValue;
            var inDcCompliance = channel.InDcCompliance.CurrentValue;

            string toolTipResource;
            if (inAcCompliance && inDcCompliance)
            {
                toolTipResource = inSweepMode ? Resx.InAcDcComplianceDuringSweepToolTip : Resx.InAcDcComplianceToolTip;
            }
            else if (inAcCompliance)
            {
                toolTipResource = inSweepMode ? Resx.InAcComplianceDuringSweepToolTip : Resx.InAcComplianceToolTip;
            }
            else if (inDcCompliance)
            {
                toolTipResource = inSweepMode ? Resx.InDcComplianceDuringSweepToolTip : Resx.InDcComplianceToolTip;
            }
            else
            {
                toolTipResource = inSweepMode ? Resx.InComplianceDuringSweepToolTip : Resx.InComplianceToolTip;
            }

            return string.Format(CultureInfo.CurrentCulture, toolTipResource, GetChannelNameForToolTip(channel, inSweepMode));
        }

        /// <summary>
        /// Builds the sections in the order general, AC, DC, with each name on its own line and a
        /// blank line between sections. A channel in both AC and DC compliance appears in both of
        /// those sections, and the general section holds only channels in neither. Example: A (AC),
        /// B (AC and DC) and C (neither) give the header, then C, then AC with A and B, then DC
        /// with B.
        /// </summary>
        private static string GetComplianceToolTipForMultipleChannels(IEnumerable<Channel> channelsInCompliance, bool inSweepMode)
        {

            var builder = new StringBuilder(inSweepMode ? Resx.InComplianceDuringSweepToolTipHeader : Resx.InComplianceToolTipHeader);
            var generalComplianceChannels = channelsInCompliance.Where(ch => !ch.InAcCompliance.CurrentValue && !ch.InDcCompliance.CurrentValue).ToList();
            if (generalComplianceChannels.Any())
            {
                builder.AppendLine();
                AppendChannels(builder, generalComplianceChannels, inSweepMode);
            }

            var acComplianceChannels = channelsInCompliance.Where(ch => ch.InAcCompliance.CurrentValue).ToList();
            if (acComplianceChannels.Any())
            {
                builder.AppendLine();
                builder.AppendLine();
                builder.Append(Resx.AC);
                AppendChannels(builder, acComplianceChannels, inSweepMode);
            }

            var dcComplianceChannels = channelsInCompliance.Where(ch => ch.InDcCompliance.CurrentValue).ToList();

            if (dcComplianceChannels.Any())
            {
                builder.AppendLine();
                builder.AppendLine();
                builder.Append(Resx.DC);
                AppendChannels(builder, dcComplianceChannels, inSweepMode);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Sweep mode names a channel by its Source value, and other modes use its Alias.
        /// </summary>
        private static string GetChannelNameForToolTip(Channel channel, bool inSweepMode) => inSweepMode ? channel.Source.CurrentValue : channel.Alias.CurrentValue;

        /// <summary>
        /// A line break goes before each name, so the text the caller appended earlier stays on its
        /// own line.
        /// </summary>
        private static void AppendChannels(StringBuilder builder, IEnumerable<Channel> channels, bool inSweepMode)
        {
            foreach (var channel in channels)
            {
                builder.AppendLine();
                builder.Append(GetChannelNameForToolTip(channel, inSweepMode));
            }
        }
        public bool IsAnyChannelReadbackValueObsolete
        {
            get
            {
                // Readback staleness is reported only in source-and-sample mode; every other mode
                // returns false.
                if (_instrumentViewModel.InstrumentMemento.SmuMode.CurrentValue != SmuMode.SourceAndSample)
                {
                    return false;
                }

                return _instrumentViewModel.InstrumentMemento.EnabledChannels.Where(ch => ch.MatchesUserFilter)
                                                 .Any(channel => channel.IsReadbackValueObsolete.CurrentValue);
            }
        }
        #endregion

        public FrameworkElement OutputGenerationStatusIndicator
            => _outputGenerationStatusIndicator ?? (_outputGenerationStatusIndicator = CreateOutputGenerationStatusIndicator());

        /// <summary>
        /// The indicator is a bare Control whose Style is bound to OutputGenerationStatusIconStyle
        /// on this view model, so raising that property's change notification swaps the icon
        /// without rebuilding the element.
        /// </summary>
        private FrameworkElement CreateOutputGenerationStatusIndicator()
        {
            var indicator = new Control
            {
                DataContext = this
            };

            indicator.SetBinding(FrameworkElement.StyleProperty, new Binding { Path = new PropertyPath("OutputGenerationStatusIconStyle") });

            return indicator;
        }
        
        public Style OutputGenerationStatusIconStyle
        {
            get
            {
                // Reads the current status on every call and looks up the matching style in
                // VpsResources.Instance.
                var resourceKey = _resourceKeyForOutputGenerationStatus[_outputGenerationStatus.CurrentValue];
                return (Style)VpsResources.Instance[resourceKey];
            }
        }

        public bool ShouldDisplayOutputGenerationStatus
        {
            get
            {
                var smuMode = _instrumentViewModel.InstrumentMemento.SmuMode.CurrentValue;
                // The indicator is shown only in the two modes where compliance is checked over
                // the enabled, filtered channels.
                return smuMode == SmuMode.SourceAndSample || smuMode == SmuMode.WaveformAcquisition;
            }
        }

        public string ActiveHelpIdentifierForOutputGenerationStatus => _helpIdentifierForOutputGenerationStatus[_instrumentViewModel.InstrumentMemento.OutputGenerationStatus.CurrentValue];
        
        /// <summary>
        /// Detaches from the channel collection, so add and remove callbacks no longer reach this
        /// view model.
        /// </summary>
        public void FinalizeViewModel()
        {
            _instrumentViewModel.Instrument.RemoveChannelCollectionObserver(this);
        }

        public void OnAddChannels(IChannelCollection channelCollection, IEnumerable<IChannel> channels)
        {
            RegisterAttributeNotificationListsForChannels(channels.OfType<Channel>());
        }
        /// <summary>
        /// Every removed channel must have been registered earlier, because the dictionary indexer
        /// throws for an unknown key. After removal the aggregate properties are raised again,
        /// since the set of counted channels has changed.
        /// </summary>
        public void OnRemoveChannels(IChannelCollection channelCollection, IEnumerable<IChannel> channels)
        {
            foreach (var chan in channels.OfType<Channel>())
            {
                _instrumentViewModel.RemoveAttributeActionList(_viewModelAttributeActionListForChannel[chan]);
                _viewModelAttributeActionListForChannel.Remove(chan);
            }

            RefreshGlobalChannelStatus();
        }

        public void UpdateChannels(IChannelCollection channelCollection, IEnumerable<IChannel> channels)
        {
            RegisterAttributeNotificationListsForChannels(channels.OfType<Channel>());
        }

        /// <summary>
        /// Channels of any other type are skipped. InCompliance feeds two properties, so it is
        /// added twice, once for each property.
        /// </summary>
        private void RegisterAttributeNotificationListsForChannels(IEnumerable<IChannel> channels)
        {
            foreach (var channel in channels.OfType<Channel>())
            {
                var channelAttributeActionList =
                    AttributeActionListFactory.CreateViewModelAttributeActionList(NotifyPropertyChanged);
                channelAttributeActionList.Add(channel.InCompliance, () => IsAnyChannelInCompliance);
                channelAttributeActionList.Add(channel.InCompliance, () => ComplianceToolTip);
                channelAttributeActionList.Add(channel.InAcCompliance, () => ComplianceToolTip);
                channelAttributeActionList.Add(channel.InDcCompliance, () => ComplianceToolTip);
                channelAttributeActionList.Add(channel.IsReadbackValueObsolete, () => IsAnyChannelReadbackValueObsolete);
                // An operating mode change raises all three aggregate properties again, not just
                // one.
                channelAttributeActionList.Add(channel.OperatingMode, RefreshGlobalChannelStatus);

                _viewModelAttributeActionListForChannel[channel] = channelAttributeActionList;
                _instrumentViewModel.AddAttributeActionList(channelAttributeActionList);
            }
        }
        
        /// <summary>
        /// Instrument-level list: a status change updates the icon style and the help identifier,
        /// and an SMU mode change updates indicator visibility and all aggregate channel
        /// properties.
        /// </summary>
        private void RegisterAttributeActionLists(IInstrumentViewModel instrumentViewModel)
        {
            var attributeActionList = AttributeActionListFactory.CreateViewModelAttributeActionList(NotifyPropertyChanged);
            attributeActionList.Add(_outputGenerationStatus, () => OutputGenerationStatusIconStyle);
            attributeActionList.Add(_outputGenerationStatus, () => ActiveHelpIdentifierForOutputGenerationStatus);
            // The constructor always passes an InstrumentViewModel, which is what keeps these
            // casts valid.
            attributeActionList.Add(((InstrumentViewModel)instrumentViewModel).InstrumentMemento.SmuMode, () => ShouldDisplayOutputGenerationStatus);
            attributeActionList.Add(((InstrumentViewModel)instrumentViewModel).InstrumentMemento.SmuMode, RefreshGlobalChannelStatus);
            instrumentViewModel.AddAttributeActionList(attributeActionList);
        }
        /// <summary>
        /// Raises change notifications for the three aggregates that depend on which channels are
        /// counted. It runs after channel removal, operating mode changes and SMU mode changes.
        /// </summary>
        private void RefreshGlobalChannelStatus()
        {
            NotifyPropertyChanged(nameof(IsAnyChannelInCompliance));
            NotifyPropertyChanged(nameof(ComplianceToolTip));
            NotifyPropertyChanged(nameof(IsAnyChannelReadbackValueObsolete));
        }
    }
}

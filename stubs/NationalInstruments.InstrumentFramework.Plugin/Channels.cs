// Stand-in for the host application's instrument framework: channels, channel collections, channel queue and the memento base.
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.InstrumentFramework.Converters;
using NationalInstruments.Semiconductor.Specifications;
using Newtonsoft.Json.Linq;

namespace NationalInstruments.InstrumentFramework
{
    public static class ChannelSourceExtensions
    {
        public static string GetDeviceNameFromChannelSource(this string source)
        {
            if (source == null)
            {
                return null;
            }
            int separator = source.IndexOf('/');
            return separator < 0 ? source : source.Substring(0, separator);
        }

        public static string GetChannelNameFromChannelSource(this string source)
        {
            if (source == null)
            {
                return null;
            }
            int separator = source.IndexOf('/');
            return separator < 0 ? source : source.Substring(separator + 1);
        }
    }

    public sealed class ChannelSpecification
    {
        public ChannelSpecification(string source, string function, ulong productIdentifier, DevicePresence devicePresence)
        {
            Source = source;
            Function = function;
            ProductIdentifier = productIdentifier;
            DevicePresence = devicePresence;
        }

        public string Source { get; }

        public string Function { get; }

        public ulong ProductIdentifier { get; }

        public DevicePresence DevicePresence { get; }
    }

    public interface IChannelQueueManager
    {
        IEnumerable<ChannelSpecification> QueuedChannels { get; }

        event EventHandler<ChannelSpecification> ChannelAdded;

        void AddChannel(ChannelSpecification specification);
    }

    public sealed class ChannelQueueManager : IChannelQueueManager
    {
        private readonly List<ChannelSpecification> _queuedChannels = new List<ChannelSpecification>();

        public IEnumerable<ChannelSpecification> QueuedChannels => _queuedChannels;

        public event EventHandler<ChannelSpecification> ChannelAdded;

        public void AddChannel(ChannelSpecification specification)
        {
            _queuedChannels.Add(specification);
            ChannelAdded?.Invoke(this, specification);
        }
    }

    public interface IChannelParameters
    {
        string Source { get; }
    }

    public sealed class BaseChannelParameters : IChannelParameters
    {
        public BaseChannelParameters(IChannel channel)
        {
            Source = channel.Source.CurrentValue;
        }

        public string Source { get; }
    }

    public interface IChannel
    {
        IStringAttribute Name { get; }

        IStringAttribute Alias { get; }

        IEnumAttribute<string> Source { get; }

        IBooleanAttribute Enabled { get; }

        DeviceIdentificationInformation DeviceIdInfo { get; }

        PinSiteConfiguration PinSiteConfiguration { get; }
    }

    public sealed class PinSiteConfiguration
    {
        public const long NoSite = -32768L;

        public PinSiteConfiguration()
        {
            Site = AttributeFactory.CreateIntegerAttribute(AttributeAccessBehavior.AlwaysReadOnly, UpdateBehavior.OnDemand, new HelpSource("Channel.Site"), UnitsFactory.CreateIntegerUnits(NationalInstruments.Units.None), NoSite, long.MaxValue, NoSite);
            Pin = AttributeFactory.CreateStringAttribute(AttributeAccessBehavior.AlwaysReadOnly, UpdateBehavior.OnDemand, new HelpSource("Channel.Pin"), string.Empty);
        }

        public IIntegerAttribute Site { get; }

        public IStringAttribute Pin { get; }

        public bool MappedToCurrentlySelectedSite { get; set; } = true;

        public IEnumerable<IAttribute> GetAttributesCausingLayoutChange()
        {
            return new List<IAttribute> { Site, Pin };
        }
    }

    public interface IChannelCollection
    {
        IEnumerable<IChannel> Channels { get; }
    }

    public interface IChannelCollectionObserver
    {
        void OnAddChannels(IChannelCollection channelCollection, IEnumerable<IChannel> channels);

        void OnRemoveChannels(IChannelCollection channelCollection, IEnumerable<IChannel> channels);

        void UpdateChannels(IChannelCollection channelCollection, IEnumerable<IChannel> channels);
    }

    public sealed class DeviceListInformation
    {
        public DeviceListInformation(IEnumerable<DeviceIdentificationInformation> devices)
        {
            Devices = devices.ToList();
        }

        public IEnumerable<DeviceIdentificationInformation> Devices { get; }
    }

    public class ChannelConstructorParameters
    {
        public ChannelConstructorParameters(ChannelSpecification specification, IChannelCollection channelCollection, INameValidator nameValidator)
        {
            Specification = specification;
            ChannelCollection = channelCollection;
            NameValidator = nameValidator;
        }

        public ChannelSpecification Specification { get; }

        public string Source => Specification.Source;

        public IChannelCollection ChannelCollection { get; }

        public INameValidator NameValidator { get; }
    }

    public class HardwareChannelConstructorParameters<TDeviceCapabilities> : ChannelConstructorParameters
    {
        public HardwareChannelConstructorParameters(ChannelSpecification specification, TDeviceCapabilities capabilities, IChannelCollection channelCollection, IDriverAttributeFactory driverAttributeFactory, INameValidator nameValidator)
            : base(specification, channelCollection, nameValidator)
        {
            Capabilities = capabilities;
            DriverAttributeFactory = driverAttributeFactory;
        }

        public TDeviceCapabilities Capabilities { get; }

        public IDriverAttributeFactory DriverAttributeFactory { get; }
    }

    public abstract class BaseChannel : IChannel, IConfigurationExchange
    {
        private static long _nextIndex;

        protected BaseChannel(ChannelConstructorParameters parameters)
        {
            Index = AttributeFactory.CreateIntegerAttribute(AttributeAccessBehavior.AlwaysReadOnly, UpdateBehavior.OnDemand, new HelpSource("Channel.Index"), UnitsFactory.CreateIntegerUnits(NationalInstruments.Units.None), 0, long.MaxValue, System.Threading.Interlocked.Increment(ref _nextIndex) - 1);
            ChannelCollection = parameters.ChannelCollection;
            DevicePresence = parameters.Specification.DevicePresence;
            DeviceIdInfo = new DeviceIdentificationInformation(parameters.Source.GetDeviceNameFromChannelSource(), parameters.Specification.ProductIdentifier, string.Empty);
            Name = AttributeFactory.CreateStringAttribute(AttributeAccessBehavior.AlwaysReadWrite, UpdateBehavior.OnDemand, new HelpSource("Channel.Name"), parameters.Source);
            Source = AttributeFactory.CreateEnumAttribute(AttributeAccessBehavior.AlwaysReadOnly, UpdateBehavior.OnDemand, new HelpSource("Channel.Source"), new Dictionary<string, string> { { parameters.Source ?? string.Empty, parameters.Source ?? string.Empty } }, parameters.Source ?? string.Empty);
            Alias = AttributeFactory.CreateStringAttribute(AttributeAccessBehavior.AlwaysReadWrite, UpdateBehavior.OnDemand, new HelpSource("Channel.Alias"), parameters.Source);
            Enabled = AttributeFactory.CreateBooleanAttribute(AttributeAccessBehavior.MonitorModeReadOnly, UpdateBehavior.ReconfigureSession, new HelpSource("Channel.Enabled"), true);
            PlotColor = AttributeFactory.CreateStringAttribute(AttributeAccessBehavior.AlwaysReadWrite, UpdateBehavior.OnDemand, new HelpSource("Channel.PlotColor"), "#FF1F77B4");
            PlotThickness = AttributeFactory.CreateIntegerAttribute(AttributeAccessBehavior.AlwaysReadWrite, UpdateBehavior.OnDemand, new HelpSource("Channel.PlotThickness"), UnitsFactory.CreateIntegerUnits(NationalInstruments.Units.None), 1, 10, 1);
        }

        protected BaseChannel(BaseChannel clone, IChannelCollection channelCollection)
        {
            ChannelCollection = channelCollection;
            Index = clone.Index.Duplicate();
            DevicePresence = clone.DevicePresence;
            DeviceIdInfo = clone.DeviceIdInfo;
            Name = clone.Name.Duplicate();
            Alias = clone.Alias.Duplicate();
            Enabled = clone.Enabled.Duplicate();
            PlotColor = clone.PlotColor.Duplicate();
            PlotThickness = AttributeFactory.CreateIntegerAttribute(AttributeAccessBehavior.AlwaysReadWrite, UpdateBehavior.OnDemand, new HelpSource("Channel.PlotThickness"), clone.PlotThickness.Units, clone.PlotThickness.Minimum, clone.PlotThickness.Maximum, clone.PlotThickness.CurrentValue);
            Source = clone.Source?.Duplicate();
        }

        public IIntegerAttribute Index { get; }

        public IStringAttribute Name { get; }

        public IStringAttribute Alias { get; }

        public IBooleanAttribute Enabled { get; }

        public IStringAttribute PlotColor { get; }

        public IIntegerAttribute PlotThickness { get; }

        public IEnumAttribute<string> Source { get; protected set; }

        public virtual IEnumAttribute<string> ActiveFunction { get; protected set; }

        public DevicePresence DevicePresence { get; protected set; }

        public DeviceIdentificationInformation DeviceIdInfo { get; protected set; }

        public PinSiteConfiguration PinSiteConfiguration { get; } = new PinSiteConfiguration();

        public IChannelCollection ChannelCollection { get; }

        public bool MatchesUserFilter { get; set; } = true;

        public virtual IEnumerable<IAttribute> CollectSynchronizedAttributes()
        {
            return new List<IAttribute> { Name, Alias, Enabled, PlotColor, PlotThickness };
        }

        public virtual IEnumerable<IAttribute> GetChannelAttributesCausingLayoutChange()
        {
            return new List<IAttribute> { Enabled };
        }

        public virtual void ExchangeConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export)
        {
            lexicon.ExchangeConfiguration(container, "Name", Name, export);
            lexicon.ExchangeConfiguration(container, "Alias", Alias, export);
            lexicon.ExchangeConfiguration(container, "Plot Color", PlotColor, export);
            if (ActiveFunction != null)
            {
                lexicon.ExchangeConfiguration(container, lexicon.ActiveFunction, ActiveFunction, export);
            }
        }
    }

    public abstract class HardwareChannel<TDriverOperations, TDeviceCapabilities> : BaseChannel, Semiconductor.IDuplicatingChannel
        where TDriverOperations : class, IDriverOperations
        where TDeviceCapabilities : class, IDeviceCapabilities
    {
        protected HardwareChannel(HardwareChannelConstructorParameters<TDeviceCapabilities> parameters)
            : base(parameters)
        {
            DeviceCapabilities = parameters.Capabilities;
            Pinout = AttributeFactory.CreateStringAttribute(AttributeAccessBehavior.AlwaysReadOnly, UpdateBehavior.OnDemand, new HelpSource("Channel.Pinout"), string.Empty);
            DeviceModelName = AttributeFactory.CreateStringAttribute(AttributeAccessBehavior.AlwaysReadOnly, UpdateBehavior.OnDemand, new HelpSource("Channel.DeviceModelName"), string.Empty);
            AccessoryModelName = AttributeFactory.CreateStringAttribute(AttributeAccessBehavior.AlwaysReadOnly, UpdateBehavior.OnDemand, new HelpSource("Channel.AccessoryModelName"), string.Empty);
            ProductIdentifier = AttributeFactory.CreateIntegerAttribute(AttributeAccessBehavior.AlwaysReadOnly, UpdateBehavior.OnDemand, new HelpSource("Channel.ProductIdentifier"), UnitsFactory.CreateIntegerUnits(NationalInstruments.Units.None), 0, long.MaxValue, (long)DeviceIdInfo.ProductIdentifier);
            SupportedSources = AttributeFactory.CreateArrayAttribute(AttributeAccessBehavior.AlwaysReadOnly, UpdateBehavior.OnDemand, new HelpSource("Channel.SupportedSources"), DeviceCapabilities?.Sources.ToArray() ?? new string[0]);
        }

        protected HardwareChannel(HardwareChannel<TDriverOperations, TDeviceCapabilities> clone, IChannelCollection channelCollection)
            : base(clone, channelCollection)
        {
            DeviceCapabilities = clone.DeviceCapabilities;
            SourceIdInfo = clone.SourceIdInfo;
            Pinout = clone.Pinout.Duplicate();
            DeviceModelName = clone.DeviceModelName.Duplicate();
            AccessoryModelName = clone.AccessoryModelName.Duplicate();
            ProductIdentifier = clone.ProductIdentifier.Duplicate();
            SupportedSources = clone.SupportedSources.Duplicate();
        }

        public TDeviceCapabilities DeviceCapabilities { get; }

        public SourceIdentificationInformation SourceIdInfo { get; private set; }

        public IStringAttribute Pinout { get; }

        public IStringAttribute DeviceModelName { get; }

        public IStringAttribute AccessoryModelName { get; }

        public IIntegerAttribute ProductIdentifier { get; }

        public IArrayAttribute<string> SupportedSources { get; }

        protected virtual bool AllowAutomaticSourceSwitchWhenSourceUnsupported => false;

        public abstract IEnumerable<IAttributeDisplayInformation> CollectAttributesForTestStandExport();

        public virtual bool MatchesPinMapConnection(IConnection connection)
        {
            return connection != null &&
                string.Equals(connection.Instrument?.Name, DeviceIdInfo.Name, StringComparison.OrdinalIgnoreCase) &&
                string.Equals(connection.Channel, Source.CurrentValue.GetChannelNameFromChannelSource(), StringComparison.OrdinalIgnoreCase);
        }

        public override IEnumerable<IAttribute> CollectSynchronizedAttributes()
        {
            return base.CollectSynchronizedAttributes().Concat(CollectSynchronizedHardwareChannelAttributes()).ToList();
        }

        public override void ExchangeConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export)
        {
            base.ExchangeConfiguration(lexicon, container, export);
            ExchangeHardwareChannelConfiguration(lexicon, container, export);
        }

        protected void UpdateSourceAttribute()
        {
            string source = Source.CurrentValue;
            DeviceIdInfo = new DeviceIdentificationInformation(source.GetDeviceNameFromChannelSource(), DeviceIdInfo.ProductIdentifier, DeviceIdInfo.Server);
            SourceIdInfo = new SourceIdentificationInformation(source, DeviceIdInfo.ProductIdentifier, DeviceIdInfo.Server);
        }

        protected virtual void OnDiscoveredChannelsChanged()
        {
        }

        protected virtual void OnPinSiteAwarePreferencesChanged(object sender)
        {
        }

        protected abstract void ConfigureChannel(TDriverOperations driverOperations, SourceSearchNotificationHandler handler, IUpdateInformation updateInformation, SessionType preferredSessionType);

        protected virtual IEnumerable<IAttribute> CollectSynchronizedHardwareChannelAttributes()
        {
            return new List<IAttribute> { Source };
        }

        protected virtual void ExchangeHardwareChannelConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export)
        {
        }
    }

    public sealed class SourceSearchNotificationHandler
    {
    }

    public abstract class BaseInstrumentMemento : IChannelCollection
    {
        private readonly List<IChannel> _channels = new List<IChannel>();
        private int _stateChangeGuardCount;
        private List<IAttribute> _stateWatchedAttributes = new List<IAttribute>();

        protected BaseInstrumentMemento(IDeviceManager deviceManager, IChannelQueueManager channelQueueManager, IDriverAttributeFactory driverAttributeFactory, INameValidator nameValidator, IInstrumentNotificationCollection notificationCollection)
        {
            DeviceManager = deviceManager;
            ChannelQueueManager = channelQueueManager;
            NameValidator = nameValidator;
            NotificationCollection = notificationCollection;
            MonitorMode = AttributeFactory.CreateEnumAttribute(
                AttributeAccessBehavior.AlwaysReadOnly,
                UpdateBehavior.UpdateAlways,
                new HelpSource("MonitorMode"),
                System.Enum.GetValues(typeof(MonitorMode)).Cast<MonitorMode>().ToDictionary(mode => mode, mode => mode.ToString()),
                Converters.MonitorMode.Standalone);
            DebugStatus = AttributeFactory.CreateEnumAttribute(
                AttributeAccessBehavior.AlwaysReadOnly,
                UpdateBehavior.UpdateAlways,
                new HelpSource("DebugStatus"),
                System.Enum.GetValues(typeof(DebugStatus)).Cast<DebugStatus>().ToDictionary(status => status, status => status.ToString()),
                InstrumentFramework.DebugStatus.Inactive);
            ConnectionStatus = AttributeFactory.CreateEnumAttribute(
                AttributeAccessBehavior.AlwaysReadOnly,
                UpdateBehavior.OnDemand,
                new HelpSource("ConnectionStatus"),
                System.Enum.GetValues(typeof(ConnectionStatus)).Cast<ConnectionStatus>().ToDictionary(status => status, status => status.ToString()),
                InstrumentFramework.ConnectionStatus.Connected);
        }

        public event EventHandler<IEnumerable<IChannel>> ChannelsAdded;

        public event EventHandler<IEnumerable<IChannel>> ChannelsRemoved;

        internal event EventHandler<IAttribute> StateChanged;

        public IEnumerable<IChannel> Channels => _channels;

        public IDeviceManager DeviceManager { get; }

        public IChannelQueueManager ChannelQueueManager { get; }

        public INameValidator NameValidator { get; }

        public IInstrumentNotificationCollection NotificationCollection { get; }

        public IEnumAttribute<MonitorMode> MonitorMode { get; }

        public IEnumAttribute<DebugStatus> DebugStatus { get; }

        public IEnumAttribute<ConnectionStatus> ConnectionStatus { get; }

        public DebugConfiguration DebugConfiguration { get; } = new DebugConfiguration();

        public IPinMapService PinMapService { get; set; } = new PinMapService();

        public IDeviceDiscoveryNotificationFilter NotificationFilter { get; set; }

        public virtual UpdateBehavior GetUpdateBehaviorForDeviceDiscoveryEvent(GetUpdateBehaviorArgs args)
        {
            return UpdateBehavior.UpdateAlways;
        }

        public IDisposable GuardStateChangeWatcher()
        {
            return new StateChangeGuard(this);
        }

        internal List<IAttribute> RecordChangedAttributes(Action action, IEnumerable<IAttribute> additionalAttributes, bool includeGuardedChanges = false)
        {
            var changedAttributes = new List<IAttribute>();
            List<IAttribute> watchedAttributes = CollectWatchedAttributes(additionalAttributes);
            System.ComponentModel.PropertyChangedEventHandler onChanged = (sender, e) =>
            {
                if ((includeGuardedChanges || _stateChangeGuardCount == 0) && e.PropertyName == "CurrentValue" && sender is IAttribute attribute && !changedAttributes.Contains(attribute))
                {
                    changedAttributes.Add(attribute);
                }
            };
            foreach (IAttribute attribute in watchedAttributes)
            {
                attribute.PropertyChanged += onChanged;
            }
            try
            {
                action();
            }
            finally
            {
                foreach (IAttribute attribute in watchedAttributes)
                {
                    attribute.PropertyChanged -= onChanged;
                }
                WatchStateChanges();
            }
            return changedAttributes;
        }

        // The state-change watcher: follows the synchronized attributes of the memento and its channels and reports a
        // change of a current value while no guard is held.
        internal void WatchStateChanges()
        {
            List<IAttribute> attributes = CollectWatchedAttributes(Enumerable.Empty<IAttribute>());
            foreach (IAttribute attribute in _stateWatchedAttributes.Except(attributes))
            {
                attribute.PropertyChanged -= OnStateWatchedAttributeChanged;
            }
            foreach (IAttribute attribute in attributes.Except(_stateWatchedAttributes))
            {
                attribute.PropertyChanged += OnStateWatchedAttributeChanged;
            }
            _stateWatchedAttributes = attributes;
        }

        private void OnStateWatchedAttributeChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (_stateChangeGuardCount == 0 && e.PropertyName == "CurrentValue")
            {
                StateChanged?.Invoke(this, (IAttribute)sender);
            }
        }

        private List<IAttribute> CollectWatchedAttributes(IEnumerable<IAttribute> additionalAttributes)
        {
            var attributes = new List<IAttribute>(CollectSynchronizedAttributes());
            foreach (BaseChannel channel in Channels.OfType<BaseChannel>())
            {
                attributes.AddRange(channel.CollectSynchronizedAttributes());
            }
            attributes.AddRange(additionalAttributes);
            return attributes.Where(attribute => attribute != null).Distinct().ToList();
        }

        public virtual IEnumerable<IAttribute> CollectSynchronizedAttributes()
        {
            return new List<IAttribute> { MonitorMode, DebugStatus, ConnectionStatus, DebugConfiguration.InstrumentDebugState };
        }

        public virtual void ExchangeConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export)
        {
            // The channels are exchanged in their order, one container each.
            List<BaseChannel> channels = Channels.OfType<BaseChannel>().ToList();
            if (export)
            {
                var channelContainers = new JArray();
                foreach (BaseChannel channel in channels)
                {
                    var channelContainer = new JObject();
                    channel.ExchangeConfiguration(lexicon, channelContainer, true);
                    channelContainers.Add(channelContainer);
                }
                container["Channels"] = channelContainers;
            }
            else if (container["Channels"] is JArray channelContainers)
            {
                List<JObject> containers = channelContainers.OfType<JObject>().ToList();
                for (int index = 0; index < Math.Min(containers.Count, channels.Count); index++)
                {
                    channels[index].ExchangeConfiguration(lexicon, containers[index], false);
                }
            }
        }

        protected void AddChannels(IEnumerable<IChannel> channels)
        {
            var added = channels.ToList();
            _channels.AddRange(added);
            OnChannelsAdded(added, new DeviceListInformation(Enumerable.Empty<DeviceIdentificationInformation>()));
            ChannelsAdded?.Invoke(this, added);
        }

        protected void RemoveChannels(IEnumerable<IChannel> channels)
        {
            var removed = channels.ToList();
            _channels.RemoveAll(removed.Contains);
            OnChannelsRemoved(removed, new DeviceListInformation(Enumerable.Empty<DeviceIdentificationInformation>()));
            ChannelsRemoved?.Invoke(this, removed);
        }

        protected internal void RemoveChannelsFromCollection(IEnumerable<IChannel> channels)
        {
            RemoveChannels(channels);
        }

        protected virtual void OnChannelsAdded(IEnumerable<IChannel> addedChannels, DeviceListInformation deviceListInformation)
        {
        }

        protected virtual void OnChannelsRemoved(IEnumerable<IChannel> removedChannels, DeviceListInformation deviceListInformation)
        {
        }

        private sealed class StateChangeGuard : IDisposable
        {
            private BaseInstrumentMemento _memento;

            public StateChangeGuard(BaseInstrumentMemento memento)
            {
                _memento = memento;
                _memento._stateChangeGuardCount++;
            }

            public void Dispose()
            {
                if (_memento != null)
                {
                    _memento._stateChangeGuardCount--;
                    _memento = null;
                }
            }
        }
    }
}

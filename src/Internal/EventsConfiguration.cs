using System.Collections.Generic;
using System.Linq;
using NationalInstruments.InstrumentFramework.Vps.Resources;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Holds, for each hardware event a channel's source can generate, the terminal the event is
    /// routed to, and pushes that routing to the driver. Only the events that the device reports
    /// for the source get an attribute; the terminals offered are those the device reports as
    /// event destinations, plus an empty entry that leaves the event unrouted.
    /// </summary>
    internal sealed class EventsConfiguration
    {
        /// <summary>
        /// The terminal value meaning that the event is not routed anywhere.
        /// </summary>
        public const string NoDestinationTerminal = "";

        private readonly Channel _channel;
        private readonly IReadOnlyDictionary<Event, IEnumAttribute<string>> _destinationTerminalForEvent;

        /// <summary>
        /// Initializes a new instance of the <see cref="EventsConfiguration"/> class for the
        /// events that the device supports on the channel's source.
        /// </summary>
        /// <param name="channel">The channel whose source generates the events.</param>
        /// <param name="updateBehavior">The update behavior of the destination terminal attributes.</param>
        public EventsConfiguration(Channel channel, UpdateBehavior updateBehavior)
        {
            _channel = channel;
            var events = channel.DeviceCapabilities.Events(channel.SourceIdInfo);
            var terminals = channel.DeviceCapabilities.EventDestinationTerminals(channel.SourceIdInfo);

            var destinationTerminalForEvent = new Dictionary<Event, IEnumAttribute<string>>();
            foreach (var hardwareEvent in events.Distinct())
            {
                destinationTerminalForEvent.Add(hardwareEvent, CreateDestinationTerminalAttribute(hardwareEvent, terminals, updateBehavior));
            }

            _destinationTerminalForEvent = destinationTerminalForEvent;
        }

        private EventsConfiguration(EventsConfiguration clone, Channel channel)
        {
            _channel = channel;
            _destinationTerminalForEvent = clone._destinationTerminalForEvent.ToDictionary(pair => pair.Key, pair => pair.Value.Duplicate());
        }

        /// <summary>
        /// Creates a copy bound to the given channel.
        /// </summary>
        public EventsConfiguration Duplicate(Channel channel)
        {
            return new EventsConfiguration(this, channel);
        }

        /// <summary>
        /// Routes every supported event of the channel's source to its selected terminal.
        /// </summary>
        public void Configure(IDriverOperations driverOperations)
        {
            var sourceName = _channel.Source.CurrentValue;
            foreach (var pair in _destinationTerminalForEvent)
            {
                driverOperations.ConfigureEventDestinationTerminal(sourceName, pair.Key, pair.Value.CurrentValue);
            }
        }

        /// <summary>
        /// Gets the attributes that are synchronized with the channel.
        /// </summary>
        public IEnumerable<IAttribute> CollectSynchronizedAttributes()
        {
            return _destinationTerminalForEvent.Values.Cast<IAttribute>().ToList();
        }

        /// <summary>
        /// Adds one drop-down per supported event to tier two, in the given order and with the
        /// given labels. Events the source does not support are left out.
        /// </summary>
        /// <param name="builder">The tier two builder.</param>
        /// <param name="orderedEvents">The events, in display order, with their labels.</param>
        public void AddEventsDestinationTerminalViewModelAttributesForTierTwo(TierTwoViewModelAttributeBuilder builder, IEnumerable<KeyValuePair<Event, string>> orderedEvents)
        {
            foreach (var orderedEvent in orderedEvents)
            {
                if (_destinationTerminalForEvent.TryGetValue(orderedEvent.Key, out var destinationTerminal))
                {
                    builder.AddItem(destinationTerminal.CreateEnumViewModelAttribute(
                        builder.AttributeUpdater,
                        builder.Parent,
                        orderedEvent.Value,
                        EnumControlType.ComboBox));
                }
            }
        }

        private static IEnumAttribute<string> CreateDestinationTerminalAttribute(Event hardwareEvent, IEnumerable<string> terminals, UpdateBehavior updateBehavior)
        {
            var terminalInformation = new Dictionary<string, string> { { NoDestinationTerminal, Strings.None } };
            foreach (var terminal in terminals.Where(terminal => !string.IsNullOrEmpty(terminal)).Distinct())
            {
                terminalInformation.Add(terminal, terminal);
            }

            return AttributeFactory.CreateEnumAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                updateBehavior,
                new HelpSource("Vps.Channel.EventsConfiguration." + hardwareEvent),
                terminalInformation,
                NoDestinationTerminal);
        }
    }
}

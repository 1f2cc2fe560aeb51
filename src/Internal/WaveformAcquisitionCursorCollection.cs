/*
 * Keeps two time-domain cursor collections, one in volts and one in amps, built from the same
 * single-mode set and the same channel-availability delegate. Every channel, fetch and timing
 * notification is passed to both collections through one helper. Configuration exchange and
 * synchronized-attribute collection also cover both, each keyed or listed separately. Voltage is
 * always handled before amperage.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using NationalInstruments.InstrumentFramework.Cursors;
#nullable enable

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Contains voltage and amperage cursor collection
    /// </summary>
    public sealed class WaveformAcquisitionCursorCollection : IConfigurationExchange
    {
        /// <summary>
        /// Instantiates the WaveformAcquisitionCursorCollection, with mode and units.
        /// </summary>
        /// <param name="isChannelAvailableAsCursorSource">Delegate used to check whether channels are available as marker sources.</param>
        public WaveformAcquisitionCursorCollection(Func<IChannel, bool> isChannelAvailableAsCursorSource)
        {
            // Note: the horizontal alignment and scaling mode are not configurable
            var availableModes = new HashSet<Mode> { Mode.Normal };

            // Only Mode.Normal is offered, and both collections get the same mode set and
            // delegate, so they accept the same cursor sources.
            VoltageCursors
                = CursorCollectionFactory.CreateTimeDomainCursorCollection(
                    availableModes,
                    Units.Volts,
                    isChannelAvailableAsCursorSource);

            AmperageCursors
                = CursorCollectionFactory.CreateTimeDomainCursorCollection(
                    availableModes,
                    Units.Amps,
                    isChannelAvailableAsCursorSource);
        }

        /// <inheritdoc cref="IWaveformAttributes.VoltageCursors"/>
        public ITimeDomainCursorCollection VoltageCursors { get; }

        /// <inheritdoc cref="IWaveformAttributes.AmperageCursors"/>
        public ITimeDomainCursorCollection AmperageCursors { get; }

        /// <inheritdoc cref="IWaveformAttributes.OnChannelsAdded"/>
        public void OnChannelsAdded(IEnumerable<IChannel> addedChannelList)
        {
            ForBothCollections((collection) => collection.OnChannelsAdded(addedChannelList));
        }

        /// <inheritdoc cref="IWaveformAttributes.OnChannelsRemoved"/>
        public void OnChannelsRemoved(IEnumerable<IChannel> removedChannelList)
        {
            ForBothCollections((collection) => collection.OnChannelsRemoved(removedChannelList));
        }

        /// <inheritdoc cref="IWaveformAttributes.OnChannelsQueried"/>
        public void OnChannelsQueried()
        {
            ForBothCollections((collection) => collection.OnChannelsQueried());
        }

        /// <inheritdoc cref="IWaveformAttributes.OnNewFetchCompleted"/>
        public void OnNewFetchCompleted()
        {
            ForBothCollections((collection) => collection.OnNewFetchCompleted());
        }

        /// <inheritdoc cref="IWaveformAttributes.Update"/>
        public void Update(TimingInformation timingInformation)
        {
            // Both collections get the same TimingInformation, so voltage and amperage cursors are
            // positioned against one time base.
            ForBothCollections((collection) => collection.Update(timingInformation));
        }

        /// <inheritdoc />
        public void ExchangeConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export)
        {
            // The cast is needed only to reach the key properties. It throws InvalidCastException
            // if any other IConfigurationLexicon is passed.
            var configurationLexicon = (ConfigurationLexicon)lexicon;
            // Each collection is stored under its own lexicon key, and both get the same export
            // flag, so a single call moves both in the same direction.
            lexicon.ExchangeConfiguration(
                container,
                configurationLexicon.VoltageCursorCollection,
                VoltageCursors,
                export);
            lexicon.ExchangeConfiguration(
                container,
                configurationLexicon.AmperageCursorCollection,
                AmperageCursors,
                export);
        }

        /// <inheritdoc cref="IQueryTimingAndScaling.CollectSynchronizedAttributes()" />
        public IEnumerable<IAttribute> CollectSynchronizedAttributes()
        {
            // A new list is built on each call: voltage attributes first, then amperage. If one
            // collection returns nothing, the list holds only the other's attributes.
            var list = new List<IAttribute>();
            list.AddRange(VoltageCursors.CollectSynchronizedAttributes());
            list.AddRange(AmperageCursors.CollectSynchronizedAttributes());
            return list;
        }

        /// <summary>
        /// The action runs on voltage first, then amperage. If it throws for voltage, the amperage
        /// collection is not reached, so the two can end up out of step.
        /// </summary>
        private void ForBothCollections(Action<ITimeDomainCursorCollection> action)
        {
            action.Invoke(VoltageCursors);
            action.Invoke(AmperageCursors);
        }
    }
}

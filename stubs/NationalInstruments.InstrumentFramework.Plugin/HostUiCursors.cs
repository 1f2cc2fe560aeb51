// Stand-in for the host application's cursor model: a pair of time-domain cursors of a graph, each with a position and a source channel, kept in step with the instrument's channels.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace NationalInstruments.InstrumentFramework.Cursors
{
    public enum Mode
    {
        Normal
    }

    public interface ITimeDomainCursor
    {
        IDoubleAttribute Position { get; }

        IEnumAttribute<string> Source { get; }

        IBooleanAttribute Visible { get; }
    }

    public interface ITimeDomainCursorCollection : IConfigurationExchange
    {
        ITimeDomainCursor CursorOne { get; }

        ITimeDomainCursor CursorTwo { get; }

        void OnChannelsAdded(IEnumerable<IChannel> addedChannels);

        void OnChannelsRemoved(IEnumerable<IChannel> removedChannels);

        void OnChannelsQueried();

        void OnNewFetchCompleted();

        void Update(TimingInformation timingInformation);

        IEnumerable<IAttribute> CollectSynchronizedAttributes();
    }

    public static class CursorCollectionFactory
    {
        public static ITimeDomainCursorCollection CreateTimeDomainCursorCollection(ISet<Mode> availableModes, NationalInstruments.Units units, Func<IChannel, bool> isChannelAvailableAsCursorSource)
        {
            return new TimeDomainCursorCollection(availableModes, units, isChannelAvailableAsCursorSource);
        }
    }

    internal sealed class TimeDomainCursor : ITimeDomainCursor
    {
        public TimeDomainCursor(string helpPrefix, double position)
        {
            Position = AttributeFactory.CreateDoubleAttribute(AttributeAccessBehavior.AlwaysReadWrite, UpdateBehavior.OnDemand, new HelpSource(helpPrefix + ".Position"), double.MinValue, double.MaxValue, position, NumericValueFormatterFactory.CreateDoubleValueFormatter(UnitsFactory.CreateMetricUnits(NationalInstruments.Units.None)));
            Source = AttributeFactory.CreateEnumAttribute(AttributeAccessBehavior.AlwaysReadWrite, UpdateBehavior.OnDemand, new HelpSource(helpPrefix + ".Source"), new Dictionary<string, string> { { string.Empty, string.Empty } }, string.Empty);
            Visible = AttributeFactory.CreateBooleanAttribute(AttributeAccessBehavior.AlwaysReadWrite, UpdateBehavior.OnDemand, new HelpSource(helpPrefix + ".Visible"), true);
        }

        public IDoubleAttribute Position { get; }

        public IEnumAttribute<string> Source { get; }

        public IBooleanAttribute Visible { get; }
    }

    internal sealed class TimeDomainCursorCollection : ITimeDomainCursorCollection
    {
        private readonly Func<IChannel, bool> _isChannelAvailableAsCursorSource;
        private readonly List<IChannel> _channels = new List<IChannel>();

        public TimeDomainCursorCollection(ISet<Mode> availableModes, NationalInstruments.Units units, Func<IChannel, bool> isChannelAvailableAsCursorSource)
        {
            AvailableModes = availableModes;
            Units = units;
            _isChannelAvailableAsCursorSource = isChannelAvailableAsCursorSource;
            CursorOne = new TimeDomainCursor("Cursors.CursorOne", -1.0);
            CursorTwo = new TimeDomainCursor("Cursors.CursorTwo", 1.0);
        }

        public ITimeDomainCursor CursorOne { get; }

        public ITimeDomainCursor CursorTwo { get; }

        public ISet<Mode> AvailableModes { get; }

        public NationalInstruments.Units Units { get; }

        public TimingInformation TimingInformation { get; private set; }

        public void OnChannelsAdded(IEnumerable<IChannel> addedChannels)
        {
            _channels.AddRange(addedChannels.Where(channel => !_channels.Contains(channel)));
            UpdateSources();
        }

        public void OnChannelsRemoved(IEnumerable<IChannel> removedChannels)
        {
            foreach (var channel in removedChannels)
            {
                _channels.Remove(channel);
            }

            UpdateSources();
        }

        public void OnChannelsQueried()
        {
            UpdateSources();
        }

        public void OnNewFetchCompleted()
        {
            UpdateSources();
        }

        public void Update(TimingInformation timingInformation)
        {
            TimingInformation = timingInformation;
        }

        public IEnumerable<IAttribute> CollectSynchronizedAttributes()
        {
            return new List<IAttribute> { CursorOne.Position, CursorOne.Source, CursorOne.Visible, CursorTwo.Position, CursorTwo.Source, CursorTwo.Visible };
        }

        public void ExchangeConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export)
        {
            lexicon.ExchangeConfiguration(container, "Cursor One Position", CursorOne.Position, export);
            lexicon.ExchangeConfiguration(container, "Cursor One Source", CursorOne.Source, export);
            lexicon.ExchangeConfiguration(container, "Cursor One Visible", CursorOne.Visible, export);
            lexicon.ExchangeConfiguration(container, "Cursor Two Position", CursorTwo.Position, export);
            lexicon.ExchangeConfiguration(container, "Cursor Two Source", CursorTwo.Source, export);
            lexicon.ExchangeConfiguration(container, "Cursor Two Visible", CursorTwo.Visible, export);
        }

        private void UpdateSources()
        {
            var sources = _channels.Where(_isChannelAvailableAsCursorSource).Select(channel => channel.Name.CurrentValue).ToList();
            var pairs = new Dictionary<string, string> { { string.Empty, string.Empty } };
            foreach (var source in sources.Where(source => !pairs.ContainsKey(source)))
            {
                pairs.Add(source, source);
            }

            foreach (var cursor in new[] { CursorOne, CursorTwo })
            {
                var current = cursor.Source.CurrentValue;
                cursor.Source.UpdateSupportedEnumValuePairsAndValue(pairs, pairs.ContainsKey(current) ? current : sources.FirstOrDefault() ?? string.Empty);
            }
        }
    }
}

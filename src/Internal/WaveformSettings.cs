/*
 * Holds the waveform acquisition settings of an instrument panel: capture time, capture time mode,
 * acquisition type, a fixed set of plot-source slots, cursors and two display containers. The time
 * axis given at construction supplies the center time, span and time per division that
 * UpdateCursors passes to the cursors. Capture time sets ChannelLimit, which bounds how many
 * plot-source slots count as active and how many are filled from a memento.
 * UpdateWaveformPlotSourceAttributes runs in three ordered steps: it builds a cache of choices and
 * selections, strips choices already taken by other slots, then writes the cache into the slot
 * attributes.
 */
using Newtonsoft.Json.Linq;
using NationalInstruments;
using NationalInstruments.InstrumentFramework.Axis;
using NationalInstruments.InstrumentFramework.Converters;
using NationalInstruments.InstrumentFramework.Vps.Resources;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal sealed class WaveformSettings : IConfigurationExchange
    {
        /// <summary>
        /// Marks a plot-source slot with no channel; it is also the only initial choice, used as
        /// both key and display text.
        /// </summary>
        public const string NoWaveformSelected = "";
        /// <summary>
        /// Passed to TimingInformation as the trigger position whenever cursors are updated.
        /// </summary>
        private const double WaveformAcquisitionTriggerPosition = 0.0;
        private const int MaxNumberOfWaveformAcquisitionPlots = Constants.MaximumNumberOfWaveformPlotSources;
        private const int DefaultChannelLimit = Constants.ChannelLimitForLargeCaptureTime;
        /// <summary>
        /// Capture times strictly above this threshold switch ChannelLimit from the plot-slot count
        /// to DefaultChannelLimit.
        /// </summary>
        private const double MinTimeForMaxChannelLimit = Constants.CaptureTimeThresholdInSeconds;
        private const double MaximumSignalCanvasHeight = 600.0;
        private const int SignificantDigits = 5;

        /// <summary>
        /// Its Minimum and Maximum current values drive MainGraphCenterTime, MainGraphTimeSpan and
        /// TimePerDiv.
        /// </summary>
        private readonly DoubleAxisConfiguration _waveformAcquisitionTimeAxis;
        /// <summary>
        /// Same list instance exposed as WaveformPlotSources; a slot's index here is also its index
        /// in the configuration keys and in the update cache.
        /// </summary>
        private readonly IList<IEnumAttribute<string>> _waveformPlotSources;

        public WaveformSettings(DoubleAxisConfiguration waveformAcquisitionTimeAxis)
        {
            WaveformAcquisitionCaptureTime = CreateWaveformAcquisitionCaptureTimeAttribute();
            CaptureTimeMode = CreateCaptureTimeModeAttribute();
            WaveformAcquisitionType = CreateWaveformAcquisitionTypeAttribute();
            _waveformAcquisitionTimeAxis = waveformAcquisitionTimeAxis;

            // One slot per possible plot, each starting with only the no-selection choice until a
            // memento update supplies channels.
            _waveformPlotSources = new List<IEnumAttribute<string>>();
            for (int i = 0; i < MaxNumberOfWaveformAcquisitionPlots; i++)
            {
                _waveformPlotSources.Add(CreateWaveformPlotSourceAttribute());
            }

            WaveformPlotSources = _waveformPlotSources;

            // A channel gets cursors only while it is selected in an active slot and enabled; the
            // check runs through ActiveWaveformPlotSources, so it follows the current
            // ChannelLimit.
            Cursors = new WaveformAcquisitionCursorCollection(channel => IsChannelPlotted(channel) && channel.Enabled.CurrentValue);
        }

        public IDoubleAttribute WaveformAcquisitionCaptureTime { get; }

        public IEnumAttribute<CaptureTimeMode> CaptureTimeMode { get; }

        public IEnumAttribute<WaveformAcquisitionType> WaveformAcquisitionType { get; }

        public WaveformAcquisitionCursorCollection Cursors { get; }

        /// <summary>
        /// Midpoint of the axis, e.g. minimum -1 ms and maximum 3 ms gives 1 ms.
        /// </summary>
        public double MainGraphCenterTime
        {
            get
            {
                double start = _waveformAcquisitionTimeAxis.Minimum.CurrentValue;
                double end = _waveformAcquisitionTimeAxis.Maximum.CurrentValue;

                return (start + end) / 2.0;
            }
        }

        /// <summary>
        /// Visible width of the axis; for the same -1 ms to 3 ms axis this is 4 ms.
        /// </summary>
        public double MainGraphTimeSpan
        {
            get
            {
                double start = _waveformAcquisitionTimeAxis.Minimum.CurrentValue;
                double end = _waveformAcquisitionTimeAxis.Maximum.CurrentValue;

                return end - start;
            }
        }

        /// <summary>
        /// Spreads the visible span evenly across the graph's major divisions.
        /// </summary>
        public double TimePerDiv
        {
            get
            {
                double majorDivisions = Constants.WaveformAcquisitionGraphTimeAxisMajorDivisions;
                return MainGraphTimeSpan / majorDivisions;
            }
        }

        public DisplayContainerAttributes VoltageDisplayContainerAttributes { get; } = new DisplayContainerAttributes(
            MaximumSignalCanvasHeight);

        public DisplayContainerAttributes AmperageDisplayContainerAttributes { get; } = new DisplayContainerAttributes(
            MaximumSignalCanvasHeight);

        public IEnumerable<IEnumAttribute<string>> WaveformPlotSources { get; }

        /// <summary>
        /// Lazily re-evaluated on each enumeration: takes only the first ChannelLimit slots, then
        /// drops any with no selection.
        /// </summary>
        public IEnumerable<IEnumAttribute<string>> ActiveWaveformPlotSources
        {
            get { return _waveformPlotSources.Take(ChannelLimit).Where(attribute => attribute.CurrentValue != NoWaveformSelected); }
        }

        /// <summary>
        /// The comparison is strict, so a capture time exactly at the threshold still allows every
        /// plot slot.
        /// </summary>
        public int ChannelLimit
        {
            get
            {
                if (WaveformAcquisitionCaptureTime.CurrentValue > MinTimeForMaxChannelLimit)
                {
                    return DefaultChannelLimit;
                }

                return MaxNumberOfWaveformAcquisitionPlots;
            }
        }

        /// <summary>
        /// Includes every plot slot, even ones beyond ChannelLimit, plus the attributes owned by
        /// the cursors and both display containers.
        /// </summary>
        public IEnumerable<IAttribute> CollectSynchronizedAttributes()
        {
            var attributes = new List<IAttribute>
            {
                WaveformAcquisitionCaptureTime,
                CaptureTimeMode,
                WaveformAcquisitionType
            };

            attributes.AddRange(WaveformPlotSources);
            attributes.AddRange(Cursors.CollectSynchronizedAttributes());
            attributes.AddRange(VoltageDisplayContainerAttributes.CollectSynchronizedAttributes());
            attributes.AddRange(AmperageDisplayContainerAttributes.CollectSynchronizedAttributes());

            return attributes;
        }

        public void ExchangeConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export)
        {
            // The cast throws InvalidCastException unless the lexicon is a ConfigurationLexicon.
            var vpsLexicon = (ConfigurationLexicon)lexicon;

            vpsLexicon.ExchangeConfiguration(container, vpsLexicon.CaptureTime, WaveformAcquisitionCaptureTime, export);
            vpsLexicon.ExchangeConfiguration(container, vpsLexicon.CaptureTimeMode, CaptureTimeMode, export);
            vpsLexicon.ExchangeConfiguration(container, vpsLexicon.WaveformAcquisitionCursorCollection, Cursors, export);
            vpsLexicon.ExchangeConfiguration(container, vpsLexicon.AmperageDisplayContainer, AmperageDisplayContainerAttributes, export);
            vpsLexicon.ExchangeConfiguration(container, vpsLexicon.VoltageDisplayContainer, VoltageDisplayContainerAttributes, export);
            // Plot sources are exchanged last, one key per slot.
            ExchangeConfigurationForWaveformPlotSourceAttributes(container, export, vpsLexicon);
        }

        /// <summary>
        /// Only capture time and its mode are reported for export.
        /// </summary>
        public IEnumerable<IAttributeDisplayInformation> CollectMementoAttributesForTestStandExport()
        {
            return new List<IAttributeDisplayInformation>
            {
                AttributeDisplayInformationFactory.CreateAttributeDisplayInformation(WaveformAcquisitionCaptureTime.FormattedValueWithUnits, Resources.Strings.CaptureTime),
                AttributeDisplayInformationFactory.CreateAttributeDisplayInformation(CaptureTimeMode.CurrentValueAsString, Resources.Strings.CaptureTimeMode)
            };
        }

        public void OnChannelsAdded(IEnumerable<IChannel> addedChannels, DeviceListInformation deviceListInformation)
        {
            Cursors.OnChannelsAdded(addedChannels);
        }

        public void OnChannelsRemoved(IEnumerable<IChannel> removedChannels, DeviceListInformation deviceListInformation)
        {
            Cursors.OnChannelsRemoved(removedChannels);
        }

        /// <summary>
        /// Bundles trigger position, axis center, time per division and capture time with a
        /// centered time origin so the cursors can reposition.
        /// </summary>
        public void UpdateCursors()
        {
            var timing = new TimingInformation(
                WaveformAcquisitionTriggerPosition,
                MainGraphCenterTime,
                TimePerDiv,
                WaveformAcquisitionCaptureTime.CurrentValue,
                TimeOrigin.Centered);

            Cursors.Update(timing);
        }

        /// <summary>
        /// The filter step needs every slot's selection already in the cache, so the three calls
        /// must run in this order.
        /// </summary>
        public void UpdateWaveformPlotSourceAttributes(InstrumentMemento memento)
        {
            var waveformPlotSourcesCache = new List<Tuple<Dictionary<string, string>, string>>();
            UpdateWaveformPlotSourcesCache(memento, waveformPlotSourcesCache);
            FilterRedundantValuesFromWaveformPlotSourcesCache(waveformPlotSourcesCache);
            UpdateWaveformPlotSourcesAttributesFromCache(waveformPlotSourcesCache);
        }

        /// <summary>
        /// Matches against the channel name, not its alias.
        /// </summary>
        public bool IsChannelPlotted(IChannel channel)
        {
            return ActiveWaveformPlotSources.Select(plotSource => plotSource.CurrentValue).Contains(channel.Name.CurrentValue);
        }

        /// <summary>
        /// Coercible within the minimum and maximum capture times, defaulting to the default
        /// capture time and formatted by CreateTimeValueFormatter.
        /// </summary>
        private IDoubleAttribute CreateWaveformAcquisitionCaptureTimeAttribute()
        {
            return AttributeFactory.CreateDoubleCoercibleAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.CommitThenReadAttributeFromInstrument,
                new HelpSource("Vps.CaptureTime"),
                Constants.MinimumWaveformAcquisitionCaptureTimeInSeconds,
                Constants.MaximumWaveformAcquisitionCaptureTimeInSeconds,
                Constants.DefaultValueForCaptureTimeInSeconds,
                DoubleAttribute.GetPercentageIntervalForValue(Constants.DefaultValueForCaptureTimeInSeconds),
                CreateTimeValueFormatter());
        }

        /// <summary>
        /// Only Manual and Auto are offered, so None cannot be chosen through this attribute; the
        /// default is Auto.
        /// </summary>
        private IEnumAttribute<CaptureTimeMode> CreateCaptureTimeModeAttribute()
        {
            var captureTimeTypeDictionary = new Dictionary<CaptureTimeMode, string>
            {
                { NationalInstruments.InstrumentFramework.Vps.CaptureTimeMode.Manual, Resources.Strings.Manual },
                { NationalInstruments.InstrumentFramework.Vps.CaptureTimeMode.Auto, Resources.Strings.Auto }
            };

            return AttributeFactory.CreateEnumAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.CommitThenReadAttributeFromInstrument,
                new HelpSource("Vps.CaptureTimeMode"),
                captureTimeTypeDictionary,
                NationalInstruments.InstrumentFramework.Vps.CaptureTimeMode.Auto);
        }

        /// <summary>
        /// Display strings are the enum member names; unlike the other attributes here it is
        /// AlwaysReadWrite rather than MonitorModeReadOnly.
        /// </summary>
        private IEnumAttribute<WaveformAcquisitionType> CreateWaveformAcquisitionTypeAttribute()
        {
            var waveformAcquisitionTypeDictionary = new Dictionary<WaveformAcquisitionType, string>
            {
                { Internal.WaveformAcquisitionType.SinglePoint, Internal.WaveformAcquisitionType.SinglePoint.ToString() },
                { Internal.WaveformAcquisitionType.HardwareTimedMultiPoint, Internal.WaveformAcquisitionType.HardwareTimedMultiPoint.ToString() }
            };

            return AttributeFactory.CreateEnumAttribute(
                AttributeAccessBehavior.AlwaysReadWrite,
                UpdateBehavior.CommitThenReadAttributeFromInstrument,
                new HelpSource("Vps.SourceAndSampleChannel.WaveformAcquisitionType"),
                waveformAcquisitionTypeDictionary,
                Internal.WaveformAcquisitionType.HardwareTimedMultiPoint);
        }

        /// <summary>
        /// Seconds with milli, micro and nano prefixes, shown to five significant digits.
        /// </summary>
        private DoubleValueFormatter CreateTimeValueFormatter()
        {
            var timeUnits = UnitsFactory.CreateMetricUnits(Units.Seconds, new List<MetricPrefix> { MetricPrefix.Milli, MetricPrefix.Micro, MetricPrefix.Nano });
            return NumericValueFormatterFactory.CreateSignificantDigitsDoubleValueFormatter(timeUnits, SignificantDigits);
        }

        private IEnumAttribute<string> CreateWaveformPlotSourceAttribute()
        {
            var initialValueUnknownDictionary = new Dictionary<string, string> { { NoWaveformSelected, NoWaveformSelected } };

            return AttributeFactory.CreateEnumAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.CommitThenReadAttributeFromInstrument,
                new HelpSource("Vps.WaveformSettings.WaveformPlotSource"),
                initialValueUnknownDictionary,
                NoWaveformSelected);
        }

        /// <summary>
        /// Covers all slots, including those beyond ChannelLimit, each under a key built from the
        /// lexicon's WaveformPlotSource entry and the slot index.
        /// </summary>
        private void ExchangeConfigurationForWaveformPlotSourceAttributes(JContainer container, bool export, ConfigurationLexicon vpsLexicon)
        {
            for (int i = 0; i < MaxNumberOfWaveformAcquisitionPlots; i++)
            {
                vpsLexicon.ExchangeConfiguration(container, vpsLexicon.WaveformPlotSource + i, _waveformPlotSources[i], export);
            }
        }

        /// <summary>
        /// Example with non-idle channels A, B and C: an empty slot 0 takes A; slot 1 holding C
        /// keeps C; slot 2 holding A finds A already taken and falls back to B. Each taken name is
        /// removed, so no two active slots select the same channel.
        /// </summary>
        private void UpdateWaveformPlotSourcesCache(
            InstrumentMemento memento,
            IList<Tuple<Dictionary<string, string>, string>> waveformPlotSourcesCache)
        {
            // ToDictionary throws ArgumentException if two non-idle channels share a name; keys
            // are names and values are aliases.
            var channelNamesAndAliases = memento.GetChannelsInNonIdleMode().ToDictionary(x => x.Name.CurrentValue, x => x.Alias.CurrentValue);
            for (int i = 0; i < ChannelLimit; i++)
            {
                string currentValue = _waveformPlotSources[i].CurrentValue;
                // An empty slot is given the first remaining channel when any channel is still
                // free.
                if (currentValue == NoWaveformSelected && channelNamesAndAliases.Count > 0)
                {
                    currentValue = channelNamesAndAliases.First().Key;
                }

                // A stale selection, or one already used by an earlier slot, is replaced by the
                // first free channel, or by no selection when none remain.
                if (!channelNamesAndAliases.TryGetValue(currentValue, out _))
                {
                    currentValue = channelNamesAndAliases.Count > 0 ? channelNamesAndAliases.First().Key : NoWaveformSelected;
                }

                // When channels run out, the slot gets only the no-selection choice and nothing is
                // removed from the pool.
                if (currentValue == NoWaveformSelected)
                {
                    var dictInWaveformPlotSourcesCache = new Dictionary<string, string> { { NoWaveformSelected, NoWaveformSelected } };
                    waveformPlotSourcesCache.Add(new Tuple<Dictionary<string, string>, string>(dictInWaveformPlotSourcesCache, currentValue));
                    continue;
                }

                // Copied before removing the selection so this slot's choices keep its own channel
                // plus channels that later slots may still take; the filter step trims those.
                var clonedChannelNamesAndAliases = new Dictionary<string, string>(channelNamesAndAliases);
                waveformPlotSourcesCache.Add(new Tuple<Dictionary<string, string>, string>(clonedChannelNamesAndAliases, currentValue));
                channelNamesAndAliases.Remove(currentValue);
            }

            // Pads the slots beyond ChannelLimit with no selection so the cache has an entry for
            // every plot slot.
            for (int i = waveformPlotSourcesCache.Count; i < MaxNumberOfWaveformAcquisitionPlots; i++)
            {
                var dictInWaveformPlotSourcesCache = new Dictionary<string, string> { { NoWaveformSelected, NoWaveformSelected } };
                waveformPlotSourcesCache.Add(new Tuple<Dictionary<string, string>, string>(new Dictionary<string, string>(dictInWaveformPlotSourcesCache), NoWaveformSelected));
            }
        }

        /// <summary>
        /// Each slot keeps its own selection but loses every channel selected by another slot. In
        /// the A, B, C example, slot 0 had A, B, C and ends with only A, since B and C belong to
        /// other slots.
        /// </summary>
        private void FilterRedundantValuesFromWaveformPlotSourcesCache(IList<Tuple<Dictionary<string, string>, string>> waveformPlotSourcesCache)
        {
            var selectedSources = waveformPlotSourcesCache.Select(item => item.Item2).ToList();
            // Empty selections are dropped so the no-selection choice is never stripped from any
            // slot.
            selectedSources.RemoveWhere(source => source.Equals(NoWaveformSelected));
            foreach (var item in waveformPlotSourcesCache)
            {
                var selectedSourcesForItem = selectedSources.Except(new[] { item.Item2 });
                item.Item1.RemoveKeysWhere(x => selectedSourcesForItem.Contains(x));
            }
        }

        private void UpdateWaveformPlotSourcesAttributesFromCache(IList<Tuple<Dictionary<string, string>, string>> waveformPlotSourcesCache)
        {
            for (int i = 0; i < waveformPlotSourcesCache.Count; i++)
            {
                // Replaces each slot's choices and value together, in slot order.
                _waveformPlotSources[i].UpdateSupportedEnumValuePairsAndValue(waveformPlotSourcesCache[i].Item1, waveformPlotSourcesCache[i].Item2);
            }
        }
    }
}

/*
 * Operating-mode strategy for idle channels that configures nothing. Every build, update, query,
 * exchange and formatting call is a no-op, collections come back empty and the range provider is
 * null. A caller driving this strategy gets no hardware or settings effect from it, only these
 * empty results.
 */
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.InstrumentFramework.Plot2DControl;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal sealed class IdleOperatingModeStrategy : IOperatingModeStrategy, IConfigurationExchange
    {
        /// <summary>
        /// NaN rather than a number, so any comparison against this minimum is false.
        /// </summary>
        public double MinimumCaptureTime { get; } = double.NaN;

        /// <summary>
        /// The largest double, so no finite threshold exceeds it.
        /// </summary>
        public double MaximumConductionVoltageOnThreshold { get; } = double.MaxValue;

        public bool IsWaveformPreviewAvailableInDebugControlMode => false;

        public bool UsesAdvancedSequences => false;

        public void BuildTierOneSettings(ISettingsPanelViewModelAttributeBuilder builder, InstrumentViewModel instrumentViewModel)
        { }

        public void BuildTierTwoSettings(TierTwoViewModelAttributeBuilder builder, InstrumentViewModel instrumentViewModel, ChannelViewModel channelViewModel)
        { }

        public void EndUpdateConfiguration(IDriverOperations driverOperations)
        { }

        public void ChangeMonitorMode(IInstrumentMemento instrumentMemento, IDriverOperations driverOperations)
        { }

        public IEnumerable<IAttribute> CollectSynchronizedChannelAttributes()
        {
            // No channel attributes take part in synchronization while idle.
            return Enumerable.Empty<IAttribute>();
        }

        public IEnumerable<IAttributeDisplayInformation> CollectAttributesForTestStandExport(string source)
        {
            return Enumerable.Empty<IAttributeDisplayInformation>();
        }

        public void ExchangeConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export)
        { }

        public IEnumerable<IAttribute> GetAttributesCausingLayoutChange()
        {
            return Enumerable.Empty<IAttribute>();
        }

        public IReadOnlyList<WaveformPreviewSample> GetWaveformPreviewData(double totalDuration)
        {
            // A fresh zero-length array, so callers iterating the preview get no samples whatever
            // the duration.
            return new WaveformPreviewSample[0];
        }

        public void QueryConfiguration(IDriverOperations driverOperations, BatchedAttributeSetter batchedAttributeSetter)
        { }

        public void UpdateConfiguration(IDriverOperations driverOperations, IUpdateInformation updateInformation)
        { }

        public void UpdateMeasurementAttributesFormatting()
        { }

        public void UpdateSetPointsBasedOnRange(ISourceCapabilities sourceCapabilities)
        { }

        public IStatisticsValueSourceRangeProvider CreateRangeProvider(MeasurementType measurementType, IAttributeUpdateStrategy attributeUpdateStrategy)
        {
            // Callers must accept null here; idle mode gives no range provider for any measurement
            // type.
            return null;
        }
    }
}

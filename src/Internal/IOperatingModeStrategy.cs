/*
 * Contract for an operating mode on a channel, on top of the configuration exchange contract. It
 * writes configuration to the driver, reads it back through a batched setter, supplies capture and
 * voltage limits and waveform previews, reports attributes that change layout, need synchronizing
 * or go to TestStand export, and creates statistics range providers.
 */
using System.Collections.Generic;
using NationalInstruments.InstrumentFramework.Document;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal interface IOperatingModeStrategy : IConfigurationExchange
    {
        void UpdateConfiguration(IDriverOperations driverOperations, IUpdateInformation updateInformation);

        void EndUpdateConfiguration(IDriverOperations driverOperations);

        void QueryConfiguration(IDriverOperations driverOperations, BatchedAttributeSetter batchedAttributeSetter);

        void UpdateSetPointsBasedOnRange(ISourceCapabilities sourceCapabilities);

        double MinimumCaptureTime { get; }

        double MaximumConductionVoltageOnThreshold { get; }

        IEnumerable<IAttribute> GetAttributesCausingLayoutChange();

        void UpdateMeasurementAttributesFormatting();

        IEnumerable<IAttribute> CollectSynchronizedChannelAttributes();

        IEnumerable<IAttributeDisplayInformation> CollectAttributesForTestStandExport(string source);

        /// <summary>
        /// Reports whether the preview samples from GetWaveformPreviewData can be shown in debug
        /// control mode.
        /// </summary>
        bool IsWaveformPreviewAvailableInDebugControlMode { get; }
        IReadOnlyList<WaveformPreviewSample> GetWaveformPreviewData(double totalDuration);

        void ChangeMonitorMode(IInstrumentMemento instrumentMemento, IDriverOperations driverOperations);

        /// <summary>
        /// Builds a statistics range provider for one measurement type, using the given attribute
        /// update strategy.
        /// </summary>
        IStatisticsValueSourceRangeProvider CreateRangeProvider(
            MeasurementType measurementType,
            IAttributeUpdateStrategy attributeUpdateStrategy);

        bool UsesAdvancedSequences { get; }
    }
}

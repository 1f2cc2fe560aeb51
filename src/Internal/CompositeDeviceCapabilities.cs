/*
 * Answers capability queries for a group of devices. Each per-source query is passed on to the
 * capabilities object that the device manager returns for that source, so results come from
 * whichever device owns the source. Almost every member is a one-line forward through
 * DeviceCapabilitiesForSource, which casts the returned object to this namespace's
 * IDeviceCapabilities. The debug-session members report no support and complete at once, and
 * reading SupportsSelfCalibration throws.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using NationalInstruments.InstrumentFramework.Debug;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Implements both this namespace's IDeviceCapabilities and the framework interface of the same
    /// name, so one object serves callers of either.
    /// </summary>
    internal sealed class CompositeDeviceCapabilities : BaseCompositeDeviceCapabilities<IDeviceCapabilities>, IDeviceCapabilities, NationalInstruments.InstrumentFramework.IDeviceCapabilities, IRemoteDebugAttributeAccessor
    {
        /// <summary>
        /// No single answer exists for the group, so reading this property throws
        /// NotSupportedException.
        /// </summary>
        public bool SupportsSelfCalibration => throw new System.NotSupportedException();

        public CompositeDeviceCapabilities(IDeviceManager deviceManager) : base(deviceManager)
        {
        }

        /// <summary>
        /// Like the forwards below it, this returns whatever the owning device reports; no range or
        /// flag is combined across devices.
        /// </summary>
        public IRange SourceDelayRangeForSource(SourceIdentificationInformation sourceIdInfo)
        {
            return DeviceCapabilitiesForSource(sourceIdInfo).SourceDelayRangeForSource(sourceIdInfo);
        }

        public bool SupportsSequenceModeForSource(SourceIdentificationInformation sourceIdInfo)
        {
            return DeviceCapabilitiesForSource(sourceIdInfo).SupportsSequenceModeForSource(sourceIdInfo);
        }

        public int DefaultMeasureBufferSizeInSamples(SourceIdentificationInformation sourceIdInfo)
        {
            return DeviceCapabilitiesForSource(sourceIdInfo).DefaultMeasureBufferSizeInSamples(sourceIdInfo);
        }

        public bool SupportsAutoRangeForSource(SourceIdentificationInformation sourceIdInfo)
        {
            return DeviceCapabilitiesForSource(sourceIdInfo).SupportsAutoRangeForSource(sourceIdInfo);
        }

        public bool SupportsSmuMeasurementAutoRangeForSource(SourceIdentificationInformation sourceIdInfo)
        {
            return DeviceCapabilitiesForSource(sourceIdInfo).SupportsSmuMeasurementAutoRangeForSource(sourceIdInfo);
        }

        public bool SupportsWaveformAcquisitionForSource(SourceIdentificationInformation sourceIdInfo)
        {
            return DeviceCapabilitiesForSource(sourceIdInfo).SupportsWaveformAcquisitionForSource(sourceIdInfo);
        }

        public bool SupportsHardwareStartSynchronizationForSource(SourceIdentificationInformation sourceIdInfo)
        {
            return DeviceCapabilitiesForSource(sourceIdInfo).SupportsHardwareStartSynchronizationForSource(sourceIdInfo);
        }

        /// <summary>
        /// This query takes a source name rather than identification information, so it calls the
        /// device manager's name-based lookup directly and casts the result itself.
        /// </summary>
        public bool SupportsLiveMonitorModeForSource(string sourceName)
        {
            return ((IDeviceCapabilities)DeviceManager.GetDeviceCapabilitiesForSource(sourceName)).SupportsLiveMonitorModeForSource(sourceName);
        }

        public bool SupportsAsymmetricLimitsForSource(SourceIdentificationInformation sourceIdInfo)
        {
            return DeviceCapabilitiesForSource(sourceIdInfo).SupportsAsymmetricLimitsForSource(sourceIdInfo);
        }

        public bool SupportsCurrentSlewRate(SourceIdentificationInformation sourceIdInfo)
        {
            return DeviceCapabilitiesForSource(sourceIdInfo).SupportsCurrentSlewRate(sourceIdInfo);
        }

        public bool SupportsConductionVoltage(SourceIdentificationInformation sourceIdInfo)
        {
            return DeviceCapabilitiesForSource(sourceIdInfo).SupportsConductionVoltage(sourceIdInfo);
        }

        public IVpsMeasureCapabilitiesInformation MeasurementCapabilitiesForSource(SourceIdentificationInformation sourceIdInfo)
        {
            return DeviceCapabilitiesForSource(sourceIdInfo).MeasurementCapabilitiesForSource(sourceIdInfo);
        }

        public IEnumerable<Event> Events(SourceIdentificationInformation sourceIdInfo)
        {
            return DeviceCapabilitiesForSource(sourceIdInfo).Events(sourceIdInfo);
        }

        public IEnumerable<OperatingMode> GetSupportedOperatingModes(SourceIdentificationInformation sourceIdentificationInformation)
        {
            return DeviceCapabilitiesForSource(sourceIdentificationInformation).GetSupportedOperatingModes(sourceIdentificationInformation);
        }

        public IEnumerable<string> EventDestinationTerminals(SourceIdentificationInformation sourceIdInfo)
        {
            return DeviceCapabilitiesForSource(sourceIdInfo).EventDestinationTerminals(sourceIdInfo);
        }

        public IRange CompensationFrequencyRange(SourceIdentificationInformation sourceIdInfo)
        {
            return DeviceCapabilitiesForSource(sourceIdInfo).CompensationFrequencyRange(sourceIdInfo);
        }

        public IRange AmperageGainBandwidthRange(SourceIdentificationInformation sourceIdInfo)
        {
            return DeviceCapabilitiesForSource(sourceIdInfo).AmperageGainBandwidthRange(sourceIdInfo);
        }

        public IRange PoleZeroRatioRange(SourceIdentificationInformation sourceIdInfo)
        {
            return DeviceCapabilitiesForSource(sourceIdInfo).PoleZeroRatioRange(sourceIdInfo);
        }

        public IRange VoltageGainBandwidthRange(SourceIdentificationInformation sourceIdInfo)
        {
            return DeviceCapabilitiesForSource(sourceIdInfo).VoltageGainBandwidthRange(sourceIdInfo);
        }

        public IRange SequenceStepDeltaTimeRange(SourceIdentificationInformation sourceIdInfo)
        {
            return DeviceCapabilitiesForSource(sourceIdInfo).SequenceStepDeltaTimeRange(sourceIdInfo);
        }

        public IRange PulseOffTimeRange(SourceIdentificationInformation sourceIdInfo)
        {
            return DeviceCapabilitiesForSource(sourceIdInfo).PulseOffTimeRange(sourceIdInfo);
        }

        public IRange PulseOnTimeRange(SourceIdentificationInformation sourceIdInfo)
        {
            return DeviceCapabilitiesForSource(sourceIdInfo).PulseOnTimeRange(sourceIdInfo);
        }

        public IRange PulseBiasDelayRange(SourceIdentificationInformation sourceIdInfo)
        {
            return DeviceCapabilitiesForSource(sourceIdInfo).PulseBiasDelayRange(sourceIdInfo);
        }

        /// <summary>
        /// Debug sessions are never offered here. The three queries return false no matter which
        /// devices are present.
        /// </summary>
        public bool IsDebugSessionSupported() => false;

        public bool IsDebugSessionEnabled() => false;

        public bool IsDebugSessionServerOutOfProcess() => false;

        /// <summary>
        /// Returns an already completed task, so awaiting it resumes at once. The requested value
        /// is ignored.
        /// </summary>
        public Task SetDebugSessionEnabledAsync(bool newValue) => Task.FromResult<object>(null);

        /// <summary>
        /// Also ignores the value and completes at once.
        /// </summary>
        public Task SetDebugSessionServerOutOfProcessAsync(bool newValue) => Task.FromResult<object>(null);

        public string SpecialDeviceBadgeText(SourceIdentificationInformation sourceIdInfo)
        {
            return DeviceCapabilitiesForSource(sourceIdInfo).SpecialDeviceBadgeText(sourceIdInfo);
        }

        /// <summary>
        /// The cast throws InvalidCastException if the device manager returns capabilities that do
        /// not implement this namespace's IDeviceCapabilities.
        /// </summary>
        private IDeviceCapabilities DeviceCapabilitiesForSource(SourceIdentificationInformation sourceIdInfo)
        {
            return (IDeviceCapabilities)this.DeviceManager.GetDeviceCapabilitiesForSource(sourceIdInfo);
        }
    }
}

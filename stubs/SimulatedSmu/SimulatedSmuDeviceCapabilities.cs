// Stands in for the SMU and its driver: the capabilities the simulated SMU device reports for its channels.
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.InstrumentFramework;
using NationalInstruments.InstrumentFramework.Vps;
using IDeviceCapabilities = NationalInstruments.InstrumentFramework.Vps.IDeviceCapabilities;

namespace SimulatedSmu
{
    /// <summary>All channels of the device are alike: every operating mode, sequences, autorange, waveform, LCR.</summary>
    public sealed class SimulatedSmuDeviceCapabilities : IDeviceCapabilities
    {
        private readonly Dictionary<string, SimulatedSmuSourceCapabilities> _sourceCapabilities;
        private readonly SimulatedSmuMeasureCapabilities _measureCapabilities = new SimulatedSmuMeasureCapabilities();

        public SimulatedSmuDeviceCapabilities(string deviceName, int channelCount)
        {
            DeviceName = deviceName;
            _sourceCapabilities = Enumerable.Range(0, channelCount)
                .ToDictionary(channel => $"{deviceName}/{channel}", channel => new SimulatedSmuSourceCapabilities());
        }

        public string DeviceName { get; }

        public IEnumerable<string> Sources => _sourceCapabilities.Keys;

        public bool SupportsSelfCalibration => true;

        public NationalInstruments.InstrumentFramework.ISourceCapabilities CapabilitiesForSource(SourceIdentificationInformation sourceIdentificationInformation)
        {
            return _sourceCapabilities[sourceIdentificationInformation.Source];
        }

        internal SimulatedSmuSourceCapabilities CapabilitiesForSource(string sourceName)
        {
            return _sourceCapabilities.TryGetValue(sourceName, out var capabilities)
                ? capabilities
                : throw new ArgumentException($"{sourceName} is not a channel of {DeviceName}.", nameof(sourceName));
        }

        public IRange SourceDelayRangeForSource(SourceIdentificationInformation sourceIdentificationInformation)
        {
            return SimulatedSmuRanges.Span(0, 167, global::NationalInstruments.Units.Seconds);
        }

        public int DefaultMeasureBufferSizeInSamples(SourceIdentificationInformation sourceIdentificationInformation)
        {
            return 1000;
        }

        /// <summary>
        /// Every feature query from here on answers true, and the ranges above are the same for
        /// every source. Real SMU models differ in which of these features and ranges they offer.
        /// </summary>
        public bool SupportsSequenceModeForSource(SourceIdentificationInformation sourceIdentificationInformation) => true;

        public bool SupportsAutoRangeForSource(SourceIdentificationInformation sourceIdentificationInformation) => true;

        public bool SupportsSmuMeasurementAutoRangeForSource(SourceIdentificationInformation sourceIdentificationInformation) => true;

        public bool SupportsWaveformAcquisitionForSource(SourceIdentificationInformation sourceIdentificationInformation) => true;

        public bool SupportsAsymmetricLimitsForSource(SourceIdentificationInformation sourceIdentificationInformation) => true;

        public bool SupportsCurrentSlewRate(SourceIdentificationInformation sourceIdentificationInformation) => true;

        public bool SupportsConductionVoltage(SourceIdentificationInformation sourceIdentificationInformation) => true;

        public bool SupportsHardwareStartSynchronizationForSource(SourceIdentificationInformation sourceIdentificationInformation) => true;

        public bool SupportsLiveMonitorModeForSource(string sourceName) => _sourceCapabilities.ContainsKey(sourceName);

        public IRange CompensationFrequencyRange(SourceIdentificationInformation sourceIdentificationInformation)
        {
            return SimulatedSmuRanges.Span(1e3, 1e6, global::NationalInstruments.Units.Hertz);
        }

        public IRange AmperageGainBandwidthRange(SourceIdentificationInformation sourceIdentificationInformation)
        {
            return SimulatedSmuRanges.Span(10, 20e6, global::NationalInstruments.Units.Hertz);
        }

        public IRange PoleZeroRatioRange(SourceIdentificationInformation sourceIdentificationInformation)
        {
            return SimulatedSmuRanges.Span(0.125, 8, global::NationalInstruments.Units.Unspecified);
        }

        public IRange VoltageGainBandwidthRange(SourceIdentificationInformation sourceIdentificationInformation)
        {
            return SimulatedSmuRanges.Span(10, 20e6, global::NationalInstruments.Units.Hertz);
        }

        public IRange SequenceStepDeltaTimeRange(SourceIdentificationInformation sourceIdentificationInformation)
        {
            return SimulatedSmuRanges.Span(10e-6, 21, global::NationalInstruments.Units.Seconds);
        }

        public IRange PulseOffTimeRange(SourceIdentificationInformation sourceIdentificationInformation)
        {
            return SimulatedSmuRanges.Span(10e-6, 167, global::NationalInstruments.Units.Seconds);
        }

        public IRange PulseOnTimeRange(SourceIdentificationInformation sourceIdentificationInformation)
        {
            return SimulatedSmuRanges.Span(50e-6, 0.5, global::NationalInstruments.Units.Seconds);
        }

        public IRange PulseBiasDelayRange(SourceIdentificationInformation sourceIdentificationInformation)
        {
            return SimulatedSmuRanges.Span(0, 167, global::NationalInstruments.Units.Seconds);
        }

        public IVpsMeasureCapabilitiesInformation MeasurementCapabilitiesForSource(SourceIdentificationInformation sourceIdentificationInformation)
        {
            return _measureCapabilities;
        }

        public IEnumerable<Event> Events(SourceIdentificationInformation sourceIdentificationInformation)
        {
            return new[] { Event.SourceTrigger, Event.SourceComplete, Event.MeasureTrigger, Event.MeasureComplete };
        }

        public IEnumerable<OperatingMode> GetSupportedOperatingModes(SourceIdentificationInformation sourceIdentificationInformation)
        {
            // Every operating mode is listed for every channel, LCR modes included. On real
            // hardware only some SMU models offer the LCR modes.
            return Enum.GetValues<OperatingMode>();
        }

        public IEnumerable<string> EventDestinationTerminals(SourceIdentificationInformation sourceIdentificationInformation)
        {
            return Enumerable.Range(0, 8).Select(line => $"/{DeviceName}/TriggerLine{line}");
        }

        public string SpecialDeviceBadgeText(SourceIdentificationInformation sourceIdentificationInformation)
        {
            return null;
        }
    }
}

using System.Collections.Generic;
using NationalInstruments.InstrumentFramework.Debug;

namespace NationalInstruments.InstrumentFramework.Vps
{
    /// <summary>
    /// An interface to describe the behavior of what a device supports.
    /// </summary>
    public interface IDeviceCapabilities : NationalInstruments.InstrumentFramework.IDeviceCapabilities, IRemoteDebugAttributeAccessor
    {
        /// <summary>
        /// Gets a value indicating whether self calibration is supported for the given hardware.
        /// </summary>
        /// <value>Flag indicating whether self calibration is supported. Returns <see langword="true"/> if supported; otherwise, <see langword="false"/>.</value>
        bool SupportsSelfCalibration { get; }

        /// <summary>
        /// The range for the source delay of a given source.
        /// </summary>
        /// <param name="sourceIdentificationInformation">Information about the source.</param>
        /// <returns>An IRange object.</returns>
        IRange SourceDelayRangeForSource(SourceIdentificationInformation sourceIdentificationInformation);

        /// <summary>
        /// The default buffer size that should be used by the measure step buffers.
        /// </summary>
        /// <param name="sourceIdentificationInformation">Information about the source.</param>
        /// <returns>The default buffer size, in samples.</returns>
        int DefaultMeasureBufferSizeInSamples(SourceIdentificationInformation sourceIdentificationInformation);

        /// <summary>
        /// Returns whether or not a given source type will support sequence mode.
        /// </summary>
        /// <param name="sourceIdentificationInformation">Information about the source.</param>
        /// <returns>Flag indicating whether the source supports sequence mode. Returns <see langword="true"/> if supported; otherwise, <see langword="false"/>.</returns>
        bool SupportsSequenceModeForSource(SourceIdentificationInformation sourceIdentificationInformation);

        /// <summary>
        /// Returns true if the given source type supports autoranging.
        /// </summary>
        /// <param name="sourceIdentificationInformation">Information about the source.</param>
        /// <returns>Returns true if the given source type supports autoranging; otherwise, false.</returns>
        bool SupportsAutoRangeForSource(SourceIdentificationInformation sourceIdentificationInformation);

        /// <summary>
        /// Returns true if the given SMU measurement type supports autoranging.
        /// </summary>
        /// <param name="sourceIdentificationInformation">Information about the source.</param>
        /// <returns>Returns true if the given SMU measurement type supports autoranging; otherwise, false.</returns>
        bool SupportsSmuMeasurementAutoRangeForSource(SourceIdentificationInformation sourceIdentificationInformation);

        /// <summary>
        /// Gets a value indicating whether or not a given source type will support waveform acquisition.
        /// </summary>
        /// <param name="sourceIdentificationInformation">Information about the source.</param>
        /// <returns>Flag indicating whether the source supports waveform acquisition. Returns <see langword="true"/> if supported; otherwise, <see langword="false"/>.</returns>
        bool SupportsWaveformAcquisitionForSource(SourceIdentificationInformation sourceIdentificationInformation);

        /// <summary>
        /// Gets a value indicating whether or not a given source type will support asymmetric limits.
        /// </summary>
        /// <param name="sourceIdentificationInformation">Information about the source.</param>
        /// <returns>Flag indicating whether the source supports asymmetric limits. Returns <see langword="true"/> if supported; otherwise, <see langword="false"/>.</returns>
        bool SupportsAsymmetricLimitsForSource(SourceIdentificationInformation sourceIdentificationInformation);

        /// <summary>
        /// Gets a value indicating whether or not current slew rate is supported for current source.
        /// </summary>
        /// <param name="sourceIdentificationInformation">Information about the source.</param>
        /// <returns>Flag indicating whether current slew rate is supported for current source. Returns <see langword="true"/> if supported; otherwise, <see langword="false"/>.</returns>
        bool SupportsCurrentSlewRate(SourceIdentificationInformation sourceIdentificationInformation);

        /// <summary>
        /// Gets a value indicating whether or not a given source type will support conduction voltage.
        /// </summary>
        /// <param name="sourceIdentificationInformation">Information about the source.</param>
        /// <returns>Flag indicating whether the source supports conduction voltage. Returns <see langword="true"/> if supported; otherwise, <see langword="false"/>.</returns>
        bool SupportsConductionVoltage(SourceIdentificationInformation sourceIdentificationInformation);

        /// <summary>
        /// Returns true if the given hardware generation supports hardware start synchronization.
        /// </summary>
        /// <param name="sourceIdentificationInformation">Information about the source.</param>
        /// <returns>Returns true if the given hardware generation supports hardware start synchronization; otherwise, false.</returns>
        bool SupportsHardwareStartSynchronizationForSource(SourceIdentificationInformation sourceIdentificationInformation);

        /// <summary>
        /// Returns true if the hardware for the given source identifier supports monitor mode.
        /// </summary>
        /// <param name="sourceName">The name of the source to check monitor mode supported.</param>
        /// <returns>If true, the given hardware supports monitor mode. If false, it does not support monitor mode.</returns>
        bool SupportsLiveMonitorModeForSource(string sourceName);

        /// <summary>
        /// The frequency range supported by the default measure compensation configuration.
        /// </summary>
        /// <param name="sourceIdentificationInformation">Information about the source.</param>
        /// <returns>An IRange object.</returns>
        IRange CompensationFrequencyRange(SourceIdentificationInformation sourceIdentificationInformation);

        /// <summary>
        /// The amperage gain bandwidth range.
        /// </summary>
        /// <param name="sourceIdentificationInformation">Information about the source.</param>
        /// <returns>An IRange object representing the range Aih.</returns>
        IRange AmperageGainBandwidthRange(SourceIdentificationInformation sourceIdentificationInformation);

        /// <summary>
        /// The pole zero ratio range.
        /// </summary>
        /// <param name="sourceIdentificationInformation">Information about the source.</param>
        /// <returns>An IRange object.</returns>
        IRange PoleZeroRatioRange(SourceIdentificationInformation sourceIdentificationInformation);

        /// <summary>
        /// The voltage gain bandwidth range.
        /// </summary>
        /// <param name="sourceIdentificationInformation">Information about the source.</param>
        /// <returns>An IRange object representing the range Avh.</returns>
        IRange VoltageGainBandwidthRange(SourceIdentificationInformation sourceIdentificationInformation);

        /// <summary>
        /// The range for the Sequence Step Delta Time attribute.
        /// </summary>
        /// <param name="sourceIdentificationInformation">Information about the source.</param>
        /// <returns>An IRange object.</returns>
        IRange SequenceStepDeltaTimeRange(SourceIdentificationInformation sourceIdentificationInformation);

        /// <summary>
        /// The range for the PulseOffTime attribute.
        /// </summary>
        /// <param name="sourceIdentificationInformation">Information about the source.</param>
        /// <returns>An IRange object.</returns>
        IRange PulseOffTimeRange(SourceIdentificationInformation sourceIdentificationInformation);

        /// <summary>
        /// The range for the PulseOnTime attribute.
        /// </summary>
        /// <param name="sourceIdentificationInformation">Information about the source.</param>
        /// <returns>An IRange object.</returns>
        IRange PulseOnTimeRange(SourceIdentificationInformation sourceIdentificationInformation);

        /// <summary>
        /// The range for the PulseBiasDelay attribute.
        /// </summary>
        /// <param name="sourceIdentificationInformation">Information about the source.</param>
        /// <returns>An IRange object.</returns>
        IRange PulseBiasDelayRange(SourceIdentificationInformation sourceIdentificationInformation);

        /// <summary>
        /// Gets an object describing what the measure capabilities are on a given source.
        /// </summary>
        /// <param name="sourceIdentificationInformation">Information about the source.</param>
        /// <returns>An IVpsMeasureCapabilitiesInformation object.</returns>
        IVpsMeasureCapabilitiesInformation MeasurementCapabilitiesForSource(SourceIdentificationInformation sourceIdentificationInformation);

        /// <summary>
        /// Gets a list of events for a given source.
        /// </summary>
        /// <param name="sourceIdentificationInformation">Information about the source.</param>
        /// <returns>An enumeration of <see cref="Event"/> objects.</returns>
        IEnumerable<Event> Events(SourceIdentificationInformation sourceIdentificationInformation);

        /// <summary>
        /// Gets a list of operating modes that a <see cref="VpsSourceAdapter"/> supports.
        /// </summary>
        /// <param name="sourceIdentificationInformation">Information about the source.</param>
        /// <returns>An enumeration of <see cref="OperatingMode"/>.</returns>
        IEnumerable<OperatingMode> GetSupportedOperatingModes(SourceIdentificationInformation sourceIdentificationInformation);

        /// <summary>
        /// Gets a list of host terminals to which an event can be routed.
        /// </summary>
        /// <param name="sourceIdentificationInformation">Information about the source.</param>
        /// <returns>An enumeration of physical channel terminals.</returns>
        IEnumerable<string> EventDestinationTerminals(SourceIdentificationInformation sourceIdentificationInformation);

        /// <summary>
        /// Gets the String for the device specific badge that appears on the top-left corner of the channel header.
        /// </summary>
        /// <param name="sourceIdentificationInformation">Identifies the source to which the attribute belongs.</param>
        /// <returns>The String for the device specific badge</returns>
        /// <remarks>If no device specific badge is required, <see langword="null"/> should be returned.</remarks>
        string SpecialDeviceBadgeText(SourceIdentificationInformation sourceIdentificationInformation);
    }
}

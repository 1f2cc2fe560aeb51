/*
 * Declares the public contract for the Vps instrument layer and holds no state or logic of its
 * own. ISourceCapabilities reports default values and allowed ranges for source and Lcr settings.
 * IMeasurement is a minimal timestamped reading, and a set of enums names the modes and options.
 * IDriverOperations is the driver contract, and most of its members select a channel with a source
 * name string. Its Configure* methods write one setting and matching Query* methods read it back
 * through out parameters or return values. The declarations impose no call order.
 */
using System.Collections.Generic;
using NationalInstruments.Restricted;
using NationalInstruments.Semiconductor.Specifications;

using System;
using System.Diagnostics;

using PrecisionTimeSpan = NationalInstruments.PrecisionTimeSpan;
using Math = System.Math;

using PrecisionDateTime = NationalInstruments.PrecisionDateTime;

namespace NationalInstruments.InstrumentFramework.Vps
{
    /// <summary>
    /// This interface has the same simple name as the framework interface it extends. Inside this
    /// namespace the unqualified name binds to this one, so the base has to be written fully
    /// qualified. It adds defaults and allowed ranges for source levels, limits, slew rates, sense
    /// and transient modes, and every Lcr setting.
    /// </summary>
    public interface ISourceCapabilities : NationalInstruments.InstrumentFramework.ISourceCapabilities
    {
        /// <summary>
        /// Each *RangeDefault property is a single IRange, while the plural properties below list
        /// ranges as IEnumerable&lt;IRange&gt;. The interface itself does not require the default
        /// to be one of the listed entries.
        /// </summary>
        IRange VoltageLevelRangeDefault { get; }
        IRange VoltageLimitRangeDefault { get; }
        IRange AmperageLevelRangeDefault { get; }
        IRange AmperageLimitRangeDefault { get; }
        bool HasInvertedCurrentPolarity { get; }
        double AmperageLevelDefault { get; }
        double VoltageLevelDefault { get; }
        /// <summary>
        /// Because every member must be implemented, VoltageLimitDefault and VoltageLimitRanges
        /// still need a value even when this flag is false.
        /// </summary>
        bool SupportsVoltageLimits { get; }
        double VoltageLimitDefault { get; }
        double AmperageLimitDefault { get; }
        bool SupportsTracking { get; }
        /// <summary>
        /// An IEnumerable may be produced lazily, so callers that count or index it repeatedly
        /// should materialize it once, for example with ToList.
        /// </summary>
        IEnumerable<IRange> AmperageLevelRanges { get; }
        IEnumerable<IRange> AmperageLimitRanges { get; }
        IEnumerable<IRange> VoltageLevelRanges { get; }
        IEnumerable<IRange> VoltageLimitRanges { get; }
        /// <summary>
        /// Rising and falling current slew rates each have their own range and default. They line
        /// up with the separate ConfigureCurrentLevelRisingSlewRate and
        /// ConfigureCurrentLevelFallingSlewRate driver calls.
        /// </summary>
        IRange CurrentLevelRisingSlewRateRange { get; }
        IRange CurrentLevelFallingSlewRateRange { get; }
        double CurrentLevelRisingSlewRateDefault { get; }
        double CurrentLevelFallingSlewRateDefault { get; }
        /// <summary>
        /// These list the SenseMode and TransientResponseMode values offered. ConfigureSense and
        /// ConfigureTransientResponse each take one of them.
        /// </summary>
        IEnumerable<SenseMode> SupportedSenseModes { get; }
        IEnumerable<TransientResponseMode> SupportedTransientResponseModes { get; }

        /// <summary>
        /// Each Lcr setting comes as a Default/Range pair: a double default plus one IRange
        /// bounding it. Unlike the source levels above, there is no list of alternative ranges.
        /// </summary>
        double LcrVoltageLevelDefault { get; }
        IRange LcrVoltageLevelRange { get; }
        double LcrAmperageLevelDefault { get; }
        IRange LcrAmperageLevelRange { get; }
        double LcrVoltageBiasLevelDefault { get; }
        IRange LcrVoltageBiasLevelRange { get; }
        double LcrAmperageBiasLevelDefault { get; }
        IRange LcrAmperageBiasLevelRange { get; }
        double LcrFrequencyDefault { get; }
        IRange LcrFrequencyRange { get; }
        double LcrLoadCapacitanceDefault { get; }
        IRange LcrLoadCapacitanceRange { get; }
        double LcrLoadInductanceDefault { get; }
        IRange LcrLoadInductanceRange { get; }
        double LcrLoadResistanceDefault { get; }
        IRange LcrLoadResistanceRange { get; }
        /// <summary>
        /// The default is a plain double, which matches the double argument of
        /// ConfigureLcrImpedanceRange.
        /// </summary>
        double LcrImpedanceRangeDefault { get; }
        IRange LcrImpedanceRangeRange { get; }
        /// <summary>
        /// This pairs by name with ConfigureLcrCustomMeasurementTime and the Custom member of
        /// LcrMeasurementTime.
        /// </summary>
        double LcrCustomMeasurementTimeDefault { get; }
        IRange LcrCustomMeasurementTimeRange { get; }
    }

    /// <summary>
    /// The interface exposes only a timestamp. Read hands back an IMeasurement, so any measured
    /// values must come from the concrete type an implementation returns.
    /// </summary>
    public interface IMeasurement
    {
        /// <summary>
        /// PrecisionDateTime resolves through the file's alias to
        /// NationalInstruments.PrecisionDateTime.
        /// </summary>
        PrecisionDateTime TimeStamp { get; }
    }

    public enum SmuMode
    {
        /// <summary>
        /// Undefined is pinned to -1, so the named modes count up from 0. As a result
        /// default(SmuMode) and a zero-initialized field are SourceAndSample, not Undefined, and
        /// code that needs an unset marker must assign Undefined explicitly.
        /// </summary>
        Undefined = -1,
        SourceAndSample,
        WaveformAcquisition,
        SingleChannelSweep,
        TwoChannelSweep,
    }

    /// <summary>
    /// On is listed first, so it is value 0 and the default. The same enum is taken by both
    /// ConfigureLcrAutomaticLevelControl and ConfigureLcrDcBiasAutomaticLevelControl.
    /// </summary>
    public enum LcrAutomaticLevelControl
    {
        On,
        Off,
    }

    /// <summary>
    /// Off is value 0 and the default. The Voltage and Current members mirror the separate
    /// LcrVoltageBiasLevel and LcrAmperageBiasLevel capability pairs.
    /// </summary>
    public enum LcrDcBiasSource
    {
        Off,
        Voltage,
        Current,
    }

    /// <summary>
    /// Auto is value 0 and the default. ConfigureLcrImpedanceRangeSource sets this value and
    /// QueryLcrImpedanceRangeSource reads it.
    /// </summary>
    public enum LcrImpedanceRangeSource
    {
        Auto,
        Manual,
        LoadConfiguration,
    }

    public enum LcrMeasurementTime
    {
        Short,
        Medium,
        Long,
        /// <summary>
        /// Custom pairs by name with the numeric time passed to ConfigureLcrCustomMeasurementTime,
        /// which is bounded by LcrCustomMeasurementTimeRange.
        /// </summary>
        Custom,
    }

    /// <summary>
    /// OnboardStorage is value 0 and the default. This value is passed to
    /// ConfigureOpenShortLoadCompensationDataSource.
    /// </summary>
    public enum LcrOpenShortLoadCompensationDataSource
    {
        OnboardStorage,
        AsDefined,
    }

    /// <summary>
    /// Impedance is value 0 and the default for this type.
    /// </summary>
    public enum LcrReferenceValueType
    {
        Impedance,
        Capacitance,
        Inductance,
        Resistance,
    }

    /// <summary>
    /// Voltage is value 0 and the default. The two members line up with ConfigureLcrVoltageLevel
    /// and ConfigureLcrAmperageLevel.
    /// </summary>
    public enum LcrStimulusFunction
    {
        Voltage,
        Current,
    }

    /// <summary>
    /// Members take implicit values in declaration order. The 24 Lcr kinds come first, from
    /// LcrDcVoltageLevel = 0 to LcrQualityFactor = 23, then SmuVoltage = 24 and SmuCurrent = 25.
    /// Inserting a member shifts every value after it, which matters to any code that stores or
    /// casts these as integers.
    /// </summary>
    public enum MeasurementType
    {
        LcrDcVoltageLevel,
        LcrDcCurrentLevel,
        LcrStimulusFrequency,
        LcrDcBias,
        /// <summary>
        /// Complex quantities are split into Real and Imaginary members, and impedance and
        /// admittance also get Magnitude and Phase. Each component is therefore a separate
        /// measurement type.
        /// </summary>
        LcrAcVoltageReal,
        LcrAcVoltageImaginary,
        LcrAcCurrentReal,
        LcrAcCurrentImaginary,
        LcrImpedanceReal,
        LcrImpedanceImaginary,
        LcrImpedanceMagnitude,
        LcrImpedancePhase,
        LcrAdmittanceReal,
        LcrAdmittanceImaginary,
        LcrAdmittanceMagnitude,
        LcrAdmittancePhase,
        /// <summary>
        /// Series and parallel equivalent-circuit forms are separate members for each of
        /// inductance, capacitance and resistance.
        /// </summary>
        LcrSeriesInductance,
        LcrSeriesCapacitance,
        LcrSeriesResistance,
        LcrParallelInductance,
        LcrParallelCapacitance,
        LcrParallelResistance,
        LcrDissipationFactor,
        LcrQualityFactor,
        SmuVoltage,
        SmuCurrent,
    }

    /// <summary>
    /// QueryMergedChannels returns this type. None is value 0 and the default.
    /// </summary>
    public enum MergedChannels
    {
        None,
        Channels_01,
        Channels_23,
        Channels_0123,
    }

    /// <summary>
    /// Idle is value 0, so default(OperatingMode) is Idle. Many driver calls take this value next
    /// to the source name, including Read, ConfigureSweepStep, WaitForGenerationToComplete,
    /// StopOutput, CreateCommitStep and the advanced sequence calls.
    /// </summary>
    public enum OperatingMode
    {
        Idle,
        ConstantCurrent,
        ConstantVoltage,
        PulseVoltage,
        PulseCurrent,
        ListVoltage,
        ListCurrent,
        LCR,
        LcrFrequencySweep,
        LcrDcBiasSweep,
    }

    /// <summary>
    /// Each value is set explicitly to its frequency in hertz, so casting FiftyHertz to int gives
    /// 50 and SixtyHertz gives 60. NotSupported is 0, which is also what
    /// default(PowerLineFrequency) yields. Because every value is explicit, reordering members does
    /// not change them.
    /// </summary>
    public enum PowerLineFrequency
    {
        NotSupported = 0,
        FiftyHertz = 50,
        SixtyHertz = 60,
    }

    /// <summary>
    /// BipolarSymmetric is value 0 and the default.
    /// </summary>
    public enum RangeType
    {
        BipolarSymmetric,
        UnipolarPositive,
        UnipolarNegative,
        BipolarAsymmetric,
    }

    /// <summary>
    /// Local is value 0 and the default. ConfigureSense sets it and QuerySenseMode reads it.
    /// </summary>
    public enum SenseMode
    {
        Local,
        Remote,
    }

    /// <summary>
    /// FirstSetpoint is value 0 and the default. This value is taken by both advanced sequence
    /// calls and by CreateCommitStep.
    /// </summary>
    public enum SequenceBeginBehavior
    {
        FirstSetpoint,
        ZeroVolts,
        ZeroAmps,
    }

    /// <summary>
    /// HoldLastSetpoint is value 0, so an unassigned field of this type means holding the last
    /// value rather than DisableOutput.
    /// </summary>
    public enum SequenceEndBehavior
    {
        HoldLastSetpoint,
        DisableOutput,
    }

    /// <summary>
    /// SinglePoint is value 0 and the default. ConfigureSourceMode sets it and QuerySourceMode
    /// reads it.
    /// </summary>
    public enum SourceMode
    {
        SinglePoint,
        Sequence,
    }

    /// <summary>
    /// NotSupported is value 0, so default(TransientResponseMode) and an unset field read as
    /// NotSupported rather than Normal. Custom pairs by name with the
    /// Configure/QueryCustom*TransientResponseParameters calls, which carry gain bandwidth,
    /// compensation frequency and pole-zero ratio.
    /// </summary>
    public enum TransientResponseMode
    {
        NotSupported,
        Normal,
        Slow,
        Fast,
        Custom,
    }

    /// <summary>
    /// None is value 0 and the default.
    /// </summary>
    public enum TriggerMode
    {
        None,
        Auto,
        Manual,
    }

    /// <summary>
    /// Holds two measurement capability facts: the allowed aperture time span as an IRange and a
    /// plain flag for fetch support.
    /// </summary>
    public interface IVpsMeasureCapabilitiesInformation
    {
        IRange ApertureTimeRange { get; }

        bool SupportsFetch { get; }
    }

    /// <summary>
    /// This interface shares its simple name with both framework bases, so each base is written
    /// fully qualified and this one hides them within the namespace. It also inherits
    /// ISynchronizationOperations&lt;Event&gt;. Most members pick the channel with a source name
    /// string, while session creation, aperture, fetch, trigger, waveform, stop and simulation
    /// calls take a SourceIdentificationInformation instead.
    /// </summary>
    public interface IDriverOperations : NationalInstruments.InstrumentFramework.IDriverOperations, NationalInstruments.InstrumentFramework.Debug.IDriverOperations,
        ISynchronizationOperations<Event>
    {
        // Additional driver operations (or overrides) beyond NationalInstruments.InstrumentFramework.IDriverOperations and NationalInstruments.InstrumentFramework.Debug.IDriverOperations
        void SetActiveSmuMode(SmuMode activeSmuMode);

        /// <summary>
        /// Returns a bool and passes the measurement and an isReadbackValueObsolete flag out. C#
        /// requires both out values to be assigned on any normal return, including false, so check
        /// the bool before using measurement.
        /// </summary>
        bool Read(string sourceName, OperatingMode operatingMode, out IMeasurement measurement, out bool isReadbackValueObsolete);
        /// <summary>
        /// Keyed by source name. The single and multi-channel availability checks mirror
        /// CreateSessionForChannel and CreateSessionForChannels below.
        /// </summary>
        bool IsSessionAvailable(string sourceName);
        bool IsMultiChannelSessionAvailableForSource(string sourceName);
        void CreateSessionForChannel(SourceIdentificationInformation sourceIdInfo,
            SessionType preferredSessionType);
        /// <summary>
        /// The plural form takes any number of sources as one IEnumerable. A lazily built sequence
        /// is evaluated only when the implementation enumerates it.
        /// </summary>
        void CreateSessionForChannels(IEnumerable<SourceIdentificationInformation> sourceIdInfos, SessionType preferredSessionType);
        void AbortAndCloseSession(string sourceName);
        void ConfigureSourceMode(string sourceName, SourceMode sourceMode);
        void ConfigureOperatingMode(string sourceName, OperatingMode operatingMode);
        /// <summary>
        /// The Low and High calls that follow set the two sides of a limit separately, whereas
        /// ConfigureVoltageLimit and ConfigureAmperageLimit take one value.
        /// QueryComplianceLimitSymmetry reads this choice back.
        /// </summary>
        void ConfigureComplianceLimitSymmetry(string sourceName, ComplianceLimitSymmetry complianceLimitSymmetry);
        void ConfigureAmperageLimitLow(string sourceName, double currentLimitLow);
        void ConfigureAmperageLimitHigh(string sourceName, double currentLimitHigh);
        void ConfigureVoltageLimitLow(string sourceName, double voltageLimitLow);
        void ConfigureVoltageLimitHigh(string sourceName, double voltageLimitHigh);
        /// <summary>
        /// Each voltage or amperage level and limit has three setters: an explicit range, an
        /// autorange flag and the value itself. Each setter is mirrored by a Query* method with one
        /// out parameter.
        /// </summary>
        void ConfigureVoltageLimitRange(string sourceName, double voltageLimitRange);
        void ConfigureVoltageLimitAutorange(string sourceName, bool isVoltageLimitAutorange);
        void ConfigureVoltageLimit(string sourceName, double voltageLimit);
        void ConfigureVoltageLevelRange(string sourceName, double voltageLevelRange);
        void ConfigureVoltageLevelAutorange(string sourceName, bool isVoltageLevelAutorange);
        void ConfigureVoltageLevel(string sourceName, double voltageLevel);
        void ConfigureAmperageLimitAutorange(string sourceName, bool isAmperageLimitAutorange);
        void ConfigureAmperageLimitRange(string sourceName, double amperageLimitRange);
        void ConfigureAmperageLimit(string sourceName, double amperageLimit);
        void ConfigureAmperageLevelAutorange(string sourceName, bool isAmperageLevelAutorange);
        void ConfigureAmperageLevelRange(string sourceName, double amperageLevelRange);
        void ConfigureCurrentLevelRisingSlewRate(string sourceName, double currentLevelRisingSlewRate);
        void ConfigureCurrentLevelFallingSlewRate(string sourceName, double currentLevelFallingSlewRate);
        void ConfigureAmperageLevel(string sourceName, double amperageLevel);

        /// <summary>
        /// Measurement autorange is spread over an enable flag, advanced settings, a behavior and
        /// minimum voltage and current ranges. QuerySmuMeasurementAutorangeSettings returns them
        /// together as one value, and each minimum also has its own query.
        /// </summary>
        void ConfigureSmuMeasurementAutorange(string sourceName, bool smuMeasurementAutorangeEnabled);
        /// <summary>
        /// minimumApertureTime is read together with minimumApertureTimeUnit, so the same number
        /// stands for different durations depending on the unit.
        /// </summary>
        void ConfigureSmuMeasurementAutorangeAdvancedSettings(string sourceName, bool isAutoApertureTimeMode, double minimumApertureTime, ApertureTimeUnit minimumApertureTimeUnit);
        void ConfigureSmuMeasurementAutorangeBehavior(string sourceName, AutorangeBehavior autorangeBehavior);
        void ConfigureSmuMeasurementAutorangeMinimumVoltageRange(string sourceName, double minimumVoltageRange);
        void ConfigureSmuMeasurementAutorangeMinimumCurrentRange(string sourceName, double minimumCurrentRange);

        /// <summary>
        /// This call takes the sequence as one bare array. The advanced variants below add begin
        /// and end behavior, operating mode, a delta-time array with its enable flag, and the
        /// output enable state.
        /// </summary>
        void ConfigureSequence(string sourceName, double[] sequenceData);
        void ConfigureSequenceStepDeltaTimeEnabled(string sourceName, bool enabled);
        void ConfigureConductionVoltageOnThreshold(string sourceName, double conductionVoltageOnThreshold);
        void ConfigureConductionVoltageOffThreshold(string sourceName, double conductionVoltageOffThreshold);
        void ConfigureConductionVoltageMode(string sourceName, ConductionVoltageMode conductionVoltageMode);
        /// <summary>
        /// The voltage and amperage variants share one signature apart from the value list.
        /// outputEnabled is passed here rather than through a separate ConfigureOutputEnable call.
        /// </summary>
        void ConfigureAdvancedVoltageSequence(string sourceName, bool enableDeltaTime, SequenceBeginBehavior beginBehavior, SequenceEndBehavior endBehavior, OperatingMode operatingMode, double[] voltageList, double[] stepSequenceDeltaTimes, bool outputEnabled);
        void ConfigureAdvancedAmperageSequence(string sourceName, bool enableDeltaTime, SequenceBeginBehavior beginBehavior, SequenceEndBehavior endBehavior, OperatingMode operatingMode, double[] amperageList, double[] stepSequenceDeltaTimes, bool outputEnabled);
        void ConfigureAdvancedLcrSequence(string sourceName, OperatingMode operatingMode, double[] sequenceData);
        /// <summary>
        /// This call takes only the first step value, plus the begin behavior, mode, output state
        /// and a caller-supplied supportsStepDeltaTime flag.
        /// </summary>
        void CreateCommitStep(string sourceName, bool supportsStepDeltaTime, SequenceBeginBehavior beginBehavior, double firstStep, OperatingMode operatingMode, bool outputEnabled);

        void ConfigureOutputEnable(string sourceName, bool outputEnable);
        void ConfigureSense(string sourceName, SenseMode senseMode);
        void ConfigureOverranging(string sourceName, bool enableOverranging);
        /// <summary>
        /// The aperture time is given in apertureTimeUnit. QueryApertureTimeSettings returns time,
        /// unit and power-line frequency together, and QueryAdvancedOptions bundles those with
        /// source delay, transient response and overranging.
        /// </summary>
        void ConfigureApertureTime(SourceIdentificationInformation sourceIdInfo, double apertureTime, ApertureTimeUnit apertureTimeUnit);
        void ConfigurePowerLineFrequency(string sourceName, PowerLineFrequency powerLineFrequency);
        void ConfigureSourceDelay(string sourceName, double sourceDelay);
        void ConfigureTransientResponse(string sourceName, TransientResponseMode transientResponseMode);
        void ConfigureCustomVoltageTransientResponseParameters(string sourceName, double gainBandwidth, double compensationFrequency, double poleZeroRatio);
        void ConfigureCustomAmperageTransientResponseParameters(string sourceName, double gainBandwidth, double compensationFrequency, double poleZeroRatio);

        void ConfigureOuterChannelForSweep(string sourceName);
        void ConfigureFetchSettings(SourceIdentificationInformation sourceIdInfo, FetchSettings fetchSettings);
        void ConfigureMeasureRecordLength(string sourceName, int measureRecordLength);
        void ConfigureMeasureSettingsForSequenceMode(string sourceName);
        /// <summary>
        /// The trigger source is a plain string. CreateStartTriggerTerminalName returns a string
        /// derived from a master source and its operating mode, and QueryHardwareStartTrigger reads
        /// the type and source back.
        /// </summary>
        void ConfigureHardwareStartTrigger(SourceIdentificationInformation sourceIdInfo, OperatingMode operatingMode, TriggerType triggerType, string triggerSource);
        string CreateStartTriggerTerminalName(SourceIdentificationInformation masterSourceIdInfo,
            OperatingMode masterChannelOperatingMode);
        void QueryHardwareStartTrigger(SourceIdentificationInformation sourceIdInfo, OperatingMode operatingMode, out TriggerType triggerType, out string triggerSource);
        /// <summary>
        /// The enumeration order of sourceList is the only ordering information this call receives.
        /// </summary>
        void SetHardwareStartOrder(IEnumerable<string> sourceList);
        void ConfigureTriggersForWaveformFetch(string sourceName, OperatingMode operatingMode);
        void ConfigureMeasureBufferSize(string sourceName, int measureBufferSize);
        void CommitSession(string sourceName);
        bool IsTriggerRouteValid(string sourceName);

        /// <summary>
        /// Query methods come in two styles, either returning the value directly or filling out
        /// parameters. Both read state for one source name.
        /// </summary>
        bool QueryChannelEnabled(string sourceName);
        bool QueryOutputEnabled(string sourceName);
        SourceMode QuerySourceMode(string sourceName);
        OperatingMode QueryOperatingMode(string sourceName);
        ComplianceLimitSymmetry QueryComplianceLimitSymmetry(string sourceName);
        void QueryVoltageLimitLow(string sourceName, out double voltageLimitLow);
        void QueryVoltageLimitHigh(string sourceName, out double voltageLimitHigh);
        void QueryAmperageLimitLow(string sourceName, out double currentLimitLow);
        void QueryAmperageLimitHigh(string sourceName, out double currentLimitHigh);
        MergedChannels QueryMergedChannels(string sourceName);
        SenseMode QuerySenseMode(string sourceName);
        bool QuerySequenceStepDeltaTimeEnabled(string sourceName);
        void QueryAdvancedOptions(string sourceName, out double sourceDelay, out double apertureTime, out TransientResponseMode transientResponseMode, out bool overrangingEnabled, out ApertureTimeUnit apertureTimeUnit, out PowerLineFrequency powerLineFrequency);
        void QueryCustomVoltageTransientResponseParameters(string sourceName, out double gainBandwidth, out double compensationFrequency, out double poleZeroRatio);
        void QueryCustomAmperageTransientResponseParameters(string sourceName, out double gainBandwidth, out double compensationFrequency, out double poleZeroRatio);
        void QueryApertureTimeSettings(string sourceName, out double apertureTime, out ApertureTimeUnit apertureTimeUnit, out PowerLineFrequency powerLineFrequency);
        void QueryVoltageLevel(string sourceName, out double voltageLevel);
        void QueryVoltageLevelAutorange(string sourceName, out bool isVoltageLevelAutorange);
        void QueryVoltageLevelRange(string sourceName, out double voltageLevelRange);
        void QueryAmperageLevel(string sourceName, out double amperageLevel);
        void QueryAmperageLevelAutorange(string sourceName, out bool isAmperageLevelAutorange);
        void QueryAmperageLevelRange(string sourceName, out double amperageLevelRange);
        void QueryVoltageLimit(string sourceName, out double voltageLimit);
        void QueryVoltageLimitAutorange(string sourceName, out bool isVoltageLimitAutorange);
        void QueryMeasureBufferSize(string sourceName, out int measureBufferSize);
        /// <summary>
        /// Unlike its neighbors, this query is keyed by SourceIdentificationInformation rather than
        /// a name.
        /// </summary>
        double QueryMeasureRecordDeltaTime(SourceIdentificationInformation sourceIdentificationInformation);
        void QueryVoltageLimitRange(string sourceName, out double voltageLimitRange);
        void QueryAmperageLimit(string sourceName, out double amperageLimit);
        void QueryAmperageLimitAutorange(string sourceName, out bool isAmperageLimitAutorange);
        void QueryCurrentLevelRisingSlewRate(string sourceName, out double currentLevelRisingSlewRate);
        void QueryCurrentLevelFallingSlewRate(string sourceName, out double currentLevelFallingSlewRate);
        void QueryAmperageLimitRange(string sourceName, out double amperageLimitRange);
        double QueryActualVoltageRangeForLastFetch(string sourceName);
        double QueryActualAmperageRangeForLastFetch(string sourceName);

        SmuMeasurementAutorangeSettings QuerySmuMeasurementAutorangeSettings(string sourceName);
        double QuerySmuMeasurementAutorangeMinimumVoltageRange(string sourceName);
        double QuerySmuMeasurementAutorangeMinimumCurrentRange(string sourceName);

        void QueryConductionVoltageOnThreshold(string sourceName, out double conductionVoltageOnThreshold);
        void QueryConductionVoltageOffThreshold(string sourceName, out double conductionVoltageOffThreshold);
        void QueryConductionVoltageMode(string sourceName, out ConductionVoltageMode conductionVoltageMode);

        void WaitForGenerationToComplete(string sourceName, OperatingMode operatingMode);
        /// <summary>
        /// Returns a bool along with voltage, amperage and in-compliance arrays and an int
        /// fetchBacklog. The out arrays are assigned even on a false return, so check the bool
        /// first.
        /// </summary>
        bool ReadSweepPoints(string sourceName, out double[] voltages, out double[] amperages, out bool[] inCompliance,
                             out int fetchBacklog);

        /// <summary>
        /// Both Lcr sweep reads return an LcrMeasurement array. This one also reports a
        /// fetchBacklog, while ReadLcrSweepMeasurement reports numberOfMeasurements.
        /// </summary>
        bool ReadLcrSweepPoints(string sourceName, out LcrMeasurement[] measurements, out int fetchBacklog);

        bool ReadLcrSweepMeasurement(string sourceName, out LcrMeasurement[] measurements,
                                     out int numberOfMeasurements);
        void ConfigureSweepStep(string sourceName, OperatingMode operatingMode, double value);
        /// <summary>
        /// Follows the Try pattern: the bool result says whether the waveform arrays and dt were
        /// filled. A single dt is shared by both waveforms.
        /// </summary>
        bool TryReadWaveform(SourceIdentificationInformation sourceIdInfo, int numberOfPoints, out double[] voltageWaveform, out double[] amperageWaveform, out bool[] inCompliance, out double dt);

        void ClearActiveAdvancedSequence(string sourceName);
        void ValidateExistingSessions();

        void StopOutput(SourceIdentificationInformation sourceIdInfo, OperatingMode operatingMode);

        /// <summary>
        /// Pulse setup is split into three parts: timing (on, off, bias delay), levels (bias level,
        /// pulse level and one range), and limits. Limits come in symmetric form with one value
        /// each for bias and pulse, or asymmetric form with low and high for each. Timing, levels
        /// and both limit forms each have a Query counterpart with out parameters.
        /// </summary>
        void ConfigurePulseTimingParameters(string sourceName, double pulseOnTime, double pulseOffTime, double pulseBiasDelay);

        void ConfigurePulseVoltageLevels(string sourceName, double pulseBiasVoltageLevel, double pulseVoltageLevel, double pulseVoltageLevelRange);
        void ConfigurePulseAmperageLevels(string sourceName, double pulseBiasAmperageLevel, double pulseAmperageLevel, double pulseAmperageLevelRange);

        void ConfigureSymmetricPulseVoltageLimits(string sourceName, double pulseBiasVoltageLimit, double pulseVoltageLimit, double pulseVoltageLimitRange);
        /// <summary>
        /// Sets only the pulse voltage limit range, which the symmetric and asymmetric voltage
        /// calls otherwise pass together with their limits.
        /// </summary>
        void ConfigurePulseVoltageLimitRange(string sourceName, double pulseVoltageLimitRange);
        void ConfigureAsymmetricPulseVoltageLimits(string sourceName, double pulseBiasVoltageLimitLow, double pulseBiasVoltageLimitHigh, double pulseVoltageLimitLow, double pulseVoltageLimitHigh, double pulseVoltageLimitRange);
        void ConfigureSymmetricPulseAmperageLimits(string sourceName, double pulseBiasAmperageLimit, double pulseAmperageLimit, double pulseAmperageLimitRange);
        void ConfigureAsymmetricPulseAmperageLimits(string sourceName, double pulseBiasAmperageLimitLow, double pulseBiasAmperageLimitHigh, double pulseAmperageLimitLow, double pulseAmperageLimitHigh, double pulseAmperageLimitRange);

        void QueryPulseTimingParameters(string sourceName, out double pulseOnTime, out double pulseOffTime, out double pulseBiasDelay);

        void QueryPulseVoltageLevels(string sourceName, out double pulseBiasVoltageLevel, out double pulseVoltageLevel, out double pulseVoltageLevelRange);
        void QueryPulseAmperageLevels(string sourceName, out double pulseBiasAmperageLevel, out double pulseAmperageLevel, out double pulseAmperageLevelRange);

        void QuerySymmetricPulseVoltageLimits(string sourceName, out double pulseBiasVoltageLimit, out double pulseVoltageLimit, out double pulseVoltageLimitRange);
        void QueryAsymmetricPulseVoltageLimits(string sourceName, out double pulseBiasVoltageLimitLow, out double pulseBiasVoltageLimitHigh, out double pulseVoltageLimitLow, out double pulseVoltageLimitHigh, out double pulseVoltageLimitRange);
        void QuerySymmetricPulseAmperageLimits(string sourceName, out double pulseBiasAmperageLimit, out double pulseAmperageLimit, out double pulseAmperageLimitRange);
        void QueryAsymmetricPulseAmperageLimits(string sourceName, out double pulseBiasAmperageLimitLow, out double pulseBiasAmperageLimitHigh, out double pulseAmperageLimitLow, out double pulseAmperageLimitHigh, out double pulseAmperageLimitRange);
        /// <summary>
        /// Each Lcr setter takes one value. Level and bias level come in voltage and amperage
        /// forms, mirroring LcrStimulusFunction and the Voltage and Current members of
        /// LcrDcBiasSource, with bounds given by the matching Lcr*Range capability.
        /// </summary>
        void ConfigureLcrStimulusFunction(string sourceName, LcrStimulusFunction stimulusFunction);
        void ConfigureLcrVoltageLevel(string sourceName, double level);
        void ConfigureLcrAmperageLevel(string sourceName, double level);
        void ConfigureLcrDcBiasSource(string sourceName, LcrDcBiasSource dcBiasSource);
        void ConfigureLcrVoltageBiasLevel(string sourceName, double level);
        void ConfigureLcrAmperageBiasLevel(string sourceName, double level);
        void ConfigureLcrStimulusFrequency(string sourceName, double frequency);
        void ConfigureLcrImpedanceRangeSource(string sourceName, LcrImpedanceRangeSource impedanceRangeSource);
        void ConfigureLcrLoadCapacitance(string sourceName, double loadCapacitance);
        void ConfigureLcrLoadInductance(string sourceName, double loadInductance);
        void ConfigureLcrLoadResistance(string sourceName, double loadResistance);
        void ConfigureLcrImpedanceRange(string sourceName, double impedanceRange);
        void ConfigureLcrAutomaticLevelControl(string sourceName, LcrAutomaticLevelControl levelControl);
        void ConfigureLcrDcBiasAutomaticLevelControl(string sourceName, LcrAutomaticLevelControl levelControl);
        void ConfigureLcrMeasurementTime(string sourceName, LcrMeasurementTime measurementTime);
        void ConfigureLcrCustomMeasurementTime(string sourceName, double customMeasurementTime);
        void ConfigureLcrCableLength(string sourceName, CableLength cableLength);

        /// <summary>
        /// Every Lcr setter above has a Query counterpart with one out parameter. The last five of
        /// them follow the compensation members.
        /// </summary>
        void QueryLcrStimulusFunction(string sourceName, out LcrStimulusFunction stimulusFunction);
        void QueryLcrVoltageLevel(string sourceName, out double voltageLevel);
        void QueryLcrAmperageLevel(string sourceName, out double amperageLevel);
        void QueryLcrDcBiasSource(string sourceName, out LcrDcBiasSource dcBiasSource);
        void QueryLcrVoltageBiasLevel(string sourceName, out double voltageBiasLevel);
        void QueryLcrAmperageBiasLevel(string sourceName, out double amperageBiasLevel);
        void QueryLcrStimulusFrequency(string sourceName, out double frequency);
        void QueryLcrImpedanceRangeSource(string sourceName, out LcrImpedanceRangeSource impedanceRangeSource);
        void QueryLcrLoadCapacitance(string sourceName, out double loadCapacitance);
        void QueryLcrLoadInductance(string sourceName, out double loadInductance);
        void QueryLcrLoadResistance(string sourceName, out double loadResistance);
        void QueryLcrImpedanceRange(string sourceName, out double impedanceRange);
        /// <summary>
        /// With params, callers can list frequencies directly, as in (name, 1e3, 1e4), or pass an
        /// existing double[]. A call with no frequencies passes an empty array, though an explicit
        /// null can still be passed.
        /// </summary>
        double[] QueryLcrImpedanceRangesAtStimulusFrequency(string sourceName, params double[] stimulusFrequencies);
        void ConfigureOpenShortLoadCompensationDataSource(string sourceName,
            LcrOpenShortLoadCompensationDataSource dataSource);
        /// <summary>
        /// Open and short compensation take a frequency list, while load compensation takes
        /// LcrLoadCompensationSpot entries. The Custom variants take only the source name.
        /// </summary>
        void PerformOpenCompensation(string sourceName, double[] frequencies);
        void PerformShortCompensation(string sourceName, double[] frequencies);
        void PerformLoadCompensation(string sourceName, LcrLoadCompensationSpot[] spots);
        void PerformOpenCustomCompensation(string sourceName);
        void PerformShortCustomCompensation(string sourceName);
        /// <summary>
        /// Each compensation kind has its own enable flag, which is set here and read back by the
        /// matching Query*CompensationEnabled out call.
        /// </summary>
        void ConfigureOpenCompensationEnabled(string sourceName, bool openCompensationEnabled);
        void ConfigureShortCompensationEnabled(string sourceName, bool shortCompensationEnabled);
        void ConfigureLoadCompensationEnabled(string sourceName, bool loadCompensationEnabled);
        void ConfigureShortCustomCompensationEnabled(string sourceName, bool shortCustomCompensationEnabled);
        (double ConductanceData, double SusceptanceData) QueryOpenCompensationData(string sourceName);
        (double ResistanceData, double ReactanceData) QueryShortCompensationData(string sourceName);
        (double ResistanceData, double ReactanceData) QueryLoadCompensationData(string sourceName);
        void QueryOpenCompensationEnabled(string sourceName, out bool openCompensationEnabled);
        void QueryShortCompensationEnabled(string sourceName, out bool shortCompensationEnabled);
        void QueryLoadCompensationEnabled(string sourceName, out bool loadCompensationEnabled);
        void QueryShortCustomCompensationEnabled(string sourceName, out bool shortCustomCompensationEnabled);
        bool IsDeviceSimulated(SourceIdentificationInformation sourceIdInfo);
        /// <summary>
        /// Follows the Try pattern: the bool result says whether lastPerformed holds a real time.
        /// The result uses DateTime, not the PrecisionDateTime used by IMeasurement.
        /// </summary>
        bool TryQueryCompensationLastPerformed(SourceIdentificationInformation sourceIdInfo,
            CableCompensationProcedureType compensationType, out DateTime lastPerformed);
        void QueryLcrAutomaticLevelControl(string sourceName, out LcrAutomaticLevelControl levelControl);
        void QueryLcrDcBiasAutomaticLevelControl(string sourceName, out LcrAutomaticLevelControl levelControl);
        void QueryLcrMeasurementTime(string sourceName, out LcrMeasurementTime measurementTime);
        void QueryLcrCustomMeasurementTime(string sourceName, out double customMeasurementTime);
        void QueryLcrCableLength(string sourceName, out CableLength cableLength);
        /// <summary>
        /// Takes any Exception and returns a bool, so callers can ask the implementation to
        /// classify a failure instead of matching exception types themselves.
        /// </summary>
        bool IsSessionIrrecoverable(Exception e);
    }
}

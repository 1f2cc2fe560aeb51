/*
 * Maps each setting of a variable power supply, SMU or LCR instrument to the fixed text used to
 * name it, and reads the active function from a JSON configuration. Each key text is held in a
 * private constant and returned by a property of matching name, so callers use the property and
 * never write the text themselves. Some properties are static and can be read without a lexicon
 * object. The rest are instance members or overrides of BaseConfigurationLexicon, so they need an
 * instance and can be reached through the base type. GetFunction is the one member with logic: it
 * looks up the ActiveFunction entry in a JContainer and returns its text, or an empty string when
 * nothing is found there.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Sealed, so the key texts are settled here and no subclass can override InstrumentCategory or
    /// GetFunction again. The class keeps no mutable state: every member either returns a
    /// compile-time constant or reads only the container it is given. Two lexicon instances
    /// therefore always give the same answers, and one instance can be shared freely between
    /// callers.
    /// </summary>
    internal sealed class ConfigurationLexicon : BaseConfigurationLexicon
    {
        /// <summary>
        /// Each constant's value is the exact text a caller uses as a key, so lookups match it
        /// character for character, including case and spaces. Renaming a constant changes nothing
        /// outside this class. Changing its string changes the key that every user of the matching
        /// property gets, so JSON already written under the old text would no longer match.
        /// </summary>
        private const string AdjustToAmperageListKey = "Adjust to Amperage List";
        private const string AdjustToVoltageListKey = "Adjust to Voltage List";
        private const string AmperageCompensationFrequencyKey = "Amperage Compensation Frequency";
        private const string AmperageCursorCollectionKey = "Amperage Cursor Collection";
        private const string AmperageDisplayContainerKey = "Amperage Display Container";
        private const string AmperageDurationListKey = "Amperage Duration List";
        private const string AmperageGainBandwidthKey = "Amperage Gain Bandwidth";
        /// <summary>
        /// The names say Amperage, but the texts for level, auto range, level range, limit, limit
        /// high and low, limit range and sweep start and stop say Current. Other amperage keys,
        /// such as the list, duration list, cursor collection and software limit keys, say
        /// Amperage. Because of this split, a caller must take the text from the property and not
        /// build it from the name.
        /// </summary>
        private const string AmperageLevelAutoRangeKey = "Current Level Auto Range";
        private const string AmperageLevelKey = "Current Level";
        private const string AmperageLevelRangeKey = "Current Level Range";
        /// <summary>
        /// The software-limit settings come in threes: an enabled flag plus high and low values.
        /// The high and low texts end in "Value" but their constant and property names do not. The
        /// same pattern is used for the pulse, pulse bias and voltage level limits further down.
        /// </summary>
        private const string AmperageLevelSoftwareLimitsEnabledKey = "Amperage Level Software Limits Enabled";
        private const string AmperageLevelSoftwareLimitHighKey = "Amperage Level Software Limit High Value";
        private const string AmperageLevelSoftwareLimitLowKey = "Amperage Level Software Limit Low Value";
        private const string AmperageLimitAutoRangeKey = "Current Limit Auto Range";
        /// <summary>
        /// A symmetric limit is held under the plain limit key, while an asymmetric limit uses
        /// separate high and low keys. Compliance Limit Symmetry below is the key that selects
        /// between them, so its value decides which of these entries are meaningful.
        /// </summary>
        private const string AmperageLimitHighKey = "Current Limit High";
        private const string AmperageLimitKey = "Current Limit";
        private const string AmperageLimitLowKey = "Current Limit Low";
        private const string AmperageLimitRangeKey = "Current Limit Range";
        private const string AmperageListKey = "Amperage List";
        private const string AmperagePoleZeroRatioKey = "Amperage Pole Zero Ratio";
        /// <summary>
        /// Begin and end behaviour of a sequence are kept as separate keys for amperage and for
        /// voltage. A change to how sequences start or finish must therefore be made for both
        /// sides, under both pairs of keys.
        /// </summary>
        private const string AmperageSequenceBeginBehaviorKey = "Amperage Sequence Begin Behavior";
        private const string AmperageSequenceEndBehaviorKey = "Amperage Sequence End Behavior";
        private const string AmperageSweepStartKey = "Current Sweep Start";
        private const string AmperageSweepStopKey = "Current Sweep Stop";
        /// <summary>
        /// Aperture time is held as three entries: a value, a mode and a unit. The value is read
        /// together with its unit, so changing one without the other changes what the stored number
        /// means.
        /// </summary>
        private const string ApertureTimeKey = "Aperture Time";
        private const string ApertureTimeModeKey = "Aperture Time Mode";
        private const string ApertureTimeUnitKey = "Aperture Time Unit";
        private const string CaptureTimeKey = "Capture Time";
        private const string CaptureTimeModeKey = "Capture Time Mode";
        /// <summary>
        /// Channel view options and compact view are returned by static properties, so view code
        /// can read these keys without creating a lexicon.
        /// </summary>
        private const string ChannelsViewOptionsKey = "View Options for Channels";
        private const string ChartingGraphsDisplayContainerKey = "Charting Graphs Display Container";
        private const string ChartingStatisticsDisplayContainerKey = "Charting Statistics Display Container";
        private const string ChartingIsPlotVisibleKey = "Is Plot Visible";
        private const string CompactViewKey = "Compact View";
        private const string ComplianceLimitSymmetryKey = "Compliance Limit Symmetry";
        /// <summary>
        /// Unlike the Amperage constants above, these slew rate keys say Current in both the name
        /// and the text.
        /// </summary>
        private const string CurrentLevelRisingSlewRateKey = "Current Level Rising Slew Rate";
        private const string CurrentLevelFallingSlewRateKey = "Current Level Falling Slew Rate";
        private const string EnableMultichannelSessionKey = "Enable Multichannel Session";
        private const string EnableOverrangingKey = "Enable Overranging";
        /// <summary>
        /// The constant's name does not match its text: the instrument category is "Variable Power
        /// Supply". The value is returned through the InstrumentCategory override, so code that
        /// holds only a BaseConfigurationLexicon still gets this text.
        /// </summary>
        private const string InstrumentCategoryKey = "Variable Power Supply";
        /// <summary>
        /// Three separate readback configuration keys keep the SMU, single LCR and LCR sweep
        /// readback settings apart from one another. They are returned by instance properties,
        /// while the measurement names that follow are returned by static ones.
        /// </summary>
        private const string SmuMeasurementReadbackConfigurationKey = "SMU Measurement Readback Configuration";
        private const string LcrMeasurementReadbackConfigurationKey = "LCR Measurement Readback Configuration";
        private const string LcrSweepMeasurementReadbackConfigurationKey = "LCR Sweep Measurement Readback Configuration";
        /// <summary>
        /// Names of single measured quantities, all returned by static properties. The SMU pair
        /// comes first, then the LCR DC levels, AC voltage and current, and impedance and
        /// admittance, each given in both rectangular and polar form.
        /// </summary>
        private const string SmuVoltageMeasurementKey = "SMU Voltage";
        private const string SmuAmperageMeasurementKey = "SMU Amperage";
        private const string LcrDcVoltageLevelKey = "LCR DC Voltage Level";
        private const string LcrDcCurrentLevelKey = "LCR DC Current Level";
        private const string LcrAcVoltageRealKey = "LCR AC Voltage Real";
        private const string LcrAcVoltageImaginaryKey = "LCR AC Voltage Imaginary";
        private const string LcrAcCurrentRealKey = "LCR AC Current Real";
        private const string LcrAcCurrentImaginaryKey = "LCR AC Current Imaginary";
        private const string LcrImpedanceRealKey = "LCR Impedance Real";
        private const string LcrImpedanceImaginaryKey = "LCR Impedance Imaginary";
        private const string LcrImpedanceMagnitudeKey = "LCR Impedance Magnitude";
        private const string LcrImpedancePhaseKey = "LCR Impedance Phase";
        private const string LcrAdmittanceRealKey = "LCR Admittance Real";
        private const string LcrAdmittanceImaginaryKey = "LCR Admittance Imaginary";
        private const string LcrAdmittanceMagnitudeKey = "LCR Admittance Magnitude";
        private const string LcrAdmittancePhaseKey = "LCR Admittance Phase";
        /// <summary>
        /// Series and parallel equivalent-circuit values, followed by dissipation and quality
        /// factor. Like the measurement names above, they are returned by static properties.
        /// </summary>
        private const string LcrSeriesInductanceKey = "LCR Series Inductance";
        private const string LcrSeriesCapacitanceKey = "LCR Series Capacitance";
        private const string LcrSeriesResistanceKey = "LCR Series Resistance";
        private const string LcrParallelInductanceKey = "LCR Parallel Inductance";
        private const string LcrParallelCapacitanceKey = "LCR Parallel Capacitance";
        private const string LcrParallelResistanceKey = "LCR Parallel Resistance";
        private const string LcrDissipationFactorKey = "LCR Dissipation Factor";
        private const string LcrQualityFactorKey = "LCR Quality Factor";
        /// <summary>
        /// The LCR compensation key stands apart from the open, short, load and short-custom
        /// configuration keys, so each kind of compensation is stored as its own entry.
        /// </summary>
        private const string LcrCompensationKey = "LCR Compensation";
        private const string LcrConfigureOpenCompensationKey = "LCR Configure Open Compensation";
        private const string LcrConfigureShortCompensationKey = "LCR Configure Short Compensation";
        private const string LcrConfigureLoadCompensationKey = "LCR Configure Load Compensation";
        private const string LcrConfigureShortCustomCompensationKey = "LCR Configure Short Custom Compensation";
        /// <summary>
        /// Current and previous cable length are kept as two distinct keys, so both values can live
        /// in the same configuration side by side.
        /// </summary>
        private const string LcrCableLengthKey = "LCR Cable Length";
        private const string LcrCableLengthPreviousValueKey = "LCR Cable Length Previous Value";
        /// <summary>
        /// These DC bias sweep texts have no "LCR" prefix, although their constant names do. The
        /// frequency sweep keys below keep the prefix in both the name and the text.
        /// </summary>
        private const string LcrDcBiasSweepStartKey = "DC Bias Sweep Start";
        private const string LcrDcBiasSweepStopKey = "DC Bias Sweep Stop";
        private const string LcrFrequencySweepStartKey = "LCR Frequency Sweep Start";
        private const string LcrFrequencySweepStopKey = "LCR Frequency Sweep Stop";
        /// <summary>
        /// List range keys for amperage and voltage are separate from the level and limit range
        /// keys above, so list sourcing keeps its own ranges.
        /// </summary>
        private const string ListAmperageRangeKey = "List Amperage Range";
        private const string ListVoltageRangeKey = "List Voltage Range";
        private const string MeasurementEnabledKey = "Measurement Enabled";
        private const string NumberOfSweepPointsKey = "Number of Sweep Points";
        private const string OperatingModeKey = "Operating Mode";
        private const string OutputEnabledKey = "Output Enabled";
        private const string PowerLineFrequencyKey = "Power Line Frequency";
        /// <summary>
        /// Pulse amperage has level and limit keys, each with its own range key, plus software
        /// limits. Pulse voltage below follows the same shape.
        /// </summary>
        private const string PulseAmperageLevelKey = "Pulse Amperage Level";
        private const string PulseAmperageLevelRangeKey = "Pulse Amperage Level Range";
        private const string PulseAmperageLevelSoftwareLimitsEnabledKey = "Pulse Amperage Level Software Limits Enabled";
        private const string PulseAmperageLevelSoftwareLimitHighKey = "Pulse Amperage Level Software Limit High Value";
        private const string PulseAmperageLevelSoftwareLimitLowKey = "Pulse Amperage Level Software Limit Low Value";
        private const string PulseAmperageLimitHighKey = "Pulse Amperage Limit High";
        private const string PulseAmperageLimitKey = "Pulse Amperage Limit";
        private const string PulseAmperageLimitLowKey = "Pulse Amperage Limit Low";
        private const string PulseAmperageLimitRangeKey = "Pulse Amperage Limit Range";
        /// <summary>
        /// Pulse bias amperage and voltage have level, limit and software-limit keys, but, unlike
        /// pulse level and limit, no range key of their own.
        /// </summary>
        private const string PulseBiasAmperageLevelKey = "Pulse Bias Amperage Level";
        private const string PulseBiasAmperageLevelSoftwareLimitsEnabledKey = "Pulse Bias Amperage Level Software Limits Enabled";
        private const string PulseBiasAmperageLevelSoftwareLimitHighKey = "Pulse Bias Amperage Level Software Limit High Value";
        private const string PulseBiasAmperageLevelSoftwareLimitLowKey = "Pulse Bias Amperage Level Software Limit Low Value";
        private const string PulseBiasAmperageLimitHighKey = "Pulse Bias Amperage Limit High";
        private const string PulseBiasAmperageLimitKey = "Pulse Bias Amperage Limit";
        private const string PulseBiasAmperageLimitLowKey = "Pulse Bias Amperage Limit Low";
        private const string PulseBiasVoltageLevelKey = "Pulse Bias Voltage Level";
        private const string PulseBiasVoltageLevelSoftwareLimitsEnabledKey = "Pulse Bias Voltage Level Software Limits Enabled";
        private const string PulseBiasVoltageLevelSoftwareLimitHighKey = "Pulse Bias Voltage Level Software Limit High Value";
        private const string PulseBiasVoltageLevelSoftwareLimitLowKey = "Pulse Bias Voltage Level Software Limit Low Value";
        private const string PulseBiasVoltageLimitHighKey = "Pulse Bias Voltage Limit High";
        private const string PulseBiasVoltageLimitKey = "Pulse Bias Voltage Limit";
        private const string PulseBiasVoltageLimitLowKey = "Pulse Bias Voltage Limit Low";
        /// <summary>
        /// Pulse on and off times are separate keys. Together with the pulse level, limit and bias
        /// keys they make up a full pulse configuration.
        /// </summary>
        private const string PulseOffTimeKey = "Pulse Off Time";
        private const string PulseOnTimeKey = "Pulse On Time";
        private const string PulseVoltageLevelKey = "Pulse Voltage Level";
        private const string PulseVoltageLevelRangeKey = "Pulse Voltage Level Range";
        private const string PulseVoltageLevelSoftwareLimitsEnabledKey = "Pulse Voltage Level Software Limits Enabled";
        private const string PulseVoltageLevelSoftwareLimitHighKey = "Pulse Voltage Level Software Limit High Value";
        private const string PulseVoltageLevelSoftwareLimitLowKey = "Pulse Voltage Level Software Limit Low Value";
        private const string PulseVoltageLimitHighKey = "Pulse Voltage Limit High";
        private const string PulseVoltageLimitKey = "Pulse Voltage Limit";
        private const string PulseVoltageLimitLowKey = "Pulse Voltage Limit Low";
        private const string PulseVoltageLimitRangeKey = "Pulse Voltage Limit Range";
        private const string SenseModeKey = "Sense Mode";
        private const string ShowIdleChannelsKey = "Show Idle Channels";
        private const string ShowPowerCalculationKey = "Show Power Calculation";
        /// <summary>
        /// Autorange settings for SMU measurements. Minimum aperture time is again stored as a
        /// value with its own unit key, in the same way as Aperture Time above.
        /// </summary>
        private const string SmuMeasurementAutorangeKey = "Smu Measurement Autorange";
        private const string AutorangeApertureTimeModeKey = "Autorange Aperture Time Mode";
        private const string AutorangeMinimumApertureTimeKey = "Autorange Minimum Aperture Time";
        private const string AutorangeMinimumApertureTimeUnitKey = "Autorange Minimum Aperture Time Unit";
        private const string AutorangeBehaviorKey = "Autorange Behavior";
        private const string AutorangeMinimumVoltageRangeKey = "Autorange Minimum Voltage Range";
        private const string AutorangeMinimumCurrentRangeKey = "Autorange Minimum Current Range";
        private const string SmuModeKey = "SMU Mode";
        private const string SourceAndSampleGraphConfigurationKey = "Source And Sample Graph Configuration";
        private const string SourceDelayKey = "Source Delay";
        /// <summary>
        /// Sweep settings: channel type, instrument mode, graph and legend containers, and scale.
        /// Sweep Graph Configuration is returned by a static property, while the other sweep keys
        /// are instance properties.
        /// </summary>
        private const string SweepChannelTypeKey = "Sweep Channel Type";
        private const string SweepInstrumentModeKey = "Sweep Instrument Mode";
        private const string SweepGraphConfigurationKey = "Sweep Graph Configuration";
        private const string SweepGraphDisplayContainerKey = "Sweep Graph Display Container";
        private const string SweepLegendDisplayContainerKey = "Sweep Legend Display Container";
        private const string SweepScaleKey = "Sweep Scale";
        /// <summary>
        /// Transient response is held as a configuration key plus a mode key, and the trigger keys
        /// follow the same pattern with an added source key.
        /// </summary>
        private const string TransientResponseConfigurationKey = "Transient Response Configuration";
        private const string TransientResponseModeKey = "Transient Response Mode";
        private const string TriggerConfigurationKey = "Trigger Configuration";
        private const string TriggerModeKey = "Trigger Mode";
        private const string TriggerSourceKey = "Trigger Source";
        /// <summary>
        /// The voltage group mirrors the amperage group key for key, except for the slew rate keys.
        /// Its texts use "Voltage" everywhere, so level, limit and sweep texts line up with their
        /// names here.
        /// </summary>
        private const string VoltageCompensationFrequencyKey = "Voltage Compensation Frequency";
        private const string VoltageCursorCollectionKey = "Voltage Cursor Collection";
        private const string VoltageDisplayContainerKey = "Voltage Display Container";
        private const string VoltageDurationListKey = "Voltage Duration List";
        private const string VoltageGainBandwidthKey = "Voltage Gain Bandwidth";
        private const string VoltageLevelAutoRangeKey = "Voltage Level Auto Range";
        private const string VoltageLevelKey = "Voltage Level";
        private const string VoltageLevelRangeKey = "Voltage Level Range";
        private const string VoltageLimitAutoRangeKey = "Voltage Limit Auto Range";
        private const string VoltageLevelSoftwareLimitsEnabledKey = "Voltage Level Software Limits Enabled";
        private const string VoltageLevelSoftwareLimitHighKey = "Voltage Level Software Limit High Value";
        private const string VoltageLevelSoftwareLimitLowKey = "Voltage Level Software Limit Low Value";
        private const string VoltageLimitHighKey = "Voltage Limit High";
        private const string VoltageLimitKey = "Voltage Limit";
        private const string VoltageLimitLowKey = "Voltage Limit Low";
        private const string VoltageLimitRangeKey = "Voltage Limit Range";
        private const string VoltageListKey = "Voltage List";
        private const string VoltagePoleZeroRatioKey = "Voltage Pole Zero Ratio";
        private const string VoltageSequenceBeginBehaviorKey = "Voltage Sequence Begin Behavior";
        private const string VoltageSequenceEndBehaviorKey = "Voltage Sequence End Behavior";
        private const string VoltageSweepStartKey = "Voltage Sweep Start";
        private const string VoltageSweepStopKey = "Voltage Sweep Stop";
        /// <summary>
        /// The text for WaveformPlotSourceKey ends with a space, and lookups through
        /// WaveformPlotSource must match that trailing space exactly.
        /// </summary>
        private const string WaveformAcquisitionConfigurationKey = "Waveform Acquisition Configuration";
        private const string WaveformAcquisitionCursorCollectionKey = "Waveform Acquisition Cursor Collection";
        private const string WaveformAcquisitionGraphConfigurationKey = "Waveform Acquisition Graph Configuration";
        private const string WaveformPlotSourceKey = "Waveform Plot Source ";
        private const string WaveformVoltagePlotVisibleKey = "Waveform Voltage Plot Visible";
        private const string WaveformAmperagePlotVisibleKey = "Waveform Amperage Plot Visible";
        private const string WaveformSettingsKey = "Waveform Settings";
        /// <summary>
        /// LCR stimulus settings: function, AC level, DC bias source and level, frequency,
        /// impedance range and load values, level control and measurement time.
        /// </summary>
        private const string LcrStimulusFunctionKey = "LCR Stimulus Function";
        private const string LcrVoltageLevelKey = "LCR Voltage Level";
        private const string LcrAmperageLevelKey = "LCR Amperage Level";
        private const string LcrDcBiasSourceKey = "LCR DC Bias Source";
        private const string LcrVoltageBiasLevelKey = "LCR Voltage Bias Level";
        private const string LcrAmperageBiasLevelKey = "LCR Amperage Bias Level";
        private const string LcrStimulusFrequencyKey = "LCR Stimulus Frequency";
        private const string LcrImpedanceRangeSourceKey = "LCR Impedance Range Source";
        private const string LcrLoadCapacitanceKey = "LCR Load Capacitance";
        private const string LcrLoadInductanceKey = "LCR Load Inductance";
        private const string LcrLoadResistanceKey = "LCR Load Resistance";
        private const string LcrImpedanceRangeKey = "LCR Impedance Range";
        private const string LcrAutomaticLevelControlKey = "LCR Automatic Level Control";
        private const string LcrDcBiasAutomaticLevelControlKey = "LCR DC Bias Automatic Level Control";
        private const string LcrMeasurementTimeKey = "LCR Measurement Time";
        private const string LcrCustomMeasurementTimeKey = "LCR Custom Measurement Time";
        /// <summary>
        /// Conduction voltage settings consist of separate on and off thresholds plus a mode key.
        /// </summary>
        private const string ConductionVoltageOnThresholdKey = "Conduction Voltage On Threshold";
        private const string ConductionVoltageOffThresholdKey = "Conduction Voltage Off Threshold";
        private const string ConductionVoltageModeKey = "Conduction Voltage Mode";
        /// <summary>
        /// Static, so code that has no lexicon object can still read these view and layout keys.
        /// </summary>
        public static string ChannelsViewOptions { get { return ChannelsViewOptionsKey; } }
        public static string CompactView { get { return CompactViewKey; } }
        /// <summary>
        /// These readback configuration properties are instance members, unlike the static
        /// measurement-name properties that follow, so reading them needs a lexicon object.
        /// </summary>
        public string LcrMeasurementReadbackConfiguration {get {return LcrMeasurementReadbackConfigurationKey;}}
        public string SmuMeasurementReadbackConfiguration {get {return SmuMeasurementReadbackConfigurationKey;}}
        public string LcrSweepMeasurementReadbackConfiguration { get { return LcrSweepMeasurementReadbackConfigurationKey; } }
        /// <summary>
        /// Static measurement names, so code that labels or looks up readings can reach them
        /// without creating a lexicon.
        /// </summary>
        public static string SmuVoltageMeasurement { get { return SmuVoltageMeasurementKey; } }
        public static string SmuAmperageMeasurement { get { return SmuAmperageMeasurementKey; } }
        public static string LcrDcVoltageLevel { get { return LcrDcVoltageLevelKey; } }
        public static string LcrDcCurrentLevel { get { return LcrDcCurrentLevelKey; } }
        public static string LcrAcVoltageReal { get { return LcrAcVoltageRealKey; } }
        public static string LcrAcVoltageImaginary { get { return LcrAcVoltageImaginaryKey; } }
        public static string LcrAcCurrentReal { get { return LcrAcCurrentRealKey; } }
        public static string LcrAcCurrentImaginary { get { return LcrAcCurrentImaginaryKey; } }
        public static string LcrImpedanceReal { get { return LcrImpedanceRealKey; } }
        public static string LcrImpedanceImaginary { get { return LcrImpedanceImaginaryKey; } }
        public static string LcrImpedanceMagnitude { get { return LcrImpedanceMagnitudeKey; } }
        public static string LcrImpedancePhase { get { return LcrImpedancePhaseKey; } }
        public static string LcrAdmittanceReal { get { return LcrAdmittanceRealKey; } }
        public static string LcrAdmittanceImaginary { get { return LcrAdmittanceImaginaryKey; } }
        public static string LcrAdmittanceMagnitude { get { return LcrAdmittanceMagnitudeKey; } }
        public static string LcrAdmittancePhase { get { return LcrAdmittancePhaseKey; } }
        public static string LcrSeriesInductance { get { return LcrSeriesInductanceKey; } }
        public static string LcrSeriesCapacitance { get { return LcrSeriesCapacitanceKey; } }
        public static string LcrSeriesResistance { get { return LcrSeriesResistanceKey; } }
        public static string LcrParallelInductance { get { return LcrParallelInductanceKey; } }
        public static string LcrParallelCapacitance { get { return LcrParallelCapacitanceKey; } }
        public static string LcrParallelResistance { get { return LcrParallelResistanceKey; } }
        public static string LcrDissipationFactor { get { return LcrDissipationFactorKey; } }
        public static string LcrQualityFactor { get { return LcrQualityFactorKey; } }
        /// <summary>
        /// Idle-channel, power-calculation, graph configuration and waveform settings keys are also
        /// static, so display code can reach them directly.
        /// </summary>
        public static string ShowIdleChannels { get { return ShowIdleChannelsKey; } }
        public static string ShowPowerCalculation { get { return ShowPowerCalculationKey; } }
        public static string SourceAndSampleGraphConfiguration { get { return SourceAndSampleGraphConfigurationKey; } }
        public static string SweepGraphConfiguration { get { return SweepGraphConfigurationKey; } }
        public static string WaveformAcquisitionGraphConfiguration { get { return WaveformAcquisitionGraphConfigurationKey; } }
        public static string WaveformSettings { get { return WaveformSettingsKey; } }
        /// <summary>
        /// From here on the properties are instance members and need a ConfigurationLexicon object
        /// to read them.
        /// </summary>
        public string AdjustToAmperageList { get { return AdjustToAmperageListKey; } }
        public string AdjustToVoltageList { get { return AdjustToVoltageListKey; } }
        public string AmperageCompensationFrequency { get { return AmperageCompensationFrequencyKey; } }
        public string AmperageCursorCollection { get { return AmperageCursorCollectionKey; } }
        public string AmperageDisplayContainer { get { return AmperageDisplayContainerKey; } }
        public string AmperageDurationList { get { return AmperageDurationListKey; } }
        public string AmperageGainBandwidth { get { return AmperageGainBandwidthKey; } }
        /// <summary>
        /// Returns "Current Level", not "Amperage Level", because it reads AmperageLevelKey.
        /// </summary>
        public string AmperageLevel { get { return AmperageLevelKey; } }
        public string AmperageLevelAutoRange { get { return AmperageLevelAutoRangeKey; } }
        public string AmperageLevelRange { get { return AmperageLevelRangeKey; } }
        public string AmperageLevelSoftwareLimitsEnabled { get { return AmperageLevelSoftwareLimitsEnabledKey; } }
        public string AmperageLevelSoftwareLimitHigh { get { return AmperageLevelSoftwareLimitHighKey; } }
        public string AmperageLevelSoftwareLimitLow { get { return AmperageLevelSoftwareLimitLowKey; } }
        public string AmperageLimit { get { return AmperageLimitKey; } }
        public string AmperageLimitHigh { get { return AmperageLimitHighKey; } }
        public string AmperageLimitLow { get { return AmperageLimitLowKey; } }
        public string AmperageLimitAutoRange { get { return AmperageLimitAutoRangeKey; } }
        public string AmperageLimitRange { get { return AmperageLimitRangeKey; } }
        public string AmperageList { get { return AmperageListKey; } }
        public string AmperagePoleZeroRatio { get { return AmperagePoleZeroRatioKey; } }
        public string AmperageSequenceBeginBehavior { get { return AmperageSequenceBeginBehaviorKey; } }
        public string AmperageSequenceEndBehavior { get { return AmperageSequenceEndBehaviorKey; } }
        /// <summary>
        /// Returns "Current Sweep Start" and "Current Sweep Stop", following the Current wording of
        /// the amperage level and limit keys.
        /// </summary>
        public string AmperageSweepStart { get { return AmperageSweepStartKey; } }
        public string AmperageSweepStop { get { return AmperageSweepStopKey; } }
        public string ApertureTime { get { return ApertureTimeKey; } }
        public string ApertureTimeMode { get { return ApertureTimeModeKey; } }
        public string ApertureTimeUnit { get { return ApertureTimeUnitKey; } }
        public string CaptureTime { get { return CaptureTimeKey; } }
        public string CaptureTimeMode { get { return CaptureTimeModeKey; } }
        public string ChartingGraphsDisplayContainer { get { return ChartingGraphsDisplayContainerKey; } }
        public string ChartingStatisticsDisplayContainer { get { return ChartingStatisticsDisplayContainerKey; } }
        public string ChartingIsPlotVisible { get { return ChartingIsPlotVisibleKey; } }
        public string ComplianceLimitSymmetry { get { return ComplianceLimitSymmetryKey; } }
        public string CurrentLevelRisingSlewRate { get { return CurrentLevelRisingSlewRateKey; } }
        public string CurrentLevelFallingSlewRate { get { return CurrentLevelFallingSlewRateKey; } }
        public string EnableMultichannelSession { get { return EnableMultichannelSessionKey; } }
        public string EnableOverranging { get { return EnableOverrangingKey; } }
        /// <summary>
        /// Overrides the base member so that callers working through BaseConfigurationLexicon get
        /// "Variable Power Supply" as the category.
        /// </summary>
        public override string InstrumentCategory { get { return InstrumentCategoryKey; } }
        public string ListAmperageRange { get { return ListAmperageRangeKey; } }
        public string ListVoltageRange { get { return ListVoltageRangeKey; } }
        public string MeasurementEnabled { get { return MeasurementEnabledKey; } }
        public string NumberOfSweepPoints { get { return NumberOfSweepPointsKey; } }
        public string OperatingMode { get { return OperatingModeKey; } }
        public string OutputEnabled { get { return OutputEnabledKey; } }
        public string PowerLineFrequency { get { return PowerLineFrequencyKey; } }
        public string PulseAmperageLevel { get { return PulseAmperageLevelKey; } }
        public string PulseAmperageLevelRange { get { return PulseAmperageLevelRangeKey; } }
        public string PulseAmperageLevelSoftwareLimitsEnabled { get { return PulseAmperageLevelSoftwareLimitsEnabledKey; } }
        public string PulseAmperageLevelSoftwareLimitHigh { get { return PulseAmperageLevelSoftwareLimitHighKey; } }
        public string PulseAmperageLevelSoftwareLimitLow { get { return PulseAmperageLevelSoftwareLimitLowKey; } }
        public string PulseAmperageLimit { get { return PulseAmperageLimitKey; } }
        public string PulseAmperageLimitHigh { get { return PulseAmperageLimitHighKey; } }
        public string PulseAmperageLimitLow { get { return PulseAmperageLimitLowKey; } }
        public string PulseAmperageLimitRange { get { return PulseAmperageLimitRangeKey; } }
        public string PulseBiasAmperageLevel { get { return PulseBiasAmperageLevelKey; } }
        public string PulseBiasAmperageLevelSoftwareLimitsEnabled { get { return PulseBiasAmperageLevelSoftwareLimitsEnabledKey; } }
        public string PulseBiasAmperageLevelSoftwareLimitHigh { get { return PulseBiasAmperageLevelSoftwareLimitHighKey; } }
        public string PulseBiasAmperageLevelSoftwareLimitLow { get { return PulseBiasAmperageLevelSoftwareLimitLowKey; } }
        public string PulseBiasAmperageLimit { get { return PulseBiasAmperageLimitKey; } }
        public string PulseBiasAmperageLimitHigh { get { return PulseBiasAmperageLimitHighKey; } }
        public string PulseBiasAmperageLimitLow { get { return PulseBiasAmperageLimitLowKey; } }
        public string PulseBiasVoltageLevel { get { return PulseBiasVoltageLevelKey; } }
        public string PulseBiasVoltageLevelSoftwareLimitsEnabled { get { return PulseBiasVoltageLevelSoftwareLimitsEnabledKey; } }
        public string PulseBiasVoltageLevelSoftwareLimitHigh { get { return PulseBiasVoltageLevelSoftwareLimitHighKey; } }
        public string PulseBiasVoltageLevelSoftwareLimitLow { get { return PulseBiasVoltageLevelSoftwareLimitLowKey; } }
        public string PulseBiasVoltageLimit { get { return PulseBiasVoltageLimitKey; } }
        public string PulseBiasVoltageLimitHigh { get { return PulseBiasVoltageLimitHighKey; } }
        public string PulseBiasVoltageLimitLow { get { return PulseBiasVoltageLimitLowKey; } }
        public string PulseOffTime { get { return PulseOffTimeKey; } }
        public string PulseOnTime { get { return PulseOnTimeKey; } }
        public string PulseVoltageLevel { get { return PulseVoltageLevelKey; } }
        public string PulseVoltageLevelRange { get { return PulseVoltageLevelRangeKey; } }
        public string PulseVoltageLevelSoftwareLimitsEnabled { get { return PulseVoltageLevelSoftwareLimitsEnabledKey; } }
        public string PulseVoltageLevelSoftwareLimitHigh { get { return PulseVoltageLevelSoftwareLimitHighKey; } }
        public string PulseVoltageLevelSoftwareLimitLow { get { return PulseVoltageLevelSoftwareLimitLowKey; } }
        public string PulseVoltageLimit { get { return PulseVoltageLimitKey; } }
        public string PulseVoltageLimitHigh { get { return PulseVoltageLimitHighKey; } }
        public string PulseVoltageLimitLow { get { return PulseVoltageLimitLowKey; } }
        public string PulseVoltageLimitRange { get { return PulseVoltageLimitRangeKey; } }
        public string SenseMode { get { return SenseModeKey; } }
        public string SmuMeasurementAutorange { get { return SmuMeasurementAutorangeKey; } }
        public string AutorangeApertureTimeMode { get { return AutorangeApertureTimeModeKey; } }
        public string AutorangeMinimumApertureTime { get { return AutorangeMinimumApertureTimeKey; } }
        public string AutorangeMinimumApertureTimeUnit { get { return AutorangeMinimumApertureTimeUnitKey; } }
        public string AutorangeBehavior { get { return AutorangeBehaviorKey; } }
        public string AutorangeMinimumVoltageRange { get { return AutorangeMinimumVoltageRangeKey; } }
        public string AutorangeMinimumCurrentRange { get { return AutorangeMinimumCurrentRangeKey; } }
        public string SmuMode { get { return SmuModeKey; } }
        public string SourceDelay { get { return SourceDelayKey; } }
        public string SweepChannelType { get { return SweepChannelTypeKey; } }
        public string SweepInstrumentMode { get { return SweepInstrumentModeKey; } }
        public string SweepGraphDisplayContainer { get { return SweepGraphDisplayContainerKey; } }
        public string SweepLegendDisplayContainer { get { return SweepLegendDisplayContainerKey; } }
        public string SweepScale { get { return SweepScaleKey; } }
        public string TransientResponseConfiguration { get { return TransientResponseConfigurationKey; } }
        public string TransientResponseMode { get { return TransientResponseModeKey; } }
        public string TriggerConfiguration { get { return TriggerConfigurationKey; } }
        public string TriggerMode { get { return TriggerModeKey; } }
        public string TriggerSource { get { return TriggerSourceKey; } }
        public string VoltageCompensationFrequency { get { return VoltageCompensationFrequencyKey; } }
        public string VoltageCursorCollection { get { return VoltageCursorCollectionKey; } }
        public string VoltageDisplayContainer { get { return VoltageDisplayContainerKey; } }
        public string VoltageDurationList { get { return VoltageDurationListKey; } }
        public string VoltageGainBandwidth { get { return VoltageGainBandwidthKey; } }
        public string VoltageLevel { get { return VoltageLevelKey; } }
        public string VoltageLevelAutoRange { get { return VoltageLevelAutoRangeKey; } }
        public string VoltageLevelRange { get { return VoltageLevelRangeKey; } }
        public string VoltageLevelSoftwareLimitsEnabled { get { return VoltageLevelSoftwareLimitsEnabledKey; } }
        public string VoltageLevelSoftwareLimitHigh { get { return VoltageLevelSoftwareLimitHighKey; } }
        public string VoltageLevelSoftwareLimitLow { get { return VoltageLevelSoftwareLimitLowKey; } }
        public string VoltageLimit { get { return VoltageLimitKey; } }
        public string VoltageLimitHigh { get { return VoltageLimitHighKey; } }
        public string VoltageLimitLow { get { return VoltageLimitLowKey; } }
        public string VoltageLimitAutoRange { get { return VoltageLimitAutoRangeKey; } }
        public string VoltageLimitRange { get { return VoltageLimitRangeKey; } }
        public string VoltageList { get { return VoltageListKey; } }
        public string VoltagePoleZeroRatio { get { return VoltagePoleZeroRatioKey; } }
        public string VoltageSequenceBeginBehavior { get { return VoltageSequenceBeginBehaviorKey; } }
        public string VoltageSequenceEndBehavior { get { return VoltageSequenceEndBehaviorKey; } }
        public string VoltageSweepStart { get { return VoltageSweepStartKey; } }
        public string VoltageSweepStop { get { return VoltageSweepStopKey; } }
        public string WaveformAcquisitionConfiguration { get { return WaveformAcquisitionConfigurationKey; } }
        public string WaveformAcquisitionCursorCollection { get { return WaveformAcquisitionCursorCollectionKey; } }
        /// <summary>
        /// The returned text keeps its trailing space, so comparing it with a trimmed string will
        /// not match.
        /// </summary>
        public string WaveformPlotSource { get { return WaveformPlotSourceKey; } }
        public string WaveformVoltagePlotVisible { get { return WaveformVoltagePlotVisibleKey; } }
        public string WaveformAmperagePlotVisible { get { return WaveformAmperagePlotVisibleKey; } }
        public string LcrStimulusFunction {get{return LcrStimulusFunctionKey;}}
        public string LcrVoltageLevel {get{return LcrVoltageLevelKey;}}
        public string LcrAmperageLevel {get{return LcrAmperageLevelKey;}}
        public string LcrDcBiasSource {get{return LcrDcBiasSourceKey;}}
        public string LcrVoltageBiasLevel {get{return LcrVoltageBiasLevelKey;}}
        /// <summary>
        /// Returns the text "LCR Amperage Bias Level".
        /// </summary>
        public string LcrAmerageBiasLevel {get{return LcrAmperageBiasLevelKey;}}
        public string LcrStimulusFrequency {get{return LcrStimulusFrequencyKey;}}
        public string LcrImpedanceRangeSource {get{return LcrImpedanceRangeSourceKey;}}
        public string LcrLoadCapacitance {get{return LcrLoadCapacitanceKey;}}
        public string LcrLoadInductance {get{return LcrLoadInductanceKey;}}
        public string LcrLoadResistance {get{return LcrLoadResistanceKey;}}
        public string LcrImpedanceRange {get{return LcrImpedanceRangeKey;}}
        public string LcrAutomaticLevelControl {get{return LcrAutomaticLevelControlKey;}}
        public string LcrDcBiasAutomaticLevelControl {get{return LcrDcBiasAutomaticLevelControlKey;}}
        public string LcrMeasurementTime {get{return LcrMeasurementTimeKey;}}
        public string LcrCustomMeasurementTime {get{return LcrCustomMeasurementTimeKey;}}
        public string LcrCompensation {get{return LcrCompensationKey;}}
        public string LcrConfigureOpenCompensation {get{return LcrConfigureOpenCompensationKey;}}
        public string LcrConfigureShortCompensation {get{return LcrConfigureShortCompensationKey;}}
        public string LcrConfigureLoadCompensation {get{return LcrConfigureLoadCompensationKey;}}
        public string LcrConfigureShortCustomCompensation {get{return LcrConfigureShortCustomCompensationKey;}}
        public string LcrCableLength {get{return LcrCableLengthKey;}}
        public string LcrCableLengthPreviousValue {get{return LcrCableLengthPreviousValueKey;}}
        /// <summary>
        /// Returns "DC Bias Sweep Start" and "DC Bias Sweep Stop", without the "LCR" prefix found
        /// in the property names.
        /// </summary>
        public string LcrDcBiasSweepStart { get { return LcrDcBiasSweepStartKey; } }
        public string LcrDcBiasSweepStop { get { return LcrDcBiasSweepStopKey; } }
        public string LcrFrequencySweepStart { get { return LcrFrequencySweepStartKey; } }
        public string LcrFrequencySweepStop { get { return LcrFrequencySweepStopKey; } }
        /// <summary>
        /// Conduction threshold and mode keys, exposed as instance properties like the LCR stimulus
        /// keys above.
        /// </summary>
        public string ConductionVoltageOnThreshold { get { return ConductionVoltageOnThresholdKey; } }
        public string ConductionVoltageOffThreshold { get { return ConductionVoltageOffThresholdKey; } }
        public string ConductionVoltageMode { get { return ConductionVoltageModeKey; } }
        /// <summary>
        /// Indexes container with ActiveFunction, which this class does not declare and so comes
        /// from BaseConfigurationLexicon. It returns the found token as text. For a JObject that
        /// lacks that property, the indexer yields null, the pattern test fails, and the result is
        /// String.Empty rather than null. For example, an entry holding the JSON string "Voltage"
        /// gives back Voltage without quotes, and an empty object gives back "". container itself
        /// must not be null, because it is indexed directly.
        /// </summary>
        public override string GetFunction(JContainer container)
        {
            // The type pattern both checks for null and binds the token in a single step. An
            // explicit JSON null is still a JToken, so it goes through ToString and not the
            // String.Empty branch. An object or array value would return its serialized JSON text,
            // not a single word.
            return (container[ActiveFunction] is JToken jToken)
                ? jToken.ToString()
                : String.Empty;
        }
    }
}

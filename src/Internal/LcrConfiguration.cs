/*
 * Keeps the LCR measurement settings of one source as a set of driver attributes, built from the
 * source's capabilities or copied from another instance. All of them are gathered into one list,
 * which drives availability marking and synchronization. Settings move through a configuration
 * lexicon for import and export. The impedance range source, the load values and the range are
 * pushed to and read back from the driver. From the load's resistance, inductance and capacitance
 * it derives impedance per frequency, which feeds the DC bias headroom and the per-point impedance
 * ranges of a frequency sweep clamped by three driver queries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.Core;
using Newtonsoft.Json.Linq;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Implements IConfigurationExchange, so its attributes take part in configuration export and
    /// import alongside other configuration parts.
    /// </summary>
    internal sealed class LcrConfiguration : IConfigurationExchange
    {
        /// <summary>
        /// Built once per instance by CollectAttributes: the sixteen attributes declared here, then
        /// the compensation and sweep cache attributes. The availability methods and
        /// CollectSynchronizedAttributes all work on this same list.
        /// </summary>
        private readonly IEnumerable<IAttribute> _synchronizedAttributes;

        /// <summary>
        /// Level and bias attributes get both the capabilities and the mode flag. Frequency, load,
        /// range and custom time attributes get only the capabilities. The impedance range source
        /// attribute depends on the channel function.
        /// </summary>
        public LcrConfiguration(ISourceCapabilities sourceCapabilities, bool supportsLcrOperatingMode, ChannelFunction channelFunction)
        {
            LcrStimulusFunction = DriverAttributeFactory.CreateLcrStimulusFunctionAttribute();
            LcrVoltageLevel = DriverAttributeFactory.CreateLcrVoltageLevelAttribute(sourceCapabilities, supportsLcrOperatingMode);
            LcrAmperageLevel = DriverAttributeFactory.CreateLcrAmperageLevelAttribute(sourceCapabilities, supportsLcrOperatingMode);
            LcrDcBiasSource = DriverAttributeFactory.CreateLcrDcBiasSourceAttribute();
            LcrVoltageBiasLevel = DriverAttributeFactory.CreateLcrVoltageBiasLevelAttribute(sourceCapabilities, supportsLcrOperatingMode);
            LcrAmperageBiasLevel = DriverAttributeFactory.CreateLcrAmperageBiasLevelAttribute(sourceCapabilities, supportsLcrOperatingMode);
            LcrStimulusFrequency = DriverAttributeFactory.CreateLcrStimulusFrequencyAttribute(sourceCapabilities);
            LcrImpedanceRangeSource = DriverAttributeFactory.CreateLcrImpedanceRangeSourceAttribute(channelFunction);
            LcrLoadCapacitance = DriverAttributeFactory.CreateLcrLoadCapacitanceAttribute(sourceCapabilities);
            LcrLoadInductance = DriverAttributeFactory.CreateLcrLoadInductanceAttribute(sourceCapabilities);
            LcrLoadResistance = DriverAttributeFactory.CreateLcrLoadResistanceAttribute(sourceCapabilities);
            LcrImpedanceRange = DriverAttributeFactory.CreateLcrImpedanceRangeAttribute(sourceCapabilities);
            LcrAutomaticLevelControl = DriverAttributeFactory.CreateLcrAutomaticLevelControlAttribute();
            LcrDcBiasAutomaticLevelControl = DriverAttributeFactory.CreateLcrDcBiasAutomaticLevelControlAttribute();
            LcrMeasurementTime = DriverAttributeFactory.CreateLcrMeasurementTimeAttribute();
            LcrCustomMeasurementTime = DriverAttributeFactory.CreateLcrCustomMeasurementTimeAttribute(sourceCapabilities);
            LcrCompensation = new LcrCompensation();
            LcrSweepSequenceCache = new LcrSweepSequenceCache();
            // Must run after every property, LcrCompensation and LcrSweepSequenceCache are
            // assigned, because the list captures those exact instances.
            _synchronizedAttributes = CollectAttributes();
            // When the source has no LCR operating mode, every attribute in the synchronized list
            // is marked not available right after creation.
            if (!supportsLcrOperatingMode)
                MarkAttributesNotAvailable();
        }

        /// <summary>
        /// Copy constructor used by Duplicate: each attribute and both sub-objects are duplicated.
        /// The list is then collected again, so the copy's list refers to the copies rather than to
        /// the source instance's attributes.
        /// </summary>
        private LcrConfiguration(LcrConfiguration clone)
        {
            LcrStimulusFunction = clone.LcrStimulusFunction.Duplicate();
            LcrVoltageLevel = clone.LcrVoltageLevel.Duplicate();
            LcrAmperageLevel = clone.LcrAmperageLevel.Duplicate();
            LcrDcBiasSource = clone.LcrDcBiasSource.Duplicate();
            LcrVoltageBiasLevel = clone.LcrVoltageBiasLevel.Duplicate();
            LcrAmperageBiasLevel = clone.LcrAmperageBiasLevel.Duplicate();
            LcrStimulusFrequency = clone.LcrStimulusFrequency.Duplicate();
            LcrImpedanceRangeSource = clone.LcrImpedanceRangeSource.Duplicate();
            LcrLoadCapacitance = clone.LcrLoadCapacitance.Duplicate();
            LcrLoadInductance = clone.LcrLoadInductance.Duplicate();
            LcrLoadResistance = clone.LcrLoadResistance.Duplicate();
            LcrImpedanceRange = clone.LcrImpedanceRange.Duplicate();
            LcrAutomaticLevelControl = clone.LcrAutomaticLevelControl.Duplicate();
            LcrDcBiasAutomaticLevelControl = clone.LcrDcBiasAutomaticLevelControl.Duplicate();
            LcrMeasurementTime = clone.LcrMeasurementTime.Duplicate();
            LcrCustomMeasurementTime = clone.LcrCustomMeasurementTime.Duplicate();
            LcrCompensation = clone.LcrCompensation.Duplicate();
            LcrSweepSequenceCache = clone.LcrSweepSequenceCache.Duplicate();
            _synchronizedAttributes = CollectAttributes();
        }

        public IEnumAttribute<LcrStimulusFunction> LcrStimulusFunction { get; }

        public IDoubleAttribute LcrVoltageLevel { get; }

        public IDoubleAttribute LcrAmperageLevel { get; }

        public IEnumAttribute<LcrDcBiasSource> LcrDcBiasSource { get; }

        public IDoubleAttribute LcrVoltageBiasLevel { get; }

        public IDoubleAttribute LcrAmperageBiasLevel { get; }

        public IDoubleAttribute LcrStimulusFrequency { get; }

        public IEnumAttribute<LcrImpedanceRangeSource> LcrImpedanceRangeSource { get; }

        public IDoubleAttribute LcrLoadCapacitance { get; }

        public IDoubleAttribute LcrLoadInductance { get; }

        public IDoubleAttribute LcrLoadResistance { get; }

        public IDoubleAttribute LcrImpedanceRange { get; }

        public IEnumAttribute<LcrAutomaticLevelControl> LcrAutomaticLevelControl { get; }

        public IEnumAttribute<LcrAutomaticLevelControl> LcrDcBiasAutomaticLevelControl { get; }

        public IEnumAttribute<LcrMeasurementTime> LcrMeasurementTime { get; }

        public IDoubleAttribute LcrCustomMeasurementTime { get; }

        public LcrCompensation LcrCompensation { get; }

        public LcrSweepSequenceCache LcrSweepSequenceCache { get; }

        /// <summary>
        /// Returns an independent instance built through the private copy constructor.
        /// </summary>
        public LcrConfiguration Duplicate()
        {
            return new LcrConfiguration(this);
        }

        /// <summary>
        /// Reaches every attribute in the synchronized list, including those owned by the
        /// compensation and the sweep cache.
        /// </summary>
        public void MarkAttributesNotAvailable()
        {
            foreach (var attribute in _synchronizedAttributes)
            {
                attribute.MarkNotAvailable();
            }
        }

        public void MarkAttributesAvailable()
        {
            foreach (var attribute in _synchronizedAttributes)
            {
                attribute.MarkAvailable();
            }
        }

        /// <summary>
        /// Returns the list built at construction itself, not a new collection.
        /// </summary>
        public IEnumerable<IAttribute> CollectSynchronizedAttributes()
        {
            return _synchronizedAttributes;
        }

        /// <summary>
        /// The lexicon is cast to ConfigurationLexicon to reach its LCR keys, so any other
        /// IConfigurationLexicon implementation throws InvalidCastException here. Each attribute is
        /// paired with its key and the export flag passed through to pick the direction. The sweep
        /// sequence cache is not part of this exchange.
        /// </summary>
        public void ExchangeConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export)
        {
            ConfigurationLexicon theLexicon = (ConfigurationLexicon)lexicon;

            lexicon.ExchangeConfiguration(container, theLexicon.LcrStimulusFunction, LcrStimulusFunction, export);
            lexicon.ExchangeConfiguration(container, theLexicon.LcrVoltageLevel, LcrVoltageLevel, export);
            lexicon.ExchangeConfiguration(container, theLexicon.LcrAmperageLevel, LcrAmperageLevel, export);
            lexicon.ExchangeConfiguration(container, theLexicon.LcrDcBiasSource, LcrDcBiasSource, export);
            lexicon.ExchangeConfiguration(container, theLexicon.LcrVoltageBiasLevel, LcrVoltageBiasLevel, export);
            lexicon.ExchangeConfiguration(container, theLexicon.LcrAmerageBiasLevel, LcrAmperageBiasLevel, export);
            lexicon.ExchangeConfiguration(container, theLexicon.LcrStimulusFrequency, LcrStimulusFrequency, export);
            lexicon.ExchangeConfiguration(container, theLexicon.LcrImpedanceRangeSource, LcrImpedanceRangeSource, export);
            lexicon.ExchangeConfiguration(container, theLexicon.LcrLoadCapacitance, LcrLoadCapacitance, export);
            lexicon.ExchangeConfiguration(container, theLexicon.LcrLoadInductance, LcrLoadInductance, export);
            lexicon.ExchangeConfiguration(container, theLexicon.LcrLoadResistance, LcrLoadResistance, export);
            lexicon.ExchangeConfiguration(container, theLexicon.LcrImpedanceRange, LcrImpedanceRange, export);
            lexicon.ExchangeConfiguration(container, theLexicon.LcrAutomaticLevelControl, LcrAutomaticLevelControl, export);
            lexicon.ExchangeConfiguration(container, theLexicon.LcrDcBiasAutomaticLevelControl, LcrDcBiasAutomaticLevelControl, export);
            lexicon.ExchangeConfiguration(container, theLexicon.LcrMeasurementTime, LcrMeasurementTime, export);
            lexicon.ExchangeConfiguration(container, theLexicon.LcrCustomMeasurementTime, LcrCustomMeasurementTime, export);
            lexicon.ExchangeConfiguration(container, theLexicon.LcrCompensation, LcrCompensation, export);
        }

        /// <summary>
        /// The range source is sent to the driver first. Auto sends nothing further.
        /// LoadConfiguration sends capacitance, inductance and resistance but no range. Any other
        /// source value sends the manual range. In each case the range attribute's help identifier
        /// is switched to match the chosen mode.
        /// </summary>
        public void ConfigureLcrImpedanceRangeAndLoadConfiguration(IDriverOperations driverOperations, string sourceName)
        {
            driverOperations.ConfigureLcrImpedanceRangeSource(sourceName, LcrImpedanceRangeSource.CurrentValue);
            switch (LcrImpedanceRangeSource.CurrentValue)
            {
                case Vps.LcrImpedanceRangeSource.Auto:
                    LcrImpedanceRange.HelpSource.UpdateIdentifier("Vps.SourceAndSampleChannel.LcrImpedanceAutorange");
                    break;
                case Vps.LcrImpedanceRangeSource.LoadConfiguration:
                    driverOperations.ConfigureLcrLoadCapacitance(sourceName, LcrLoadCapacitance.CurrentValue);
                    driverOperations.ConfigureLcrLoadInductance(sourceName, LcrLoadInductance.CurrentValue);
                    driverOperations.ConfigureLcrLoadResistance(sourceName, LcrLoadResistance.CurrentValue);
                    LcrImpedanceRange.HelpSource.UpdateIdentifier("Vps.SourceAndSampleChannel.LcrImpedanceRangeLoadConfiguration");
                    break;
                default:
                    driverOperations.ConfigureLcrImpedanceRange(sourceName, LcrImpedanceRange.CurrentValue);
                    LcrImpedanceRange.HelpSource.UpdateIdentifier("Vps.SourceAndSampleChannel.LcrImpedanceRangeManual");
                    break;
            }
        }

        /// <summary>
        /// Queries all five values whatever the range source is, so the returned record always
        /// carries load values and a range.
        /// </summary>
        public LcrImpedanceRangeAndLoadConfigurationData QueryLcrImpedanceRangeAndLoadConfiguration(IDriverOperations driverOperations, string sourceName)
        {
            driverOperations.QueryLcrImpedanceRangeSource(sourceName, out var limpedanceRangeSource);
            driverOperations.QueryLcrLoadCapacitance(sourceName, out var loadCapacitance);
            driverOperations.QueryLcrLoadInductance(sourceName, out var loadInductance);
            driverOperations.QueryLcrLoadResistance(sourceName, out var loadResistance);
            driverOperations.QueryLcrImpedanceRange(sourceName, out var lcrImpedanceRange);
            return new LcrImpedanceRangeAndLoadConfigurationData(limpedanceRangeSource, loadCapacitance, loadInductance, loadResistance, lcrImpedanceRange);
        }

        /// <summary>
        /// The load values from the driver are copied only when the source is LoadConfiguration;
        /// otherwise the attributes keep their current values. UpdateIntervalBasedOnCurrentValue is
        /// called after each assignment.
        /// </summary>
        public void UpdateLcrImpedanceRangeAndLoadConfiguration(LcrImpedanceRangeAndLoadConfigurationData data)
        {
            LcrImpedanceRangeSource.CurrentValue = data.ImpedanceRangeSource;
            if (data.ImpedanceRangeSource == Vps.LcrImpedanceRangeSource.LoadConfiguration)
            {
                LcrLoadCapacitance.CurrentValue = data.LoadCapacitance;
                LcrLoadCapacitance.UpdateIntervalBasedOnCurrentValue();
                LcrLoadInductance.CurrentValue = data.LoadInductance;
                LcrLoadInductance.UpdateIntervalBasedOnCurrentValue();
                LcrLoadResistance.CurrentValue = data.LoadResistance;
                LcrLoadResistance.UpdateIntervalBasedOnCurrentValue();
            }
            var cachedLcrImpedanceRangeValues = LcrSweepSequenceCache.CachedLcrImpedanceRanges.CurrentValue;
            // A non-empty sweep cache takes precedence: its first cached range replaces the
            // driver's range. For example, cached ranges [1000, 500] give 1000 whatever the driver
            // reported.
            LcrImpedanceRange.CurrentValue = cachedLcrImpedanceRangeValues.Length == 0 ? data.ImpedanceRange : cachedLcrImpedanceRangeValues[0];
            LcrImpedanceRange.UpdateIntervalBasedOnCurrentValue();
        }

        /// <summary>
        /// The four level and bias attributes also get their unit prefixes recomputed from the new
        /// bounds. The other attributes only get new bounds.
        /// </summary>
        public void UpdateAttributeRangesBasedOnSource(ISourceCapabilities sourceCapabilities)
        {
            UpdateAttributeRange(LcrVoltageLevel, sourceCapabilities.LcrVoltageLevelRange, true);
            UpdateAttributeRange(LcrAmperageLevel, sourceCapabilities.LcrAmperageLevelRange, true);
            UpdateAttributeRange(LcrVoltageBiasLevel, sourceCapabilities.LcrVoltageBiasLevelRange, true);
            UpdateAttributeRange(LcrAmperageBiasLevel, sourceCapabilities.LcrAmperageBiasLevelRange, true);
            UpdateAttributeRange(LcrStimulusFrequency, sourceCapabilities.LcrFrequencyRange);
            UpdateAttributeRange(LcrLoadCapacitance, sourceCapabilities.LcrLoadCapacitanceRange);
            UpdateAttributeRange(LcrLoadInductance, sourceCapabilities.LcrLoadInductanceRange);
            UpdateAttributeRange(LcrLoadResistance, sourceCapabilities.LcrLoadResistanceRange);
            UpdateAttributeRange(LcrImpedanceRange, sourceCapabilities.LcrImpedanceRangeRange);
            UpdateAttributeRange(LcrCustomMeasurementTime, sourceCapabilities.LcrCustomMeasurementTimeRange);
        }

        /// <summary>
        /// The impedance range source is listed because it switches between the auto, load and
        /// manual settings; the compensation adds its own attributes.
        /// </summary>
        public IEnumerable<IAttribute> GetAttributesCausingLayoutChange()
        {
            List<IAttribute> attributes = new List<IAttribute>
            {
                LcrImpedanceRangeSource,
            };

            attributes.AddRange(LcrCompensation.GetAttributesCausingLayoutChange());
            return attributes;
        }

        /// <summary>
        /// Takes the largest impedance over the cached sweep frequencies, or the single stimulus
        /// frequency when no sequence is cached. Outside LoadConfiguration, GetImpedance ignores
        /// frequency, so the result is just the range value.
        /// </summary>
        public double GetMaximumUncoercedLcrImpedanceRange()
        {
            var sequenceData = LcrSweepSequenceCache.CachedSequenceData.CurrentValue;
            if (sequenceData.Length != 0)
            {
                return sequenceData.Select(x => GetImpedance(x)).Max();
            }
            return GetImpedance(LcrStimulusFrequency.CurrentValue);
        }

        /// <summary>
        /// Mirror of the maximum, taking the smallest impedance; used to turn a voltage stimulus
        /// into a current.
        /// </summary>
        public double GetMinimumUncoercedLcrImpedeanceRange()
        {
            var sequenceData = LcrSweepSequenceCache.CachedSequenceData.CurrentValue;
            if (sequenceData.Length != 0)
            {
                return sequenceData.Select(x => GetImpedance(x)).Min();
            }
            return GetImpedance(LcrStimulusFrequency.CurrentValue);
        }

        /// <summary>
        /// Bias headroom in volts: the stimulus level, in whichever unit the stimulus function
        /// selects, is converted and subtracted from the source's maximum voltage bias.
        /// </summary>
        public double GetVoltageBiasRange(ISourceCapabilities sourceCapabilities)
        {
            var stimulusLevelAndUnits = GetStimulusLevelAndUnits();
            var stimulusLevel = stimulusLevelAndUnits.stimulusLevel;
            var stimulusLevelUnits = stimulusLevelAndUnits.stimulusLevelUnits;
            return CalculateBiasRange(stimulusLevel, stimulusLevelUnits, sourceCapabilities.LcrVoltageBiasLevelRange.Maximum, Units.Volts);
        }

        public double GetAmperageBiasRange(ISourceCapabilities sourceCapabilities)
        {
            var stimulusLevelAndUnits = GetStimulusLevelAndUnits();
            var stimulusLevel = stimulusLevelAndUnits.stimulusLevel;
            var stimulusLevelUnits = stimulusLevelAndUnits.stimulusLevelUnits;
            return CalculateBiasRange(stimulusLevel, stimulusLevelUnits, sourceCapabilities.LcrAmperageBiasLevelRange.Maximum, Units.Amps);
        }

        /// <summary>
        /// 10000 splits the sweep into a lower band (frequency at or below it) and an upper band.
        /// The cached sequence must hold at least one frequency, since the index of the minimum is
        /// used without a check.
        /// </summary>
        public double[] CalculateImpedanceRangesForFrequencySweep(IDriverOperations driverOperations, string sourceName)
        {
            double lowerFrequencyRangeMaximum = 10000;
            var sequenceData = LcrSweepSequenceCache.CachedSequenceData.CurrentValue;
            var impedanceRanges = sequenceData.Select(x => GetImpedance(x)).ToArray();
            var frequenciesForMinimumAndMaximumImpedanceRanges = GetFrequenciesForMinimumAndMaximumImpedanceRanges(lowerFrequencyRangeMaximum, sequenceData, impedanceRanges);
            var frequenciesToQuery = new double[]
            {
                frequenciesForMinimumAndMaximumImpedanceRanges.minimumImpedanceRange,
                frequenciesForMinimumAndMaximumImpedanceRanges.maximumImpedanceRangeLowerFrequencyRange,
                frequenciesForMinimumAndMaximumImpedanceRanges.maximumImpedanceRangeUpperFrequencyRange
            };
            // The driver result is read by position, in the order sent: overall minimum,
            // lower-band maximum, upper-band maximum.
            var driverCoercedImpedanceRanges = driverOperations.QueryLcrImpedanceRangesAtStimulusFrequency(sourceName, frequenciesToQuery);
            return CoerceImpedanceRanges(lowerFrequencyRangeMaximum, sequenceData, impedanceRanges, driverCoercedImpedanceRanges[0], driverCoercedImpedanceRanges[1], driverCoercedImpedanceRanges[2]);
        }

        /// <summary>
        /// One pass over the sweep. The double locals hold the best impedance seen so far and the
        /// index locals remember where it was, so the frequencies are returned, not impedances.
        /// Strict comparisons keep the first point on ties. Example: frequencies [1000, 20000,
        /// 5000] with impedances [50, 30, 80] give (20000, 5000, 20000).
        /// </summary>
        private static (double minimumImpedanceRange, double maximumImpedanceRangeLowerFrequencyRange, double maximumImpedanceRangeUpperFrequencyRange) GetFrequenciesForMinimumAndMaximumImpedanceRanges(double lowerFrequencyRangeMaximum, double[] stimulusFrequencies, double[] impedanceRanges)
        {
            double stimulusFrequencyForMinimumImpedanceRange = double.PositiveInfinity;
            int stimulusFrequencyForMinimumImpedanceRangeIndex = -1;
            double stimulusFrequencyForMaximumImpedanceRangeInRangeOne = double.NegativeInfinity;
            int stimulusFrequencyForMaximumImpedanceRangeInRangeOneIndex = -1;
            double stimulusFrequencyForMaximumImpedanceRangeInRangeTwo = double.NegativeInfinity;
            int stimulusFrequencyForMaximumImpedanceRangeInRangeTwoIndex = -1;
            for (int i = 0; i < impedanceRanges.Length; i++)
            {
                if (impedanceRanges[i] < stimulusFrequencyForMinimumImpedanceRange)
                {
                    stimulusFrequencyForMinimumImpedanceRange = impedanceRanges[i];
                    stimulusFrequencyForMinimumImpedanceRangeIndex = i;
                }
                if (stimulusFrequencies[i] <= lowerFrequencyRangeMaximum)
                {
                    if (impedanceRanges[i] > stimulusFrequencyForMaximumImpedanceRangeInRangeOne)
                    {
                        stimulusFrequencyForMaximumImpedanceRangeInRangeOne = impedanceRanges[i];
                        stimulusFrequencyForMaximumImpedanceRangeInRangeOneIndex = i;
                    }
                }
                else
                {
                    if (impedanceRanges[i] > stimulusFrequencyForMaximumImpedanceRangeInRangeTwo)
                    {
                        stimulusFrequencyForMaximumImpedanceRangeInRangeTwo = impedanceRanges[i];
                        stimulusFrequencyForMaximumImpedanceRangeInRangeTwoIndex = i;
                    }
                }
            }
            double resultFrequencyForMinimumImpedanceRange = stimulusFrequencies[stimulusFrequencyForMinimumImpedanceRangeIndex];
            // A band with no sweep points yields frequency 0 for its maximum.
            double resultFrequencyForMaximumImpedanceRangeInRangeOne = stimulusFrequencyForMaximumImpedanceRangeInRangeOneIndex != -1 ? stimulusFrequencies[stimulusFrequencyForMaximumImpedanceRangeInRangeOneIndex] : 0;
            double resultFrequencyForMaximumImpedanceRangeInRangeTwo = stimulusFrequencyForMaximumImpedanceRangeInRangeTwoIndex != -1 ? stimulusFrequencies[stimulusFrequencyForMaximumImpedanceRangeInRangeTwoIndex] : 0;
            return (resultFrequencyForMinimumImpedanceRange, resultFrequencyForMaximumImpedanceRangeInRangeOne, resultFrequencyForMaximumImpedanceRangeInRangeTwo);
        }

        /// <summary>
        /// Clamps the array passed in, in place, and returns that same array. Each value is raised
        /// to the driver minimum, then capped by its band's maximum; the cap runs last, so it wins
        /// when the two conflict. Example: ranges [50, 30, 80] at [1000, 20000, 5000] with minimum
        /// 40 and band maxima 60 and 100 become [50, 40, 60].
        /// </summary>
        private static double[] CoerceImpedanceRanges(double lowerFrequencyRangeMaximum, double[] stimulusFrequencies, double[] impedanceRanges, double driverCoercedMinimumImpedanceRange, double driverCoercedMaximumImpedanceRangeLowerFrequencyRange, double driverCoercedMaximumImpedanceRangeUpperFrequencyRange)
        {
            for (int i = 0; i < impedanceRanges.Length; i++)
            {
                if (impedanceRanges[i] < driverCoercedMinimumImpedanceRange)
                {
                    impedanceRanges[i] = driverCoercedMinimumImpedanceRange;
                }
                if (stimulusFrequencies[i] <= lowerFrequencyRangeMaximum && impedanceRanges[i] > driverCoercedMaximumImpedanceRangeLowerFrequencyRange)
                {
                    impedanceRanges[i] = driverCoercedMaximumImpedanceRangeLowerFrequencyRange;
                }
                if (stimulusFrequencies[i] > lowerFrequencyRangeMaximum && impedanceRanges[i] > driverCoercedMaximumImpedanceRangeUpperFrequencyRange)
                {
                    impedanceRanges[i] = driverCoercedMaximumImpedanceRangeUpperFrequencyRange;
                }
            }
            return impedanceRanges;
        }

        /// <summary>
        /// Only the Current function selects the amperage level in amps; any other function value
        /// selects the voltage level in volts.
        /// </summary>
        private (double stimulusLevel, Units stimulusLevelUnits) GetStimulusLevelAndUnits()
        {
            double stimulusLevel;
            Units stimulusLevelUnits;

            if (LcrStimulusFunction.CurrentValue == Vps.LcrStimulusFunction.Current)
            {
                stimulusLevel = LcrAmperageLevel.CurrentValue;
                stimulusLevelUnits = Units.Amps;
            }
            else
            {
                stimulusLevel = LcrVoltageLevel.CurrentValue;
                stimulusLevelUnits = Units.Volts;
            }

            return (stimulusLevel, stimulusLevelUnits);
        }

        /// <summary>
        /// Converts the stimulus to bias units by Ohm's law: volts to amps divides by the smallest
        /// impedance, amps to volts multiplies by the largest. Each choice gives the largest
        /// converted value. The converted level is multiplied by √2 and taken from the bias
        /// maximum. The result is floored at 0 and truncated to four decimals. Example: 1 V
        /// stimulus, bias maximum 10 V gives 10 − 1.41421356 = 8.58578644, returned as 8.5857.
        /// </summary>
        private double CalculateBiasRange(double stimulusLevel, Units stimulusLevelUnits, double biasLevelMaximum, Units biasUnits)
        {
            double stimulusLevelInBiasUnits = 0;
            if (stimulusLevelUnits == biasUnits)
            {
                stimulusLevelInBiasUnits = stimulusLevel;
            }
            else if (stimulusLevelUnits == Units.Volts && biasUnits == Units.Amps)
            {
                double minimumImpedanceRange = GetMinimumUncoercedLcrImpedeanceRange();
                if (minimumImpedanceRange != 0)
                {
                    stimulusLevelInBiasUnits = stimulusLevel / minimumImpedanceRange;
                }
                else
                {
                    // A zero minimum impedance would divide by zero, so the headroom is reported
                    // as 0 instead.
                    return 0;
                }
            }
            else if (stimulusLevelUnits == Units.Amps && biasUnits == Units.Volts)
            {
                double maximumImpedanceRange = GetMaximumUncoercedLcrImpedanceRange();
                stimulusLevelInBiasUnits = stimulusLevel * maximumImpedanceRange;
            }
            else
            {
                // After logging, the stimulus counts as 0, so the result is the bias maximum
                // truncated to four decimals.
                Log.ReportErrorInternal(0, "Unsupported stimulus function or DC bias unit.");
            }

            double biasRange = biasLevelMaximum - (stimulusLevelInBiasUnits * Math.Sqrt(2));

            if (biasRange < 0)
            {
                biasRange = 0;
            }

            // ToZero truncates toward zero, so the reported headroom never rounds above the
            // computed value.
            return Math.Round(biasRange, 4, MidpointRounding.ToZero);
        }

        /// <summary>
        /// Only LoadConfiguration makes impedance depend on frequency; every other range source
        /// returns the stored range value.
        /// </summary>
        private double GetImpedance(double frequency)
        {
            if (LcrImpedanceRangeSource.CurrentValue == Vps.LcrImpedanceRangeSource.LoadConfiguration)
            {
                return CalculateImpedance(frequency, LcrLoadCapacitance.CurrentValue, LcrLoadInductance.CurrentValue, LcrLoadResistance.CurrentValue);
            }

            return LcrImpedanceRange.CurrentValue;
        }

        /// <summary>
        /// Reactances are 1/(2πfC) and 2πfL, and the magnitude is √(R² + (X_L − X_C)²). Zero
        /// capacitance means no capacitive term. Example: f = 1000, C = 1e-6, L = 0, R = 100 gives
        /// X_C ≈ 159.15 and about 187.96.
        /// </summary>
        private double CalculateImpedance(double frequency, double capacitance, double inductance, double resistance)
        {
            double capacativeReactance = capacitance == 0 ? 0 : (1 / (2 * Math.PI * frequency * capacitance));
            double inductiveReactance = 2 * Math.PI * frequency * inductance;
            return Hypotenuse(resistance, inductiveReactance - capacativeReactance);
        }

        //sqrt(x^2+y^2)
        private double Hypotenuse(double x, double y)
        {
            return Math.Sqrt((x * x) + (y * y));
        }

        /// <summary>
        /// Order here is the order of the synchronized list: own attributes first, then
        /// compensation, then sweep cache attributes.
        /// </summary>
        private IEnumerable<IAttribute> CollectAttributes()
        {
            List<IAttribute> attributes = new List<IAttribute>
            {
                    LcrStimulusFunction,
                    LcrVoltageLevel,
                    LcrAmperageLevel,
                    LcrDcBiasSource,
                    LcrVoltageBiasLevel,
                    LcrAmperageBiasLevel,
                    LcrStimulusFrequency,
                    LcrImpedanceRangeSource,
                    LcrLoadCapacitance,
                    LcrLoadInductance,
                    LcrLoadResistance,
                    LcrImpedanceRange,
                    LcrAutomaticLevelControl,
                    LcrDcBiasAutomaticLevelControl,
                    LcrMeasurementTime,
                    LcrCustomMeasurementTime
            };

            attributes.AddRange(LcrCompensation.CollectSynchronizedCompensationAttributes());
            attributes.AddRange(LcrSweepSequenceCache.CollectSynchronizedSweepSequenceCacheAttributes());
            return attributes;
        }

        /// <summary>
        /// The attribute keeps its own units and only its bounds change. Prefixes are updated only
        /// when asked.
        /// </summary>
        private void UpdateAttributeRange(IDoubleAttribute attribute, IRange range, bool updateRangePrefixes = false)
        {
            attribute.UpdateRange(range.Minimum, range.Maximum, attribute.Units);
            if (updateRangePrefixes)
            {
                CustomValueFormatterUtility.UpdatePrefixesForDoubleAttribute(attribute, range.Minimum, range.Maximum);
            }
        }
    }

    /// <summary>
    /// Carries the five values read from the driver by QueryLcrImpedanceRangeAndLoadConfiguration
    /// into UpdateLcrImpedanceRangeAndLoadConfiguration.
    /// </summary>
    internal record LcrImpedanceRangeAndLoadConfigurationData(LcrImpedanceRangeSource ImpedanceRangeSource, double LoadCapacitance, double LoadInductance, double LoadResistance, double ImpedanceRange);
}

/*
 * Builds the attributes for a channel's settings: levels, limits, selectable ranges, pulse timing,
 * LCR source and compensation, conduction thresholds and a sequence cache. Each attribute is a
 * typed value with bounds, a default, a help key, an update behavior and usually a value
 * formatter. Most numeric bounds and defaults come from the ISourceCapabilities passed in, while
 * enum attributes take fixed display-name dictionaries and fixed defaults. Every range-list method
 * follows one path: GetSupportedRanges yields the candidates, FilterRangesAndSelectDefaultRange
 * removes the caller's excluded ranges and may move the default, and the remaining ranges become
 * an enum keyed by each range's Maximum. The class holds no fields, so its methods keep no state
 * between calls and can be called in any order.
 */
using Newtonsoft.Json;
using NationalInstruments.InstrumentFramework.Converters;
using NationalInstruments.InstrumentFramework.Controls;
using NationalInstruments.InstrumentFramework.Resources;
using NationalInstruments.InstrumentFramework.Vps.Resources;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using Strings = NationalInstruments.InstrumentFramework.Vps.Resources.Strings;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Every member is static and returns a newly constructed attribute. The one private helper is
    /// shared by all the range-list creators, normal and pulse.
    /// </summary>
    internal sealed class DriverAttributeFactory
    {
        #region Voltage Level Attributes

        #region ISourceCapabilities Agnostic Methods

        /// <summary>
        /// Bounds come from AmperageLevelRangeDefault, so the numeric limits follow the
        /// capabilities' default range rather than the full set of ranges. The help key switches on
        /// HasInvertedCurrentPolarity. The step interval comes from
        /// GetDefaultIntervalForAmperageAttributes, which receives the whole capabilities object as
        /// well as the default level.
        /// </summary>
        internal static IDoubleAttribute CreateAmperageLevelAttribute(ISourceCapabilities sourceCapabilities, UpdateBehavior updateBehavior)
        {
            // Each call asks the shared Constants formatter for a Duplicate instead of handing the
            // Constants instance itself to the attribute. Every creator that starts from a
            // Constants formatter follows this pattern.
            var valueFormatter = Constants.DoubleValueFormatterForAmperage.Duplicate();
            return new AmperageLevelAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                updateBehavior,
                new HelpSource(sourceCapabilities.HasInvertedCurrentPolarity ? "Vps.SourceAndSampleChannel.AmperageLevelWithInvertedPolarity" : "Vps.SourceAndSampleChannel.AmperageLevel"),
                sourceCapabilities.AmperageLevelRangeDefault.Minimum,
                sourceCapabilities.AmperageLevelRangeDefault.Maximum,
                sourceCapabilities.AmperageLevelDefault,
                CustomValueFormatterUtility.GetDefaultIntervalForAmperageAttributes(sourceCapabilities.AmperageLevelDefault, sourceCapabilities),
                valueFormatter);
        }

        /// <summary>
        /// Worked example: suppose the supported ranges have maxima 0.1, 1 and 3, rangesToFilter
        /// holds the 3 range, and the capabilities' default is also the 3 range. The helper removes
        /// the 3 range and swaps the default for the first remaining range, 0.1. The enum then
        /// offers the keys 0.1 and 1, and its default is 0.1.
        /// </summary>
        internal static IEnumAttribute<double> CreateAmperageLevelRangeAttribute(ISourceCapabilities sourceCapabilities, UpdateBehavior updateBehavior, IEnumerable<Range> rangesToFilter)
        {
            // Passes false and GangingConfiguration.X1, whereas the pulse range creators pass
            // true. ToList is required because the helper removes entries from this list in place.
            var ranges = Channel.GetSupportedRanges(sourceCapabilities.AmperageLevelRanges, false, GangingConfiguration.X1).ToList();
            IRange defaultRange = sourceCapabilities.AmperageLevelRangeDefault;
            // The ref argument lets the helper replace the default when the caller filtered it
            // out. A null rangesToFilter leaves both the list and the default untouched.
            FilterRangesAndSelectDefaultRange(ranges, rangesToFilter, ref defaultRange);

            // Options are keyed by each range's Maximum and labelled with its Description. Two
            // supported ranges that share a Maximum would make ToDictionary throw
            // ArgumentException. The enum default is the Maximum of the default range, which the
            // helper may have replaced.
            return new AmperageLevelRangeAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                updateBehavior,
                new HelpSource("Vps.Channel.AmperageLevelRange"),
                EnumAttribute<double>.ConvertEnumStringPairsToInformationPairs(ranges.ToDictionary(range => range.Maximum, range => range.Description)),
                defaultRange.Maximum);
        }

        /// <summary>
        /// Same shape as the level attribute, but it reads AmperageLimitRangeDefault and
        /// AmperageLimitDefault, uses a single help key and has no polarity switch.
        /// </summary>
        internal static IDoubleAttribute CreateAmperageLimitAttribute(ISourceCapabilities sourceCapabilities, UpdateBehavior updateBehavior)
        {
            var valueFormatter = Constants.DoubleValueFormatterForAmperage.Duplicate();
            return new AmperageLimitAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                updateBehavior,
                new HelpSource("Vps.Channel.AmperageLimit"),
                sourceCapabilities.AmperageLimitRangeDefault.Minimum,
                sourceCapabilities.AmperageLimitRangeDefault.Maximum,
                sourceCapabilities.AmperageLimitDefault,
                CustomValueFormatterUtility.GetDefaultIntervalForAmperageAttributes(sourceCapabilities.AmperageLimitDefault, sourceCapabilities),
                valueFormatter);
        }

        /// <summary>
        /// The high-limit range is mirrored through zero: both bounds are negated and swapped so
        /// that the minimum stays at or below the maximum, and the default is negated as well.
        /// Example: a limit range of 0.001 to 3 with a default of 1 gives bounds of -3 to -0.001
        /// and a default of -1. The interval is still computed from the positive
        /// AmperageLimitDefault.
        /// </summary>
        internal static IDoubleAttribute CreateAmperageLimitLowAttribute(ISourceCapabilities sourceCapabilities, UpdateBehavior updateBehavior)
        {
            var valueFormatter = Constants.DoubleValueFormatterForAmperage.Duplicate();
            return new AmperageLimitLowAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                updateBehavior,
                new HelpSource("Vps.Channel.AmperageLimitLow"),
                -1 * sourceCapabilities.AmperageLimitRangeDefault.Maximum, // lower bound for limit low range is actually (negative) maximum of limit high range
                -1 * sourceCapabilities.AmperageLimitRangeDefault.Minimum, // upper bound for limit low range is actually (negative) minimum of limit high range
                -1 * sourceCapabilities.AmperageLimitDefault, // limit low is positive
                CustomValueFormatterUtility.GetDefaultIntervalForAmperageAttributes(sourceCapabilities.AmperageLimitDefault, sourceCapabilities),
                valueFormatter);
        }

        /// <summary>
        /// Bounds, default and interval are identical to CreateAmperageLimitAttribute. Only the
        /// attribute class and the help key differ.
        /// </summary>
        internal static IDoubleAttribute CreateAmperageLimitHighAttribute(ISourceCapabilities sourceCapabilities, UpdateBehavior updateBehavior)
        {
            var valueFormatter = Constants.DoubleValueFormatterForAmperage.Duplicate();
            return new AmperageLimitHighAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                updateBehavior,
                new HelpSource("Vps.Channel.AmperageLimitHigh"),
                sourceCapabilities.AmperageLimitRangeDefault.Minimum,
                sourceCapabilities.AmperageLimitRangeDefault.Maximum,
                sourceCapabilities.AmperageLimitDefault, // limit high is positive
                CustomValueFormatterUtility.GetDefaultIntervalForAmperageAttributes(sourceCapabilities.AmperageLimitDefault, sourceCapabilities),
                valueFormatter);
        }

        /// <summary>
        /// Same filter-and-default pipeline as the level range, applied to AmperageLimitRanges. The
        /// default starts at AmperageLimitRangeDefault.
        /// </summary>
        internal static IEnumAttribute<double> CreateAmperageLimitRangeAttribute(ISourceCapabilities sourceCapabilities, UpdateBehavior updateBehavior, IEnumerable<Range> rangesToFilter)
        {
            var ranges = Channel.GetSupportedRanges(sourceCapabilities.AmperageLimitRanges, false, GangingConfiguration.X1).ToList();
            IRange defaultRange = sourceCapabilities.AmperageLimitRangeDefault;
            FilterRangesAndSelectDefaultRange(ranges, rangesToFilter, ref defaultRange);

            return new AmperageLimitRangeAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                updateBehavior,
                new HelpSource("Vps.Channel.AmperageLimitRange"),
                EnumAttribute<double>.ConvertEnumStringPairsToInformationPairs(ranges.ToDictionary(range => range.Maximum, range => range.Description)),
                defaultRange.Maximum);
        }

        /// <summary>
        /// Takes no capabilities. The caller supplies the initial state, and the on and off labels
        /// come from the framework's shared resource strings rather than the Vps Strings alias.
        /// </summary>
        internal static IBooleanAttribute CreateOutputEnabledAttribute(UpdateBehavior updateBehavior, bool defaultValue)
        {
            return new OutputEnabledAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                updateBehavior,
                new HelpSource("Vps.Channel.OutputEnabled"),
                defaultValue,
                InstrumentFramework.Resources.Strings.On,
                InstrumentFramework.Resources.Strings.Off);
        }

        /// <summary>
        /// Unlike the amperage level, it has a single help key and no polarity switch. The interval
        /// is GetPercentageIntervalForValue of the default with 0.05 passed as the percentage
        /// argument, instead of the amperage-specific interval helper.
        /// </summary>
        internal static IDoubleAttribute CreateVoltageLevelAttribute(ISourceCapabilities sourceCapabilities, UpdateBehavior updateBehavior)
        {
            var valueFormatter = Constants.DoubleValueFormatterForVoltage.Duplicate();
            return new VoltageLevelAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                updateBehavior,
                new HelpSource("Vps.SourceAndSampleChannel.VoltageLevel"),
                sourceCapabilities.VoltageLevelRangeDefault.Minimum,
                sourceCapabilities.VoltageLevelRangeDefault.Maximum,
                sourceCapabilities.VoltageLevelDefault,
                DoubleAttribute.GetPercentageIntervalForValue(sourceCapabilities.VoltageLevelDefault, 0.05),
                valueFormatter);
        }

        /// <summary>
        /// Same filter-and-default pipeline over VoltageLevelRanges. The default starts at
        /// VoltageLevelRangeDefault, and the options are keyed by Maximum.
        /// </summary>
        internal static IEnumAttribute<double> CreateVoltageLevelRangeAttribute(ISourceCapabilities sourceCapabilities, UpdateBehavior updateBehavior, IEnumerable<Range> rangesToFilter)
        {
            var ranges = Channel.GetSupportedRanges(sourceCapabilities.VoltageLevelRanges, false, GangingConfiguration.X1).ToList();
            IRange defaultRange = sourceCapabilities.VoltageLevelRangeDefault;
            FilterRangesAndSelectDefaultRange(ranges, rangesToFilter, ref defaultRange);

            return new VoltageLevelRangeAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                updateBehavior,
                new HelpSource("Vps.Channel.VoltageLevelRange"),
                EnumAttribute<double>.ConvertEnumStringPairsToInformationPairs(ranges.ToDictionary(range => range.Maximum, range => range.Description)),
                defaultRange.Maximum);
        }

        /// <summary>
        /// Bounds come from VoltageLimitRangeDefault and the default from VoltageLimitDefault. The
        /// interval uses the same 0.05 percentage call as the voltage level.
        /// </summary>
        internal static IDoubleAttribute CreateVoltageLimitAttribute(ISourceCapabilities sourceCapabilities, UpdateBehavior updateBehavior)
        {
            var valueFormatter = Constants.DoubleValueFormatterForVoltage.Duplicate();
            return new VoltageLimitAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                updateBehavior,
                new HelpSource("Vps.Channel.VoltageLimit"),
                sourceCapabilities.VoltageLimitRangeDefault.Minimum,
                sourceCapabilities.VoltageLimitRangeDefault.Maximum,
                sourceCapabilities.VoltageLimitDefault,
                DoubleAttribute.GetPercentageIntervalForValue(sourceCapabilities.VoltageLimitDefault, 0.05),
                valueFormatter);
        }

        /// <summary>
        /// Mirrors the voltage limit range through zero, exactly as the amperage low limit does.
        /// Example: a range of 0.5 to 20 with a default of 5 becomes bounds of -20 to -0.5 and a
        /// default of -5. The interval is computed from the positive default.
        /// </summary>
        internal static IDoubleAttribute CreateVoltageLimitLowAttribute(ISourceCapabilities sourceCapabilities, UpdateBehavior updateBehavior)
        {
            var valueFormatter = Constants.DoubleValueFormatterForVoltage.Duplicate();
            return new VoltageLimitLowAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                updateBehavior,
                new HelpSource("Vps.Channel.VoltageLimitLow"),
                -1 * sourceCapabilities.VoltageLimitRangeDefault.Maximum, // lower bound for limit low range is actually (negative) maximum of limit high range
                -1 * sourceCapabilities.VoltageLimitRangeDefault.Minimum, // upper bound for limit low range is actually (negative) minimum of limit high range
                -1 * sourceCapabilities.VoltageLimitDefault, // limit low is positive
                DoubleAttribute.GetPercentageIntervalForValue(sourceCapabilities.VoltageLimitDefault, 0.05),
                valueFormatter);
        }

        /// <summary>
        /// Same bounds, default and interval as CreateVoltageLimitAttribute, built as a
        /// VoltageLimitHighAttribute under its own help key.
        /// </summary>
        internal static IDoubleAttribute CreateVoltageLimitHighAttribute(ISourceCapabilities sourceCapabilities, UpdateBehavior updateBehavior)
        {
            var valueFormatter = Constants.DoubleValueFormatterForVoltage.Duplicate();
            return new VoltageLimitHighAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                updateBehavior,
                new HelpSource("Vps.Channel.VoltageLimitHigh"),
                sourceCapabilities.VoltageLimitRangeDefault.Minimum,
                sourceCapabilities.VoltageLimitRangeDefault.Maximum,
                sourceCapabilities.VoltageLimitDefault, // limit high is positive
                DoubleAttribute.GetPercentageIntervalForValue(sourceCapabilities.VoltageLimitDefault, 0.05),
                valueFormatter);
        }

        /// <summary>
        /// Same filter-and-default pipeline over VoltageLimitRanges, with the default starting at
        /// VoltageLimitRangeDefault.
        /// </summary>
        internal static IEnumAttribute<double> CreateVoltageLimitRangeAttribute(ISourceCapabilities sourceCapabilities, UpdateBehavior updateBehavior, IEnumerable<Range> rangesToFilter)
        {
            var ranges = Channel.GetSupportedRanges(sourceCapabilities.VoltageLimitRanges, false, GangingConfiguration.X1).ToList();
            IRange defaultRange = sourceCapabilities.VoltageLimitRangeDefault;
            FilterRangesAndSelectDefaultRange(ranges, rangesToFilter, ref defaultRange);

            return new VoltageLimitRangeAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                updateBehavior,
                new HelpSource("Vps.Channel.VoltageLimitRange"),
                EnumAttribute<double>.ConvertEnumStringPairsToInformationPairs(ranges.ToDictionary(range => range.Maximum, range => range.Description)),
                defaultRange.Maximum);
        }

        #endregion

        #region Cannot Be For X, Y, And Z

        /// <summary>
        /// Needs no capabilities: the lower bound is fixed at 1e-8, and both the upper bound and
        /// the default are positive infinity, so an untouched attribute holds infinity. The update
        /// behavior is fixed at Interactive, and this overload takes no interval argument.
        /// </summary>
        internal static IDoubleAttribute CreateCurrentLevelRisingSlewRateAttribute()
        {
            // Built fresh on each call from the units factory, with six significant digits, rather
            // than duplicated from a Constants formatter.
            var valueFormatter = NumericValueFormatterFactory.CreateSignificantDigitsDoubleValueFormatter(UnitsFactory.CreateMetricUnits(Units.VoltsPerSecond), 6);
            return AttributeFactory.CreateDoubleCoercibleAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.Interactive,
                new HelpSource("Vps.SourceAndSampleChannel.CurrentLevelRisingSlewRate"),
                1e-8,
                double.PositiveInfinity,
                double.PositiveInfinity,
                valueFormatter);
        }

        /// <summary>
        /// Identical to the rising slew-rate attribute except for the help key: the same 1e-8 lower
        /// bound, infinite upper bound and default, and six-digit formatter.
        /// </summary>
        internal static IDoubleAttribute CreateCurrentLevelFallingSlewRateAttribute()
        {
            var valueFormatter = NumericValueFormatterFactory.CreateSignificantDigitsDoubleValueFormatter(UnitsFactory.CreateMetricUnits(Units.VoltsPerSecond), 6);
            return AttributeFactory.CreateDoubleCoercibleAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.Interactive,
                new HelpSource("Vps.SourceAndSampleChannel.CurrentLevelFallingSlewRate"),
                1e-8,
                double.PositiveInfinity,
                double.PositiveInfinity,
                valueFormatter);
        }

        #endregion

        #endregion

        #region Lcr Source And Sample Attributes

        /// <summary>
        /// Offers two options, Voltage and Current, and defaults to Voltage. Like every LCR
        /// attribute here, it uses Config_Channel_Protocol_MustBeDone regardless of the caller.
        /// </summary>
        internal static IEnumAttribute<LcrStimulusFunction> CreateLcrStimulusFunctionAttribute()
        {
            var displayNames = new Dictionary<LcrStimulusFunction, string>()
            {
                { LcrStimulusFunction.Voltage, Strings.Voltage },
                { LcrStimulusFunction.Current, Strings.Current }
            };

            return AttributeFactory.CreateEnumAttribute<LcrStimulusFunction>(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.Config_Channel_Protocol_MustBeDone,
                new HelpSource("Vps.SourceAndSampleChannel.LcrStimulusFunction"),
                displayNames,
                LcrStimulusFunction.Voltage
            );
        }

        /// <summary>
        /// Minimum and maximum are read into locals so that the same pair goes both into the
        /// attribute's bounds and into the optional prefix update. The interval calls
        /// GetPercentageIntervalForValue without a percentage argument, unlike the 0.05 used by the
        /// DC voltage attributes. The formatter is the RMS voltage one.
        /// </summary>
        internal static IDoubleAttribute CreateLcrVoltageLevelAttribute(ISourceCapabilities sourceCapabilities, bool supportsLcrOperatingMode)
        {
            var valueFormatter = Constants.DoubleValueFormatterForVoltageRms.Duplicate();
            var minimum = sourceCapabilities.LcrVoltageLevelRange.Minimum;
            var maximum = sourceCapabilities.LcrVoltageLevelRange.Maximum;

            var attribute = AttributeFactory.CreateDoubleCoercibleAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.Config_Channel_Protocol_MustBeDone,
                new HelpSource("Vps.SourceAndSampleChannel.LcrVoltageLevel"),
                minimum,
                maximum,
                sourceCapabilities.LcrVoltageLevelDefault,
                DoubleAttribute.GetPercentageIntervalForValue(sourceCapabilities.LcrVoltageLevelDefault),
                valueFormatter
            );

            // Smart prefixing only supported by driverLcrImpedanceOperatingMode
            if (supportsLcrOperatingMode)
            {
                // This call needs the attribute to exist already, so it comes after creation. When
                // the flag is false, the attribute keeps the duplicated formatter unchanged.
                CustomValueFormatterUtility.UpdatePrefixesForDoubleAttribute(attribute, minimum, maximum);
            }

            return attribute;
        }

        /// <summary>
        /// Same structure as the LCR voltage level, using LcrAmperageLevelRange and the RMS
        /// amperage formatter. The prefixes are updated only when supportsLcrOperatingMode is set.
        /// </summary>
        internal static IDoubleAttribute CreateLcrAmperageLevelAttribute(ISourceCapabilities sourceCapabilities, bool supportsLcrOperatingMode)
        {
            var valueFormatter = Constants.DoubleValueFormatterForAmperageRms.Duplicate();
            var minimum = sourceCapabilities.LcrAmperageLevelRange.Minimum;
            var maximum = sourceCapabilities.LcrAmperageLevelRange.Maximum;

            var attribute = AttributeFactory.CreateDoubleCoercibleAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.Config_Channel_Protocol_MustBeDone,
                new HelpSource("Vps.SourceAndSampleChannel.LcrAmperageLevel"),
                minimum,
                maximum,
                sourceCapabilities.LcrAmperageLevelDefault,
                DoubleAttribute.GetPercentageIntervalForValue(sourceCapabilities.LcrAmperageLevelDefault),
                valueFormatter
            );

            // Smart prefixing only supported by driverLcrImpedanceOperatingMode
            if (supportsLcrOperatingMode)
            {
                CustomValueFormatterUtility.UpdatePrefixesForDoubleAttribute(attribute, minimum, maximum);
            }

            return attribute;
        }

        /// <summary>
        /// Offers three options, Off, Voltage and Current. The default is Voltage, not Off.
        /// </summary>
        internal static IEnumAttribute<LcrDcBiasSource> CreateLcrDcBiasSourceAttribute()
        {
            var displayNames = new Dictionary<LcrDcBiasSource, string>()
            {
                { LcrDcBiasSource.Off, Strings.Off },
                { LcrDcBiasSource.Voltage, Strings.Voltage },
                { LcrDcBiasSource.Current, Strings.Current }
            };

            return AttributeFactory.CreateEnumAttribute<LcrDcBiasSource>(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.Config_Channel_Protocol_MustBeDone,
                new HelpSource("Vps.SourceAndSampleChannel.LcrDcBiasSource"),
                displayNames,
                LcrDcBiasSource.Voltage
            );
        }

        /// <summary>
        /// Uses the plain voltage formatter rather than the RMS one. The interval passes 0.05, as
        /// the DC voltage attributes do, and the prefixes are updated from the same locals when the
        /// flag is set.
        /// </summary>
        internal static IDoubleAttribute CreateLcrVoltageBiasLevelAttribute(ISourceCapabilities sourceCapabilities, bool supportsLcrOperatingMode)
        {
            var valueFormatter = Constants.DoubleValueFormatterForVoltage.Duplicate();
            var minimum = sourceCapabilities.LcrVoltageBiasLevelRange.Minimum;
            var maximum = sourceCapabilities.LcrVoltageBiasLevelRange.Maximum;

            var attribute = AttributeFactory.CreateDoubleCoercibleAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.Config_Channel_Protocol_MustBeDone,
                new HelpSource("Vps.SourceAndSampleChannel.LcrVoltageBiasLevel"),
                minimum,
                maximum,
                sourceCapabilities.LcrVoltageBiasLevelDefault,
                DoubleAttribute.GetPercentageIntervalForValue(sourceCapabilities.LcrVoltageBiasLevelDefault, 0.05),
                valueFormatter
            );

            // Smart prefixing only supported by driverLcrImpedanceOperatingMode
            if (supportsLcrOperatingMode)
            {
                CustomValueFormatterUtility.UpdatePrefixesForDoubleAttribute(attribute, minimum, maximum);
            }

            return attribute;
        }

        /// <summary>
        /// Uses the plain amperage formatter, and its interval omits the percentage argument,
        /// whereas the voltage bias counterpart passes 0.05. Otherwise it follows the same
        /// create-then-maybe-update-prefixes order.
        /// </summary>
        internal static IDoubleAttribute CreateLcrAmperageBiasLevelAttribute(ISourceCapabilities sourceCapabilities, bool supportsLcrOperatingMode)
        {
            var valueFormatter = Constants.DoubleValueFormatterForAmperage.Duplicate();
            var minimum = sourceCapabilities.LcrAmperageBiasLevelRange.Minimum;
            var maximum = sourceCapabilities.LcrAmperageBiasLevelRange.Maximum;

            var attribute = AttributeFactory.CreateDoubleCoercibleAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.Config_Channel_Protocol_MustBeDone,
                new HelpSource("Vps.SourceAndSampleChannel.LcrAmperageBiasLevel"),
                minimum,
                maximum,
                sourceCapabilities.LcrAmperageBiasLevelDefault,
                DoubleAttribute.GetPercentageIntervalForValue(sourceCapabilities.LcrAmperageBiasLevelDefault),
                valueFormatter
            );

            // Smart prefixing only supported by driverLcrImpedanceOperatingMode
            if (supportsLcrOperatingMode)
            {
                CustomValueFormatterUtility.UpdatePrefixesForDoubleAttribute(attribute, minimum, maximum);
            }

            return attribute;
        }

        /// <summary>
        /// Bounds and default come from LcrFrequencyRange and LcrFrequencyDefault. It takes no
        /// operating-mode flag, so its formatter's prefixes are never updated here.
        /// </summary>
        internal static IDoubleAttribute CreateLcrStimulusFrequencyAttribute(ISourceCapabilities sourceCapabilities)
        {
            var valueFormatter = Constants.DoubleValueFormatterForFrequency.Duplicate();
            return AttributeFactory.CreateDoubleCoercibleAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.Config_Channel_Protocol_MustBeDone,
                new HelpSource("Vps.SourceAndSampleChannel.LcrStimulusFrequency"),
                sourceCapabilities.LcrFrequencyRange.Minimum,
                sourceCapabilities.LcrFrequencyRange.Maximum,
                sourceCapabilities.LcrFrequencyDefault,
                DoubleAttribute.GetPercentageIntervalForValue(sourceCapabilities.LcrFrequencyDefault),
                valueFormatter
            );
        }

        /// <summary>
        /// The option set depends on the channel function. SourceAndSample and Sweep get Auto,
        /// Manual and LoadConfiguration with Auto as the default. Every other function gets only
        /// Manual and LoadConfiguration, with Manual as the default.
        /// </summary>
        internal static IEnumAttribute<LcrImpedanceRangeSource> CreateLcrImpedanceRangeSourceAttribute(ChannelFunction channelFunction)
        {
            // Sweep is treated the same as SourceAndSample for both the option list and the
            // default.
            var sourceAndSample = channelFunction == ChannelFunction.SourceAndSample || channelFunction == ChannelFunction.Sweep;

            var displayNames = new Dictionary<LcrImpedanceRangeSource, string>();

            if (sourceAndSample)
            {
                // Added first and only in the source-and-sample case, so the Auto key is absent
                // from the dictionary for other functions.
                displayNames.Add(LcrImpedanceRangeSource.Auto, Strings.Auto);
            }

            // Manual and LoadConfiguration are added in every case, which guarantees that the
            // fallback default is always a valid key.
            displayNames.Add(LcrImpedanceRangeSource.Manual, Strings.Manual);
            displayNames.Add(LcrImpedanceRangeSource.LoadConfiguration, Strings.LoadConfiguration);

            // The default must be one of the dictionary's keys. Auto is chosen only when it was
            // added, and Manual is always present.
            var defaultValue = sourceAndSample ? LcrImpedanceRangeSource.Auto : LcrImpedanceRangeSource.Manual;

            return AttributeFactory.CreateEnumAttribute<LcrImpedanceRangeSource>(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.Config_Channel_Protocol_MustBeDone,
                new HelpSource("Vps.SourceAndSampleChannel.LcrImpedanceRangeSource"),
                displayNames,
                defaultValue
            );
        }

        /// <summary>
        /// Bounds and default come from the capabilities' LcrLoadCapacitance pair, and the
        /// capacitance formatter is duplicated. There is no prefix update and no percentage
        /// argument.
        /// </summary>
        internal static IDoubleAttribute CreateLcrLoadCapacitanceAttribute(ISourceCapabilities sourceCapabilities)
        {
            var valueFormatter = Constants.DoubleValueFormatterForCapacitance.Duplicate();
            return AttributeFactory.CreateDoubleCoercibleAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.Config_Channel_Protocol_MustBeDone,
                new HelpSource("Vps.SourceAndSampleChannel.LcrLoadCapacitance"),
                sourceCapabilities.LcrLoadCapacitanceRange.Minimum,
                sourceCapabilities.LcrLoadCapacitanceRange.Maximum,
                sourceCapabilities.LcrLoadCapacitanceDefault,
                DoubleAttribute.GetPercentageIntervalForValue(sourceCapabilities.LcrLoadCapacitanceDefault),
                valueFormatter
            );
        }

        /// <summary>
        /// Same shape as the load capacitance attribute, using the LcrLoadInductance pair and the
        /// inductance formatter.
        /// </summary>
        internal static IDoubleAttribute CreateLcrLoadInductanceAttribute(ISourceCapabilities sourceCapabilities)
        {
            var valueFormatter = Constants.DoubleValueFormatterForInductance.Duplicate();
            return AttributeFactory.CreateDoubleCoercibleAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.Config_Channel_Protocol_MustBeDone,
                new HelpSource("Vps.SourceAndSampleChannel.LcrLoadInductance"),
                sourceCapabilities.LcrLoadInductanceRange.Minimum,
                sourceCapabilities.LcrLoadInductanceRange.Maximum,
                sourceCapabilities.LcrLoadInductanceDefault,
                DoubleAttribute.GetPercentageIntervalForValue(sourceCapabilities.LcrLoadInductanceDefault),
                valueFormatter
            );
        }

        /// <summary>
        /// Same shape again, using the LcrLoadResistance pair and the resistance formatter.
        /// </summary>
        internal static IDoubleAttribute CreateLcrLoadResistanceAttribute(ISourceCapabilities sourceCapabilities)
        {
            var valueFormatter = Constants.DoubleValueFormatterForResistance.Duplicate();
            return AttributeFactory.CreateDoubleCoercibleAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.Config_Channel_Protocol_MustBeDone,
                new HelpSource("Vps.SourceAndSampleChannel.LcrLoadResistance"),
                sourceCapabilities.LcrLoadResistanceRange.Minimum,
                sourceCapabilities.LcrLoadResistanceRange.Maximum,
                sourceCapabilities.LcrLoadResistanceDefault,
                DoubleAttribute.GetPercentageIntervalForValue(sourceCapabilities.LcrLoadResistanceDefault),
                valueFormatter
            );
        }

        /// <summary>
        /// Bounds and default come from LcrImpedanceRangeRange and LcrImpedanceRangeDefault. The
        /// help key is LcrImpedanceRangeManual rather than one matching the method name.
        /// </summary>
        internal static IDoubleAttribute CreateLcrImpedanceRangeAttribute(ISourceCapabilities sourceCapabilities)
        {
            var valueFormatter = Constants.DoubleValueFormatterForImpedance.Duplicate();
            return AttributeFactory.CreateDoubleCoercibleAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.Config_Channel_Protocol_MustBeDone,
                new HelpSource("Vps.SourceAndSampleChannel.LcrImpedanceRangeManual"),
                sourceCapabilities.LcrImpedanceRangeRange.Minimum,
                sourceCapabilities.LcrImpedanceRangeRange.Maximum,
                sourceCapabilities.LcrImpedanceRangeDefault,
                DoubleAttribute.GetPercentageIntervalForValue(sourceCapabilities.LcrImpedanceRangeDefault),
                valueFormatter
            );
        }

        #endregion

        #region Lcr Compensation Attributes

        /// <summary>
        /// The caller supplies the help key, so this one method can build the attribute under any
        /// key. The initial value is the framework's NotAvailable string.
        /// </summary>
        internal static IStringAttribute CreateCableCompensationLastPerformedDateAttribute(string helpIdentifier)
        {
            return AttributeFactory.CreateStringAttribute(
                    AttributeAccessBehavior.MonitorModeReadOnly,
                    UpdateBehavior.Config_Channel_Protocol_MustBeDone,
                    new HelpSource(helpIdentifier),
                    InstrumentFramework.Resources.Strings.NotAvailable
                );
        }

        /// <summary>
        /// The help key comes from the caller, and the value starts as false.
        /// </summary>
        internal static IBooleanAttribute CreateConfigureCableCompensationEnabledAttribute(string helpIdentifier)
        {
            return AttributeFactory.CreateBooleanAttribute(
                    AttributeAccessBehavior.MonitorModeReadOnly,
                    UpdateBehavior.Config_Channel_Protocol_MustBeDone,
                    new HelpSource(helpIdentifier),
                    false
                );
        }

        /// <summary>
        /// Built the same way as the enable flag: the caller's help key and an initial value of
        /// false.
        /// </summary>
        internal static IBooleanAttribute CreatePerformCableCompensationAttribute(string helpIdentifier)
        {
            return AttributeFactory.CreateBooleanAttribute(
                    AttributeAccessBehavior.MonitorModeReadOnly,
                    UpdateBehavior.Config_Channel_Protocol_MustBeDone,
                    new HelpSource(helpIdentifier),
                    false
                );
        }

        /// <summary>
        /// Unlike the other compensation attributes, it uses Interactive updates. Its bounds span
        /// the whole double range, so the attribute imposes no limit. The caller provides the
        /// formatter, the label and the starting array.
        /// </summary>
        internal static IDoubleArrayAttribute CreateCompensationListAttribute(DoubleValueFormatter formatter, string helpIdentifier, string label, double[] value)
        {
            return AttributeFactory.CreateDoubleArrayAttribute(
                    AttributeAccessBehavior.MonitorModeReadOnly,
                    UpdateBehavior.Interactive,
                    new HelpSource(helpIdentifier),
                    double.MinValue,
                    double.MaxValue,
                    value,
                    formatter,
                    label
                );
        }

        /// <summary>
        /// The only attribute in this class with AlwaysReadOnly access. Its single option,
        /// OnboardStorage, is also its default, so there is no other choice to offer.
        /// </summary>
        internal static IEnumAttribute<LcrOpenShortLoadCompensationDataSource> CreateOpenShortLoadCompensationDataSourceAttribute()
        {
            return AttributeFactory.CreateEnumAttribute<LcrOpenShortLoadCompensationDataSource>(
                AttributeAccessBehavior.AlwaysReadOnly,
                UpdateBehavior.Config_Channel_Protocol_MustBeDone,
                new HelpSource("Vps.LcrCompensation.OpenShortLoadCompensationDataSource"),
                new Dictionary<LcrOpenShortLoadCompensationDataSource, string>()
                {
                    { LcrOpenShortLoadCompensationDataSource.OnboardStorage, Strings.OpenShortLoadCompensationDataSourceOnboardStorage }
                },
                LcrOpenShortLoadCompensationDataSource.OnboardStorage
            );
        }

        /// <summary>
        /// Offers On and Off with display names from the Vps resource strings, and defaults to On.
        /// </summary>
        internal static IEnumAttribute<LcrAutomaticLevelControl> CreateLcrAutomaticLevelControlAttribute()
        {
            var displayNames = new Dictionary<LcrAutomaticLevelControl, string>()
            {
                { LcrAutomaticLevelControl.On, Strings.AutomaticLevelControlEnabled },
                { LcrAutomaticLevelControl.Off, Strings.AutomaticLevelControlDisabled }
            };

            return AttributeFactory.CreateEnumAttribute<LcrAutomaticLevelControl>(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.Config_Channel_Protocol_MustBeDone,
                new HelpSource("Vps.SourceAndSampleChannel.LcrAutomaticLevelControl"),
                displayNames,
                LcrAutomaticLevelControl.On
            );
        }

        /// <summary>
        /// Uses the same option set and default as the AC automatic level control. Only the help
        /// key differs.
        /// </summary>
        internal static IEnumAttribute<LcrAutomaticLevelControl> CreateLcrDcBiasAutomaticLevelControlAttribute()
        {
            var displayNames = new Dictionary<LcrAutomaticLevelControl, string>()
            {
                { LcrAutomaticLevelControl.On, Strings.AutomaticLevelControlEnabled },
                { LcrAutomaticLevelControl.Off, Strings.AutomaticLevelControlDisabled }
            };

            return AttributeFactory.CreateEnumAttribute<LcrAutomaticLevelControl>(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.Config_Channel_Protocol_MustBeDone,
                new HelpSource("Vps.SourceAndSampleChannel.LcrDcBiasAutomaticLevelControl"),
                displayNames,
                LcrAutomaticLevelControl.On
            );
        }

        /// <summary>
        /// Offers four durations, Short, Medium, Long and Custom, and defaults to Medium.
        /// </summary>
        internal static IEnumAttribute<LcrMeasurementTime> CreateLcrMeasurementTimeAttribute()
        {
            var displayNames = new Dictionary<LcrMeasurementTime, string>()
            {
                { LcrMeasurementTime.Short, Strings.LcrMeasurementTimeShort },
                { LcrMeasurementTime.Medium, Strings.LcrMeasurementTimeMedium },
                { LcrMeasurementTime.Long, Strings.LcrMeasurementTimeLong },
                { LcrMeasurementTime.Custom, Strings.LcrMeasurementTimeCustom },
            };

            return AttributeFactory.CreateEnumAttribute<LcrMeasurementTime>(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.Config_Channel_Protocol_MustBeDone,
                new HelpSource("Vps.SourceAndSampleChannel.LcrMeasurementTime"),
                displayNames,
                LcrMeasurementTime.Medium
            );
        }

        /// <summary>
        /// Bounds and default come from the LcrCustomMeasurementTime pair, and the seconds
        /// formatter is duplicated. The interval uses the single-argument percentage call.
        /// </summary>
        internal static IDoubleAttribute CreateLcrCustomMeasurementTimeAttribute(ISourceCapabilities sourceCapabilities)
        {
            var valueFormatter = Constants.DoubleValueFormatterForSeconds.Duplicate();
            return AttributeFactory.CreateDoubleCoercibleAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.Config_Channel_Protocol_MustBeDone,
                new HelpSource("Vps.SourceAndSampleChannel.LcrCustomMeasurementTime"),
                sourceCapabilities.LcrCustomMeasurementTimeRange.Minimum,
                sourceCapabilities.LcrCustomMeasurementTimeRange.Maximum,
                sourceCapabilities.LcrCustomMeasurementTimeDefault,
                DoubleAttribute.GetPercentageIntervalForValue(sourceCapabilities.LcrCustomMeasurementTimeDefault),
                valueFormatter
            );
        }

        /// <summary>
        /// No formatter is passed; instead the attribute receives the caller's units wrapped by
        /// CreateMetricUnits. Its bounds span the full double range, and its default is NaN, so a
        /// value that has not been set reads as NaN rather than zero.
        /// </summary>
        internal static IDoubleAttribute CreateLcrCompensationDataAttribute(string helpIdentifier, Units units)
        {
            return AttributeFactory.CreateDoubleAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.Config_Channel_Protocol_MustBeDone,
                new HelpSource(helpIdentifier),
                UnitsFactory.CreateMetricUnits(units),
                double.MinValue,
                double.MaxValue,
                double.NaN
            );
        }

        #endregion

        #region Other Attributes

        /// <summary>
        /// The only attribute in this class with AlwaysReadWrite access, and the only one that uses
        /// a resource-level update behavior. It has an empty help key and label, starts as an empty
        /// array, and formats its values as unitless.
        /// </summary>
        internal static IDoubleArrayAttribute CreateSequenceCacheDoubleArrayAttribute()
        {
            DoubleValueFormatter valueFormatter = NumericValueFormatterFactory.CreateDoubleValueFormatter(UnitsFactory.CreateMetricUnits(Units.Unitless));

            return AttributeFactory.CreateDoubleArrayAttribute(
               AttributeAccessBehavior.AlwaysReadWrite,
               UpdateBehavior.Config_Resource_Protocol_MustBeDone,
               new HelpSource(string.Empty),
               double.MinValue,
               double.MaxValue,
               Array.Empty<double>(),
               valueFormatter,
               string.Empty);
        }

        #endregion


        #region Voltage Level Attributes

        #region ISourceCapabilities Agnostic Methods

        /// <summary>
        /// Passes true to GetSupportedRanges. Unlike the non-pulse version, its default is the last
        /// supported range rather than the capabilities default. Example: with range maxima 0.1, 1
        /// and 10 and nothing filtered, the default is 10. If the 10 range is filtered out, the
        /// default becomes 0.1, the first remaining range.
        /// </summary>
        internal static IEnumAttribute<double> CreatePulseAmperageLevelRangeAttribute(ISourceCapabilities sourceCapabilities, UpdateBehavior updateBehavior, IEnumerable<Range> rangesToFilter)
        {
            var ranges = Channel.GetSupportedRanges(sourceCapabilities.AmperageLevelRanges, true, GangingConfiguration.X1).ToList();
            // Taken before filtering, so the helper can still replace it. Last throws
            // InvalidOperationException when GetSupportedRanges returns no ranges.
            IRange defaultRange = ranges.Last();
            FilterRangesAndSelectDefaultRange(ranges, rangesToFilter, ref defaultRange);

            return new AmperageLevelRangeAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                updateBehavior,
                new HelpSource("Vps.SourceAndSampleChannel.PulseAmperageLevelRange"),
                EnumAttribute<double>.ConvertEnumStringPairsToInformationPairs(ranges.ToDictionary(range => range.Maximum, range => range.Description)),
                defaultRange.Maximum);
        }

        /// <summary>
        /// Built through AttributeFactory rather than a dedicated attribute class, but with the
        /// same bounds, default and amperage interval as CreateAmperageLimitAttribute.
        /// </summary>
        internal static IDoubleAttribute CreatePulseAmperageLimitAttribute(ISourceCapabilities sourceCapabilities, UpdateBehavior updateBehavior)
        {
            var valueFormatter = Constants.DoubleValueFormatterForAmperage.Duplicate();
            return AttributeFactory.CreateDoubleCoercibleAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                updateBehavior,
                new HelpSource("Vps.SourceAndSampleChannel.PulseAmperageLimit"),
                sourceCapabilities.AmperageLimitRangeDefault.Minimum,
                sourceCapabilities.AmperageLimitRangeDefault.Maximum,
                sourceCapabilities.AmperageLimitDefault,
                CustomValueFormatterUtility.GetDefaultIntervalForAmperageAttributes(sourceCapabilities.AmperageLimitDefault, sourceCapabilities),
                valueFormatter);
        }

        /// <summary>
        /// Same mirrored bounds as the non-pulse low limit: the negated maximum to the negated
        /// minimum of AmperageLimitRangeDefault, with a negated default and an interval computed
        /// from the positive default.
        /// </summary>
        internal static IDoubleAttribute CreatePulseAmperageLimitLowAttribute(ISourceCapabilities sourceCapabilities, UpdateBehavior updateBehavior)
        {
            var valueFormatter = Constants.DoubleValueFormatterForAmperage.Duplicate();
            return AttributeFactory.CreateDoubleCoercibleAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                updateBehavior,
                new HelpSource("Vps.SourceAndSampleChannel.PulseAmperageLimitLow"),
                -1 * sourceCapabilities.AmperageLimitRangeDefault.Maximum, // lower bound for limit low range is actually (negative) maximum of limit high range
                -1 * sourceCapabilities.AmperageLimitRangeDefault.Minimum, // upper bound for limit low range is actually (negative) minimum of limit high range
                -1 * sourceCapabilities.AmperageLimitDefault, // limit low is positive
                CustomValueFormatterUtility.GetDefaultIntervalForAmperageAttributes(sourceCapabilities.AmperageLimitDefault, sourceCapabilities),
                valueFormatter);
        }

        /// <summary>
        /// Same bounds and default as the pulse amperage limit, under its own help key.
        /// </summary>
        internal static IDoubleAttribute CreatePulseAmperageLimitHighAttribute(ISourceCapabilities sourceCapabilities, UpdateBehavior updateBehavior)
        {
            var valueFormatter = Constants.DoubleValueFormatterForAmperage.Duplicate();
            return AttributeFactory.CreateDoubleCoercibleAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                updateBehavior,
                new HelpSource("Vps.SourceAndSampleChannel.PulseAmperageLimitHigh"),
                sourceCapabilities.AmperageLimitRangeDefault.Minimum,
                sourceCapabilities.AmperageLimitRangeDefault.Maximum,
                sourceCapabilities.AmperageLimitDefault, // limit high is positive
                CustomValueFormatterUtility.GetDefaultIntervalForAmperageAttributes(sourceCapabilities.AmperageLimitDefault, sourceCapabilities),
                valueFormatter);
        }

        /// <summary>
        /// The bias limit reads the same AmperageLimitRangeDefault and AmperageLimitDefault as the
        /// pulse limit, so it starts with identical values.
        /// </summary>
        internal static IDoubleAttribute CreatePulseBiasAmperageLimitAttribute(ISourceCapabilities sourceCapabilities, UpdateBehavior updateBehavior)
        {
            var valueFormatter = Constants.DoubleValueFormatterForAmperage.Duplicate();
            return AttributeFactory.CreateDoubleCoercibleAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                updateBehavior,
                new HelpSource("Vps.SourceAndSampleChannel.PulseBiasAmperageLimit"),
                sourceCapabilities.AmperageLimitRangeDefault.Minimum,
                sourceCapabilities.AmperageLimitRangeDefault.Maximum,
                sourceCapabilities.AmperageLimitDefault,
                CustomValueFormatterUtility.GetDefaultIntervalForAmperageAttributes(sourceCapabilities.AmperageLimitDefault, sourceCapabilities),
                valueFormatter);
        }

        /// <summary>
        /// Mirrored through zero in the same way as the other amperage low limits. Example: a range
        /// of 0.001 to 3 gives bounds of -3 to -0.001.
        /// </summary>
        internal static IDoubleAttribute CreatePulseBiasAmperageLimitLowAttribute(ISourceCapabilities sourceCapabilities, UpdateBehavior updateBehavior)
        {
            var valueFormatter = Constants.DoubleValueFormatterForAmperage.Duplicate();
            return AttributeFactory.CreateDoubleCoercibleAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                updateBehavior,
                new HelpSource("Vps.SourceAndSampleChannel.PulseBiasAmperageLimitLow"),
                -1 * sourceCapabilities.AmperageLimitRangeDefault.Maximum, // lower bound for limit low range is actually (negative) maximum of limit high range
                -1 * sourceCapabilities.AmperageLimitRangeDefault.Minimum, // upper bound for limit low range is actually (negative) minimum of limit high range
                -1 * sourceCapabilities.AmperageLimitDefault, // limit low is positive
                CustomValueFormatterUtility.GetDefaultIntervalForAmperageAttributes(sourceCapabilities.AmperageLimitDefault, sourceCapabilities),
                valueFormatter);
        }

        /// <summary>
        /// Same bounds and default as the pulse bias amperage limit, under a separate help key.
        /// </summary>
        internal static IDoubleAttribute CreatePulseBiasAmperageLimitHighAttribute(ISourceCapabilities sourceCapabilities, UpdateBehavior updateBehavior)
        {
            var valueFormatter = Constants.DoubleValueFormatterForAmperage.Duplicate();
            return AttributeFactory.CreateDoubleCoercibleAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                updateBehavior,
                new HelpSource("Vps.SourceAndSampleChannel.PulseBiasAmperageLimitHigh"),
                sourceCapabilities.AmperageLimitRangeDefault.Minimum,
                sourceCapabilities.AmperageLimitRangeDefault.Maximum,
                sourceCapabilities.AmperageLimitDefault, // limit high is positive
                CustomValueFormatterUtility.GetDefaultIntervalForAmperageAttributes(sourceCapabilities.AmperageLimitDefault, sourceCapabilities),
                valueFormatter);
        }

        /// <summary>
        /// Takes its bounds from AmperageLevelRangeDefault and its default from
        /// AmperageLevelDefault, and uses the amperage-specific interval helper. It has no polarity
        /// help switch.
        /// </summary>
        internal static IDoubleAttribute CreatePulseAmperageLevelAttribute(ISourceCapabilities sourceCapabilities, UpdateBehavior updateBehavior)
        {
            var valueFormatter = Constants.DoubleValueFormatterForAmperage.Duplicate();
            return AttributeFactory.CreateDoubleCoercibleAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                updateBehavior,
                new HelpSource("Vps.SourceAndSampleChannel.PulseAmperageLevel"),
                sourceCapabilities.AmperageLevelRangeDefault.Minimum,
                sourceCapabilities.AmperageLevelRangeDefault.Maximum,
                sourceCapabilities.AmperageLevelDefault,
                CustomValueFormatterUtility.GetDefaultIntervalForAmperageAttributes(sourceCapabilities.AmperageLevelDefault, sourceCapabilities),
                valueFormatter);
        }

        /// <summary>
        /// Starts with the same bounds, default and interval as the pulse amperage level. Only the
        /// help key differs.
        /// </summary>
        internal static IDoubleAttribute CreatePulseBiasAmperageLevelAttribute(ISourceCapabilities sourceCapabilities, UpdateBehavior updateBehavior)
        {
            var valueFormatter = Constants.DoubleValueFormatterForAmperage.Duplicate();
            return AttributeFactory.CreateDoubleCoercibleAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                updateBehavior,
                new HelpSource("Vps.SourceAndSampleChannel.PulseBiasAmperageLevel"),
                sourceCapabilities.AmperageLevelRangeDefault.Minimum,
                sourceCapabilities.AmperageLevelRangeDefault.Maximum,
                sourceCapabilities.AmperageLevelDefault,
                CustomValueFormatterUtility.GetDefaultIntervalForAmperageAttributes(sourceCapabilities.AmperageLevelDefault, sourceCapabilities),
                valueFormatter);
        }

        /// <summary>
        /// Same as the pulse amperage level range: true is passed to GetSupportedRanges, and the
        /// default is the last supported range before filtering. It throws
        /// InvalidOperationException if that list is empty.
        /// </summary>
        internal static IEnumAttribute<double> CreatePulseAmperageLimitRangeAttribute(ISourceCapabilities sourceCapabilities, UpdateBehavior updateBehavior, IEnumerable<Range> rangesToFilter)
        {
            var ranges = Channel.GetSupportedRanges(sourceCapabilities.AmperageLimitRanges, true, GangingConfiguration.X1).ToList();
            IRange defaultRange = ranges.Last();
            FilterRangesAndSelectDefaultRange(ranges, rangesToFilter, ref defaultRange);

            return new AmperageLimitRangeAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                updateBehavior,
                new HelpSource("Vps.SourceAndSampleChannel.PulseAmperageLimitRange"),
                EnumAttribute<double>.ConvertEnumStringPairsToInformationPairs(ranges.ToDictionary(range => range.Maximum, range => range.Description)),
                defaultRange.Maximum);
        }

        /// <summary>
        /// Passes true like the other pulse range creators, but its default starts at
        /// VoltageLimitRangeDefault rather than at the last supported range. Without filtering, the
        /// default is therefore the capabilities value.
        /// </summary>
        internal static IEnumAttribute<double> CreatePulseVoltageLimitRangeAttribute(ISourceCapabilities sourceCapabilities, UpdateBehavior updateBehavior, IEnumerable<Range> rangesToFilter)
        {
            var ranges = Channel.GetSupportedRanges(sourceCapabilities.VoltageLimitRanges, true, GangingConfiguration.X1).ToList();
            IRange defaultRange = sourceCapabilities.VoltageLimitRangeDefault;
            FilterRangesAndSelectDefaultRange(ranges, rangesToFilter, ref defaultRange);
            return new VoltageLimitRangeAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                updateBehavior,
                new HelpSource("Vps.SourceAndSampleChannel.PulseVoltageLimitRange"),
                EnumAttribute<double>.ConvertEnumStringPairsToInformationPairs(ranges.ToDictionary(range => range.Maximum, range => range.Description)),
                defaultRange.Maximum);
        }

        /// <summary>
        /// Same as the pulse voltage limit range, over VoltageLevelRanges, with the default taken
        /// from VoltageLevelRangeDefault.
        /// </summary>
        internal static IEnumAttribute<double> CreatePulseVoltageLevelRangeAttribute(ISourceCapabilities sourceCapabilities, UpdateBehavior updateBehavior, IEnumerable<Range> rangesToFilter)
        {
            var ranges = Channel.GetSupportedRanges(sourceCapabilities.VoltageLevelRanges, true, GangingConfiguration.X1).ToList();
            IRange defaultRange = sourceCapabilities.VoltageLevelRangeDefault;
            FilterRangesAndSelectDefaultRange(ranges, rangesToFilter, ref defaultRange);

            return new VoltageLevelRangeAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                updateBehavior,
                new HelpSource("Vps.SourceAndSampleChannel.PulseVoltageLevelRange"),
                EnumAttribute<double>.ConvertEnumStringPairsToInformationPairs(ranges.ToDictionary(range => range.Maximum, range => range.Description)),
                defaultRange.Maximum);
        }

        /// <summary>
        /// Uses the overload without an interval argument, unlike the pulse amperage creators,
        /// which pass GetDefaultIntervalForAmperageAttributes. All the pulse voltage creators below
        /// do the same.
        /// </summary>
        internal static IDoubleAttribute CreatePulseVoltageLimitAttribute(ISourceCapabilities sourceCapabilities, UpdateBehavior updateBehavior)
        {
            var valueFormatter = Constants.DoubleValueFormatterForVoltage.Duplicate();
            return AttributeFactory.CreateDoubleCoercibleAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                updateBehavior,
                new HelpSource("Vps.SourceAndSampleChannel.PulseVoltageLimit"),
                sourceCapabilities.VoltageLimitRangeDefault.Minimum,
                sourceCapabilities.VoltageLimitRangeDefault.Maximum,
                sourceCapabilities.VoltageLimitDefault,
                valueFormatter);
        }

        /// <summary>
        /// Negates and swaps the bounds of VoltageLimitRangeDefault and negates the default.
        /// Example: 0.5 to 20 with a default of 5 becomes -20 to -0.5 with a default of -5. No
        /// interval is passed.
        /// </summary>
        internal static IDoubleAttribute CreatePulseVoltageLimitLowAttribute(ISourceCapabilities sourceCapabilities, UpdateBehavior updateBehavior)
        {
            var valueFormatter = Constants.DoubleValueFormatterForVoltage.Duplicate();
            return AttributeFactory.CreateDoubleCoercibleAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                updateBehavior,
                new HelpSource("Vps.SourceAndSampleChannel.PulseVoltageLimitLow"),
                -1 * sourceCapabilities.VoltageLimitRangeDefault.Maximum, // lower bound for limit low range is actually (negative) maximum of limit high range
                -1 * sourceCapabilities.VoltageLimitRangeDefault.Minimum, // upper bound for limit low range is actually (negative) minimum of limit high range
                -1 * sourceCapabilities.VoltageLimitDefault, // limit low is positive
                valueFormatter);
        }

        /// <summary>
        /// Same bounds and default as the pulse voltage limit, with no interval.
        /// </summary>
        internal static IDoubleAttribute CreatePulseVoltageLimitHighAttribute(ISourceCapabilities sourceCapabilities, UpdateBehavior updateBehavior)
        {
            var valueFormatter = Constants.DoubleValueFormatterForVoltage.Duplicate();
            return AttributeFactory.CreateDoubleCoercibleAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                updateBehavior,
                new HelpSource("Vps.SourceAndSampleChannel.PulseVoltageLimitHigh"),
                sourceCapabilities.VoltageLimitRangeDefault.Minimum,
                sourceCapabilities.VoltageLimitRangeDefault.Maximum,
                sourceCapabilities.VoltageLimitDefault, // limit high is positive
                valueFormatter);
        }

        /// <summary>
        /// Reads the same limit range and default as the pulse voltage limit, so the bias and pulse
        /// limits start equal.
        /// </summary>
        internal static IDoubleAttribute CreatePulseBiasVoltageLimitAttribute(ISourceCapabilities sourceCapabilities, UpdateBehavior updateBehavior)
        {
            var valueFormatter = Constants.DoubleValueFormatterForVoltage.Duplicate();
            return AttributeFactory.CreateDoubleCoercibleAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                updateBehavior,
                new HelpSource("Vps.SourceAndSampleChannel.PulseBiasVoltageLimit"),
                sourceCapabilities.VoltageLimitRangeDefault.Minimum,
                sourceCapabilities.VoltageLimitRangeDefault.Maximum,
                sourceCapabilities.VoltageLimitDefault,
                valueFormatter);
        }

        /// <summary>
        /// Mirrored bounds and negated default, like the other low limits, with no interval
        /// argument.
        /// </summary>
        internal static IDoubleAttribute CreatePulseBiasVoltageLimitLowAttribute(ISourceCapabilities sourceCapabilities, UpdateBehavior updateBehavior)
        {
            var valueFormatter = Constants.DoubleValueFormatterForVoltage.Duplicate();
            return AttributeFactory.CreateDoubleCoercibleAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                updateBehavior,
                new HelpSource("Vps.SourceAndSampleChannel.PulseBiasVoltageLimitLow"),
                -1 * sourceCapabilities.VoltageLimitRangeDefault.Maximum, // lower bound for limit low range is actually (negative) maximum of limit high range
                -1 * sourceCapabilities.VoltageLimitRangeDefault.Minimum, // upper bound for limit low range is actually (negative) minimum of limit high range
                -1 * sourceCapabilities.VoltageLimitDefault, // limit low is positive
                valueFormatter);
        }

        /// <summary>
        /// Same bounds and default as the pulse bias voltage limit, under a separate help key.
        /// </summary>
        internal static IDoubleAttribute CreatePulseBiasVoltageLimitHighAttribute(ISourceCapabilities sourceCapabilities, UpdateBehavior updateBehavior)
        {
            var valueFormatter = Constants.DoubleValueFormatterForVoltage.Duplicate();
            return AttributeFactory.CreateDoubleCoercibleAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                updateBehavior,
                new HelpSource("Vps.SourceAndSampleChannel.PulseBiasVoltageLimitHigh"),
                sourceCapabilities.VoltageLimitRangeDefault.Minimum,
                sourceCapabilities.VoltageLimitRangeDefault.Maximum,
                sourceCapabilities.VoltageLimitDefault, // limit high is positive
                valueFormatter);
        }

        /// <summary>
        /// Bounds come from VoltageLevelRangeDefault and the default from VoltageLevelDefault. No
        /// interval is passed.
        /// </summary>
        internal static IDoubleAttribute CreatePulseVoltageLevelAttribute(ISourceCapabilities sourceCapabilities, UpdateBehavior updateBehavior)
        {
            var valueFormatter = Constants.DoubleValueFormatterForVoltage.Duplicate();
            return AttributeFactory.CreateDoubleCoercibleAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                updateBehavior,
                new HelpSource("Vps.SourceAndSampleChannel.PulseVoltageLevel"),
                sourceCapabilities.VoltageLevelRangeDefault.Minimum,
                sourceCapabilities.VoltageLevelRangeDefault.Maximum,
                sourceCapabilities.VoltageLevelDefault,
                valueFormatter);
        }

        /// <summary>
        /// Identical in values to the pulse voltage level. Only the help key distinguishes it.
        /// </summary>
        internal static IDoubleAttribute CreatePulseBiasVoltageLevelAttribute(ISourceCapabilities sourceCapabilities, UpdateBehavior updateBehavior)
        {
            var valueFormatter = Constants.DoubleValueFormatterForVoltage.Duplicate();
            return AttributeFactory.CreateDoubleCoercibleAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                updateBehavior,
                new HelpSource("Vps.SourceAndSampleChannel.PulseBiasVoltageLevel"),
                sourceCapabilities.VoltageLevelRangeDefault.Minimum,
                sourceCapabilities.VoltageLevelRangeDefault.Maximum,
                sourceCapabilities.VoltageLevelDefault,
                valueFormatter);
        }

        /// <summary>
        /// The bounds come from the device capabilities for the given source, not from
        /// ISourceCapabilities, and PulseOnTimeRange is called once for each bound. The default is
        /// the fixed Constants.DefaultPulseOnTimeInSeconds rather than a capability value.
        /// </summary>
        internal static IDoubleAttribute CreatePulseOnTimeAttribute(SourceIdentificationInformation sourceIdInfo, IDeviceCapabilities deviceCapabilities, UpdateBehavior updateBehavior)
        {
            var valueFormatter = Constants.DoubleValueFormatterForSeconds.Duplicate();
            return AttributeFactory.CreateDoubleCoercibleAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                updateBehavior,
                new HelpSource("Vps.SourceAndSampleChannel.PulseOnTime"),
                deviceCapabilities.PulseOnTimeRange(sourceIdInfo).Minimum,
                deviceCapabilities.PulseOnTimeRange(sourceIdInfo).Maximum,
                Constants.DefaultPulseOnTimeInSeconds,
                valueFormatter);
        }

        /// <summary>
        /// Mirrors the on-time attribute, using PulseOffTimeRange for both bounds and
        /// Constants.DefaultPulseOffTimeInSeconds as the default.
        /// </summary>
        internal static IDoubleAttribute CreatePulseOffTimeAttribute(SourceIdentificationInformation sourceIdInfo, IDeviceCapabilities deviceCapabilities, UpdateBehavior updateBehavior)
        {
            var valueFormatter = Constants.DoubleValueFormatterForSeconds.Duplicate();
            return AttributeFactory.CreateDoubleCoercibleAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                updateBehavior,
                new HelpSource("Vps.SourceAndSampleChannel.PulseOffTime"),
                deviceCapabilities.PulseOffTimeRange(sourceIdInfo).Minimum,
                deviceCapabilities.PulseOffTimeRange(sourceIdInfo).Maximum,
                Constants.DefaultPulseOffTimeInSeconds,
                valueFormatter);
        }

        /// <summary>
        /// Uses CreateDoubleAttribute rather than the coercible variant, and its update behavior is
        /// fixed at Interactive. The lower bound comes from Constants, the upper bound from the
        /// caller, and the default is 0.15.
        /// </summary>
        internal static IDoubleAttribute CreateConductionVoltageOnThresholdAttribute(double maximum)
        {
            var valueFormatter = Constants.DoubleValueFormatterForVoltage.Duplicate();
            return AttributeFactory.CreateDoubleAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.Interactive,
                new HelpSource("Vps.SourceAndSampleChannel.ConductionVoltageOnThreshold"),
                Constants.MinimumConductionVoltageOnThreshold, //min
                maximum,
                0.15,
                valueFormatter);
        }

        /// <summary>
        /// Same structure as the on threshold, but the lower bound is 0 and the default is 0.05.
        /// The caller's maximum caps both thresholds.
        /// </summary>
        internal static IDoubleAttribute CreateConductionVoltageOffThresholdAttribute(double maximum)
        {
            var valueFormatter = Constants.DoubleValueFormatterForVoltage.Duplicate();
            return AttributeFactory.CreateDoubleAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.Interactive,
                new HelpSource("Vps.SourceAndSampleChannel.ConductionVoltageOffThreshold"),
                0, //min
                maximum,
                0.05,
                valueFormatter);
        }

        /// <summary>
        /// Offers three options, Automatic, Enabled and Disabled, and defaults to Automatic.
        /// </summary>
        internal static IEnumAttribute<ConductionVoltageMode> CreateConductionVoltageModeAttribute()
        {
            var displayNames = new Dictionary<ConductionVoltageMode, string>
            {
                { ConductionVoltageMode.Automatic, Strings.ConductionVoltageModeAutomatic },
                { ConductionVoltageMode.Enabled, Strings.ConductionVoltageModeEnabled },
                { ConductionVoltageMode.Disabled, Strings.ConductionVoltageModeDisabled }
            };

            return AttributeFactory.CreateEnumAttribute<ConductionVoltageMode>(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.Config_Channel_Protocol_MustBeDone,
                new HelpSource("Vps.SourceAndSampleChannel.ConductionVoltageMode"),
                displayNames,
                ConductionVoltageMode.Automatic
            );
        }

        #endregion
        #endregion
        #region Private Methods

        /// <summary>
        /// Shared by every range-list creator. It does nothing when filteredranges is null.
        /// Otherwise it removes each supported range that the RangeComparer matches against a
        /// filtered one. Then, if the current default is itself in the filter list, it points the
        /// default at the first range left in the list.
        /// </summary>
        private static void FilterRangesAndSelectDefaultRange(List<Range> ranges, IEnumerable<Range> filteredranges, ref IRange defaultRange)
        {
            if (filteredranges != null)
            {
                // Materialized once so that the predicate below walks a list instead of
                // re-enumerating the caller's sequence for every candidate.
                var filteredRangesList = filteredranges.ToList();
                // Equality is decided by RangeComparer, not by the ranges' own equality, and a new
                // comparer is created for each candidate. RemoveAll mutates the list the caller
                // passed in, and that caller then builds its dictionary from this list.
                ranges.RemoveAll(range => filteredRangesList.Contains(range, new RangeComparer()));
                // If the current default range is not a valid option update it to min range
                if (filteredRangesList.Contains(defaultRange, new RangeComparer()))
                {
                    // Takes whichever range now sits at index 0, so the choice depends on the
                    // order GetSupportedRanges produced. First throws InvalidOperationException
                    // when the filter removed every supported range.
                    defaultRange = ranges.First();
                }
            }
        }
        #endregion
    }
}

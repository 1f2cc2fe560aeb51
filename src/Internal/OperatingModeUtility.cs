/*
 * Builds the attributes and default lists for sequence (list) operating modes and keeps related
 * settings consistent. It covers duration lists, end behavior, list range behavior, source delay
 * bounds, range choice for a set-point list, starting software limits and unit prefixes. Import
 * and paste fill a two-column list, with set points in column 0 and step durations in column 1,
 * from a CSV file or the clipboard. The methods share no state and work only on the attributes and
 * capabilities passed in, so callers rerun the update methods when a duration list, end behavior
 * or range changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments;
using NationalInstruments.Core.IO;
using NationalInstruments.InstrumentFramework;
using NationalInstruments.InstrumentFramework.Converters;
using NationalInstruments.InstrumentFramework.Vps.Resources;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal static class OperatingModeUtility
    {
        /// <summary>
        /// Same value as the default of the list range behavior attribute, where true carries the
        /// fit-to-sequence label.
        /// </summary>
        public const bool ShouldFitToSequence = true;
        /// <summary>
        /// Length of every default list below; changing it resizes the duration, voltage and
        /// amperage defaults together.
        /// </summary>
        private const int DefaultStepCount = 3;
        /// <summary>
        /// Margin in seconds kept between the shortest step and the duration list minimum when
        /// bounding the list mode source delay.
        /// </summary>
        private const double DoubleTolerance = 0.00001;
        /// <summary>
        /// Column positions shared by import and paste: set points are parsed from CSV column 0
        /// into listColumnAttributes[0], durations from column 1 into listColumnAttributes[1].
        /// </summary>
        private const int VoltageOrAmperageColumnIndex = 0;
        private const int DurationColumnIndex = 1;

        /// <summary>
        /// With autorange on, the range is shown read-only; otherwise the user picks it from a
        /// combo box. Both view models wrap the same range attribute.
        /// </summary>
        public static IEnumViewModelAttribute CreateRangeViewModelAttributeBasedOnAutorangeValue(IAttributeUpdateStrategy instrument, string label, IEnumAttribute<double> range, bool isAutoRange)
        {
            if (isAutoRange)
            {
                return range.CreateReadOnlyEnumViewModelAttribute(instrument, null, label);
            }

            return range.CreateEnumViewModelAttribute(instrument, null, label, EnumControlType.ComboBox);
        }

        public static IDoubleArrayAttribute CreateDurationListAttribute(IDeviceCapabilities deviceCapabilities, SourceAndSampleChannel sourceAndSampleChannel)
        {
            // Durations are formatted in seconds with four significant digits in engineering
            // notation, limited to the milli prefix and the three prefixes reached by calling Next
            // on it.
            const MetricPrefix deltatimeFormatMetricPrefix = MetricPrefix.Milli;
            var myDoubleFormatter = NumericValueFormatterFactory.CreateSignificantDigitsDoubleValueFormatter(
                UnitsFactory.CreateMetricUnits(Units.Seconds, new List<MetricPrefix>
                                                        {
                                                            deltatimeFormatMetricPrefix,
                                                            deltatimeFormatMetricPrefix.Next(), 
                                                            deltatimeFormatMetricPrefix.Next().Next(), 
                                                            deltatimeFormatMetricPrefix.Next().Next().Next()
                                                        }),
                4,
                false,
                MetricValueFormat.Engineering);
            // Capabilities may report no step delta time range for this source; then the bounds
            // fall back to the full double range and the attribute becomes always read-only
            // instead of read-only only in monitor mode.
            var sequenceStepDeltaTimeRange = deviceCapabilities.SequenceStepDeltaTimeRange(sourceAndSampleChannel.SourceIdInfo);
            var minimum = sequenceStepDeltaTimeRange?.Minimum ?? double.MinValue;
            var maximum = sequenceStepDeltaTimeRange?.Maximum ?? double.MaxValue;

            // Starts with three steps of 0.01 s each.
            return AttributeFactory.CreateDoubleArrayAttribute(
                sequenceStepDeltaTimeRange == null ? AttributeAccessBehavior.AlwaysReadOnly : AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.Immediate,
                new HelpSource("Vps.Channel.DurationList"),
                minimum,
                maximum,
                OperatingModeUtility.GetDefaultValuesForDurationList(),
                myDoubleFormatter,
                Strings.Duration);
        }

        public static IEnumAttribute<SequenceEndBehavior> CreateSequenceEndBehaviorAttribute()
        {
            // Only two end behaviors are offered; the attribute starts at HoldLastSetpoint and is
            // read-only in monitor mode.
            var descriptionMapBehaviorType = new Dictionary<SequenceEndBehavior, string>
            {
                { SequenceEndBehavior.HoldLastSetpoint, Strings.SequenceEndHoldLastSetpoint },
                { SequenceEndBehavior.DisableOutput, Strings.SequenceEndDisableOutput }
            };
            return AttributeFactory.CreateEnumAttribute(AttributeAccessBehavior.MonitorModeReadOnly, UpdateBehavior.Immediate, new HelpSource("Vps.SourceAndSampleChannel.SequenceEndBehavior"), descriptionMapBehaviorType, SequenceEndBehavior.HoldLastSetpoint);
        }

        public static double[] GetDefaultValuesForDurationList()
        {
            // Yields {0.01, 0.01, 0.01}, three 10 ms steps.
            return Enumerable.Repeat(0.01, DefaultStepCount).ToArray();
        }

        public static double[] GetDefaultValuesForVoltageList()
        {
            var list = new double[DefaultStepCount];
            for (int i = 0; i < list.Length; i++)
            {
                // Yields {1, 2, 3} with DefaultStepCount 3.
                list[i] = i + 1;
            }

            return list;
        }

        public static double[] GetDefaultValuesForAmperageList()
        {
            var list = new double[DefaultStepCount];
            for (int i = 0; i < list.Length; i++)
            {
                // Yields {0.001, 0.002, 0.003} with DefaultStepCount 3.
                list[i] = 0.001 * (i + 1);
            }

            return list;
        }

        /// <summary>
        /// Caps the source delay so it stays below the shortest step; the delay attribute keeps its
        /// minimum and units.
        /// </summary>
        public static void UpdateSourceDelayAttributeForListMode(IDoubleArrayAttribute durationList, IDoubleAttribute sourceDelayAttribute, SequenceEndBehavior endBehavior)
        {
            var minimum = sourceDelayAttribute.Minimum;
            // With DisableOutput, Constants.SequenceEndStepDuration also competes for the shortest
            // duration, so long steps cannot lift the cap above it. An empty duration list makes
            // Min throw InvalidOperationException.
            var minimumDeltaTime = endBehavior == SequenceEndBehavior.DisableOutput ? Math.Min(Constants.SequenceEndStepDuration, durationList.CurrentValue.Min()) : durationList.CurrentValue.Min();
            // Example: shortest step 0.01 and list minimum 0.002 give 0.01 - 0.00201 = 0.00799;
            // when the shortest step is at or near the list minimum the negative result is clamped
            // to 0.
            var maximum = Math.Max(0, minimumDeltaTime - (durationList.Minimum + DoubleTolerance));
            var units = sourceDelayAttribute.Units;
            sourceDelayAttribute.UpdateRange(minimum, maximum, units);
        }

        /// <summary>
        /// Standalone mode takes the source delay maximum from the device capabilities for this
        /// channel's source; any other mode uses a fixed constant. Minimum and units stay
        /// unchanged.
        /// </summary>
        public static void UpdateSourceDelayAttribute(Channel channel, bool isStandaloneMode)
        {
            var sourceDelayMaximum = (isStandaloneMode) ? channel.DeviceCapabilities.SourceDelayRangeForSource(channel.SourceIdInfo).Maximum : Constants.MaximumValueForSourceDelayInDebugModeInSeconds;

            channel.SourceDelay.UpdateRange(channel.SourceDelay.Minimum, sourceDelayMaximum, channel.SourceDelay.Units);
        }

        /// <summary>
        /// Picks the first range, in list order, whose maximum (or over-range maximum when
        /// overRange is set) covers the largest absolute set point; if none covers it, the last
        /// range is returned, and an empty range list yields null.
        /// </summary>
        public static IRange GetDesiredRangeForList(IList<IRange> supportedRanges, IDoubleArrayAttribute setPointList, bool overRange)
        {
            var desiredRange = supportedRanges.FirstOrDefault();
            // Negative set points count by magnitude, so {-5, 2} needs a range reaching 5. An
            // empty set-point list makes Max throw.
            var highestAbsoluteValue = setPointList.CurrentValue.Select(x => Math.Abs(x)).Max();
            // The check runs before the assignment, so each pass tests the range picked on the
            // previous pass, and index 0 reassigns the first range. Trace with maxima {1, 10, 100}
            // and largest value 5: index 0 keeps range 0, index 1 moves to range 1 since 1 < 5,
            // index 2 finds 10 >= 5 and stops with range 1.
            for (int index = 0; index < supportedRanges.Count; index++)
            {
                // The over-range maximum exists only on the concrete Range type, so with overRange
                // set each range checked must be a Range or the cast throws.
                if ((overRange ? ((Range)desiredRange).MaximumOverRange : desiredRange.Maximum) >= highestAbsoluteValue)
                {
                    break;
                }

                desiredRange = supportedRanges.ElementAt(index);
            }

            return desiredRange;
        }

        public static IBooleanAttribute CreateListRangeBehaviorAttribtue()
        {
            // True is the default and displays as fit to sequence, false as manual; read-only in
            // monitor mode.
            return AttributeFactory.CreateBooleanAttribute(AttributeAccessBehavior.MonitorModeReadOnly, UpdateBehavior.Immediate, new HelpSource("Vps.SourceAndSampleChannel.ListRangeBahevior"), true, Strings.FitToSequence, Strings.Manual);
        }

        public static void GetStartingValuesForSoftwareLimits(IEnumerable<IRange> ranges, bool includePulsingRanges, GangingConfiguration gangingConfiguration, out double softwareLimitMinimum, out double softwareLimitMaximum)
        {
            // The limits are symmetric around zero at the largest over-range maximum among the
            // ranges supported for the given pulsing and ganging settings; over-range maxima 1.2
            // and 12 give -12 and 12.
            var absoluteSoftwareLimit = Channel.GetSupportedRanges(ranges, includePulsingRanges, gangingConfiguration).ToList().Select(range => range.MaximumOverRange).MaxOrDefault(0);
            softwareLimitMinimum = -absoluteSoftwareLimit;
            softwareLimitMaximum = absoluteSoftwareLimit;
        }

        public static void UpdateSupportedPrefixesBasedOnRange(IDoubleAttribute setpointAttribute, IRange setpointRange, bool shouldUpdateSupportedPrefixesBasedOnRangeList, IEnumerable<IRange> rangeList)
        {
            // Prefixes either span the smallest to the largest range maximum in rangeList, or
            // follow only the current set-point range maximum.
            if (shouldUpdateSupportedPrefixesBasedOnRangeList)
            {
                var minimum = rangeList.Select(range => range.Maximum).MinOrDefault(0);
                var maximum = rangeList.Select(range => range.Maximum).MaxOrDefault(0);
                CustomValueFormatterUtility.UpdatePrefixesForDoubleAttribute(setpointAttribute, minimum, maximum);
                return;
            }

            CustomValueFormatterUtility.UpdatePrefixesForDoubleAttribute(setpointAttribute, setpointRange.Maximum);
        }

        /// <summary>
        /// Both columns are parsed from the same file before anything is written, so a length
        /// mismatch throws InvalidFileException and leaves both list attributes unchanged.
        /// </summary>
        public static void ImportDataFromFile(IDoubleArrayAttribute[] listColumnAttributes, int maximumListLength, bool supportsStepDeltaTime)
        {
            var fileName = ListDataUtility.BrowseFileForImportingListData();
            // A null or empty file name from the browse step ends the import without changes.
            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }

            // At most maximumListLength values are requested from each column.
            var data = ListDataUtility.ParseCsvFileData(fileName, OperatingModeUtility.VoltageOrAmperageColumnIndex, maximumListLength);
            if (supportsStepDeltaTime)
            {
                var deltaTimeData = ListDataUtility.ParseCsvFileData(fileName, OperatingModeUtility.DurationColumnIndex, maximumListLength);
                if (deltaTimeData.Length != data.Length)
                {
                    throw new InvalidFileException(string.Format(NationalInstruments.InstrumentFramework.Resources.Strings.LoadFileErrorDescription, LongPath.GetFileName(fileName)) + NationalInstruments.InstrumentFramework.Resources.Strings.InvalidDataFormatErrorDescription);
                }

                // Durations are written before the set points; without step delta time support
                // only column 0 is parsed and listColumnAttributes needs just one entry.
                listColumnAttributes[OperatingModeUtility.DurationColumnIndex].CurrentValue = deltaTimeData;
            }

            listColumnAttributes[OperatingModeUtility.VoltageOrAmperageColumnIndex].CurrentValue = data;
        }

        /// <summary>
        /// Same flow as ImportDataFromFile with the clipboard text as the CSV source; empty text
        /// returns without changes and a column length mismatch throws InvalidFileException with
        /// the paste error text.
        /// </summary>
        public static void PasteFromClipBoard(IDoubleArrayAttribute[] listColumnAttributes, int maximumListLength, bool supportsStepDeltaTime)
        {
            var text = System.Windows.Clipboard.GetText();
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            var data = ListDataUtility.ParseCsvClipBoardData(text, OperatingModeUtility.VoltageOrAmperageColumnIndex, maximumListLength);
            if (supportsStepDeltaTime)
            {
                var deltaTimeData = ListDataUtility.ParseCsvClipBoardData(text, OperatingModeUtility.DurationColumnIndex, maximumListLength);
                if (deltaTimeData.Length != data.Length)
                {
                    throw new InvalidFileException(Strings.PasteFromClipBoardErrorDescription);
                }

                listColumnAttributes[OperatingModeUtility.DurationColumnIndex].CurrentValue = deltaTimeData;
            }

            listColumnAttributes[OperatingModeUtility.VoltageOrAmperageColumnIndex].CurrentValue = data;
        }

        /// <summary>
        /// Returns the bounds a set point may take in the range: over-range or normal bounds are
        /// chosen first, then reshaped by RangeType.
        /// </summary>
        public static void GetMinAndMaxForSetPointRange(IRange setpointRange, bool enableOverranging, out double minimum, out double maximum)
        {
            var range = (Range)setpointRange;
            maximum = enableOverranging ? range.MaximumOverRange : range.Maximum;
            minimum = enableOverranging ? range.MinimumOverRange : range.Minimum;
            // Example: a UnipolarNegative range with minimum 0 and maximum 10 yields -10 to 0, and
            // a BipolarSymmetric range with maximum 10 yields -10 to 10 whatever its stored
            // minimum. A RangeType missing from this map makes the indexer throw
            // KeyNotFoundException.
            var limit = new Dictionary<RangeType, RangeLimit>
            {
                { RangeType.BipolarSymmetric, new RangeLimit(-maximum, maximum) },
                { RangeType.BipolarAsymmetric, new RangeLimit(minimum, maximum) },
                { RangeType.UnipolarPositive, new RangeLimit(minimum, maximum) },
                { RangeType.UnipolarNegative, new RangeLimit(-maximum, -minimum) },
            };

            minimum = limit[range.RangeType].Minimum;
            maximum = limit[range.RangeType].Maximum;
        }

        /// <summary>
        /// Holds one minimum and maximum pair for the map above.
        /// </summary>
        internal sealed class RangeLimit
        {
            public RangeLimit(double minimum, double maximum)
            {
                Minimum = minimum;
                Maximum = maximum;
            }

            public double Minimum { get; set; }

            public double Maximum { get; set; }
        }
    }
}

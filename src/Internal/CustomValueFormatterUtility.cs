using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.InstrumentFramework.Converters;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal static class CustomValueFormatterUtility
    {
        /// <summary>
        /// Formats a double value to have as much digits of precision as possible. Input value is not updated.
        /// </summary>
        /// <param name="range">The range of values the attribute can represent.</param>
        /// <param name="attribute">The main attribute associated with this value.</param>
        public static void UpdateFormatForDoubleAttribute(double range, IDoubleAttribute attribute)
        {
            const int maximumDigitsOfPrecision = 6;

            // A zero range would make the logarithm negative infinity and NaN cannot be scaled, so
            // the format is left as it is.
            if (range == 0 || double.IsNaN(range))
            {
                return;
            }

            range = Math.Abs(range);

            // Picks the prefix one step below the power of 1000 that reaches the range. For 1.2,
            // Log1000 is about 0.03, ceiling 1, so the exponent is 0 and the range stays 1.2 with
            // one integral digit and 5 decimals. For 1000 the exponent is also 3*1-3 = 0, so the
            // value 1000 keeps four integral digits.
            var rangeMetricPrefix = MetricUnitsUtility.MetricPrefixForExponent(
                (int)Math.Ceiling(Math.Log(range, 1000)) * 3 - 3);
            var factorToModifyRangeForMetricPrefix = Math.Pow(10, -1 * MetricUnitsUtility.ExponentForPrefix(rangeMetricPrefix));
            var newRangeAfterFactoring = range * factorToModifyRangeForMetricPrefix;

            // Only the integral part is counted, so 1.2 gives 1 digit and 999 gives 3.
            int numberOfIntegralDigits = GetNumberOfDigits((int)newRangeAfterFactoring);

            if (GetFirstDigit(newRangeAfterFactoring) == 1)
            {
                // In this case, due to the way the floating point is treated, we can add an additional digit of precision
                // because all ones can be represented with the precision levels we are modifying.
                // For example: If we set a base unit (exponent 0) value with curvature = -3 and halfwidth = 1.2V, we
                // should still be able to represent 1x10e-1.
                // Therefore, we do not need to worry about the values going to zero. In fact, we have code that runs in
                // update entry for metric prefixes that changes the value during the curvature/halfwidth setting.
                attribute.UpdateDigitsOfPrecisionFormat(
                    rangeMetricPrefix,
                    maximumDigitsOfPrecision - numberOfIntegralDigits + 1,
                    numberOfIntegralDigits);
            }
            else
            {
                // Integral and fractional digits together total six. For 5.0 that is 1 integral
                // digit and 5 decimals.
                attribute.UpdateDigitsOfPrecisionFormat(
                    rangeMetricPrefix,
                    maximumDigitsOfPrecision - numberOfIntegralDigits,
                    numberOfIntegralDigits);
            }
        }

        /// <summary>
        /// Returns the nearest range that can accommodate the given measurement attribute's value and also formats the
        /// measurement attribute.
        /// </summary>
        /// <param name="rangeAttribute">The range attribute whose current value should be changed.</param>
        /// <param name="measurementAttribute">The attribute whose format should be set.</param>
        /// <returns>The nearest range that can accommodate the given measurement attribute's value.</returns>
        public static double FindNearestRangeAndUpdateFormat(IEnumAttribute<double> rangeAttribute,
            IDoubleAttribute measurementAttribute)
        {
            // Determine which range we should be using for the measurement attribute.
            var sortedEnumValues = rangeAttribute.SupportedEnumValueInformationPairs.Keys.ToList();
            // Ranges are walked in ascending order, so the first range above the value is the
            // tightest fit.
            sortedEnumValues.Sort();
            // First throws when the attribute reports no supported ranges.
            var currentRange = sortedEnumValues.First();
            foreach (var rangeValue in sortedEnumValues)
            {
                currentRange = rangeValue;

                // The comparison is strict, so a value exactly equal to a range moves to the next
                // one up. A value above every range ends on the largest range.
                if (measurementAttribute.CurrentValue < rangeValue)
                {
                    break;
                }
            }

            UpdateFormatForDoubleAttribute(currentRange, measurementAttribute);

            return currentRange;
        }

        /// <summary>
        /// Determines the bounds of the supported prefixes for the attribute based on the supplied ranges. Input value
        /// ranges are representative absolute value magnitudes.
        /// </summary>
        /// <param name="attribute">The main attribute associated with this measurement.</param>
        /// <param name="minimumRange">The lower bound of the range.</param>
        /// <param name="maximumRange">The upper bound of the range.</param>
        public static void UpdatePrefixesForDoubleAttribute(IDoubleAttribute attribute, double minimumRange,
            double maximumRange)
        {
            var prefixes = GetSupportedPrefixesForRange(minimumRange, maximumRange);

            attribute.UpdateSupportedEntryPrefixes(prefixes);
        }

        /// <summary>
        /// Determines the supported prefixes for the measurement based on the supplied range. Positioned with center in the middle.
        /// </summary>
        /// <param name="attribute">The main attribute associated with this measurement.</param>
        /// <param name="range">The representative range of values.</param>
        public static void UpdatePrefixesForDoubleAttribute(IDoubleAttribute attribute, double range)
        {
            var prefixes = GetSupportedPrefixesForRange(range);

            attribute.UpdateSupportedEntryPrefixes(prefixes);
        }

        /// <summary>
        /// Takes the Maximum of the middle entry of the amperage ranges (index Count/2 in the order
        /// given) and uses 5% of it as the interval basis. With maxima 1e-6, 1e-3 and 1, the middle
        /// is 1e-3, giving 5e-5. An empty range list makes ElementAt throw.
        /// </summary>
        public static double GetDefaultIntervalForAmperageAttributes(double defaultValue, ISourceCapabilities sourceCapabilities)
        {
            // For instances where we don't explicitly set the interval, we grab a percentage of the largest SupportedRange and 
            // get the interval from a different explicit value. This way, we keep the implicitly set interval percentage to the 
            // defined wizard default, plus we ensure that we can support the lower values of the range (i.e. avoid truncation).
            var percentageOfLargestRange = sourceCapabilities.AmperageLevelRanges
                .Select(range => range.Maximum)
                .ElementAt(sourceCapabilities.AmperageLevelRanges.Count() / 2) * 0.05;
            return DoubleAttribute.GetPercentageIntervalForValue(defaultValue, percentageOfLargestRange);
        }

        /// <summary>
        /// Offers two prefixes, the range's own and the one a thousand times smaller, so that small
        /// values can also be typed.
        /// </summary>
        private static IEnumerable<MetricPrefix> GetSupportedPrefixesForRange(double range)
        {
            var returnPrefixes = new List<MetricPrefix>();
            var representativeRangeExponent = MetricUnitsUtility.GetMetricExponent(range);
            returnPrefixes.Add(MetricUnitsUtility.MetricPrefixForExponent(representativeRangeExponent - 3));
            returnPrefixes.Add(MetricUnitsUtility.MetricPrefixForExponent(representativeRangeExponent));
            return returnPrefixes;
        }

        private static IEnumerable<MetricPrefix> GetSupportedPrefixesForRange(double minimumRange,
            double maximumRange)
        {
            var returnPrefixes = new List<MetricPrefix>();
            var minimumPrefix = MetricUnitsUtility.MetricPrefixForExponent(MetricUnitsUtility.GetMetricExponent(minimumRange));
            var maximumPrefix = MetricUnitsUtility.MetricPrefixForExponent(MetricUnitsUtility.GetMetricExponent(maximumRange));

            // Widens the list by one prefix below the minimum, unless the minimum is already the
            // lowest enum member.
            if (minimumPrefix > 0)
            {
                minimumPrefix -= 1;
            }

            // Every prefix between the two bounds is included. If the minimum's prefix is above
            // the maximum's, the list is empty.
            for (var metricPrefix = minimumPrefix; metricPrefix <= maximumPrefix; metricPrefix += 1)
            {
                returnPrefixes.Add(metricPrefix);
            }

            return returnPrefixes;
        }

        /// <summary>
        /// Negative input reaches Log10 as NaN. The callers only pass absolute values.
        /// </summary>
        private static int GetNumberOfDigits(int number)
        {
            // Math.Log10 is undefined for 0, so we need to do this.
            return number == 0
                ? 1
                : (int)Math.Log10(number) + 1;
        }

        /// <summary>
        /// Assumes a non-negative value. Values below 1 return 0 rather than their leading
        /// significant digit.
        /// </summary>
        private static int GetFirstDigit(double number)
        {
            // Just keep reducing its size
            while (number >= 10.0)
            {
                number /= 10.0;
            }

            // Finally convert it to an int
            return (int)number;
        }
    }
}

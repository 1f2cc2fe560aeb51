/*
 * Holds a channel's software-limit settings as three attributes: an enabled flag, a low bound and
 * a high bound. It keeps them consistent with monitor mode, the instrument's ranges and the
 * setpoint bounds. A derived class constructs it with starting bounds, and the attributes are then
 * exchanged with saved configuration through a lexicon. They are reset when monitor mode is
 * updated, re-ranged on overranging changes while limits are enabled, and used to narrow the range
 * offered for a setpoint. Narrowing can itself move a stored limit, so building a setpoint range
 * may change SoftwareLimitLow or SoftwareLimitHigh.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal abstract class BaseSoftwareLimitAttributes : ISoftwareLimitAttributes
    {
        protected BaseSoftwareLimitAttributes(
            double startingMinimum,
            double startingMaximum,
            DoubleValueFormatter valueFormatter,
            double intervalFraction,
            string helpIdentifierSoftwareLimitsLow,
            string helpIdentifierSoftwareLimitsHigh)
        {
            // The enabled flag's help identifier comes from the low-limit one by replacing
            // "SoftwareLimitLow" with "SoftwareLimitsEnabled", so the low identifier is expected
            // to contain that text; otherwise it is used unchanged. The flag starts false.
            SoftwareLimitsEnabled = AttributeFactory.CreateBooleanAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.OnGet,
                new HelpSource(helpIdentifierSoftwareLimitsLow.Replace("SoftwareLimitLow", "SoftwareLimitsEnabled")),
                false);

            // The low limit spans startingMinimum to startingMaximum and starts at the minimum,
            // with a step interval taken as intervalFraction of that starting value; it gets its
            // own duplicate of the formatter rather than the passed instance.
            SoftwareLimitLow = AttributeFactory.CreateDoubleCoercibleAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.OnGet,
                new HelpSource(helpIdentifierSoftwareLimitsLow),
                startingMinimum,
                startingMaximum,
                startingMinimum,
                DoubleAttribute.GetPercentageIntervalForValue(startingMinimum, intervalFraction),
                valueFormatter.Duplicate());

            // The high limit has the same span but starts at the maximum, so the two limits
            // initially cover the whole span.
            SoftwareLimitHigh = AttributeFactory.CreateDoubleCoercibleAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.OnGet,
                new HelpSource(helpIdentifierSoftwareLimitsHigh),
                startingMinimum,
                startingMaximum,
                startingMaximum,
                DoubleAttribute.GetPercentageIntervalForValue(startingMaximum, intervalFraction),
                valueFormatter.Duplicate());
        }

        public IBooleanAttribute SoftwareLimitsEnabled { get; }
        public IDoubleAttribute SoftwareLimitLow { get; }
        public IDoubleAttribute SoftwareLimitHigh { get; }

        /// <summary>
        /// Builds a new list on each call, in the order enabled, low, high.
        /// </summary>
        public IEnumerable<IAttribute> CollectSynchronizedChannelAttributes() =>
            new List<IAttribute> { SoftwareLimitsEnabled, SoftwareLimitLow, SoftwareLimitHigh };

        /// <summary>
        /// The export flag is passed straight to the lexicon, which decides the direction; low is
        /// exchanged before high.
        /// </summary>
        public void ExchangeConfigurationForSoftwareLimits(
            IConfigurationLexicon lexicon,
            JContainer container,
            bool export,
            string softwareLimitLowKey,
            string softwareLimitHighKey)
        {
            lexicon.ExchangeConfiguration(container, softwareLimitLowKey, SoftwareLimitLow, export);
            lexicon.ExchangeConfiguration(container, softwareLimitHighKey, SoftwareLimitHigh, export);
        }

        /// <summary>
        /// Exchanges only the enabled flag, under its own key, separately from the limit values.
        /// </summary>
        public void ExchangeConfigurationForSoftwareLimitsEnabled(IConfigurationLexicon lexicon, JContainer container, bool export, string softwareLimitsEnabledKey)
        {
            lexicon.ExchangeConfiguration(container, softwareLimitsEnabledKey, SoftwareLimitsEnabled, export);
        }

        /// <summary>
        /// Always turns limits off; only in control mode does it also reset both limits to the
        /// given span, low at its minimum and high at its maximum, while outside control mode their
        /// values and ranges are kept.
        /// </summary>
        public virtual void UpdateSoftwareLimitsMonitorMode(
            IInstrumentMemento instrumentMemento,
            double softwareLimitMinimum,
            double softwareLimitMaximum)
        {
            SoftwareLimitsEnabled.CurrentValue = false;

            var monitorMode = instrumentMemento.MonitorMode.CurrentValue;
            var debugStatus = instrumentMemento.DebugStatus.CurrentValue;
            // Whether the monitor mode counts as control mode depends on the debug status as well.
            var isControlMode = monitorMode.IsControlMode(debugStatus);

            if (isControlMode)
            {
                SoftwareLimitLow.UpdateRangeAndValue(
                    softwareLimitMinimum,
                    softwareLimitMinimum,
                    softwareLimitMaximum,
                    SoftwareLimitLow.Units.Duplicate());
                SoftwareLimitHigh.UpdateRangeAndValue(
                    softwareLimitMaximum,
                    softwareLimitMinimum,
                    softwareLimitMaximum,
                    SoftwareLimitHigh.Units.Duplicate());
            }
        }

        /// <summary>
        /// Narrowing is applied whether or not SoftwareLimitsEnabled is set, and the narrowed
        /// bounds serve as both the range limits and its level limits.
        /// </summary>
        public IRange GetRangeForSetpointAttribute(Range selectedRange, SourceAndSampleChannel channel)
        {
            channel.GetMinAndMaxForSetPointRange(selectedRange, out double minimum, out double maximum);

            // This can coerce a stored limit as a side effect, before the bounds are copied.
            GetEffectiveMinAndMaxBasedOnSoftwareLimits(ref minimum, ref maximum);
            var lower = minimum;
            var upper = maximum;

            return RangeFactory.CreateRange(
                lower,
                upper,
                selectedRange.Units.Duplicate(),
                Resources.Strings.Level,
                lower,
                upper,
                false,
                selectedRange.GangingConfiguration,
                false,
                false,
                RangeType.BipolarAsymmetric);
        }

        /// <summary>
        /// Narrows the given setpoint bounds to the software limits. A stored limit that lies wholly
        /// outside the bounds is moved onto them first.
        /// </summary>
        /// <param name="minimum">The lower setpoint bound; raised to the low limit when that is higher.</param>
        /// <param name="maximum">The upper setpoint bound; lowered to the high limit when that is lower.</param>
        protected void GetEffectiveMinAndMaxBasedOnSoftwareLimits(ref double minimum, ref double maximum)
        {
            // Only one of the two limits can be moved per call. Example: bounds -10 to 10 with a
            // low limit of 15 coerces the low limit toward 10, so the returned minimum becomes
            // that value.
            if (EqualityUtility.GreaterThanWithTolerance(SoftwareLimitLow.CurrentValue, maximum))
            {
                SoftwareLimitLow.CoerceAndUpdateValue(maximum);
            }
            else if (EqualityUtility.LesserThanWithTolerance(SoftwareLimitHigh.CurrentValue, minimum))
            {
                SoftwareLimitHigh.CoerceAndUpdateValue(minimum);
            }

            // Each bound moves only inward, with tolerance-based comparisons. Example: bounds -10
            // to 10, low -5 and high 20 give -5 to 10.
            minimum = EqualityUtility.LesserThanWithTolerance(SoftwareLimitLow.CurrentValue, minimum)
                ? minimum
                : SoftwareLimitLow.CurrentValue;
            maximum = EqualityUtility.GreaterThanWithTolerance(SoftwareLimitHigh.CurrentValue, maximum)
                ? maximum
                : SoftwareLimitHigh.CurrentValue;
        }

        /// <summary>
        /// Does nothing while limits are disabled. Otherwise both limits get a symmetric span of
        /// plus or minus the largest range's Maximum, or its MaximumOverRange when overranging is
        /// on. Example: ranges up to 1 and 10, with 10.5 overrange, give -10.5 to 10.5.
        /// </summary>
        public void UpdateSoftwareLimitsBasedOnOverranging(List<Range> rangeList, bool overrangingEnabled)
        {
            if (SoftwareLimitsEnabled.CurrentValue)
            {
                var maximumRange = rangeList.MaxByOrDefault(r => r.Maximum);
                var maximumLimit = overrangingEnabled
                    ? maximumRange.MaximumOverRange
                    : maximumRange.Maximum;

                OperatingModeUtility.UpdateSupportedPrefixesBasedOnRange(
                    SoftwareLimitLow,
                    maximumRange,
                    true,
                    rangeList);
                // The current value is kept in this call; the coercion that follows fits it into
                // the new span, and the interval is then recomputed from the coerced value.
                SoftwareLimitLow.UpdateRangeAndValue(SoftwareLimitLow.CurrentValue,
                                                     -maximumLimit,
                                                     maximumLimit,
                                                     SoftwareLimitLow.Units.Duplicate());
                ((DoubleCoercibleAttribute)SoftwareLimitLow).UpdateCoercedValue();
                SoftwareLimitLow.UpdateIntervalBasedOnCurrentValue();

                OperatingModeUtility.UpdateSupportedPrefixesBasedOnRange(
                    SoftwareLimitHigh,
                    maximumRange,
                    true,
                    rangeList);
                // The high limit follows the same sequence: prefixes, new span, coercion,
                // interval.
                SoftwareLimitHigh.UpdateRangeAndValue(SoftwareLimitHigh.CurrentValue,
                                                     -maximumLimit,
                                                     maximumLimit,
                                                     SoftwareLimitHigh.Units.Duplicate());
                ((DoubleCoercibleAttribute)SoftwareLimitHigh).UpdateCoercedValue();
                SoftwareLimitHigh.UpdateIntervalBasedOnCurrentValue();
            }
        }
    }
}

/*
 * Specializes the base software-limit attributes for the set-point level, passing a fixed 0.05 to
 * the base constructor. It resets the limits when the monitor mode changes, builds the set-point
 * range from an instrument range adjusted for the software limits, and widens the limit ranges
 * when over-ranging or the range list changes.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using NationalInstruments.InstrumentFramework.Converters;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal sealed class SetpointLevelSoftwareLimitAttributes : BaseSoftwareLimitAttributes
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="SetpointLevelSoftwareLimitAttributes"/> class by using
        /// the specified software limit minimum and maximum values.
        /// </summary>
        /// <param name="startingMinimum">The starting minimum software limit.</param>
        /// <param name="startingMaximum">The starting maximum software limit.</param>
        /// <param name="valueFormatter">The value formatter that is used to format the value to a string.</param>
        /// <param name="helpIdentifierSoftwareLimitsLow">The help identifier for the software limit low attribute.</param>
        /// <param name="helpIdentifierSoftwareLimitsHigh">The help identifier for the software limit high attribute.</param>
        public SetpointLevelSoftwareLimitAttributes(double startingMinimum, double startingMaximum, DoubleValueFormatter valueFormatter, string helpIdentifierSoftwareLimitsLow, string helpIdentifierSoftwareLimitsHigh)
            : base(startingMinimum, startingMaximum, valueFormatter, 0.05, helpIdentifierSoftwareLimitsLow, helpIdentifierSoftwareLimitsHigh)
        {
        }

        /// <summary>
        /// Always disables software limits first; in control mode it also sets low to the minimum
        /// and high to the maximum, both bounded by [minimum, maximum]. With -10 and 10, low
        /// becomes -10 and high 10; in other modes the values are left as they were.
        /// </summary>
        public override void UpdateSoftwareLimitsMonitorMode(IInstrumentMemento instrumentMemento, double softwareLimitMinimum, double softwareLimitMaximum)
        {
            SoftwareLimitsEnabled.CurrentValue = false;
            MonitorMode monitorMode = instrumentMemento.MonitorMode.CurrentValue;
            DebugStatus debugStatus = instrumentMemento.DebugStatus.CurrentValue;
            if (monitorMode.IsControlMode(debugStatus))
            {
                SoftwareLimitLow.UpdateRangeAndValue(softwareLimitMinimum, softwareLimitMinimum, softwareLimitMaximum, SoftwareLimitLow.Units.Duplicate());
                SoftwareLimitHigh.UpdateRangeAndValue(softwareLimitMaximum, softwareLimitMinimum, softwareLimitMaximum, SoftwareLimitHigh.Units.Duplicate());
            }
        }

        #endregion Constructor

        /// <summary>
        /// Gets minimum and maximum for the range and over-ranging setting, then passes both by ref
        /// to be adjusted for the software limits. The same pair serves as bounds and as the two
        /// extra values given to CreateRange, with a bipolar asymmetric type.
        /// </summary>
        internal IRange GetRangeForSetpointAttribute(Range range, bool overrangingEnabled)
        {
            OperatingModeUtility.GetMinAndMaxForSetPointRange(range, overrangingEnabled, out double minimum, out double maximum);

            GetEffectiveMinAndMaxBasedOnSoftwareLimits(ref minimum, ref maximum);

            return RangeFactory.CreateRange(
                minimum,
                maximum,
                range.Units.Duplicate(),
                Resources.Strings.Level,
                minimum,
                maximum,
                false,
                range.GangingConfiguration,
                false,
                false,
                RangeType.BipolarAsymmetric,
                false);
        }

        /// <summary>
        /// Does nothing while limits are disabled. It takes the range with the largest Maximum and
        /// uses its over-range maximum if over-ranging is on. With maxima 6 and 20 and over-ranging
        /// off, both limits get the bounds [-20, 20].
        /// </summary>
        internal void UpdateSoftwareLimitsBasedOnOverranging(List<Range> rangeList, bool overrangingEnabled)
        {
            if (SoftwareLimitsEnabled.CurrentValue)
            {
                var rangeForLimit = rangeList.MaxByOrDefault(r => r.Maximum);
                double softwareLimitAbsoluteMax = overrangingEnabled ? rangeForLimit.MaximumOverRange : rangeForLimit.Maximum;

                OperatingModeUtility.UpdateSupportedPrefixesBasedOnRange(SoftwareLimitLow, rangeForLimit, true, rangeList);
                // The current value is kept and then coerced into the new bounds; the cast throws
                // if the attribute is not a DoubleCoercibleAttribute.
                SoftwareLimitLow.UpdateRangeAndValue(SoftwareLimitLow.CurrentValue, -softwareLimitAbsoluteMax, softwareLimitAbsoluteMax, SoftwareLimitLow.Units.Duplicate());
                ((DoubleCoercibleAttribute)SoftwareLimitLow).UpdateCoercedValue();
                SoftwareLimitLow.UpdateIntervalBasedOnCurrentValue();

                OperatingModeUtility.UpdateSupportedPrefixesBasedOnRange(SoftwareLimitHigh, rangeForLimit, true, rangeList);
                SoftwareLimitHigh.UpdateRangeAndValue(SoftwareLimitHigh.CurrentValue, -softwareLimitAbsoluteMax, softwareLimitAbsoluteMax, SoftwareLimitHigh.Units.Duplicate());
                ((DoubleCoercibleAttribute)SoftwareLimitHigh).UpdateCoercedValue();
                SoftwareLimitHigh.UpdateIntervalBasedOnCurrentValue();
            }
        }
    }
}

using NationalInstruments.InstrumentFramework.Vps.Internal;

namespace NationalInstruments.InstrumentFramework.Vps
{
    /// <summary>
    /// Provides methods for creating instances of <see cref="Range"/>.
    /// </summary>
    public static class RangeFactory
    {
        /// <summary>
        /// Creates a VPS Range.
        /// </summary>
        /// <param name="minimum">The minimum value for this range.</param>
        /// <param name="maximum">The maximum value for this range.</param>
        /// <param name="units">The range units.</param>
        /// <param name="description">The string metadata for information about this range.</param>
        /// <param name="minimumOverRange">The minimum overranged value for this range.</param>
        /// <param name="maximumOverRange">The maximum overranged value for this range.</param>
        /// <param name="pulsingOnly">True if this range can only be applied if the instrument is set for pulsing;
        /// otherwise false.</param>
        /// <param name="gangingConfiguration">The ganging configuration that supports this range.</param>
        /// <param name="constantOutputModeOnly">Property that means it only applies to the constant DC operating 
        /// modes (list and constant); otherwise false.</param>
        /// <param name="supportsOutputOverranging">True if the output can overrange to larger values; otherwise false.</param>
        /// <param name="rangeType">The range type.</param>
        /// <param name="autoRange">Indicates if the minimum given is -autorange, the maximum given is +autorange, or neither.</param>
        public static IRange CreateRange(
            double minimum,
            double maximum,
            IUnits units,
            string description,
            double minimumOverRange,
            double maximumOverRange,
            bool pulsingOnly,
            GangingConfiguration gangingConfiguration,
            bool constantOutputModeOnly,
            bool supportsOutputOverranging,
            RangeType rangeType,
            bool autoRange = false 
            )
        {
            // No check is made that the minimum is below the maximum or that the over-range limits
            // enclose the range; the values are stored as given.
            return new Range()
            {
                Minimum = minimum,
                Maximum = maximum,
                Units = units,
                AutoRange = autoRange,
                Description = description,
                MinimumOverRange = minimumOverRange,
                MaximumOverRange = maximumOverRange,
                SupportsOutputOverranging = supportsOutputOverranging,
                PulsingOnly = pulsingOnly,
                GangingConfiguration = gangingConfiguration,
                ConstantOutputModeOnly = constantOutputModeOnly,
                RangeType = rangeType,
            };
        }

        /// <summary>
        /// Creates a copy of the given range.
        /// </summary>
        /// <param name="clone">Range being cloned or copied.</param>
        /// <returns>A copy of Range</returns>
        public static IRange DuplicateRange(IRange clone)
        {
            // The cast throws if the range was built by another implementation, so only ranges
            // from this factory can be duplicated.
            var original = (Range)clone;
            // The units are duplicated so that the copy does not share its units object with the
            // original; every other value is passed through unchanged.
            return CreateRange
            (
                original.Minimum,
                original.Maximum,
                original.Units.Duplicate(),
                original.Description,
                original.MinimumOverRange,
                original.MaximumOverRange,
                original.PulsingOnly,
                original.GangingConfiguration,
                original.ConstantOutputModeOnly,
                original.SupportsOutputOverranging,
                original.RangeType,
                original.AutoRange
            );
        }
    }
}

namespace NationalInstruments.InstrumentFramework.Vps
{
    /// <summary>
    /// Defines the range behavior for autoranging measurements.
    /// </summary>
    public enum AutorangeBehavior
    {
        /// <summary>Autorange will range upwards from a low range until compliance limit is reached, then range down until the measurement value is within range.</summary>
        RangeUpToLimitThenDown,

        /// <summary>Autorange will range upwards until compliance limit is reached.</summary>
        RangeUp,

        /// <summary>Autorange will range upwards and downwards until the measurement value is within range.</summary>
        RangeUpAndDown
    }
}

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// The enable flag and the low and high software limits of one setpoint, as the setpoint
    /// configuration controls show them.
    /// </summary>
    internal interface ISoftwareLimitAttributes
    {
        /// <summary>
        /// Gets the attribute that tells whether the software limits apply to the setpoint.
        /// </summary>
        IBooleanAttribute SoftwareLimitsEnabled { get; }

        /// <summary>
        /// Gets the lowest value the setpoint may take while the software limits apply.
        /// </summary>
        IDoubleAttribute SoftwareLimitLow { get; }

        /// <summary>
        /// Gets the highest value the setpoint may take while the software limits apply.
        /// </summary>
        IDoubleAttribute SoftwareLimitHigh { get; }
    }
}

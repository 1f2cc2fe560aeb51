namespace NationalInstruments.InstrumentFramework.Vps
{
    /// <summary>
    /// Represents data used for configuring a fetch operation from the device.
    /// </summary>
    public record FetchSettings
    {
        /// <summary>
        /// The operating mode of the instrument when the measurement was captured
        /// </summary>
        public OperatingMode OperatingMode { get; }

        /// <summary>
        /// The fetch type for the source measure unit
        /// </summary>
        public FetchType FetchType { get; }

        /// <summary>
        /// The source that determines the offset and range of LCR Impedance.
        /// </summary>
        public LcrImpedanceRangeSource LcrImpedanceRangeSource { get; }

        /// <summary>
        /// Initializes a new instance of <see cref="FetchSettings"/> class.
        /// </summary>
        /// <param name="operatingMode">Operating mode of the instrument when the measurement was captured</param>
        /// <param name="fetchType">The fetch type for the source measure unit</param>
        /// <param name="lcrImpedanceRangeSource">The source that determines the offset and range of LCR Impedance.</param>
        public FetchSettings(OperatingMode operatingMode, FetchType fetchType, LcrImpedanceRangeSource lcrImpedanceRangeSource)
        {
            // All three values are fixed at construction; the record has no setters, so a
            // different fetch needs a new instance or a with-expression.
            OperatingMode = operatingMode;
            FetchType = fetchType;
            LcrImpedanceRangeSource = lcrImpedanceRangeSource;
        }
    }
}

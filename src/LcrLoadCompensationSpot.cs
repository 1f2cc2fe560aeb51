namespace NationalInstruments.InstrumentFramework.Vps
{
    /// <summary>
    /// Represents the Method and Calculated Value (Corrected Data) from a
    /// Load Compensation Spot Measurement Procedure.
    /// </summary>
    public class LcrLoadCompensationSpot
    {
        /// <summary>
        /// Initializes a new instance of <see cref="LcrLoadCompensationSpot"/> class.
        /// </summary>
        /// <param name="frequency">The frequency during measurement.</param>
        /// <param name="referenceValueType">The type of measurement.</param>
        /// <param name="referenceValueA">The A-variable value.</param>
        /// <param name="referenceValueB">The B-variable value.</param>
        public LcrLoadCompensationSpot(double frequency, LcrReferenceValueType referenceValueType, double referenceValueA, double referenceValueB)
        {
            // The spot is immutable once built; how A and B are read depends on the reference
            // value type stored with them.
            Frequency = frequency;
            ReferenceValueType = referenceValueType;
            ReferenceValueA = referenceValueA;
            ReferenceValueB = referenceValueB;
        }

        /// <summary>
        /// The frequency during measurement.
        /// </summary>
        public double Frequency { get; }

        /// <summary>
        /// The type of measurement.
        /// </summary>
        public LcrReferenceValueType ReferenceValueType { get; }

        /// <summary>
        /// The A-variable value.
        /// </summary>
        public double ReferenceValueA { get; }

        /// <summary>
        /// The B-variable value.
        /// </summary>
        public double ReferenceValueB { get; }
    }
}

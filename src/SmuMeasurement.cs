
namespace NationalInstruments.InstrumentFramework.Vps
{
    /// <summary>
    /// Represent result of a measurement capture.
    /// </summary>
    public sealed class SmuMeasurement : IMeasurement
    {
        /// <summary>
        /// Initializes a new instance of <see cref="SmuMeasurement"/> class.
        /// </summary>
        public SmuMeasurement()
            : this(0d, 0d, PrecisionDateTime.Now, false)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="SmuMeasurement"/> class.
        /// </summary>
        /// <param name="voltage">The voltage at the device channel where measurement was performed.</param>
        /// <param name="amperage">The current at the device channel where measurement was performed.</param>
        /// <param name="timeStamp">The time-stamp.</param>
        /// <param name="inCompliance">Value indicating if the channel was in compliance when the measurement took place.</param>
        public SmuMeasurement(double voltage, double amperage, PrecisionDateTime timeStamp, bool inCompliance)
        {
            // The values are fixed at construction; the parameterless constructor gives zero volts
            // and amps, a timestamp taken at creation and no compliance.
            Voltage = voltage;
            Amperage = amperage;
            TimeStamp = timeStamp;
            InCompliance = inCompliance;
        }

        /// <summary>
        /// The voltage at the device channel where the measurement was performed.
        /// </summary>
        public double Voltage { get; }

        /// <summary>
        /// The amperage at the device channel where the measurement was performed.
        /// </summary>
        public double Amperage { get; }

        /// <summary>
        /// The time stamp of the measurement.
        /// </summary>
        public PrecisionDateTime TimeStamp { get; }

        /// <summary>
        /// A value indicating whether the source was in compliance when the measurement took place.
        /// </summary>
        public bool InCompliance { get; }
    }
}


namespace NationalInstruments.InstrumentFramework.Vps
{
    /// <summary>
    /// Represent result of a LCR capture.
    /// </summary>
    public sealed class LcrMeasurement : IMeasurement
    {
        /// <summary>
        /// Initializes a new instance of <see cref="LcrMeasurement"/> class.
        /// </summary>
        public LcrMeasurement()
            : this(
                0d,
                0d,
                0d,
                default(NationalInstruments.ComplexDouble),
                default(NationalInstruments.ComplexDouble),
                default(NationalInstruments.ComplexDouble),
                0d,
                0d,
                default(NationalInstruments.ComplexDouble),
                0d,
                0d,
                0d,
                0d,
                0d,
                0d,
                0d,
                0d,
                0d,
                0d,
                false,
                false,
                PrecisionDateTime.Now)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="LcrMeasurement"/> class.
        /// </summary>
        /// <param name="dcVoltageLevel">The applied DC Voltage level.</param>
        /// <param name="dcCurrentLevel">The applied DC Current level.</param>
        /// <param name="stimulusFrequency">The stimulus frequency.</param>
        /// <param name="acVoltage">The applied AC Voltage magnitude.</param>
        /// <param name="acCurrent">The applied AC Current magnitude.</param>
        /// <param name="impedance">The complex value of number of which real part represent resistance and imaginary part represent reactance.</param>
        /// <param name="impedanceMagnitude">The magnitude value of impedance in rectangular coordinate system.</param>
        /// <param name="impedancePhase">The phase angle value of impedance in rectangular coordinate system.</param>
        /// <param name="admittance">The complex value of number of which real part represent conductance and imaginary part represent susceptance.</param>
        /// <param name="admittanceMagnitude">The magnitude value of admittance in rectangular coordinate system.</param>
        /// <param name="admittancePhase">The phase angle value of admittance in rectangular coordinate system.</param>
        /// <param name="seriesInductance">The value of the equivalent series inductance.</param>
        /// <param name="seriesCapacitance">The value of the equivalent series capacitance.</param>
        /// <param name="seriesResistance">The value of the equivalent series resistance.</param>
        /// <param name="parallelInductance">The value of the equivalent parallel inductance.</param>
        /// <param name="parallelCapacitance">The value of the equivalent parallel capacitance.</param>
        /// <param name="parallelResistance">The value of the equivalent parallel resistance.</param>
        /// <param name="dissipationFactor">The value of the dissipation factor.</param>
        /// <param name="qualityFactor">The value of the quality factor.</param>
        /// <param name="dcInCompliance">A boolean value representing whether the DC source was in compliance.</param>
        /// <param name="acInCompliance">A boolean value representing whether the AC source was in compliance.</param>
        /// <param name="timeStamp">The time-stamp.</param>
        public LcrMeasurement(
            double dcVoltageLevel,
            double dcCurrentLevel,
            double stimulusFrequency,
            ComplexDouble acVoltage,
            ComplexDouble acCurrent,
            ComplexDouble impedance,
            double impedanceMagnitude,
            double impedancePhase,
            ComplexDouble admittance,
            double admittanceMagnitude,
            double admittancePhase,
            double seriesInductance,
            double seriesCapacitance,
            double seriesResistance,
            double parallelInductance,
            double parallelCapacitance,
            double parallelResistance,
            double dissipationFactor,
            double qualityFactor,
            bool dcInCompliance,
            bool acInCompliance,
            PrecisionDateTime timeStamp)
        {
            // Each value is stored exactly as given; nothing here checks that the magnitude, phase
            // and equivalent-circuit values are consistent with the complex impedance or
            // admittance.
            DcVoltageLevel = dcVoltageLevel;
            DcCurrentLevel = dcCurrentLevel;
            StimulusFrequency = stimulusFrequency;
            AcVoltage = acVoltage;
            AcCurrent = acCurrent;
            Impedance = impedance;
            ImpedanceMagnitude = impedanceMagnitude;
            ImpedancePhase = impedancePhase;
            Admittance = admittance;
            AdmittanceMagnitude = admittanceMagnitude;
            AdmittancePhase = admittancePhase;
            SeriesInductance = seriesInductance;
            SeriesCapacitance = seriesCapacitance;
            SeriesResistance = seriesResistance;
            ParallelInductance = parallelInductance;
            ParallelCapacitance = parallelCapacitance;
            ParallelResistance = parallelResistance;
            DissipationFactor = dissipationFactor;
            QualityFactor = qualityFactor;
            DcInCompliance = dcInCompliance;
            AcInCompliance = acInCompliance;
            TimeStamp = timeStamp;
            // The impedance range is never set by either constructor and always starts as null; it
            // can only be assigned afterwards through its public setter, so readers must handle
            // the missing value.
            ImpedanceRange = null;
        }

        /// <summary>
        /// The applied DC Voltage level.
        /// </summary>
        public double DcVoltageLevel { get; }

        /// <summary>
        /// The applied DC Current level.
        /// </summary>
        public double DcCurrentLevel { get; }

        /// <summary>
        /// The measurement frequency.
        /// </summary>
        public double StimulusFrequency { get; }

        /// <summary>
        /// The applied AC Voltage magnitude.
        /// </summary>
        public ComplexDouble AcVoltage { get; }

        /// <summary>
        /// The applied AC Current magnitude.
        /// </summary>
        public ComplexDouble AcCurrent { get; }

        /// <summary>
        /// The complex value of number of which real part represent resistance and imaginary part represent reactance.
        /// </summary>
        public ComplexDouble Impedance { get; }

        /// <summary>
        /// The magnitude value of impedance in rectangular coordinate system.
        /// </summary>
        public double ImpedanceMagnitude { get; }

        /// <summary>
        /// The phase angle value of impedance in rectangular coordinate system.
        /// </summary>
        public double ImpedancePhase { get; }

        /// <summary>
        /// The complex value of number of which real part represent conductance and imaginary part represent susceptance.
        /// </summary>
        public ComplexDouble Admittance { get; }

        /// <summary>
        /// The magnitude value of admittance in rectangular coordinate system.
        /// </summary>
        public double AdmittanceMagnitude { get; }

        /// <summary>
        /// The phase angle value of admittance in rectangular coordinate system.
        /// </summary>
        public double AdmittancePhase { get; }

        /// <summary>
        /// The value of the equivalent series inductance.
        /// </summary>
        public double SeriesInductance { get; }

        /// <summary>
        /// The value of the equivalent series capacitance.
        /// </summary>
        public double SeriesCapacitance { get; }

        /// <summary>
        /// The value of the equivalent series resistance.
        /// </summary>
        public double SeriesResistance { get; }

        /// <summary>
        /// The value of the equivalent parallel inductance.
        /// </summary>
        public double ParallelInductance { get; }

        /// <summary>
        /// The value of the equivalent parallel capacitance.
        /// </summary>
        public double ParallelCapacitance { get; }

        /// <summary>
        /// The value of the equivalent parallel resistance.
        /// </summary>
        public double ParallelResistance { get; }

        /// <summary>
        /// The value of the dissipation factor.
        /// </summary>
        public double DissipationFactor { get; }

        /// <summary>
        /// The value of the quality factor.
        /// </summary>
        public double QualityFactor { get; }

        /// <summary>
        /// A boolean value representing whether the DC source was in compliance.
        /// </summary>
        public bool DcInCompliance { get; }

        /// <summary>
        /// A boolean value representing whether the AC source was in compliance.
        /// </summary>
        public bool AcInCompliance { get; }

        /// <summary>
        /// The time stamp of the measurement.
        /// </summary>
        public PrecisionDateTime TimeStamp { get; }

        /// <summary>
        /// The value for the impedance range.
        /// </summary>
        public double? ImpedanceRange { get; set; }
    }
}

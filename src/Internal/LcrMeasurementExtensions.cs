
/*
 * Maps the MeasurementType values used for LCR readings onto the fields of an LcrMeasurement.
 * GetMeasurement picks the single double for one type. Complex quantities are split into their
 * Real and Imaginary parts, and magnitude and phase come from their own properties.
 * LcrMeasurements lists 22 LCR types. The switch also handles LcrStimulusFrequency, which that
 * array does not list.
 */
namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal static class LcrMeasurementExtensions
    {
        /// <summary>
        /// Returns the one scalar for the requested type by a direct switch, with no computation.
        /// For example, LcrImpedanceImaginary returns lcrMeasurement.Impedance.Imaginary, and
        /// LcrAdmittanceMagnitude returns the separately stored AdmittanceMagnitude rather than a
        /// value derived from the complex admittance.
        /// </summary>
        public static double GetMeasurement(this LcrMeasurement lcrMeasurement, MeasurementType measurementType)
        {
            switch (measurementType)
            {
                case MeasurementType.LcrDcVoltageLevel:
                    return lcrMeasurement.DcVoltageLevel;
                case MeasurementType.LcrDcCurrentLevel:
                    return lcrMeasurement.DcCurrentLevel;
                case MeasurementType.LcrStimulusFrequency:
                    return lcrMeasurement.StimulusFrequency;
                // Each complex quantity (AC voltage, AC current, impedance, admittance) has one
                // type for its real part and one for its imaginary part.
                case MeasurementType.LcrAcVoltageReal:
                    return lcrMeasurement.AcVoltage.Real;
                case MeasurementType.LcrAcVoltageImaginary:
                    return lcrMeasurement.AcVoltage.Imaginary;
                case MeasurementType.LcrAcCurrentReal:
                    return lcrMeasurement.AcCurrent.Real;
                case MeasurementType.LcrAcCurrentImaginary:
                    return lcrMeasurement.AcCurrent.Imaginary;
                case MeasurementType.LcrImpedanceReal:
                    return lcrMeasurement.Impedance.Real;
                case MeasurementType.LcrImpedanceImaginary:
                    return lcrMeasurement.Impedance.Imaginary;
                case MeasurementType.LcrImpedanceMagnitude:
                    return lcrMeasurement.ImpedanceMagnitude;
                case MeasurementType.LcrImpedancePhase:
                    return lcrMeasurement.ImpedancePhase;
                case MeasurementType.LcrAdmittanceReal:
                    return lcrMeasurement.Admittance.Real;
                case MeasurementType.LcrAdmittanceImaginary:
                    return lcrMeasurement.Admittance.Imaginary;
                case MeasurementType.LcrAdmittanceMagnitude:
                    return lcrMeasurement.AdmittanceMagnitude;
                case MeasurementType.LcrAdmittancePhase:
                    return lcrMeasurement.AdmittancePhase;
                case MeasurementType.LcrSeriesInductance:
                    return lcrMeasurement.SeriesInductance;
                case MeasurementType.LcrSeriesCapacitance:
                    return lcrMeasurement.SeriesCapacitance;
                case MeasurementType.LcrSeriesResistance:
                    return lcrMeasurement.SeriesResistance;
                case MeasurementType.LcrParallelInductance:
                    return lcrMeasurement.ParallelInductance;
                case MeasurementType.LcrParallelCapacitance:
                    return lcrMeasurement.ParallelCapacitance;
                case MeasurementType.LcrParallelResistance:
                    return lcrMeasurement.ParallelResistance;
                case MeasurementType.LcrDissipationFactor:
                    return lcrMeasurement.DissipationFactor;
                case MeasurementType.LcrQualityFactor:
                    return lcrMeasurement.QualityFactor;
                // Any type not matched above, including non-LCR measurement types, yields NaN
                // instead of throwing, so callers get a numeric value for every type they pass.
                default:
                    return double.NaN;
            }
        }

        /// <summary>
        /// Fixed list of 22 LCR measurement types, ordered as DC levels, AC voltage and current,
        /// impedance, admittance, series values, parallel values, then dissipation and quality
        /// factors.
        /// </summary>
        public static readonly MeasurementType[] LcrMeasurements = new[]
        {
            MeasurementType.LcrDcVoltageLevel,
            MeasurementType.LcrDcCurrentLevel,
            MeasurementType.LcrAcVoltageReal,
            MeasurementType.LcrAcVoltageImaginary,
            MeasurementType.LcrAcCurrentReal,
            MeasurementType.LcrAcCurrentImaginary,
            MeasurementType.LcrImpedanceReal,
            MeasurementType.LcrImpedanceImaginary,
            MeasurementType.LcrImpedanceMagnitude,
            MeasurementType.LcrImpedancePhase,
            MeasurementType.LcrAdmittanceReal,
            MeasurementType.LcrAdmittanceImaginary,
            MeasurementType.LcrAdmittanceMagnitude,
            MeasurementType.LcrAdmittancePhase,
            MeasurementType.LcrSeriesInductance,
            MeasurementType.LcrSeriesCapacitance,
            MeasurementType.LcrSeriesResistance,
            MeasurementType.LcrParallelInductance,
            MeasurementType.LcrParallelCapacitance,
            MeasurementType.LcrParallelResistance,
            MeasurementType.LcrDissipationFactor,
            MeasurementType.LcrQualityFactor,
        };
    }
}

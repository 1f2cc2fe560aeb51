/*
 * Plain holders for the data that CaptureDataLegacy takes for one channel. The holders are the
 * x-axis points typed by T, a set of measurement series and a set of compliance flag series. Each
 * constructor stores its arguments as given, with no null or length checks, so arrays passed in
 * stay shared with the caller. DataCaptureMeasurement is the only type that derives a value: it
 * fixes its display Name once, at construction, by mapping its MeasurementType through a switch to
 * a localized string.
 */
using System.Collections.Generic;
using NationalInstruments.InstrumentFramework.Vps.Resources;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// DTO to maintain channel arguements for CaptureDataLegacy. This object is parameterized with
    /// the type of the X data to ensure we can not assign incompatible types to this model.
    /// </summary>
    /// <typeparam name="T">Type of the X data points for this capture display.</typeparam>
    internal sealed class DataCaptureChannelData<T>
    {
        /// <summary>
        /// Nothing here checks that each measurement and compliance series has the same length as
        /// XDataPoints. Callers must keep those lengths in step.
        /// </summary>
        public DataCaptureChannelData(T[] xDataPoints, IEnumerable<DataCaptureMeasurement> measurementData,
            IEnumerable<DataCaptureCompliance> complianceData)
        {
            // The array is stored by reference, so later changes the caller makes to it show
            // through XDataPoints.
            XDataPoints = xDataPoints;
            // Enumerables are kept unevaluated, so a lazy sequence runs again each time it is
            // enumerated.
            MeasurementData = measurementData;
            ComplianceData = complianceData;
        }

        public T[] XDataPoints { get; }

        public IEnumerable<DataCaptureMeasurement> MeasurementData { get; }

        public IEnumerable<DataCaptureCompliance> ComplianceData { get; }
    }

    /// <summary>
    /// DTO to contain compliance data for CaptureDataLegacy.
    /// </summary>
    internal sealed class DataCaptureCompliance
    {
        /// <summary>
        /// Each flag in complianceData is meant to line up with a point in the channel's x data,
        /// but that alignment is left to the caller.
        /// </summary>
        public DataCaptureCompliance(string name, bool[] complianceData)
        {
            Name = name;
            ComplianceData = complianceData;
        }

        public string Name { get; }

        public bool[] ComplianceData { get; }
    }

    /// <summary>
    /// DTO to contain measurement data for CaptureDataLegacy.
    /// </summary>
    internal sealed class DataCaptureMeasurement
    {
        public DataCaptureMeasurement(MeasurementType measurementType, string unitsLabel, double[] data)
        {
            MeasurementType = measurementType;
            // Name is computed once from the type passed in. Since MeasurementType is get-only, it
            // cannot go out of step with Name.
            Name = GetDataCaptureNameFromMeasurementType(measurementType);
            UnitsLabel = unitsLabel;
            Data = data;
        }

        public MeasurementType MeasurementType { get; }

        public string Name { get; }

        public string UnitsLabel { get; }

        public double[] Data { get; }

        /// <summary>
        /// Maps each listed measurement type to its localized caption. Because it is internal
        /// static, other code can get the same caption without building a measurement.
        /// </summary>
        internal static string GetDataCaptureNameFromMeasurementType(MeasurementType measurementType)
        {
            switch (measurementType)
            {
                // LCR DC voltage and SMU voltage share one caption, and the current cases below do
                // the same, so two series can end up with identical names.
                case MeasurementType.LcrDcVoltageLevel:
                case MeasurementType.SmuVoltage:
                    return Strings.CaptureDataVoltage;

                case MeasurementType.LcrDcCurrentLevel:
                case MeasurementType.SmuCurrent:
                    return Strings.CaptureDataCurrent;

                case MeasurementType.LcrStimulusFrequency:
                    return Strings.CaptureDataStimulusFrequency;

                // Complex AC quantities get separate captions for the real and imaginary parts.
                // Impedance and admittance also have magnitude and phase captions.
                case MeasurementType.LcrAcVoltageReal:
                    return Strings.CaptureDataAcVoltageReal;
                case MeasurementType.LcrAcVoltageImaginary:
                    return Strings.CaptureDataAcVoltageImag;

                case MeasurementType.LcrAcCurrentReal:
                    return Strings.CaptureDataAcCurrentReal;
                case MeasurementType.LcrAcCurrentImaginary:
                    return Strings.CaptureDataAcCurrentImag;

                case MeasurementType.LcrImpedanceReal:
                    return Strings.CaptureDataImpedanceReal;
                case MeasurementType.LcrImpedanceImaginary:
                    return Strings.CaptureDataImpedanceImag;
                case MeasurementType.LcrImpedanceMagnitude:
                    return Strings.CaptureDataImpedanceMagnitude;
                case MeasurementType.LcrImpedancePhase:
                    return Strings.CaptureDataImpedancePhase;

                case MeasurementType.LcrAdmittanceReal:
                    return Strings.CaptureDataAdmittanceReal;
                case MeasurementType.LcrAdmittanceImaginary:
                    return Strings.CaptureDataAdmittanceImag;
                case MeasurementType.LcrAdmittanceMagnitude:
                    return Strings.CaptureDataAdmittanceMagnitude;
                case MeasurementType.LcrAdmittancePhase:
                    return Strings.CaptureDataAdmittancePhase;

                case MeasurementType.LcrSeriesInductance:
                    return Strings.CaptureDataSeriesInductance;
                case MeasurementType.LcrSeriesCapacitance:
                    return Strings.CaptureDataSeriesCapacitance;
                case MeasurementType.LcrSeriesResistance:
                    return Strings.CaptureDataSeriesResistance;

                case MeasurementType.LcrParallelInductance:
                    return Strings.CaptureDataParallelInductance;
                case MeasurementType.LcrParallelCapacitance:
                    return Strings.CaptureDataParallelCapacitance;
                case MeasurementType.LcrParallelResistance:
                    return Strings.CaptureDataParallelResistance;

                case MeasurementType.LcrDissipationFactor:
                    return Strings.CaptureDataDissipationFactor;
                case MeasurementType.LcrQualityFactor:
                    return Strings.CaptureDataQualityFactor;
                // Any measurement type not listed above gets an empty name rather than an
                // exception. For example, a new enum member added without a case here shows with
                // no caption.
                default:
                    return string.Empty;
            }
        }
    }
}

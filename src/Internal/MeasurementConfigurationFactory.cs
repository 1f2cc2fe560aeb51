/*
 * Builds source-and-sample and sweep measurement configurations for a MeasurementType by looking
 * the type up in two static tables, one for identification data and one for units data, and by
 * choosing an axis scale kind. Each of the four public factory methods does the same two lookups
 * and the same scale choice. They differ only in the configuration type constructed and in whether
 * an explicit digit count is passed along. Both tables have the same 24 keys, so a type present in
 * one is present in the other. A type in neither makes the indexer throw KeyNotFoundException
 * before any configuration is constructed.
 */
using System.Collections.Generic;
using NationalInstruments.InstrumentFramework.Axis;
using NationalInstruments.InstrumentFramework.Vps;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Holds no state apart from the two read-only tables, so the factory methods need no setup
    /// before use.
    /// </summary>
    internal static class MeasurementConfigurationFactory
    {
        /// <summary>
        /// Without a digit count, the constructor overload that takes none is used, and that
        /// constructor decides the digits.
        /// </summary>
        public static SourceAndSampleMeasurementConfiguration
            CreateSourceAndSampleMeasurementConfiguration(
            MeasurementType measurementType,
            DoubleFormattingMode formattingMode,
            bool enabled)
        {
            // Arguments are evaluated left to right, so the identification lookup runs first. For
            // example, MeasurementType.LcrQualityFactor yields its quality-factor names and help
            // identifier, the Units.CustomUnit entry, and ScaleKind.Logarithmic.
            return new SourceAndSampleMeasurementConfiguration(
                measurementType,
                _measurementsIdInfo[measurementType],
                _measurementUnitsInfo[measurementType],
                formattingMode,
                enabled,
                GetMeasurementScale(measurementType));
        }

        /// <summary>
        /// Same as the overload above, except that numberOfDigits is passed through unchanged; no
        /// range check is made here.
        /// </summary>
        public static SourceAndSampleMeasurementConfiguration
            CreateSourceAndSampleMeasurementConfiguration(
            MeasurementType measurementType,
            DoubleFormattingMode formattingMode,
            int numberOfDigits,
            bool enabled)
        {
            return new SourceAndSampleMeasurementConfiguration(
                measurementType,
                _measurementsIdInfo[measurementType],
                _measurementUnitsInfo[measurementType],
                formattingMode,
                numberOfDigits,
                enabled,
                GetMeasurementScale(measurementType));
        }

        /// <summary>
        /// Sweep counterpart of the source-and-sample factory: the lookups and the scale choice are
        /// identical, and only the constructed type differs.
        /// </summary>
        public static SweepMeasurementConfiguration
            CreateSweepMeasurementConfiguration(
            MeasurementType measurementType,
            DoubleFormattingMode formattingMode,
            bool enabled)
        {
            // A type missing from the tables throws on the first lookup here as well, before the
            // scale is chosen.
            return new SweepMeasurementConfiguration(
                measurementType,
                _measurementsIdInfo[measurementType],
                _measurementUnitsInfo[measurementType],
                formattingMode,
                enabled,
                GetMeasurementScale(measurementType));
        }

        /// <summary>
        /// Sweep overload with an explicit digit count, passed through unchanged like its
        /// source-and-sample counterpart.
        /// </summary>
        public static SweepMeasurementConfiguration
            CreateSweepMeasurementConfiguration(
            MeasurementType measurementType,
            DoubleFormattingMode formattingMode,
            int numberOfDigits,
            bool enabled)
        {
            return new SweepMeasurementConfiguration(
                measurementType,
                _measurementsIdInfo[measurementType],
                _measurementUnitsInfo[measurementType],
                formattingMode,
                numberOfDigits,
                enabled,
                GetMeasurementScale(measurementType));
        }

        /// <summary>
        /// Maps each measurement type to its long name, short name, help identifier and lexicon
        /// key. The 22 LCR entries use help identifiers under the LcrMeasurementStrategy prefix,
        /// and the two SMU entries use the SmuMeasurementStrategy prefix. Its keys must stay in
        /// step with _measurementUnitsInfo, because every factory method indexes both tables with
        /// the same type. Static field initializers run before any static member reads these
        /// fields, so declaring the tables after the methods is fine.
        /// </summary>
        private static readonly IReadOnlyDictionary<MeasurementType, MeasurementIdentificationInformation> _measurementsIdInfo = new Dictionary<MeasurementType, MeasurementIdentificationInformation>
        {
            {
                MeasurementType.LcrDcVoltageLevel,
                new MeasurementIdentificationInformation(
                   Resources.Strings.LcrDcVoltageLevel,
                   Resources.Strings.LcrDcVoltageLevelShort,
                   "Vps.SourceAndSampleChannel.LcrMeasurementStrategy.DcVoltageLevel",
                   ConfigurationLexicon.LcrDcVoltageLevel)
                },
            {
                MeasurementType.LcrDcCurrentLevel,
                new MeasurementIdentificationInformation(
                   Resources.Strings.LcrDcCurrentLevel,
                   Resources.Strings.LcrDcCurrentLevelShort,
                   "Vps.SourceAndSampleChannel.LcrMeasurementStrategy.DcCurrentLevel",
                   ConfigurationLexicon.LcrDcCurrentLevel)
            },
            {
                MeasurementType.LcrAcVoltageReal,
                new MeasurementIdentificationInformation(
                   Resources.Strings.LcrAcVoltageReal,
                   Resources.Strings.LcrAcVoltageRealShort,
                   "Vps.SourceAndSampleChannel.LcrMeasurementStrategy.AcVoltageReal",
                   ConfigurationLexicon.LcrAcVoltageReal)
            },
            {
                MeasurementType.LcrAcVoltageImaginary,
                new MeasurementIdentificationInformation(
                   Resources.Strings.LcrAcVoltageImaginary,
                   Resources.Strings.LcrAcVoltageImaginaryShort,
                   "Vps.SourceAndSampleChannel.LcrMeasurementStrategy.AcVoltageImaginary",
                   ConfigurationLexicon.LcrAcVoltageImaginary)
            },
            {
                MeasurementType.LcrAcCurrentReal,
                new MeasurementIdentificationInformation(
                   Resources.Strings.LcrAcCurrentReal,
                   Resources.Strings.LcrAcCurrentRealShort,
                   "Vps.SourceAndSampleChannel.LcrMeasurementStrategy.AcCurrentReal",
                   ConfigurationLexicon.LcrAcCurrentReal)
            },
            {
                MeasurementType.LcrAcCurrentImaginary,
                new MeasurementIdentificationInformation(
                    Resources.Strings.LcrAcCurrentImaginary,
                    Resources.Strings.LcrAcCurrentImaginaryShort,
                    "Vps.SourceAndSampleChannel.LcrMeasurementStrategy.AcCurrentImaginary",
                    ConfigurationLexicon.LcrAcCurrentImaginary)
            },
            {
                MeasurementType.LcrImpedanceReal,
                new MeasurementIdentificationInformation(
                   Resources.Strings.LcrImpedanceReal,
                   Resources.Strings.LcrImpedanceRealShort,
                   "Vps.SourceAndSampleChannel.LcrMeasurementStrategy.ImpedanceReal",
                   ConfigurationLexicon.LcrImpedanceReal)
            },
            {
                MeasurementType.LcrImpedanceImaginary,
                new MeasurementIdentificationInformation(
                    Resources.Strings.LcrImpedanceImaginary,
                    Resources.Strings.LcrImpedanceImaginaryShort,
                    "Vps.SourceAndSampleChannel.LcrMeasurementStrategy.ImpedanceImaginary",
                    ConfigurationLexicon.LcrImpedanceImaginary)
            },
            {
                MeasurementType.LcrImpedanceMagnitude,
                new MeasurementIdentificationInformation(
                   Resources.Strings.LcrImpedanceMagnitude,
                   Resources.Strings.LcrImpedanceMagnitudeShort,
                   "Vps.SourceAndSampleChannel.LcrMeasurementStrategy.ImpedanceMagnitude",
                   ConfigurationLexicon.LcrImpedanceMagnitude)
            },
            {
                MeasurementType.LcrImpedancePhase,
                new MeasurementIdentificationInformation(
                    Resources.Strings.LcrImpedancePhase,
                    Resources.Strings.LcrImpedancePhaseShort,
                    "Vps.SourceAndSampleChannel.LcrMeasurementStrategy.ImpedancePhase",
                    ConfigurationLexicon.LcrImpedancePhase)
            },
            {
                MeasurementType.LcrAdmittanceReal,
                new MeasurementIdentificationInformation(
                   Resources.Strings.LcrAdmittanceReal,
                   Resources.Strings.LcrAdmittanceRealShort,
                   "Vps.SourceAndSampleChannel.LcrMeasurementStrategy.AdmittanceReal",
                   ConfigurationLexicon.LcrAdmittanceReal)
            },
            {
                MeasurementType.LcrAdmittanceImaginary,
                new MeasurementIdentificationInformation(
                   Resources.Strings.LcrAdmittanceImaginary,
                   Resources.Strings.LcrAdmittanceImaginaryShort,
                   "Vps.SourceAndSampleChannel.LcrMeasurementStrategy.AdmittanceImaginary",
                   ConfigurationLexicon.LcrAdmittanceImaginary)
            },
            {
                MeasurementType.LcrAdmittanceMagnitude,
                new MeasurementIdentificationInformation(
                   Resources.Strings.LcrAdmittanceMagnitude,
                   Resources.Strings.LcrAdmittanceMagnitudeShort,
                   "Vps.SourceAndSampleChannel.LcrMeasurementStrategy.AdmittanceMagnitude",
                   ConfigurationLexicon.LcrAdmittanceMagnitude)
            },
            {
                MeasurementType.LcrAdmittancePhase,
                new MeasurementIdentificationInformation(
                   Resources.Strings.LcrAdmittancePhase,
                   Resources.Strings.LcrAdmittancePhaseShort,
                   "Vps.SourceAndSampleChannel.LcrMeasurementStrategy.AdmittancePhase",
                   ConfigurationLexicon.LcrAdmittancePhase)
            },
            {
                MeasurementType.LcrSeriesInductance,
                new MeasurementIdentificationInformation(
                   Resources.Strings.LcrSeriesInductance,
                   Resources.Strings.LcrSeriesInductanceShort,
                   "Vps.SourceAndSampleChannel.LcrMeasurementStrategy.SeriesInductance",
                    ConfigurationLexicon.LcrSeriesInductance)
            },
            {
                MeasurementType.LcrSeriesCapacitance,
                new MeasurementIdentificationInformation(
                   Resources.Strings.LcrSeriesCapacitance,
                   Resources.Strings.LcrSeriesCapacitanceShort,
                   "Vps.SourceAndSampleChannel.LcrMeasurementStrategy.SeriesCapacitance",
                    ConfigurationLexicon.LcrSeriesCapacitance)
            },
            {
                MeasurementType.LcrSeriesResistance,
                new MeasurementIdentificationInformation(
                   Resources.Strings.LcrSeriesResistance,
                   Resources.Strings.LcrSeriesResistanceShort,
                   "Vps.SourceAndSampleChannel.LcrMeasurementStrategy.SeriesResistance",
                   ConfigurationLexicon.LcrSeriesResistance)
            },
            {
                MeasurementType.LcrParallelInductance,
                new MeasurementIdentificationInformation(
                    Resources.Strings.LcrParallelInductance,
                    Resources.Strings.LcrParallelInducatanceShort,
                    "Vps.SourceAndSampleChannel.LcrMeasurementStrategy.ParallelInductance",
                    ConfigurationLexicon.LcrParallelInductance)
                    },
            {
                MeasurementType.LcrParallelCapacitance,
                new MeasurementIdentificationInformation(
                    Resources.Strings.LcrParallelCapacitance,
                    Resources.Strings.LcrParallelCapacitanceShort,
                    "Vps.SourceAndSampleChannel.LcrMeasurementStrategy.ParallelCapacitance",
                    ConfigurationLexicon.LcrParallelCapacitance)
                    },
            {
                MeasurementType.LcrParallelResistance,
                new MeasurementIdentificationInformation(
                    Resources.Strings.LcrParallelResistance,
                    Resources.Strings.LcrParallelResistanceShort,
                    "Vps.SourceAndSampleChannel.LcrMeasurementStrategy.ParallelResistance",
                    ConfigurationLexicon.LcrParallelResistance)
            },
            {
                MeasurementType.LcrDissipationFactor,
                new MeasurementIdentificationInformation(
                     Resources.Strings.LcrDissipationFactor,
                     Resources.Strings.LcrDissipationFactorShort,
                    "Vps.SourceAndSampleChannel.LcrMeasurementStrategy.DissipationFactor",
                    ConfigurationLexicon.LcrDissipationFactor)
            },
            {
                MeasurementType.LcrQualityFactor,
                new MeasurementIdentificationInformation(
                    Resources.Strings.LcrQualityFactor,
                    Resources.Strings.LcrQualityFactorShort,
                    "Vps.SourceAndSampleChannel.LcrMeasurementStrategy.QualityFactor",
                    ConfigurationLexicon.LcrQualityFactor)
            },

            {
                MeasurementType.SmuVoltage,
               new MeasurementIdentificationInformation(
                  Resources.Strings.Voltage,
                   string.Empty,
                    "Vps.SourceAndSampleChannel.SmuMeasurementStrategy.Voltage",
                    ConfigurationLexicon.SmuVoltageMeasurement)
            },
            {
                MeasurementType.SmuCurrent,
               new MeasurementIdentificationInformation(
                  Resources.Strings.Current,
                   string.Empty,
                    "Vps.SourceAndSampleChannel.SmuMeasurementStrategy.Amperage",
                    ConfigurationLexicon.SmuAmperageMeasurement)
            },
        };

        /// <summary>
        /// Maps each measurement type to its Units value, a plain string tag and an axis label
        /// resource. Many types share values: both AC voltage entries use VoltRms, both AC current
        /// entries use AmpereRms, the impedance real, imaginary and magnitude entries use Ohm, the
        /// admittance ones use Siemens, and both phase entries use Degree. The resistance entries
        /// also use Ohm but carry their own tag and label. Dissipation and quality factor use
        /// Units.CustomUnit. SmuVoltage and SmuCurrent repeat the DC voltage-level and
        /// current-level values exactly.
        /// </summary>
        private static readonly IReadOnlyDictionary<MeasurementType, MeasurementUnitsInformation> _measurementUnitsInfo = new Dictionary<MeasurementType, MeasurementUnitsInformation>
        {
            {
                MeasurementType.LcrDcVoltageLevel,
                new MeasurementUnitsInformation(
                    Units.Volt,
                    "Voltage",
                    Resources.Strings.AxisLabelVoltage)
            },
            {
                MeasurementType.LcrDcCurrentLevel,
                new MeasurementUnitsInformation(
                    Units.Ampere,
                    "Amperage",
                    Resources.Strings.AxisLabelCurrent)
            },
            {
                MeasurementType.LcrAcVoltageReal,
                new MeasurementUnitsInformation(
                    Units.VoltRms,
                    "VoltageRms",
                    Resources.Strings.AxisLabelVoltageRms)
            },
            {
                MeasurementType.LcrAcVoltageImaginary,
                new MeasurementUnitsInformation(
                    Units.VoltRms,
                    "VoltageRms",
                    Resources.Strings.AxisLabelVoltageRms)
            },
            {
                MeasurementType.LcrAcCurrentReal,
                new MeasurementUnitsInformation(
                    Units.AmpereRms,
                    "CurrentRms",
                    Resources.Strings.AxisLabelCurrentRms)
            },
            {
                MeasurementType.LcrAcCurrentImaginary,
                new MeasurementUnitsInformation(
                    Units.AmpereRms,
                    "CurrentRms",
                    Resources.Strings.AxisLabelCurrentRms)
            },
            {
                MeasurementType.LcrImpedanceReal,
                new MeasurementUnitsInformation(
                    Units.Ohm,
                    "Impedance",
                    Resources.Strings.AxisLabelImpedance)
            },
            {
                MeasurementType.LcrImpedanceImaginary,
                new MeasurementUnitsInformation(
                    Units.Ohm,
                    "Impedance",
                    Resources.Strings.AxisLabelImpedance)
            },
            {
                MeasurementType.LcrImpedanceMagnitude,
                new MeasurementUnitsInformation(
                    Units.Ohm,
                    "Impedance",
                    Resources.Strings.AxisLabelImpedance)
            },
            {
                MeasurementType.LcrImpedancePhase,
                new MeasurementUnitsInformation(
                    Units.Degree,
                    "Phase",
                    Resources.Strings.AxisLabelPhase)
            },
            {
                MeasurementType.LcrAdmittanceReal,
                new MeasurementUnitsInformation(
                    Units.Siemens,
                    "Admittance",
                    Resources.Strings.AxisLabelAdmittance)
            },
            {
                MeasurementType.LcrAdmittanceImaginary,
                new MeasurementUnitsInformation(
                    Units.Siemens,
                    "Admittance",
                    Resources.Strings.AxisLabelAdmittance)
            },
            {
                MeasurementType.LcrAdmittanceMagnitude,
                new MeasurementUnitsInformation(
                    Units.Siemens,
                    "Admittance",
                    Resources.Strings.AxisLabelAdmittance)
            },
            {
                MeasurementType.LcrAdmittancePhase,
                new MeasurementUnitsInformation(
                    Units.Degree,
                    "Phase",
                    Resources.Strings.AxisLabelPhase)
            },
            {
                MeasurementType.LcrSeriesInductance,
                new MeasurementUnitsInformation(
                    Units.Henry,
                    "Inductance",
                    Resources.Strings.AxisLabelInductance)
            },
            {
                MeasurementType.LcrSeriesCapacitance,
                new MeasurementUnitsInformation(
                    Units.Farad,
                    "Capacitance",
                    Resources.Strings.AxisLabelCapacitance)
            },
            {
                MeasurementType.LcrSeriesResistance,
                new MeasurementUnitsInformation(
                    Units.Ohm,
                    "Resistance",
                    Resources.Strings.AxisLabelResistance)
            },
            {
                MeasurementType.LcrParallelInductance,
                new MeasurementUnitsInformation(
                    Units.Henry,
                    "Inductance",
                    Resources.Strings.AxisLabelInductance)
            },
            {
                MeasurementType.LcrParallelCapacitance,
                new MeasurementUnitsInformation(
                    Units.Farad,
                    "Capacitance",
                    Resources.Strings.AxisLabelCapacitance)
            },
            {
                MeasurementType.LcrParallelResistance,
                new MeasurementUnitsInformation(
                    Units.Ohm,
                    "Resistance",
                    Resources.Strings.AxisLabelResistance)
            },
            {
                MeasurementType.LcrDissipationFactor,
                new MeasurementUnitsInformation(
                    Units.CustomUnit,
                    "DissipationFactor",
                    Resources.Strings.AxisLabelDissipationFactor)
            },
            {
                MeasurementType.LcrQualityFactor,
                new MeasurementUnitsInformation(
                    Units.CustomUnit,
                    "QualityFactor",
                    Resources.Strings.AxisLabelQualityFactor)
            },

            {
                MeasurementType.SmuVoltage,
                new MeasurementUnitsInformation(
                    Units.Volt,
                    "Voltage",
                    Resources.Strings.AxisLabelVoltage)
            },
            {
                MeasurementType.SmuCurrent,
                new MeasurementUnitsInformation(
                    Units.Ampere,
                    "Amperage",
                    Resources.Strings.AxisLabelCurrent)
            },
        };

        /// <summary>
        /// Chooses the axis scale for a measurement type. Only LcrQualityFactor gets a logarithmic
        /// scale.
        /// </summary>
        private static ScaleKind GetMeasurementScale(MeasurementType measurement)
        {
            switch (measurement)
            {
                case MeasurementType.LcrQualityFactor:
                    return ScaleKind.Logarithmic;
                // Every other type gets a linear scale, including one absent from the tables. For
                // such a type, though, the factory methods throw on the table lookup before this
                // method is reached.
                default:
                    return ScaleKind.Linear;
            }
        }
    }
}

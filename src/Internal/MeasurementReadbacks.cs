/*
 * Builds and holds one read-only double attribute for each measurement type listed in
 * ReadbackInfo, and each attribute pairs that type's units with its help identifier and a value
 * formatter. The static table drives everything. The public constructor walks the table and calls
 * CreateReadbackValueAttribute for each key. That method looks the entry back up to get the units
 * and help text, then picks formatting by whether the type is an SMU or an LCR reading.
 * GetReadback hands out the attribute for one type, Duplicate builds a separate set by duplicating
 * each attribute, and CollectSynchronizedAttributes exposes all of them together.
 */
using NationalInstruments.InstrumentFramework.Converters;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    // This class provides the Measurement Readback attributes to the SourceAndSampleChannel.  Also manages the
    // mapping of what measurements needs which readback attributes.  Units also happen to be factored in here.

    /// <summary>
    /// An internal utility class that exposes the readback attributes
    /// </summary>
    internal sealed class MeasurementReadbacks
    {
        /// <summary>
        /// Static lookup from measurement type to its units and help identifier. It is also the
        /// list of types this class supports: the constructor creates attributes for exactly these
        /// keys, and GetReadback throws KeyNotFoundException for any other type. Two keys are SMU
        /// readings and the rest are LCR readings, which matters because
        /// CreateReadbackValueAttribute formats the two SMU keys differently. Adding a measurement
        /// means adding an entry here. A duplicate key would make the collection initializer throw
        /// during static initialization.
        /// </summary>
        public static readonly IReadOnlyDictionary<MeasurementType, MeasurementReadbackInformation> ReadbackInfo =
            new Dictionary<MeasurementType, MeasurementReadbackInformation>
            {
                {
                    MeasurementType.LcrDcVoltageLevel,
                    new MeasurementReadbackInformation(Units.Volts,
                        "Vps.SourceAndSampleChannel.LcrDcVoltageLevelReadbackValue")
                },
                {
                    MeasurementType.LcrDcCurrentLevel,
                    new MeasurementReadbackInformation(Units.Amperes,
                        "Vps.SourceAndSampleChannel.LcrDcCurrentLevelReadbackValue")
                },
                {
                    MeasurementType.LcrAcVoltageReal,
                    new MeasurementReadbackInformation(Units.VoltRms,
                        "Vps.SourceAndSampleChannel.LcrAcVoltageRealReadbackValue")
                },
                {
                    MeasurementType.LcrAcVoltageImaginary,
                    new MeasurementReadbackInformation(Units.VoltRms,
                        "Vps.SourceAndSampleChannel.LcrAcVoltageImaginaryReadbackValue")
                },
                {
                    MeasurementType.LcrAcCurrentReal,
                    new MeasurementReadbackInformation(Units.AmperesRms,
                        "Vps.SourceAndSampleChannel.LcrAcCurrentRealReadbackValue")
                },
                {
                    MeasurementType.LcrAcCurrentImaginary,
                    new MeasurementReadbackInformation(Units.AmperesRms,
                        "Vps.SourceAndSampleChannel.LcrAcCurrentImaginaryReadbackValue")
                },
                {
                    MeasurementType.LcrImpedanceReal,
                    new MeasurementReadbackInformation(Units.Ohms,
                        "Vps.SourceAndSampleChannel.LcrImpedanceRealReadbackValue")
                },
                {
                    MeasurementType.LcrImpedanceImaginary,
                    new MeasurementReadbackInformation(Units.Ohms,
                        "Vps.SourceAndSampleChannel.LcrImpedanceImaginaryReadbackValue")
                },
                {
                    MeasurementType.LcrImpedanceMagnitude,
                    new MeasurementReadbackInformation(Units.Ohms,
                        "Vps.SourceAndSampleChannel.LcrImpedanceMagnitudeReadbackValue")
                },
                {
                    MeasurementType.LcrImpedancePhase,
                    new MeasurementReadbackInformation(Units.Degrees,
                        "Vps.SourceAndSampleChannel.LcrImpedancePhaseReadbackValue")
                },
                {
                    MeasurementType.LcrAdmittanceReal,
                    new MeasurementReadbackInformation(Units.Siemens,
                        "Vps.SourceAndSampleChannel.LcrAdmittanceRealReadbackValue")
                },
                {
                    MeasurementType.LcrAdmittanceImaginary,
                    new MeasurementReadbackInformation(Units.Siemens,
                        "Vps.SourceAndSampleChannel.LcrAdmittanceImaginaryReadbackValue")
                },
                {
                    MeasurementType.LcrAdmittanceMagnitude,
                    new MeasurementReadbackInformation(Units.Siemens,
                        "Vps.SourceAndSampleChannel.LcrAdmittanceMagnitudeReadbackValue")
                },
                {
                    MeasurementType.LcrAdmittancePhase,
                    new MeasurementReadbackInformation(Units.Degrees,
                        "Vps.SourceAndSampleChannel.LcrAdmittancePhaseReadbackValue")
                },
                {
                    MeasurementType.LcrSeriesInductance,
                    new MeasurementReadbackInformation(Units.Henrys,
                        "Vps.SourceAndSampleChannel.LcrSeriesInductanceReadbackValue")
                },
                {
                    MeasurementType.LcrSeriesCapacitance,
                    new MeasurementReadbackInformation(Units.Farads,
                        "Vps.SourceAndSampleChannel.LcrSeriesCapacitanceReadbackValue")
                },
                {
                    MeasurementType.LcrSeriesResistance,
                    new MeasurementReadbackInformation(Units.Ohms,
                        "Vps.SourceAndSampleChannel.LcrSeriesResistanceReadbackValue")
                },
                {
                    MeasurementType.LcrParallelInductance,
                    new MeasurementReadbackInformation(Units.Henrys,
                        "Vps.SourceAndSampleChannel.LcrParallelInductanceReadbackValue")
                },
                {
                    MeasurementType.LcrParallelCapacitance,
                    new MeasurementReadbackInformation(Units.Farads,
                        "Vps.SourceAndSampleChannel.LcrParallelCapacitanceReadbackValue")
                },
                {
                    MeasurementType.LcrParallelResistance,
                    new MeasurementReadbackInformation(Units.Ohms,
                        "Vps.SourceAndSampleChannel.LcrParallelResistanceReadbackValue")
                },
                {
                    MeasurementType.LcrDissipationFactor,
                    new MeasurementReadbackInformation(Units.None,
                        "Vps.SourceAndSampleChannel.LcrDissipationFactorReadbackValue")
                },
                {
                    MeasurementType.LcrQualityFactor,
                    new MeasurementReadbackInformation(Units.None,
                        "Vps.SourceAndSampleChannel.LcrQualityFactorReadbackValue")
                },
                {
                    MeasurementType.SmuVoltage,
                    new MeasurementReadbackInformation(Units.Volts,
                        "Vps.SourceAndSampleChannel.VoltageReadbackValue")
                },
                {
                    MeasurementType.SmuCurrent,
                    new MeasurementReadbackInformation(Units.Amperes,
                        "Vps.SourceAndSampleChannel.AmperageReadbackValue")
                }
            };

        /// <summary>
        /// Per-instance attributes, one per ReadbackInfo key. The map is built once in a
        /// constructor and never replaced, so callers of GetReadback keep receiving the same
        /// attribute objects for this instance.
        /// </summary>
        private readonly IReadOnlyDictionary<MeasurementType, IDoubleAttribute> _readbacks;

        /// <summary>
        /// Creates a fresh attribute for every ReadbackInfo entry. ReadbackInfo is a static field,
        /// so it is already initialized when this runs and when CreateReadbackValueAttribute reads
        /// it back.
        /// </summary>
        public MeasurementReadbacks()
        {
            _readbacks = ReadbackInfo
                .ToDictionary(
                    x => x.Key,
                    x => CreateReadbackValueAttribute(x.Key));
        }

        /// <summary>
        /// Copy path used by Duplicate. It keeps the same keys but calls Duplicate on each
        /// attribute instead of sharing the instances, so the copy and the source hold distinct
        /// attribute objects.
        /// </summary>
        private MeasurementReadbacks(MeasurementReadbacks clone)
        {
            _readbacks = clone._readbacks.ToDictionary(x => x.Key, x => x.Value.Duplicate());
        }

        /// <summary>
        /// Indexes the dictionary directly, so a measurement type not present in ReadbackInfo
        /// throws KeyNotFoundException rather than returning null.
        /// </summary>
        public IDoubleAttribute GetReadback(MeasurementType measurementType)
        {
            return _readbacks[measurementType];
        }

        public MeasurementReadbacks Duplicate()
        {
            return new MeasurementReadbacks(this);
        }

        /// <summary>
        /// Returns a lazy projection of the attribute values that is evaluated each time it is
        /// enumerated. Because the dictionary is never replaced, it always yields this instance's
        /// attributes.
        /// </summary>
        public IEnumerable<IAttribute> CollectSynchronizedAttributes()
        {
            return _readbacks.Select(x => x.Value);
        }

        /// <summary>
        /// Builds the attribute for one type by reading its units and help identifier back from
        /// ReadbackInfo, so it must only be called with a key of that table. The attribute is
        /// always read-only, gets the two infinities and NaN from the factory call, and has a
        /// formatter that combines the entry's units with the mode and precision chosen below. For
        /// example, LcrImpedancePhase gets fixed-point formatting in degrees with the LCR digit
        /// count, while SmuVoltage gets significant-digit formatting in volts.
        /// </summary>
        private static IDoubleAttribute CreateReadbackValueAttribute(MeasurementType measurementType)
        {
            MeasurementReadbackInformation readbackInformation = ReadbackInfo[measurementType];
            DoubleFormattingMode formattingMode;
            int precision;
            UpdateBehavior updateBehavior;

            // Since the resolution of the hardware can only support the HP4142B's 6 significant digits of resolution
            // we limit the output here.  The switch statement here happens to capture the values that will exceed display
            // resolution.  We reuse the helpIdentifier that already exists for these displays.
            switch (measurementType)
            {
                // SMU voltage and current readbacks show 6 significant digits rather than 8 fixed-point places,
                // and update with Synchronous instead of SynchronousActivity.
                case MeasurementType.SmuVoltage:
                case MeasurementType.SmuCurrent:
                    formattingMode = DoubleFormattingMode.UseSignificantDigits;
                    precision = Constants.NumberOfDigitsForReadbackValues;
                    updateBehavior = UpdateBehavior.Synchronous;
                    break;
                // Every other key in ReadbackInfo is an LCR reading, so all of them share
                // fixed-point formatting with the LCR precision constant.
                default:
                    formattingMode = DoubleFormattingMode.UseFixedPointFormat;
                    precision = Constants.NumberOfDigitsForLcrMeasurementReadbacks;
                    updateBehavior = UpdateBehavior.SynchronousActivity; // only include in the activity
                    break;
            }

            return AttributeFactory.CreateDoubleAttribute(
                AttributeAccessBehavior.AlwaysReadOnly,
                updateBehavior,
                new HelpSource(readbackInformation.HelpIdentifier),
                double.NegativeInfinity,
                double.PositiveInfinity,
                double.NaN,
                NumericValueFormatterFactory.CreateDoubleValueFormatter(
                    readbackInformation.MetricUnits,
                    formattingMode,
                    precision,
                    -1,
                    true));
        }
    }
}

/*
 * Bundles one units value with its metric units object, a display label and the metric prefixes a
 * user may enter for that unit. The constructor looks the prefixes up in the static table, copies
 * them into its own list, and appends the base units symbol to the measurement name except when
 * the units are None. The group id constants are plain strings exposed for other code.
 */
using NationalInstruments.InstrumentFramework.Converters;
using System.Collections.Generic;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal sealed class MeasurementUnitsInformation
    {
        #region Constructors

        /// <summary>
        /// Throws KeyNotFoundException if units is missing from _metricPrefixesForUnit, so any new
        /// unit needs a table entry first. Example: with Units.None and the name "Dissipation
        /// Factor" the label is just that text, while if MetricUnits.BaseUnits were "F" and the
        /// name "Capacitance", the label would be "Capacitance (F)".
        /// </summary>
        public MeasurementUnitsInformation(Units units, string identifier, string baseMeasurementType)
        {
            Units = units;
            Identifier = identifier;
            // Copies the table's array into a new list, so callers get a separate collection
            // rather than the shared static array.
            SupportedEntryPrefixes = new List<MetricPrefix>(_metricPrefixesForUnit[units]);
            MetricUnits = UnitsFactory.CreateMetricUnits(units);

            // If there are no units assigned to a measurement, don't include parantheses in the BaseMeasurementType.
            BaseMeasurementTypeWithUnits = units == Units.None ?
                baseMeasurementType :
                baseMeasurementType + " (" + MetricUnits.BaseUnits + ")";
        }

        #endregion

        #region Public Properties

        public Units Units { get; }

        public IUnits MetricUnits { get; }

        public string Identifier { get; }

        public string BaseMeasurementTypeWithUnits { get; }

        public IEnumerable<MetricPrefix> SupportedEntryPrefixes { get; }

        #endregion

        #region Private Static Fields

        public const string VoltageGroupId = "Voltage";
        public const string AmperageGroupId = "Amperage";
        public const string VoltageRmsGroupId = "VoltageRms";
        public const string AmperageRmsGroupId = "CurrentRms";
        public const string ImpedanceGroupId = "Impedance";
        public const string ResistanceGroupId = "Resistance";
        public const string CapacitanceGroupId = "Capacitance";
        public const string InductanceGroupId = "Inductance";
        public const string PhaseGroupId = "Phase";
        public const string AdmittanceGroupId = "Admittance";
        public const string DissipationFactorGroupId = "DissipationFactor";
        public const string QualityFactorGroupId = "QualityFactor";

        /// <summary>
        /// Allowed entry prefixes per unit, in the order listed. None, CustomUnit and Degree allow
        /// only the unprefixed value, while Ohm adds Kilo, Mega and Giga.
        /// </summary>
        private static readonly IReadOnlyDictionary<Units, IEnumerable<MetricPrefix>> _metricPrefixesForUnit = new Dictionary<Units, IEnumerable<MetricPrefix>>
        {
            { Units.None, new[] { MetricPrefix.None } },
            { Units.CustomUnit, new[] { MetricPrefix.None } },
            { Units.Volt, new[] { MetricPrefix.Nano, MetricPrefix.Micro, MetricPrefix.Milli, MetricPrefix.None } },
            { Units.VoltRms, new[] { MetricPrefix.Nano, MetricPrefix.Micro, MetricPrefix.Milli, MetricPrefix.None } },
            { Units.Ampere, new[] { MetricPrefix.Pico, MetricPrefix.Nano, MetricPrefix.Micro, MetricPrefix.Milli, MetricPrefix.None } },
            { Units.AmpereRms, new[] { MetricPrefix.Pico, MetricPrefix.Nano, MetricPrefix.Micro, MetricPrefix.Milli, MetricPrefix.None } },
            { Units.Ohm, new[] { MetricPrefix.None, MetricPrefix.Milli, MetricPrefix.Kilo, MetricPrefix.Mega, MetricPrefix.Giga } },
            { Units.Siemens, new[] { MetricPrefix.Nano, MetricPrefix.Micro, MetricPrefix.Milli, MetricPrefix.None } },
            { Units.Henry, new[] { MetricPrefix.Nano, MetricPrefix.Micro, MetricPrefix.Milli, MetricPrefix.None, MetricPrefix.Kilo } },
            { Units.Farad, new[] { MetricPrefix.Pico, MetricPrefix.Nano, MetricPrefix.Micro, MetricPrefix.Milli, MetricPrefix.None, MetricPrefix.Kilo } },
            { Units.Degree, new[] { MetricPrefix.None } },
        };

        #endregion
    }
}

/*
 * Pairs a help identifier with metric units that the constructor derives from a Units value
 * through UnitsFactory.CreateMetricUnits.
 */
namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal sealed class MeasurementReadbackInformation
    {
        public MeasurementReadbackInformation(Units units, string helpIdentifier)
        {
            MetricUnits = UnitsFactory.CreateMetricUnits(units);
            HelpIdentifier = helpIdentifier;
        }

        public IUnits MetricUnits { get; }

        public string HelpIdentifier { get; }
    }
}

/*
 * Immutable pair of a compliance name and the chart collection attribute that carries its
 * time-stamped boolean values.
 */
namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal sealed class ComplianceConfiguration
    {
        public ComplianceConfiguration(string name, IChartCollectionAttribute<PrecisionDateTime, bool> chartCollectionAttribute)
        {
            Name = name;
            ChartCollectionAttribute = chartCollectionAttribute;
        }

        public string Name { get; }

        public IChartCollectionAttribute<PrecisionDateTime, bool> ChartCollectionAttribute { get; }
    }
}

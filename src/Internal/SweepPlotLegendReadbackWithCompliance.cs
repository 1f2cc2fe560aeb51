/*
 * Wraps one legend readback as a read-only double attribute, formatted with the given units and a
 * fixed digit count, alongside its compliance flag.
 */
namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal sealed class SweepPlotLegendReadbackWithCompliance : BaseViewModel
    {
        internal SweepPlotLegendReadbackWithCompliance(double readbackValue, IUnits units, bool inComplianceStatus)
        {
            // The range spans all doubles, so any readback is accepted. SweepPlotLegendViewModel
            // later adjusts this formatter to the channel's range.
            ReadbackValue = AttributeFactory.CreateDoubleAttribute(
                AttributeAccessBehavior.AlwaysReadOnly,
                UpdateBehavior.NoUpdateInformationRequired,
                new HelpSource("Vps.SweepPlotLegend.ReadbackValue"),
                double.MinValue,
                double.MaxValue,
                readbackValue,
                NumericValueFormatterFactory.CreateDigitsOfPrecisionDoubleValueFormatter(units, Constants.NumberOfDigitsForReadbackValues));

            InComplianceStatus = inComplianceStatus;
        }

        public IDoubleAttribute ReadbackValue { get; private set; }

        public bool InComplianceStatus { get; private set; }
    }
}

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// The sample rate part of the waveform acquisition configuration.
    /// </summary>
    internal sealed partial class WaveformAcquisitionConfiguration
    {
        /// <summary>
        /// Creates the read-only sample rate readback, in hertz. It is NaN until the first waveform
        /// fetch reports its sample interval.
        /// </summary>
        private static IDoubleAttribute CreateSampleRateAttribute()
        {
            return AttributeFactory.CreateDoubleAttribute(
                AttributeAccessBehavior.AlwaysReadOnly,
                UpdateBehavior.OnLoad,
                new HelpSource("Vps.SourceAndSampleChannel.SampleRate"),
                0,
                double.MaxValue,
                double.NaN,
                NumericValueFormatterFactory.CreateSignificantDigitsDoubleValueFormatter(UnitsFactory.CreateMetricUnits(Units.Hertz), SampleRateSignificantDigits));
        }
    }
}

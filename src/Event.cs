namespace NationalInstruments.InstrumentFramework.Vps
{
    /// <summary>
    /// Defines the events a source can generate or respond to.
    /// </summary>
    public enum Event
    {
        /// <summary>A measurement has completed.</summary>
        MeasureComplete,

        /// <summary>A source operation has completed.</summary>
        SourceComplete,

        /// <summary>Triggers a measurement.</summary>
        MeasureTrigger,

        /// <summary>Triggers a source operation.</summary>
        SourceTrigger
    }
}

namespace NationalInstruments.InstrumentFramework.Vps
{
    /// <summary>
    /// Defines how a source starts: at once, or on a digital edge at its start trigger terminal.
    /// </summary>
    public enum TriggerType
    {
        /// <summary>The source starts as soon as it is initiated.</summary>
        Immediate,

        /// <summary>The source waits for a digital edge on its start trigger terminal.</summary>
        DigitalEdge
    }
}

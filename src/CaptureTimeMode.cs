namespace NationalInstruments.InstrumentFramework.Vps
{
    /// <summary>
    /// Defines the type of capture time.
    /// </summary>
    public enum CaptureTimeMode
    {
        /// <summary>Sets the capture time to none.</summary>
        None,

        /// <summary>Determines capture time automatically based on the amount of channels to plot.</summary>
        Auto,

        /// <summary>Sets the capture time to a manually configured value.</summary>
        Manual
    }
}

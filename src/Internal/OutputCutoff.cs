namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Output state of a channel as seen by the pin-mapped export. The values line up with
    /// <see cref="OperatingMode"/>, so an operating mode can be cast to it: an idle channel has its
    /// output disconnected.
    /// </summary>
    internal enum OutputCutoff
    {
        /// <summary>The output is disconnected; the channel is idle.</summary>
        Disconnect = (int)OperatingMode.Idle
    }
}

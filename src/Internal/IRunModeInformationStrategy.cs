namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Decides, while the instrument runs, whether the current acquisition has finished.
    /// </summary>
    internal interface IRunModeInformationStrategy
    {
        /// <summary>
        /// Gets a value indicating whether the run should stop, for example after a single waveform
        /// acquisition or a finished sweep.
        /// </summary>
        bool ShouldStop { get; }
    }
}

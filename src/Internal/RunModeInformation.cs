namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Tells the host whether the running instrument should stop; the answer comes from the
    /// instrument operations, which ask the active SMU mode strategy.
    /// </summary>
    internal sealed class RunModeInformation : IRunModeInformation
    {
        private readonly IRunModeInformationStrategy _strategy;

        /// <summary>
        /// Initializes a new instance of the <see cref="RunModeInformation"/> class.
        /// </summary>
        /// <param name="strategy">The strategy that decides when the run stops.</param>
        public RunModeInformation(IRunModeInformationStrategy strategy)
        {
            _strategy = strategy;
        }

        /// <summary>
        /// Gets a value indicating whether the run should stop.
        /// </summary>
        public bool ShouldStop => _strategy.ShouldStop;
    }
}

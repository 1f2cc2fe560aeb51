namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// One step of a waveform preview: the output holds <see cref="Level"/> for <see cref="Duration"/>.
    /// </summary>
    internal readonly struct WaveformPreviewSample
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WaveformPreviewSample"/> struct.
        /// </summary>
        /// <param name="level">The output level of the step, in volts or amperes.</param>
        /// <param name="duration">How long the level is held, in seconds.</param>
        public WaveformPreviewSample(double level, double duration)
        {
            Level = level;
            Duration = duration;
        }

        /// <summary>
        /// Gets the output level of the step, in volts or amperes.
        /// </summary>
        public double Level { get; }

        /// <summary>
        /// Gets how long the level is held, in seconds.
        /// </summary>
        public double Duration { get; }
    }
}

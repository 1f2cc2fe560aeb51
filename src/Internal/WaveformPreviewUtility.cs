namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Keeps the waveform preview channels in step with the channels they preview.
    /// </summary>
    internal static class WaveformPreviewUtility
    {
        /// <summary>
        /// Recomputes the preview of every source-and-sample channel, for example after a configuration
        /// update in waveform acquisition mode changed the capture time or the operating modes.
        /// </summary>
        /// <param name="instrumentMemento">The memento of the instrument.</param>
        public static void UpdateWaveformPreviewConfiguration(InstrumentMemento instrumentMemento)
        {
            foreach (var waveformPreviewChannel in instrumentMemento.WaveformPreviewChannels)
            {
                waveformPreviewChannel.UpdateWaveforms(instrumentMemento);
            }
        }
    }
}

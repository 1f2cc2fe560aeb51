using System.Linq;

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

        /// <summary>
        /// Recomputes the preview of one source-and-sample channel, for example after one of its
        /// setpoints changed on the fly.
        /// </summary>
        /// <param name="instrumentMemento">The memento of the instrument.</param>
        /// <param name="channel">The channel whose preview is recomputed.</param>
        public static void UpdateWaveformPreview(InstrumentMemento instrumentMemento, SourceAndSampleChannel channel)
        {
            var waveformPreviewChannel = instrumentMemento.WaveformPreviewChannels
                .FirstOrDefault(preview => preview.AssociatedChannelName == channel.Name.CurrentValue);
            waveformPreviewChannel?.UpdateWaveforms(instrumentMemento);
        }
    }
}

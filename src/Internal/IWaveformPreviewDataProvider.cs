/*
 * Contract for a channel, known by alias and operating mode, that yields waveform preview samples
 * from an instrument memento.
 */
using System.Collections.Generic;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal interface IWaveformPreviewDataProvider
    {
        string ChannelAlias { get; }

        OperatingMode ChannelOperatingMode { get; }

        IReadOnlyList<WaveformPreviewSample> GetWaveformPreviewData(InstrumentMemento instrumentMemento);
    }
}

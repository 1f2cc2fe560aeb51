/*
 * Whether a waveform is acquired as one point or hardware-timed multiple points.
 */
namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal enum WaveformAcquisitionType
    {
        SinglePoint = 0,
        HardwareTimedMultiPoint = 1
    }
}

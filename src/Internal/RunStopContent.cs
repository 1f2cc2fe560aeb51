/*
 * Run, Pause or Stop content, the type of ISmuModeStrategy.StopContent; Run is default.
 */
namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal enum RunStopContent
    {
        Run = 0,
        Pause = 1,
        Stop = 2
    }
}

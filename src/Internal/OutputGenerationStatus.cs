/*
 * Output generation state; Unknown is zero and so the default value.
 */
namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal enum OutputGenerationStatus
    {
        Unknown = 0,
        Generating = 1,
        NotGenerating = 2,
        WaitingForTrigger = 3
    }
}

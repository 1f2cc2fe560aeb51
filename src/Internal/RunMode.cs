/*
 * Public run state, Running or WaitingOnSingle; Running is the default value.
 */
namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    public enum RunMode
    {
        Running = 0,
        WaitingOnSingle = 1
    }
}

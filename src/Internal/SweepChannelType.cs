/*
 * Role of a channel in a sweep: None, Outer or Inner.
 */
namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal enum SweepChannelType
    {
        None = 0,
        Outer = 1,
        Inner = 2
    }
}

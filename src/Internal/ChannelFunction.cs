/*
 * Declares an internal enum of channel functions, where None is value 0 and the default.
 */
namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal enum ChannelFunction
    {
        None,
        SourceAndSample,
        Sweep,
    }
}

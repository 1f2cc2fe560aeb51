
/*
 * Extends the operating-mode strategy with access to a double range attribute.
 */
namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal interface ILcrOperatingModeStrategy :
        IOperatingModeStrategy
    {
        IDoubleAttribute GetRangeAttribute();
    }
}

/*
 * Declares an internal enum of four cable compensation dialog kinds: Open, Short, Load, Custom.
 */
namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal enum CableCompensationDialogType
    {
        Open,
        Short,
        Load,
        Custom
    }
}

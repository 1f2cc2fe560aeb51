/*
 * Public sweep instrument mode, Smu or LcrMeter; Smu is the default.
 */
namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    public enum SweepInstrumentMode
    {
        Smu = 0,
        LcrMeter = 1
    }
}

// Stand-in for the host application's unit names: the Units enumeration.
namespace NationalInstruments
{
    public enum Units
    {
        None,
        Unspecified,
        Unitless,
        Dimensionless,
        NoMetaInformation,
        CustomUnit,
        Volt,
        Volts,
        VoltRms,
        VoltsPerSecond,
        Ampere,
        Amperes,
        Amps,
        AmpereRms,
        AmperesRms,
        Watts,
        Ohm,
        Ohms,
        Siemens,
        Farad,
        Farads,
        Henry,
        Henrys,
        Hertz,
        Degree,
        Degrees,
        Second,
        Seconds,
        Time,
        Samples
    }
}

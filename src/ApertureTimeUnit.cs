namespace NationalInstruments.InstrumentFramework.Vps
{
    /// <summary>
    /// Defines the unit type for aperture time.
    /// </summary>
    public enum ApertureTimeUnit
    {
        /// <summary>No aperture time.</summary>
        None,

        /// <summary>Aperture time in seconds.</summary>
        Seconds,

        /// <summary>Aperture time in number of power line cycles.</summary>
        PowerLineCycles
    }
}

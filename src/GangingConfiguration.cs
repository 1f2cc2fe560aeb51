namespace NationalInstruments.InstrumentFramework.Vps
{
    /// <summary>
    /// Defines the ganging configuration of a ganged output.
    /// </summary>
    public enum GangingConfiguration
    {
        /// <summary>Ganged output channels are configured as x1 gangs.</summary>
        X1,

        /// <summary>Ganged output channels are configured as x2 gangs.</summary>
        X2,

        /// <summary>Ganged output channels are configured as x4 gangs.</summary>
        X4
    }
}

namespace NationalInstruments.InstrumentFramework.Vps
{
    /// <summary>
    /// Defines the length of the cable connected to an output.
    /// </summary>
    public enum CableLength
    {
        /// <summary>No cable length.</summary>
        ZeroMeters,

        /// <summary>Standard one meter cable.</summary>
        NIStandardOneMeter,

        /// <summary>Standard two meter cable.</summary>
        NIStandardTwoMeter,

        /// <summary>Standard four meter cable.</summary>
        NIStandardFourMeter,

        /// <summary>Custom cable length read from onboard storage.</summary>
        CustomOnboardStorage,

        /// <summary>Custom cable length as configured.</summary>
        CustomAsConfigured,

        /// <summary>Standard one meter triaxial cable.</summary>
        NIStandardTriaxialOneMeter,

        /// <summary>Standard two meter triaxial cable.</summary>
        NIStandardTriaxialTwoMeter,

        /// <summary>Standard four meter triaxial cable.</summary>
        NIStandardTriaxialFourMeter
    }
}

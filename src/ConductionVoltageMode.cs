namespace NationalInstruments.InstrumentFramework.Vps
{
    /// <summary>
    /// Defines the conduction fault protection mode.
    /// </summary>
    public enum ConductionVoltageMode
    {
        /// <summary>The conduction voltage protection is automatically configured based on the source settings.</summary>
        Automatic,

        /// <summary>The conduction voltage protection is enabled even when outputs are disabled.</summary>
        Enabled,

        /// <summary>The conduction voltage protection is disabled and will not protect against wires that are accidentally connected between outputs or to other instruments while outputs are enabled.</summary>
        Disabled
    }
}

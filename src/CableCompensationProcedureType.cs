namespace NationalInstruments.InstrumentFramework.Vps
{
    /// <summary>
    /// Specifies the type of cable compensation procedure available for device hardware.
    /// </summary>
    public enum CableCompensationProcedureType
    {
        /// <summary>
        /// Specifies a procedure for compensating for cable capacitance by performing an open with recommended values.
        /// </summary>
        Open,

        /// <summary>
        /// Specifies a procedure for compensating for cable resistance by performing a short with recommended values.
        /// </summary>
        Short,

        /// <summary>
        /// Specifies a procedure for compensating for cable capacitance by performing an open with user supplied values.
        /// </summary>
        OpenCustom,

        /// <summary>
        /// Specifies a procedure for compensating for cable resistance by performing a short with user supplied values.
        /// </summary>
        ShortCustom,

        /// <summary>
        /// Specifies a procedure for compensating for cable resistance and capacitance by performing a load connection.
        /// </summary>
        Load
    }
}

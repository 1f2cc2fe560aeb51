namespace NationalInstruments.InstrumentFramework.Vps
{
    /// <summary>
    /// Defines the compliance limit symmetry.
    /// </summary>
    public enum ComplianceLimitSymmetry
    {
        /// <summary>Compliance limits are symmetric around measurement value.</summary>
        Symmetric,

        /// <summary>Compliance limits are asymmetric around measurement value.</summary>
        Asymmetric
    }
}

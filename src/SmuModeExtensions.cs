using System.Diagnostics.CodeAnalysis;

namespace NationalInstruments.InstrumentFramework.Vps
{
    /// <summary>
    /// Provides extension methods for the <see cref="SmuMode"/> enumeration.
    /// </summary>
    [SuppressMessage("Design", "CA1708:IdentifiersShouldDifferByMoreThanCase", Justification = "Alloy property API")]
    public static class SmuModeExtensions
    {
        /// <summary>
        /// Gets a value indicating whether the specified SMU mode is in sweep operation mode.
        /// </summary>
        /// <param name="smuMode"> The SMU mode to check.</param>
        /// <returns>A value indicating whether the SMU is in sweep operation mode.</returns>
        public static bool IsSweepMode(this SmuMode smuMode)
        {
            // Only these two modes count as sweep. Any other SmuMode value, including one added
            // later, returns false unless it is listed here.
            return smuMode == SmuMode.SingleChannelSweep || smuMode == SmuMode.TwoChannelSweep;
        }
    }
}

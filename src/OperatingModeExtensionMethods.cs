namespace NationalInstruments.InstrumentFramework.Vps
{
    /// <summary>
    /// A static class to hold the extension methods for <see cref="OperatingMode"/>
    /// </summary>
    public static class OperatingModeExtensionMethods
    {
        /// <summary>
        /// Returns true if the operating mode is Idle; otherwise returns false.
        /// </summary>
        /// <param name="operatingMode">Operating mode from which to search for Idle mode</param>
        public static bool IsIdle(this OperatingMode operatingMode)
        {
            return operatingMode == OperatingMode.Idle;
        }

        /// <summary>
        /// Returns true if the operating mode supports pulsing; otherwise false.
        /// </summary>
        /// <param name="operatingMode">Operating mode from which to search for pulse modes</param>
        public static bool IsPulsingMode(this OperatingMode operatingMode)
        {
            // Pulse modes are separate from the constant and list modes, so a mode is never both
            // pulsing and DC here.
            return operatingMode == OperatingMode.PulseCurrent
                || operatingMode == OperatingMode.PulseVoltage;
        }

        /// <summary>
        /// Returns true if the operating mode support DC modes; otherwise false
        /// </summary>
        /// <param name="operatingMode">Operating mode from which to search for constant modes</param>
        public static bool IsDcMode(this OperatingMode operatingMode)
        {
            // Only the two constant modes count as DC; list and pulse modes return false.
            return operatingMode == OperatingMode.ConstantCurrent
                || operatingMode == OperatingMode.ConstantVoltage;
        }

        /// <summary>
        /// Returns true if the operating mode supports list modes; otherwise false.
        /// </summary>
        /// <param name="operatingMode">Operating mode from which to search for list modes</param>
        public static bool IsListMode(this OperatingMode operatingMode)
        {
            return operatingMode == OperatingMode.ListCurrent
                || operatingMode == OperatingMode.ListVoltage;
        }

        /// <summary>
        /// Returns true if the operating mode supports list and pulse modes; otherwise false.
        /// </summary>
        /// <param name="operatingMode">Operating mode from which to search for list or pulse modes</param>
        public static bool IsListOrPulsingMode(this OperatingMode operatingMode)
        {
            // This is the union of the list and pulse checks and excludes the constant, idle and
            // LCR modes.
            return operatingMode.IsListMode()
                || operatingMode.IsPulsingMode();
        }

        /// <summary>
        /// Returns true if the operating mode is strictly DC or Voltage List; otherwise false.
        /// </summary>
        public static bool IsDcVoltageOrListVoltageMode(this OperatingMode operatingMode)
        {
            // Pulse voltage is excluded here, unlike the any-voltage check below.
            return operatingMode == OperatingMode.ConstantVoltage || operatingMode == OperatingMode.ListVoltage;
        }

        /// <summary>
        /// Returns true if the operating mode is strictly DC or Amperage List; otherwise false.
        /// </summary>
        public static bool IsDcAmperageOrListAmperageMode(this OperatingMode operatingMode)
        {
            // Pulse current is excluded here, unlike the any-current check below.
            return operatingMode == OperatingMode.ConstantCurrent || operatingMode == OperatingMode.ListCurrent;
        }

        /// <summary>
        /// Returns true if the operating mode is in voltage mode;
        /// otherwise false.
        /// </summary>
        public static bool IsAnyVoltageMode(this OperatingMode operatingMode)
        {
            // Voltage here covers the constant, list and pulse forms; idle and LCR modes count as
            // neither voltage nor current.
            return operatingMode == OperatingMode.ConstantVoltage ||
                    operatingMode == OperatingMode.ListVoltage ||
                    operatingMode == OperatingMode.PulseVoltage;
        }

        /// <summary>
        /// Returns true if the operating mode is in current mode;
        /// otherwise false.
        /// </summary>
        public static bool IsAnyAmperageMode(this OperatingMode operatingMode)
        {
            // Current here covers the constant, list and pulse forms, mirroring the voltage check
            // above.
            return operatingMode == OperatingMode.ConstantCurrent ||
                    operatingMode == OperatingMode.ListCurrent ||
                    operatingMode == OperatingMode.PulseCurrent;
        }

        /// <summary>
        /// Returns true if the operating mode is in any lcr mode;
        /// otherwise false.
        /// </summary>
        public static bool IsLcrMode(this OperatingMode operatingMode)
        {
            // Plain LCR and both LCR sweep modes count as LCR, so every LCR sweep mode also passes
            // this check.
            return operatingMode == OperatingMode.LCR ||
                    operatingMode == OperatingMode.LcrFrequencySweep ||
                    operatingMode == OperatingMode.LcrDcBiasSweep;
        }

        /// <summary>
        /// Returns true if the operating mode is in any lcr sweep mode;
        /// otherwise false.
        /// </summary>
        public static bool IsLcrSweepMode(this OperatingMode operatingMode)
        {
            // Plain LCR is excluded, so this returns true only for the frequency sweep and DC bias
            // sweep modes.
            return operatingMode == OperatingMode.LcrFrequencySweep ||
                    operatingMode == OperatingMode.LcrDcBiasSweep;
        }
    }
}

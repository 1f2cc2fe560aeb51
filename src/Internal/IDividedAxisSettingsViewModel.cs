using System.Collections.Generic;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Interface for view models with attribute lists that include amp and volt range enums for x and y axes
    /// </summary>
    internal interface IDividedAxisSettingsViewModel
    {
        /// <summary>
        /// Attributes for the voltage axis configuration, including its range enum.
        /// </summary>
        IEnumerable<IViewModelAttribute> GetVoltageAxisConfigurationAttributes();

        IEnumerable<IViewModelAttribute> GetAmperageAxisConfigurationAttributes();
    }
}

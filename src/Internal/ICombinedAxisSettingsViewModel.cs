using System.Collections.Generic;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Interface for view models with one x axis and one y axis shared by all of their graphs
    /// </summary>
    internal interface ICombinedAxisSettingsViewModel
    {
        /// <summary>
        /// Attributes for the x axis configuration popup.
        /// </summary>
        IEnumerable<IViewModelAttribute> GetXAxisConfigurationAttributes();

        /// <summary>
        /// Attributes for the y axis configuration popup.
        /// </summary>
        IEnumerable<IViewModelAttribute> GetYAxisConfigurationAttributes();
    }
}

using System.ComponentModel.Composition;
using System.Windows;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Interaction logic for Setpoint Level configuration control.
    /// </summary>
    internal sealed partial class SetPointLevelConfigurationTierTwoControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SetPointLevelConfigurationTierTwoControl"/> class.
        /// </summary>
        public SetPointLevelConfigurationTierTwoControl(SetPointLevelConfigurationControlViewModel viewModel)
        {
            // Shares the same view model type as the tier one control, so both tiers show the same
            // attributes and labels.
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}

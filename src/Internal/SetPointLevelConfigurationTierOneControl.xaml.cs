using System.ComponentModel.Composition;
using System.Windows;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Interaction logic for Setpoint Level configuration control.
    /// </summary>
    internal sealed partial class SetPointLevelConfigurationTierOneControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SetPointLevelConfigurationTierOneControl"/> class.
        /// </summary>
        public SetPointLevelConfigurationTierOneControl(SetPointLevelConfigurationControlViewModel viewModel)
        {
            // DataContext is set after InitializeComponent, so bindings in the markup resolve
            // against the shared view model.
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}

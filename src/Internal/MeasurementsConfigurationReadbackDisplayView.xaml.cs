/*
 * Code-behind for a XAML user control that loads its markup and uses the given measurements
 * configuration view model as its data context.
 */
using System.Windows.Controls;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Interaction logic for MeasurementsConfigurationReadbackDisplayView.xaml
    /// </summary>
    internal partial class MeasurementsConfigurationReadbackDisplayView : UserControl
    {
        internal MeasurementsConfigurationReadbackDisplayView(MeasurementsConfigurationViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}

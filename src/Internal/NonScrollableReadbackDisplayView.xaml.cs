using System.Windows.Controls;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Interaction logic for NonScrollableReadbackDisplayView.xaml
    ///
    /// NonScrollableReadbackDisplayView uses the same view model as MeasurementsConfigurationReadbackDisplayView
    /// but is used for displaying in the non-scrollable middle pane area.
    /// </summary>
    internal partial class NonScrollableReadbackDisplayView : UserControl
    {
        /// <summary>
        /// Shares its view model with MeasurementsConfigurationReadbackDisplayView, so both
        /// displays show the same readback state.
        /// </summary>
        internal NonScrollableReadbackDisplayView(MeasurementsConfigurationViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}

using System.Windows;
using System.Windows.Controls;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Interaction logic for MeasurementsConfigurationView.xaml
    /// </summary>
    internal partial class MeasurementsConfigurationView : UserControl
    {
        /// <summary>
        /// Default margin for controls within this view
        /// </summary>
        public static Thickness DefaultControlMargin = new Thickness(0, 5, 0, 5);

        /// <summary>
        /// Binds the view to the given view model; the same view model can also drive the readback
        /// display views.
        /// </summary>
        public MeasurementsConfigurationView(MeasurementsConfigurationViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}

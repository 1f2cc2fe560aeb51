/*
 * Hosts the acquisition control markup and binds it to the given view model, which supplies every
 * binding through the DataContext.
 */
using System.Windows.Controls;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Interaction logic for AcquisitionControlView.xaml.
    /// </summary>
    internal partial class AcquisitionControlView : UserControl
    {
        #region Constructors

        public AcquisitionControlView(AcquisitionControlViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
        #endregion
    }
}

/*
 * Hosts the capture time settings view and binds it to the view model passed in.
 */
using System.Windows.Controls;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Interaction logic for CaptureTimeView
    /// </summary>
    internal partial class CaptureTimeView : UserControl
    {
        public CaptureTimeView(CaptureTimeViewModel captureTimeViewModel)
        {
            // Set before InitializeComponent, so bindings built from the markup already see the
            // view model.
            DataContext = captureTimeViewModel;
            InitializeComponent();
        }
    }
}

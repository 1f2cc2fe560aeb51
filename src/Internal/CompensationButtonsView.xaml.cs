/*
 * Code-behind for a user control that uses the given view model as its data context, set before
 * the XAML is loaded.
 */
using System.Windows.Controls;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    partial class CompensationButtonsView : UserControl
    {
        internal CompensationButtonsView(LcrCompensationButtonsViewModel viewModel)
        {
            DataContext = viewModel;
            this.InitializeComponent();
        }
    }
}

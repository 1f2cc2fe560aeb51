/*
 * Code-behind for the sweep panel. It binds the view to the given SweepViewModel and forwards each
 * new plot legend height to the legend view model, which rearranges its grids.
 */
using System.Windows;
using System.Windows.Controls;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Control for the Sweep panel.
    /// </summary>
    internal partial class SweepView : UserControl
    {
        private readonly SweepViewModel _sweepViewModel;

        public SweepView(SweepViewModel sweepViewModel)
        {
            InitializeComponent();
            DataContext = sweepViewModel;
            _sweepViewModel = sweepViewModel;
        }

        private void PlotLegend_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            _sweepViewModel.SweepPlotLegendViewModel.RearrangeItemsForNewPlotLegendSize(e.NewSize.Height);
        }
    }
}

/*
 * Hosts the charting panel with a ChartingViewModel as its data context, and logs a snapshot of
 * the charting measurements when the plot visibility popup closes.
 */
using System;
using System.Windows.Controls;
using NationalInstruments.InstrumentFramework.Vps.Internal;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Interaction logic for ChartingView.xaml
    /// </summary>
    internal partial class ChartingView : UserControl
    {
        private readonly ChartingViewModel _chartingViewModel;

        public ChartingView(ChartingViewModel chartingViewModel)
        {
            InitializeComponent();
            _chartingViewModel = chartingViewModel;
            DataContext = chartingViewModel;
        }

        private void OnPlotVisibilityToolPopupClosed(object sender, EventArgs e)
        {
            // Records the popup-close source so the log can tell this snapshot apart from the one
            // taken at finalization.
            _chartingViewModel.LogChartingMeasurements(VpsCeipLogger.MeasurementsSnapshotSource.PlotSettingsClosed);
        }
    }
}

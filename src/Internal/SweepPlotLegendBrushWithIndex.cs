/*
 * Pairs a plot brush with the step number shown beside it in a sweep plot legend row; both are set
 * only in the constructor.
 */
using System.Windows.Media;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal sealed class SweepPlotLegendBrushWithIndex : BaseViewModel
    {
        internal SweepPlotLegendBrushWithIndex(SolidColorBrush plotColor, int plotIndex)
        {
            PlotColor = plotColor;
            PlotIndex = plotIndex;
        }

        public SolidColorBrush PlotColor { get; private set; }

        public int PlotIndex { get; private set; }
    }
}

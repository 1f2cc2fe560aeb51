/*
 * Code-behind for a WPF control that shows voltage and amperage graphs and passes their mouse pan,
 * zoom and cursor interactions to one shared view model. The constructor sets the view model as
 * DataContext, builds each graph's two pannable time cursors and gives each reset button a
 * command. Routed mouse events go to GraphPanZoomInteractionsUtility with view model callbacks.
 * Entering or leaving a plot area swaps the graph's context menu service between a graph-specific
 * one and an instrument-level one.
 */
#nullable disable
namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    using System.Collections.Generic;
    using System.Windows.Controls;
    using System.Windows.Input;
    using NationalInstruments.Core;
    using NationalInstruments.InstrumentFramework.Controls;
    using NationalInstruments.InstrumentFramework.Controls.Menu;
    using ContextMenuService = NationalInstruments.InstrumentFramework.ContextMenuService;

    /// <summary>
    /// A view for showing a graph with instrument data.
    /// </summary>
    internal partial class WaveformAcquisitionView : UserControl
    {
        /// <summary>
        /// Every event handler reads from or calls into this view model, and it is also the
        /// control's DataContext.
        /// </summary>
        private readonly WaveformAcquisitionViewModel _waveformAcquisitionViewModel;
        /// <summary>
        /// Built once in the constructor and put back on a graph whenever the pointer leaves that
        /// graph's plot area.
        /// </summary>
        private readonly ContextMenuService _instrumentContextMenuService;

        public WaveformAcquisitionView(IContextMenuProvider contextMenuProvider, WaveformAcquisitionViewModel waveformAcquisitionViewModel)
        {
            _waveformAcquisitionViewModel = waveformAcquisitionViewModel;
            // DataContext is set before InitializeComponent, so the bindings created from the XAML
            // can find the view model immediately.
            DataContext = waveformAcquisitionViewModel;

            InitializeComponent();

            // This has to come after InitializeComponent, because that call assigns the graph and
            // cursor renderer fields used here.
            VoltageGraph.PannableItems = GetVoltageGraphPannableItems();
            AmperageGraph.PannableItems = GetAmperageGraphPannableItems();

            // Each reset button is tied to its own graph and Y axis, and the command parameter is
            // ignored.
            VoltageResetButton.Command = new RelayCommand(o => ResetZoom(VoltageGraph, VoltageGraphYAxis));
            AmperageResetButton.Command = new RelayCommand(o => ResetZoom(AmperageGraph, AmperageGraphYAxis));

            // The context menu is kept at instrument level.
            _instrumentContextMenuService = new ContextMenuService(contextMenuRoutedEventArgs => contextMenuProvider.GetContextMenuItems());
        }

        /// <summary>
        /// Describes one time cursor as a horizontally oriented Cursor item. The identifier tells
        /// cursor one (1) from cursor two (2) within a graph, and links the renderer to the view
        /// model handle that it moves.
        /// </summary>
        private static PannableItemImmutableInformation GetTimeCursorRendererImmutableInformation(int identifier, IGraphPositionRendererInformation viewInformation, GraphPositionViewModel graphPositionViewModel)
        {
            return new PannableItemImmutableInformation(PannableItemType.Cursor, identifier, Orientation.Horizontal, viewInformation, null, graphPositionViewModel);
        }

        /// <summary>
        /// Zoom event for wave form acquisition view.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnMouseWheelZoom(object sender, System.Windows.RoutedEventArgs e)
        {
            // The utility reads the wheel event and hands the outcome to the view model's Zoom
            // callback.
            GraphPanZoomInteractionsUtility.ProcessZoomRoutedEventArgs(e, _waveformAcquisitionViewModel.Zoom);
        }

        private void VoltageGraph_OnMouseDownPan(object sender, System.Windows.RoutedEventArgs e)
        {
            // Horizontal panning goes through PanHorizontal, which the current-graph handler also
            // uses. Vertical panning and item panning use the voltage-specific callbacks.
            GraphPanZoomInteractionsUtility.ProcessPanRoutedEventArgs(e, _waveformAcquisitionViewModel.PanHorizontal, _waveformAcquisitionViewModel.VoltageAxisPanVertical, _waveformAcquisitionViewModel.PanVoltageGraphItem);
        }

        private void CurrentGraph_OnMouseDownPan(object sender, System.Windows.RoutedEventArgs e)
        {
            // Uses the same PanHorizontal callback as the voltage handler, paired with the
            // current-axis vertical callback and the amperage item callback.
            GraphPanZoomInteractionsUtility.ProcessPanRoutedEventArgs(e, _waveformAcquisitionViewModel.PanHorizontal, _waveformAcquisitionViewModel.CurrentAxisPanVertical, _waveformAcquisitionViewModel.PanAmperageGraphItem);
        }

        private void OnMouseDoubleClickZoom(object sender, System.Windows.RoutedEventArgs e)
        {
            // A double click is turned into a zoom through the same Zoom callback that the wheel
            // handler uses.
            GraphPanZoomInteractionsUtility.ProcessMouseClickRoutedEventArgsForZoom(e, _waveformAcquisitionViewModel.Zoom);
        }

        private void VoltageGraph_OnPanningComplete(object sender, System.Windows.RoutedEventArgs e)
        {
            // Lets the view model close out a pan on the voltage graph once the control reports
            // that panning is complete.
            _waveformAcquisitionViewModel.EndVoltageGraphPan();
        }

        private void CurrentGraph_OnPanningComplete(object sender, System.Windows.RoutedEventArgs e)
        {
            _waveformAcquisitionViewModel.EndAmperageGraphPan();
        }

        /// <summary>
        /// The two entries pair the voltage cursor renderers with the horizontal handles of
        /// CursorOne and CursorTwo, using identifiers 1 and 2.
        /// </summary>
        private IList<PannableItemImmutableInformation> GetVoltageGraphPannableItems()
        {
            return new List<PannableItemImmutableInformation>
            {
                GetTimeCursorRendererImmutableInformation(1, VoltageGraphCursorOneTimeCursorRenderer, _waveformAcquisitionViewModel.VoltageCursorCollectionViewModel.CursorOne.HorizontalHandle),
                GetTimeCursorRendererImmutableInformation(2, VoltageGraphCursorTwoTimeCursorRenderer, _waveformAcquisitionViewModel.VoltageCursorCollectionViewModel.CursorTwo.HorizontalHandle),
            };
        }

        private IList<PannableItemImmutableInformation> GetAmperageGraphPannableItems()
        {
            return new List<PannableItemImmutableInformation>
            {
                GetTimeCursorRendererImmutableInformation(1, AmperageGraphCursorOneTimeCursorRenderer, _waveformAcquisitionViewModel.AmperageCursorCollectionViewModel.CursorOne.HorizontalHandle),
                GetTimeCursorRendererImmutableInformation(2, AmperageGraphCursorTwoTimeCursorRenderer, _waveformAcquisitionViewModel.AmperageCursorCollectionViewModel.CursorTwo.HorizontalHandle),
            };
        }

        /// <summary>
        /// The time axis is reset through the view model first, and then only the given graph's Y
        /// axis is fitted using the waveform range adjuster.
        /// </summary>
        private void ResetZoom(PanZoomGraph graph, NationalInstruments.Controls.AxisDouble yAxis)
        {
            _waveformAcquisitionViewModel.ResetTimeAxis();
            graph.ZoomToFit(yAxis, Constants.WaveformModeRangeAdjuster);
        }

        private void VoltageGraph_PlotAreaMouseLeave(object sender, MouseEventArgs e)
        {
            // Outside the plot area, right-clicks show the instrument-level menu. The enter
            // handler below swaps in the graph's own menu service.
            VoltageGraph.SetValue(NationalInstruments.InstrumentFramework.Controls.Menu.ContextMenuServiceExtensions.ContextMenuServiceProperty, _instrumentContextMenuService);
        }

        private void VoltageGraph_PlotAreaMouseEnter(object sender, MouseEventArgs e)
        {
            // Inside the plot area, the voltage graph uses the context menu service supplied by
            // the view model.
            VoltageGraph.SetValue(NationalInstruments.InstrumentFramework.Controls.Menu.ContextMenuServiceExtensions.ContextMenuServiceProperty, _waveformAcquisitionViewModel.VoltageGraphContextMenuService);
        }

        private void AmperageGraph_PlotAreaMouseLeave(object sender, MouseEventArgs e)
        {
            // Restores the instrument-level menu on the amperage graph, the same way as for the
            // voltage graph.
            AmperageGraph.SetValue(NationalInstruments.InstrumentFramework.Controls.Menu.ContextMenuServiceExtensions.ContextMenuServiceProperty, _instrumentContextMenuService);
        }

        private void AmperageGraph_PlotAreaMouseEnter(object sender, MouseEventArgs e)
        {
            AmperageGraph.SetValue(NationalInstruments.InstrumentFramework.Controls.Menu.ContextMenuServiceExtensions.ContextMenuServiceProperty, _waveformAcquisitionViewModel.AmperageGraphContextMenuService);
        }
    }
}

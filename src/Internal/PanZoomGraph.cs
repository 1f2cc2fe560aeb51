using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using NationalInstruments.Controls;
using NationalInstruments.InstrumentFramework.Controls;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// A graph that turns mouse input on its plot area into pan and zoom requests. It changes no
    /// axis itself: it raises routed events that the owning view hands to its view model, so two
    /// graphs can share one time axis.
    /// </summary>
    internal sealed class PanZoomGraph : Graph
    {
        /// <summary>
        /// Identifies the <see cref="MouseDoubleClickPanZoom"/> routed event.
        /// </summary>
        public static readonly RoutedEvent MouseDoubleClickPanZoomEvent = EventManager.RegisterRoutedEvent(
            nameof(MouseDoubleClickPanZoom), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PanZoomGraph));

        /// <summary>
        /// Identifies the <see cref="MouseDownPan"/> routed event.
        /// </summary>
        public static readonly RoutedEvent MouseDownPanEvent = EventManager.RegisterRoutedEvent(
            nameof(MouseDownPan), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PanZoomGraph));

        /// <summary>
        /// Identifies the <see cref="MouseWheelZoom"/> routed event.
        /// </summary>
        public static readonly RoutedEvent MouseWheelZoomEvent = EventManager.RegisterRoutedEvent(
            nameof(MouseWheelZoom), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PanZoomGraph));

        /// <summary>
        /// Identifies the <see cref="PanningComplete"/> routed event.
        /// </summary>
        public static readonly RoutedEvent PanningCompleteEvent = EventManager.RegisterRoutedEvent(
            nameof(PanningComplete), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PanZoomGraph));

        /// <summary>
        /// Identifies the <see cref="PlotAreaMouseEnter"/> routed event.
        /// </summary>
        public static readonly RoutedEvent PlotAreaMouseEnterEvent = EventManager.RegisterRoutedEvent(
            nameof(PlotAreaMouseEnter), RoutingStrategy.Bubble, typeof(MouseEventHandler), typeof(PanZoomGraph));

        /// <summary>
        /// Identifies the <see cref="PlotAreaMouseLeave"/> routed event.
        /// </summary>
        public static readonly RoutedEvent PlotAreaMouseLeaveEvent = EventManager.RegisterRoutedEvent(
            nameof(PlotAreaMouseLeave), RoutingStrategy.Bubble, typeof(MouseEventHandler), typeof(PanZoomGraph));

        /// <summary>
        /// Mouse position at the last pan step; null while no pan is in progress.
        /// </summary>
        private Point? _lastPanPosition;

        /// <summary>
        /// The item under the mouse when the pan started, or null when the pan moves the axes.
        /// </summary>
        private PannableItemImmutableInformation _pannedItem;

        /// <summary>
        /// Raised on a double click: the left button zooms in and the right button zooms out,
        /// around the mouse position.
        /// </summary>
        public event RoutedEventHandler MouseDoubleClickPanZoom
        {
            add { AddHandler(MouseDoubleClickPanZoomEvent, value); }
            remove { RemoveHandler(MouseDoubleClickPanZoomEvent, value); }
        }

        /// <summary>
        /// Raised for each mouse move while the left button is held down on the graph. It carries
        /// the distance moved as a fraction of the graph size, and the pannable item being dragged
        /// if the drag started on one.
        /// </summary>
        public event RoutedEventHandler MouseDownPan
        {
            add { AddHandler(MouseDownPanEvent, value); }
            remove { RemoveHandler(MouseDownPanEvent, value); }
        }

        /// <summary>
        /// Raised on a mouse wheel turn: forward zooms in and backward zooms out, around the mouse
        /// position.
        /// </summary>
        public event RoutedEventHandler MouseWheelZoom
        {
            add { AddHandler(MouseWheelZoomEvent, value); }
            remove { RemoveHandler(MouseWheelZoomEvent, value); }
        }

        /// <summary>
        /// Raised when the left button is released after a pan.
        /// </summary>
        public event RoutedEventHandler PanningComplete
        {
            add { AddHandler(PanningCompleteEvent, value); }
            remove { RemoveHandler(PanningCompleteEvent, value); }
        }

        /// <summary>
        /// Raised when the mouse enters the plot area.
        /// </summary>
        public event MouseEventHandler PlotAreaMouseEnter
        {
            add { AddHandler(PlotAreaMouseEnterEvent, value); }
            remove { RemoveHandler(PlotAreaMouseEnterEvent, value); }
        }

        /// <summary>
        /// Raised when the mouse leaves the plot area.
        /// </summary>
        public event MouseEventHandler PlotAreaMouseLeave
        {
            add { AddHandler(PlotAreaMouseLeaveEvent, value); }
            remove { RemoveHandler(PlotAreaMouseLeaveEvent, value); }
        }

        /// <summary>
        /// Gets or sets the items (such as cursors) that a drag starting on them moves, instead of
        /// the axes.
        /// </summary>
        public IList<PannableItemImmutableInformation> PannableItems { get; set; } = new List<PannableItemImmutableInformation>();

        /// <summary>
        /// Fits the range of the given axis to the plotted data, using the given range adjuster.
        /// </summary>
        /// <param name="axis">The axis to fit.</param>
        /// <param name="rangeAdjuster">How the fitted range is chosen around the data.</param>
        public void ZoomToFit(AxisDouble axis, RangeAdjuster rangeAdjuster)
        {
            axis.Adjuster = rangeAdjuster;
        }

        /// <inheritdoc />
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            RaiseEvent(new MouseEventArgs(e.MouseDevice, e.Timestamp) { RoutedEvent = PlotAreaMouseEnterEvent });
        }

        /// <inheritdoc />
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            RaiseEvent(new MouseEventArgs(e.MouseDevice, e.Timestamp) { RoutedEvent = PlotAreaMouseLeaveEvent });
        }

        /// <inheritdoc />
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            var zoomDirection = e.Delta > 0 ? ZoomDirection.ZoomIn : ZoomDirection.ZoomOut;
            RaiseEvent(new GraphZoomRoutedEventArgs(MouseWheelZoomEvent, zoomDirection, GetFractionOfGraphWidth(e)));
            e.Handled = true;
        }

        /// <inheritdoc />
        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            var zoomDirection = e.ChangedButton == MouseButton.Right ? ZoomDirection.ZoomOut : ZoomDirection.ZoomIn;
            RaiseEvent(new GraphZoomRoutedEventArgs(MouseDoubleClickPanZoomEvent, zoomDirection, GetFractionOfGraphWidth(e)));
            e.Handled = true;
        }

        /// <inheritdoc />
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            // A drag that starts on a pannable item moves that item; anywhere else it moves the
            // axes.
            _pannedItem = PannableItems?.FirstOrDefault(item => item.ViewInformation is UIElement element && element.IsMouseOver);
            _lastPanPosition = e.GetPosition(this);
            CaptureMouse();
        }

        /// <inheritdoc />
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (_lastPanPosition == null || ActualWidth <= 0 || ActualHeight <= 0)
            {
                return;
            }

            var position = e.GetPosition(this);
            double horizontalFractionChanged = (position.X - _lastPanPosition.Value.X) / ActualWidth;
            double verticalFractionChanged = (position.Y - _lastPanPosition.Value.Y) / ActualHeight;
            _lastPanPosition = position;

            RaiseEvent(new GraphPanRoutedEventArgs(MouseDownPanEvent, horizontalFractionChanged, verticalFractionChanged, _pannedItem, GetFractionOfGraphWidth(e)));
        }

        /// <inheritdoc />
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (_lastPanPosition == null)
            {
                return;
            }

            _lastPanPosition = null;
            _pannedItem = null;
            ReleaseMouseCapture();
            RaiseEvent(new RoutedEventArgs(PanningCompleteEvent));
        }

        private double GetFractionOfGraphWidth(MouseEventArgs e)
        {
            return ActualWidth > 0 ? e.GetPosition(this).X / ActualWidth : 0.5;
        }
    }
}

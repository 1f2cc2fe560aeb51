// Stand-in for the host application's instrument-panels graph interactions: pan and zoom routed event arguments, the pan/zoom range arithmetic, time-to-position conversion and the division counts of a graph.
using System;
using System.Windows;
using NationalInstruments.Controls;

namespace NationalInstruments.InstrumentFramework.Controls
{
    public class GraphZoomRoutedEventArgs : RoutedEventArgs
    {
        public GraphZoomRoutedEventArgs(RoutedEvent routedEvent, ZoomDirection zoomDirection, double mousePositionInPercentageOfGraphWidth)
            : base(routedEvent)
        {
            ZoomDirection = zoomDirection;
            MousePositionInPercentageOfGraphWidth = mousePositionInPercentageOfGraphWidth;
        }

        public ZoomDirection ZoomDirection { get; }

        public double MousePositionInPercentageOfGraphWidth { get; }
    }

    public class GraphPanRoutedEventArgs : RoutedEventArgs
    {
        public GraphPanRoutedEventArgs(RoutedEvent routedEvent, double horizontalFractionChanged, double verticalFractionChanged, PannableItemImmutableInformation pannableItem, double fractionOfGraph)
            : base(routedEvent)
        {
            HorizontalFractionChanged = horizontalFractionChanged;
            VerticalFractionChanged = verticalFractionChanged;
            PannableItem = pannableItem;
            FractionOfGraph = fractionOfGraph;
        }

        public double HorizontalFractionChanged { get; }

        public double VerticalFractionChanged { get; }

        public PannableItemImmutableInformation PannableItem { get; }

        public double FractionOfGraph { get; }
    }

    public static class GraphPanZoomInteractionsUtility
    {
        public const double ZoomFactor = 2.0;

        public static void ProcessZoomRoutedEventArgs(RoutedEventArgs e, Action<ZoomDirection, double> zoom)
        {
            if (e is GraphZoomRoutedEventArgs zoomEventArgs)
            {
                zoom(zoomEventArgs.ZoomDirection, zoomEventArgs.MousePositionInPercentageOfGraphWidth);
                e.Handled = true;
            }
        }

        public static void ProcessMouseClickRoutedEventArgsForZoom(RoutedEventArgs e, Action<ZoomDirection, double> zoom)
        {
            ProcessZoomRoutedEventArgs(e, zoom);
        }

        public static void ProcessPanRoutedEventArgs(RoutedEventArgs e, Action<double> panHorizontal, Action<double> panVertical, Action<PannableItemImmutableInformation, double> panItem)
        {
            if (!(e is GraphPanRoutedEventArgs panEventArgs))
            {
                return;
            }

            if (panEventArgs.PannableItem != null)
            {
                panItem(panEventArgs.PannableItem, panEventArgs.FractionOfGraph);
            }
            else
            {
                panHorizontal(panEventArgs.HorizontalFractionChanged);
                panVertical(panEventArgs.VerticalFractionChanged);
            }

            e.Handled = true;
        }

        public static Range<double> GetZoomedRange(ZoomDirection zoomDirection, double mousePositionInPercentageOfGraphWidth, Range<double> range)
        {
            double span = range.GetSpan();
            double newSpan = zoomDirection == ZoomDirection.ZoomIn ? span / ZoomFactor : span * ZoomFactor;
            double anchor = range.GetRangeValueAtFraction(mousePositionInPercentageOfGraphWidth);
            double minimum = anchor - (mousePositionInPercentageOfGraphWidth * newSpan);
            return new Range<double>(minimum, minimum + newSpan);
        }

        public static Range<double> GetHorizontallyPannedRange(double fractionChanged, Range<double> range, double minimumLimit, double maximumLimit)
        {
            double span = range.GetSpan();
            double minimum = range.GetMin() - (fractionChanged * span);
            if (minimum < minimumLimit)
            {
                minimum = minimumLimit;
            }

            if (minimum + span > maximumLimit)
            {
                minimum = Math.Max(minimumLimit, maximumLimit - span);
            }

            return new Range<double>(minimum, minimum + span);
        }

        public static Range<double> GetVerticallyPannedRange(double fractionChanged, Range<double> range, double absoluteLimit)
        {
            double span = range.GetSpan();
            double minimum = range.GetMin() + (fractionChanged * span);
            double maximum = minimum + span;
            if (maximum > absoluteLimit || minimum < -absoluteLimit)
            {
                return range;
            }

            return new Range<double>(minimum, maximum);
        }

        public static void PanItem(GraphPositionViewModel graphPositionViewModel, bool doNotRaiseCompletedCommand, double targetPosition)
        {
            graphPositionViewModel.Position = targetPosition;
            if (!doNotRaiseCompletedCommand && graphPositionViewModel.PositionChangeCompletedCommand?.CanExecute(null) == true)
            {
                graphPositionViewModel.PositionChangeCompletedCommand.Execute(null);
            }
        }
    }

    public static class TimePositionConversionUtility
    {
        public static double ConvertTimeToPosition(TimeOrigin timeOrigin, double time, double secondsPerDivision, double captureTime)
        {
            double originTime;
            switch (timeOrigin)
            {
                case TimeOrigin.End:
                    originTime = captureTime;
                    break;
                case TimeOrigin.Centered:
                    originTime = captureTime / 2.0;
                    break;
                default:
                    originTime = 0.0;
                    break;
            }

            return secondsPerDivision == 0 ? 0.0 : (time - originTime) / secondsPerDivision;
        }
    }

    public interface IDivisionInformation
    {
    }

    public sealed class GraphDivisions : IDivisionInformation
    {
        public GraphDivisions(int horizontalDivisions, int verticalDivisions)
        {
            HorizontalDivisions = horizontalDivisions;
            VerticalDivisions = verticalDivisions;
        }

        public int HorizontalDivisions { get; }

        public int VerticalDivisions { get; }
    }
}

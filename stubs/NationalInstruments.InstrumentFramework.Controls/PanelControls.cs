// Stand-in for the host application's instrument-panels controls: the display container, the graph cursor renderer and handle, and the pan/zoom information of a graph item.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NationalInstruments.InstrumentFramework.Controls
{
    public class DisplayContainer : ContentControl
    {
    }

    public interface IGraphPositionRendererInformation
    {
    }

    public class GraphPositionRenderer : FrameworkElement, IGraphPositionRendererInformation
    {
    }

    public class GraphPositionViewModel : BaseViewModel
    {
        private double _position;

        public double Position
        {
            get
            {
                return _position;
            }

            set
            {
                SetBoundProperty(ref _position, value);
            }
        }

        public ICommand PositionChangeCompletedCommand { get; set; }
    }

    public enum PannableItemType
    {
        Cursor
    }

    public sealed class PannableItemImmutableInformation
    {
        public PannableItemImmutableInformation(PannableItemType itemType, int identifier, Orientation orientation, IGraphPositionRendererInformation viewInformation, object tag, GraphPositionViewModel graphPositionViewModel)
        {
            ItemType = itemType;
            Identifier = identifier;
            Orientation = orientation;
            ViewInformation = viewInformation;
            Tag = tag;
            GraphPositionViewModel = graphPositionViewModel;
        }

        public PannableItemType ItemType { get; }

        public int Identifier { get; }

        public Orientation Orientation { get; }

        public IGraphPositionRendererInformation ViewInformation { get; }

        public object Tag { get; }

        public GraphPositionViewModel GraphPositionViewModel { get; }
    }

    public enum TimeFormat
    {
        Relative,
        DateAndTime
    }
}

namespace NationalInstruments.InstrumentFramework.Controls.Handles
{
    public class Handle : Control
    {
    }
}

// Stand-in for the host application's UI framework: plot view models, plot renderers, the kinds of plot and the items of a plot visibility list.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using NationalInstruments.InstrumentFramework.Converters;

namespace NationalInstruments.InstrumentFramework.Converters
{
    public enum PlotType
    {
        XYPlot,
        SAS,
        WaveformPreview
    }
}

namespace NationalInstruments.InstrumentFramework.Controls
{
    public sealed class PlotRenderer
    {
        public PlotRenderer(Color color, double thickness, PlotType plotType)
        {
            Color = color;
            Thickness = thickness;
            PlotType = plotType;
        }

        public Color Color { get; }

        public double Thickness { get; }

        public PlotType PlotType { get; }
    }

    public static class PlotRendererUtilities
    {
        public static PlotRenderer CreatePlotRenderer(string plotColor, double plotThickness, PlotType plotType)
        {
            var color = string.IsNullOrEmpty(plotColor) ? Colors.Black : (Color)ColorConverter.ConvertFromString(plotColor);
            return new PlotRenderer(color, plotThickness, plotType);
        }
    }

    public static class PlotColors
    {
        public static IList<Color> PlotColorList { get; } = new List<Color>
        {
            Colors.RoyalBlue,
            Colors.OrangeRed,
            Colors.ForestGreen,
            Colors.DarkOrchid,
            Colors.Goldenrod,
            Colors.Teal,
            Colors.Crimson,
            Colors.SaddleBrown
        };
    }

    public static class FreezableUtility
    {
        public static SolidColorBrush CreateFrozenSolidColorBrush(Color color)
        {
            var brush = new SolidColorBrush(color);
            brush.Freeze();
            return brush;
        }
    }

    public interface IPlotViewModel
    {
        Visibility Visibility { get; set; }

        string Label { get; }
    }

    public class PlotViewModel : BaseViewModel, IPlotViewModel
    {
        private Visibility _visibility;

        public PlotViewModel(PlotRenderer renderer, Visibility visibility, string label, object tag)
        {
            Renderer = renderer;
            _visibility = visibility;
            Label = label;
            Tag = tag;
        }

        public PlotRenderer Renderer { get; }

        public string Label { get; }

        public object Tag { get; }

        public Visibility Visibility
        {
            get
            {
                return _visibility;
            }

            set
            {
                SetBoundProperty(ref _visibility, value);
            }
        }
    }
}

namespace NationalInstruments.InstrumentFramework
{
    public interface IPlotVisibilityItemViewModel
    {
        string PlotVisibilityGroupLabel { get; }

        bool EnabledInPlotVisibilityList { get; set; }
    }
}

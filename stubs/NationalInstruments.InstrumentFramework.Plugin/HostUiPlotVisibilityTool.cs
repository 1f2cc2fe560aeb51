// Stand-in for the host application's UI framework: the plot visibility tool of a chart tool bar; its popup lists the plots, and OnPopupClosed is raised when the popup closes.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace NationalInstruments.InstrumentFramework
{
    public class PlotVisibilityTool : Control
    {
        public PlotVisibilityTool()
        {
            Popup = new Popup();
            Popup.Closed += (sender, e) => OnPopupClosed?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler OnPopupClosed;

        public Popup Popup { get; }

        public static Visibility VisibilityForBooleanValue(bool visible)
        {
            return visible ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}

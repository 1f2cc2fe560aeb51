// Stand-in for the host application's shell controls: the shell's toggle and tool-bar buttons and the help id attached to a control.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace NationalInstruments.Controls.Shell
{
    public class ShellToggleButton : ToggleButton
    {
    }

    public static class HelpSourceExtensions
    {
        public static readonly DependencyProperty HelpSourceIdProperty =
            DependencyProperty.RegisterAttached("HelpSourceId", typeof(string), typeof(HelpSourceExtensions));

        public static void SetHelpSourceId(this FrameworkElement element, string helpSourceId)
        {
            element.SetValue(HelpSourceIdProperty, helpSourceId);
        }
    }
}

namespace NationalInstruments.Shell
{
    public class ShellToolBarButton : Button
    {
    }
}

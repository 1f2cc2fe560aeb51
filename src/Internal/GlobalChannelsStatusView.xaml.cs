/*
 * Code-behind that only loads the view content defined in XAML.
 */
namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal partial class GlobalChannelsStatusView
    {
        public GlobalChannelsStatusView()
        {
            InitializeComponent();
        }
    }
}

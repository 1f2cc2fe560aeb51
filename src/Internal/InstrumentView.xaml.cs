using System.Windows.Controls;
using NationalInstruments.InstrumentFramework.Plugins;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// The main workspace view of the VPS plugin.
    /// </summary>
    internal partial class InstrumentView : UserControl, IInstrumentView
    {
        /// <summary>
        /// Initializes a new instance of <see cref="InstrumentView"/>.
        /// </summary>
        /// <param name="instrumentViewModel">The main workspace view model for the VPS.</param>
        public InstrumentView(IInstrumentViewModel instrumentViewModel)
        {
            // The view model is stored before InitializeComponent so it is available while the
            // XAML loads; the DataContext is set afterwards so the ActiveSmuModeView binding
            // resolves against it.
            InstrumentViewModel = instrumentViewModel;
            InitializeComponent();
            DataContext = instrumentViewModel;
        }

        /// <summary>
        /// Gets the main workspace view model for the VPS.
        /// </summary>
        public IInstrumentViewModel InstrumentViewModel { get; private set; }
    }
}

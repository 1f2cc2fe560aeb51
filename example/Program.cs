// The start: does the host application's part, and no more. It lists the simulated SMU with the host's
// device manager, creates the instrument through the plug-in's factory, creates its view model and shows
// its view in a window, as the host would.
using System;
using System.Windows;
using NationalInstruments.Composition;
using NationalInstruments.InstrumentFramework;
using NationalInstruments.InstrumentFramework.Vps;
using SimulatedSmu;

namespace VpsExample
{
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            // The host runs its application first and creates instruments and their panels on the UI thread.
            var application = new Application();
            application.Startup += (sender, e) =>
            {
                var deviceManager = new DeviceManager(new[] { new SimulatedSmuDevice("SMU1", 4) });
                var parameters = new InstrumentConstructorParameters(
                    InstrumentFactory.UnlocalizedInstrumentName,
                    deviceManager,
                    new SimulatedSmuDriverFactory(),
                    new InstrumentNotificationCollection());

                IInstrument instrument = new InstrumentFactory().CreateInstrument(parameters);
                var instrumentViewModel = (BaseInstrumentPanelsInstrumentViewModel)instrument.CreateInstrumentViewModel(new CompositionHost());
                instrumentViewModel.Initialize();
                var window = new Window
                {
                    Title = InstrumentFactory.UnlocalizedInstrumentName,
                    Width = 1280,
                    Height = 800,
                    Content = instrumentViewModel.CreateVisualizationView(),
                };
                window.Show();
            };
            application.Run();
        }
    }
}

// The start: does the host application's part, and no more. It lists the simulated SMU with the host's
// device manager, creates the instrument through the plug-in's factory, creates its view model and shows
// its view in a window, beside the header section and the settings panels' custom visuals, as the host would.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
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
                var panels = new StackPanel();
                panels.Children.Add(instrumentViewModel.CreateHeaderPanelCustomSection());
                AddCustomVisuals(panels, instrumentViewModel.CreateNonScrollableSettingsPanelViewModelAttributes());
                AddCustomVisuals(panels, instrumentViewModel.CreateSettingsPanelViewModelAttributes());
                var content = new DockPanel();
                var panelsScrollViewer = new ScrollViewer { Content = panels };
                DockPanel.SetDock(panelsScrollViewer, Dock.Left);
                content.Children.Add(panelsScrollViewer);
                content.Children.Add((UIElement)instrumentViewModel.CreateVisualizationView());
                var window = new Window
                {
                    Title = InstrumentFactory.UnlocalizedInstrumentName,
                    Width = 1280,
                    Height = 800,
                    Content = content,
                };
                window.Show();
            };
            application.Run();
        }

        /// <summary>
        /// Stacks the visuals of the custom view-model attributes, in the containers too; the host renders the
        /// other attribute kinds itself, this start does not.
        /// </summary>
        private static void AddCustomVisuals(Panel panel, IEnumerable<IViewModelAttribute> attributes)
        {
            foreach (var attribute in attributes)
            {
                if (attribute is CustomViewModelAttribute customViewModelAttribute)
                {
                    panel.Children.Add(customViewModelAttribute.VisualFactory.Create().Element);
                }
                else if (attribute is ViewModelAttributeContainer container)
                {
                    AddCustomVisuals(panel, container.Items);
                }
            }
        }
    }
}

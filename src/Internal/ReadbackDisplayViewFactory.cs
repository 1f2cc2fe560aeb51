/*
 * Builds the readback display view for a channel, choosing its background and extras from where it
 * is hosted and from the channel's function. Tier-one hosting picks a source-and-sample or sweep
 * variant by ChannelFunction; otherwise the tier-two variant is built. ViewModel, ChannelFunction
 * and IsHostedInTierOne must be set before the visual is created, since CreateVisual reads them at
 * that point.
 */
using System.Windows;
using System.Windows.Media;
using NationalInstruments.Core;
using NationalInstruments.InstrumentFramework.Controls;
using NationalInstruments.InstrumentFramework.Controls.Menu;
using NationalInstruments.InstrumentFramework.Vps.Resources;
using NationalInstruments.Shell;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal sealed class ReadbackDisplayViewFactory : VisualFactory
    {
        /// <summary>
        /// The brushes are looked up once, when the type is initialized, from the shared panel
        /// resources and are reused by every view this factory builds.
        /// </summary>
        private static readonly SolidColorBrush _tierTwoReadbackDisplayBackgroundBrush = (SolidColorBrush)InstrumentPanelsResources.Instance["TierTwoContentBackgroundBrush"];
        private static readonly SolidColorBrush _sourceAndSampleReadbackDisplayBackgroundBrush = (SolidColorBrush)InstrumentPanelsResources.Instance["SettingsPanelDefaultRowBackgroundBrush"];
        private static readonly SolidColorBrush _sweepReadbackDisplayBackgroundBrush = (SolidColorBrush)InstrumentPanelsResources.Instance["SettingsPanelDefaultRowBackgroundBrush"];

        public ReadbackDisplayViewModel ViewModel { get; set; }
        public ChannelFunction ChannelFunction { get; set; }
        public bool IsHostedInTierOne { get; set; }

        protected override PlatformVisual CreateVisual()
        {
            return new PlatformVisual(CreateReadbackDisplayView());
        }

        private ReadbackDisplayView CreateReadbackDisplayView()
        {
            if (IsHostedInTierOne)
            {
                // In tier one, any function other than source-and-sample or sweep throws
                // NotSupportedException; the tier-two path never checks ChannelFunction.
                switch (ChannelFunction)
                {
                    case ChannelFunction.SourceAndSample:
                        return CreateReadbackDisplayViewForSourceAndSample();
                    case ChannelFunction.Sweep:
                        return CreateReadbackDisplayViewForSweep();
                    default:
                        throw new System.NotSupportedException();
                }
            }

            return CreateReadbackDisplayViewForTierTwo();
        }

        private ReadbackDisplayView CreateReadbackDisplayViewForSourceAndSample()
        {
            var readbackDisplay = new ReadbackDisplayView(ViewModel, isHostedInTierOne: true)
            {
                Background = _sourceAndSampleReadbackDisplayBackgroundBrush
            };

            // The lambda asks the view model for menu items when a context menu is requested, so
            // the menu reflects the instrument's current items. Only the source-and-sample view
            // gets this menu.
            var contextMenuService = new ContextMenuService(createContextMenuRoutedEventArgs =>
                ViewModel.GetContextMenuForReadbackView());
            readbackDisplay.SetContextMenuService(contextMenuService);

            return readbackDisplay;
        }

        private ReadbackDisplayView CreateReadbackDisplayViewForSweep() =>
            new ReadbackDisplayView(ViewModel, isHostedInTierOne: true)
            {
                Background = _sweepReadbackDisplayBackgroundBrush
            };

        private ReadbackDisplayView CreateReadbackDisplayViewForTierTwo() =>
            new ReadbackDisplayView(ViewModel, isHostedInTierOne: false)
            {
                Background = _tierTwoReadbackDisplayBackgroundBrush
            };
    }
}

// Stand-in for the host application's instrument-panels resources: the shared resource dictionary of the panels UI, with plain values under the keys the plug-in reads.
using System.Windows;
using System.Windows.Media;

namespace NationalInstruments.InstrumentFramework.Controls
{
    public sealed class InstrumentPanelsResources : ResourceDictionary
    {
        private static InstrumentPanelsResources _instance;

        private InstrumentPanelsResources()
        {
            this[nameof(InstrumentPanelsResourcesKeys.ControlHeight)] = 24.0;
            this[nameof(InstrumentPanelsResourcesKeys.DisplaySectionHeaderHeight)] = 28.0;
            this[nameof(InstrumentPanelsResourcesKeys.LeftmostCellStyle)] = new Style();
            this[nameof(InstrumentPanelsResourcesKeys.MiddleCellStyle)] = new Style();
            this[nameof(InstrumentPanelsResourcesKeys.RightmostCellStyle)] = new Style();
            this[nameof(InstrumentPanelsResourcesKeys.NarrowMarginOrPadding)] = 4.0;
            this[nameof(InstrumentPanelsResourcesKeys.ProcessDialogDefaultBackgroundBrush)] = new SolidColorBrush(Colors.White);
            this[nameof(InstrumentPanelsResourcesKeys.ProcessDialogSuccessBackgroundBrush)] = new SolidColorBrush(Colors.LightGreen);
            this[nameof(InstrumentPanelsResourcesKeys.ProcessDialogErrorBackgroundBrush)] = new SolidColorBrush(Colors.LightPink);
            this[nameof(InstrumentPanelsResourcesKeys.ProcessDialogInProgressImageSize)] = 32.0;
            this[nameof(InstrumentPanelsResourcesKeys.SettingsPanelDefaultRowBackgroundBrush)] = new SolidColorBrush(Colors.WhiteSmoke);
            this[nameof(InstrumentPanelsResourcesKeys.TierTwoContentBackgroundBrush)] = new SolidColorBrush(Colors.White);
            this[nameof(InstrumentPanelsResourcesKeys.TierTwoControlWidth)] = 160.0;
            this[nameof(InstrumentPanelsResourcesKeys.TierTwoPopupControlWidth)] = 120.0;
            this[nameof(InstrumentPanelsResourcesKeys.TierTwoGroupLabelStyle)] = new Style();
            this[nameof(InstrumentPanelsResourcesKeys.TierTwoRowMaxHeight)] = 24.0;
        }

        public static InstrumentPanelsResources Instance => _instance ?? (_instance = new InstrumentPanelsResources());
    }

    public enum InstrumentPanelsResourcesKeys
    {
        ControlHeight,
        DisplaySectionHeaderHeight,
        LeftmostCellStyle,
        MiddleCellStyle,
        RightmostCellStyle,
        NarrowMarginOrPadding,
        ProcessDialogDefaultBackgroundBrush,
        ProcessDialogSuccessBackgroundBrush,
        ProcessDialogErrorBackgroundBrush,
        ProcessDialogInProgressImageSize,
        SettingsPanelDefaultRowBackgroundBrush,
        TierTwoContentBackgroundBrush,
        TierTwoControlWidth,
        TierTwoPopupControlWidth,
        TierTwoGroupLabelStyle,
        TierTwoRowMaxHeight
    }
}

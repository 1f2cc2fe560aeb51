using System.Collections.Generic;
using System.Windows;
using NationalInstruments.InstrumentFramework.Controls;
using NationalInstruments.InstrumentFramework.Vps.Resources;
using NationalInstruments.SourceModel;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Stores the row layout information of rows in the VPS custom Settings panel.
    /// </summary>
    internal static class SettingsPanelCustomRowLayoutInformation
    {
        #region Fields

        /// <summary>
        /// All styles are looked up once, when the type is first used; a missing resource key fails
        /// at that point rather than at the property read.
        /// </summary>
        private static readonly Style _channelHeaderItemsControlStyle =
            (Style)VpsResources.Instance[nameof(VpsResourcesKeys.ChannelHeaderItemsControl)];

        private static readonly Style _compactViewChannelHeaderItemsControlStyle =
            (Style)VpsResources.Instance[nameof(VpsResourcesKeys.CompactViewChannelHeaderItemsControl)];

        private static readonly Style _idleChannelHeaderItemsControlStyle =
            (Style)VpsResources.Instance[nameof(VpsResourcesKeys.IdleChannelItemsControl)];

        private static readonly Style _outputRowItemsControlStyle =
            (Style)VpsResources.Instance[nameof(VpsResourcesKeys.OutputRowItemsControl)];

        private static readonly Style _sweepSourceRowItemsControlStyle =
            (Style)VpsResources.Instance[nameof(VpsResourcesKeys.SweepSourceRowItemsControl)];

        /// <summary>
        /// The tier two display row below uses this tier one indicator style.
        /// </summary>
        private static readonly Style _TierOneIndicatorItemsControlStyle =
            (Style)VpsResources.Instance[nameof(VpsResourcesKeys.TierOneIndicatorItemsControl)];

        private static readonly Style _lcrOutputRowItemsControlStyle =
            (Style)VpsResources.Instance[nameof(VpsResourcesKeys.LcrOutputRowItemsControl)];

        private static readonly Style _lcrSweepInstrumentModeControlStyle = (Style)VpsResources.Instance[nameof(VpsResourcesKeys.LcrSweepInstrumentModeControl)];

        private static readonly Style _leftmostCellStyle =
            (Style)InstrumentPanelsResources.Instance[nameof(InstrumentPanelsResourcesKeys.LeftmostCellStyle)];

        private static readonly Style _middleCellStyle =
            (Style)InstrumentPanelsResources.Instance[nameof(InstrumentPanelsResourcesKeys.MiddleCellStyle)];

        private static readonly Style _rightmostCellStyle =
            (Style)InstrumentPanelsResources.Instance[nameof(InstrumentPanelsResourcesKeys.RightmostCellStyle)];

        private static readonly Style _sweepSourceRowTierTwoButtonCellStyle =
            (Style)VpsResources.Instance[nameof(VpsResourcesKeys.SweepSourceRowTierTwoButtonCellStyle)];

        private static readonly Style _lcrOutputControlCellStyle = (Style)VpsResources.Instance[nameof(VpsResourcesKeys.LcrOutputControlCellStyle)];

        /// <summary>
        /// Row layouts are created on first access and then cached; the lazy creation is not
        /// synchronized, so concurrent first reads may each build an instance, and later reads
        /// return whichever was stored last.
        /// </summary>
        private static SettingsPanelRowLayoutInformation _idleChannelRowLayoutInformation;

        private static SettingsPanelRowLayoutInformation _compactViewIdleChannelRowLayoutInformation;

        private static SettingsPanelRowLayoutInformation _channelHeaderRowLayoutInformation;

        private static SettingsPanelRowLayoutInformation _compactViewChannelHeaderRowLayoutInformation;

        private static SettingsPanelRowLayoutInformation _outputRowLayoutInformation;

        private static SettingsPanelRowLayoutInformation _sweepSourceRowLayoutInformation;

        private static SettingsPanelRowLayoutInformation _tierTwoDisplayLayoutInformation;

        private static SettingsPanelRowLayoutInformation _lcrOutputRowLayoutInformation;

        private static SettingsPanelRowLayoutInformation _lcrSweepInstrumentModeRowLayoutInformation;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Gets the row layout information for the header that is displayed when a channel is idle in the VPS custom Settings panel.
        /// </summary>
        public static SettingsPanelRowLayoutInformation IdleChannelRowLayoutInformation =>
            _idleChannelRowLayoutInformation ?? (_idleChannelRowLayoutInformation =
            new SettingsPanelRowLayoutInformation(_idleChannelHeaderItemsControlStyle));

        /// <summary>
        /// Gets the row layout information for the header that is displayed when a channel is idle in compact view
        /// in the VPS custom Settings panel.
        /// </summary>
        public static SettingsPanelRowLayoutInformation CompactViewIdleChannelRowLayoutInformation =>
            _compactViewIdleChannelRowLayoutInformation ?? (_compactViewIdleChannelRowLayoutInformation =
            new SettingsPanelRowLayoutInformation(
                _idleChannelHeaderItemsControlStyle,
                new List<Style>
                {
                    _leftmostCellStyle,
                }));

        /// <summary>
        /// Gets the row layout information for the header that is displayed when a channel is running in the VPS custom Settings panel.
        /// </summary>
        public static SettingsPanelRowLayoutInformation ChannelHeaderRowLayoutInformation =>
            _channelHeaderRowLayoutInformation ?? (_channelHeaderRowLayoutInformation =
            new SettingsPanelRowLayoutInformation(_channelHeaderItemsControlStyle));

        /// <summary>
        /// Gets the row layout information for the header that is displayed when a channel is running in compact view
        /// in the VPS custom Settings panel.
        /// </summary>
        public static SettingsPanelRowLayoutInformation CompactViewChannelHeaderRowLayoutInformation =>
            _compactViewChannelHeaderRowLayoutInformation ?? (_compactViewChannelHeaderRowLayoutInformation =
            new SettingsPanelRowLayoutInformation(_compactViewChannelHeaderItemsControlStyle));

        /// <summary>
        /// Gets the row layout information for the Output row in the VPS custom Settings panel.
        /// </summary>
        public static SettingsPanelRowLayoutInformation OutputRowLayoutInformation =>
            _outputRowLayoutInformation ?? (_outputRowLayoutInformation =
            new SettingsPanelRowLayoutInformation(_outputRowItemsControlStyle));

        /// <summary>
        /// Gets the row layout information for the Sweep Source row in the VPS custom Settings panel.
        /// </summary>
        public static SettingsPanelRowLayoutInformation SweepSourceRowLayoutInformation =>
            _sweepSourceRowLayoutInformation ?? (_sweepSourceRowLayoutInformation =
            new SettingsPanelRowLayoutInformation(
                _sweepSourceRowItemsControlStyle,
                new List<Style>
                {
                    _leftmostCellStyle,
                   _sweepSourceRowTierTwoButtonCellStyle,
                }));

        /// <summary>
        /// Gets the row layout information for the Tier two indicator row in the VPS custom Settings panel.
        /// </summary>
        public static SettingsPanelRowLayoutInformation TierTwoDisplayLayoutInformation =>
            _tierTwoDisplayLayoutInformation ?? (_tierTwoDisplayLayoutInformation =
            new SettingsPanelRowLayoutInformation(_TierOneIndicatorItemsControlStyle));

        /// <summary>
        /// Gets the row layout information for the LCR Meter output row in the VPS custom Settings panel.
        /// </summary>
        public static SettingsPanelRowLayoutInformation LcrOutputRowLayoutInformation =>
            _lcrOutputRowLayoutInformation ?? (_lcrOutputRowLayoutInformation =
            new SettingsPanelRowLayoutInformation(
                _lcrOutputRowItemsControlStyle,
                new List<Style>
                {
                   _leftmostCellStyle,
                   _middleCellStyle,
                   _lcrOutputControlCellStyle
                }));

        /// <summary>
        /// Gets the row layout information for the LCR Meter sweep instrument mode row in the VPS custom Settings panel.
        /// </summary>
        public static SettingsPanelRowLayoutInformation LcrSweepInstrumentModeRowLayoutInformation =>
            _lcrSweepInstrumentModeRowLayoutInformation ?? (_lcrSweepInstrumentModeRowLayoutInformation =
            new SettingsPanelRowLayoutInformation(
                _lcrSweepInstrumentModeControlStyle,
                new List<Style>
                {
                   _leftmostCellStyle
                }));

        /// <summary>
        /// Gets the button style for the toggle button for synchronizing the start triggers.
        /// </summary>
        public static Style SynchronizedStartTriggersButtonStyle =>
            (Style)VpsResources.Instance[nameof(VpsResourcesKeys.SynchronizedStartTriggersButtonStyle)];

        /// <summary>
        /// Gets the button style for the toggle button for not synchronizing the start triggers.
        /// </summary>
        public static Style UnsynchronizedStartTriggersButtonStyle =>
            (Style)VpsResources.Instance[nameof(VpsResourcesKeys.UnsynchronizedStartTriggersButtonStyle)];

        #endregion Properties
    }
}

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Names of the styles in VpsResources.xaml that code looks up by key, through nameof, so a
    /// renamed key shows up at compile time.
    /// </summary>
    internal enum VpsResourcesKeys
    {
        ChannelHeaderItemsControl,
        CompactViewChannelHeaderItemsControl,
        IdleChannelItemsControl,
        OutputRowItemsControl,
        SweepSourceRowItemsControl,
        TierOneIndicatorItemsControl,
        LcrOutputRowItemsControl,
        LcrSweepInstrumentModeControl,
        SweepSourceRowTierTwoButtonCellStyle,
        LcrOutputControlCellStyle,
        SynchronizedStartTriggersButtonStyle,
        UnsynchronizedStartTriggersButtonStyle
    }
}

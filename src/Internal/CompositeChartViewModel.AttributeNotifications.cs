namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// The per-channel attribute notifications of the composite chart, and the flag that a clear
    /// leaves for the next time-axis update.
    /// </summary>
    internal sealed partial class CompositeChartViewModel
    {
        /// <summary>
        /// Set by ClearGraph; UpdateAxisStartTimeIfChartsCleared moves the time axis start once
        /// and resets it.
        /// </summary>
        private bool ChartCleared { get; set; }

        /// <summary>
        /// Builds the list that keeps a channel's plots in step with its settings: an operating
        /// mode change rebuilds the channel's plots, and a change to a measurement's enabled or
        /// plot-visible state adds or removes that measurement's plot.
        /// </summary>
        private IViewModelAttributeActionList CollectAttributeNotificationListForChannel(SourceAndSampleChannel channel)
        {
            var attributeActionList = AttributeActionListFactory.CreateViewModelAttributeActionList(NotifyPropertyChanged);
            attributeActionList.Add(channel.OperatingMode, () => UpdatePlotsAndChartViewModelsOnOperatingModeChanged(channel));

            foreach (var measurement in channel.AllMeasurements)
            {
                attributeActionList.Add(measurement.Enabled, () => UpdatePlotsAndChartViewModelsForMeasurement(channel, measurement));
                attributeActionList.Add(measurement.IsPlotVisible, () => UpdatePlotsAndChartViewModelsForMeasurement(channel, measurement));
            }

            return attributeActionList;
        }
    }
}

/*
 * Wraps one measurement configuration of a source-and-sample channel so a chart can show it and
 * toggle its visibility. The constructor builds a single PlotVisibilityItem from the channel and
 * configuration, and the plot view model and chart data are then read through that item and
 * configuration.
 */
using NationalInstruments.Controls;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal sealed class ChartingMeasurementViewModel : BaseViewModel
    {
        public ChartingMeasurementViewModel(InstrumentViewModel instrumentViewModel, SourceAndSampleChannel channel, SourceAndSampleMeasurementConfiguration measurementConfiguration)
        {
            MeasurementConfiguration = measurementConfiguration;

            // The label delegate reads the alias each time it is called, so a renamed channel
            // shows up. For example, alias "Ch0" with short name "V" gives "Ch0 (V)", and a null
            // or empty short name gives just "Ch0".
            PlotVisibilityItem = new PlotVisibilityItem(
                channel,
                measurementConfiguration.IsPlotVisible,
                instrumentViewModel,
                measurementConfiguration.UnitInformation.Identifier,
                measurementConfiguration.BaseMeasurementTypeWithUnits,
                () => !string.IsNullOrEmpty(measurementConfiguration.ShortName) ? $"{channel.Alias.CurrentValue} ({measurementConfiguration.ShortName})" : channel.Alias.CurrentValue,
                NationalInstruments.InstrumentFramework.Converters.PlotType.XYPlot);
        }

        public SourceAndSampleMeasurementConfiguration MeasurementConfiguration { get; }

        /// <summary>
        /// Reads CurrentValue on every access, so it returns whichever collection the attribute
        /// holds at that moment.
        /// </summary>
        public ChartCollection<PrecisionDateTime, double> ChartData => MeasurementConfiguration.ChartCollection.CurrentValue;

        public PlotVisibilityItem PlotVisibilityItem { get; }

        public NationalInstruments.InstrumentFramework.Controls.IPlotViewModel PlotViewModel => PlotVisibilityItem.PlotViewModel;

        public void UnregisterPlotVisibilityItemAttributeActionLists()
        {
            PlotVisibilityItem.UnregisterAttributeActionLists();
        }
    }
}

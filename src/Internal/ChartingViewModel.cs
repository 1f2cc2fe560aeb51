/*
 * Top-level view model for the charting panel. It creates the composite chart, the plot settings,
 * the results area and the display container attributes for graphs and statistics, and it hands
 * out axis settings from the composite chart. On attribute changes it resets the axis start time
 * when a chart collection changed outside a session wait. Clearing the graph respects
 * RetainGraphData, and finalization logs a measurement snapshot.
 */
using NationalInstruments.InstrumentFramework.Charting;
using NationalInstruments.InstrumentFramework.Controls;
using NationalInstruments.InstrumentFramework.Converters;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal sealed class ChartingViewModel : SourceAndSampleViewModel, ICombinedAxisSettingsViewModel
    {
        public ChartingViewModel(InstrumentViewModel instrumentViewModel)
            : base(instrumentViewModel)
        {
            // The composite chart is created first because the plot settings view model takes it
            // as a dependency.
            CompositeChartViewModel = new CompositeChartViewModel(instrumentViewModel);
            PlotSettingsViewModel = new ChartingPlotSettingsViewModel(instrumentViewModel, CompositeChartViewModel);
            ResultsAreaViewModel = new ResultsAreaViewModel(instrumentViewModel);
            var instrumentMemento = instrumentViewModel.InstrumentMemento;
            // Graphs and statistics each get their own container attributes from the memento,
            // which the minimum height below combines.
            GraphsDisplayContainerViewModelAttributes = new DisplayContainerViewModelAttributes(instrumentViewModel, instrumentMemento.ChartingGraphsContainerAttributes);
            StatisticsDisplayContainerViewModelAttributes = new DisplayContainerViewModelAttributes(instrumentViewModel, instrumentMemento.ChartingStatisticsContainerAttributes);
        }

        public CompositeChartViewModel CompositeChartViewModel { get; }
        public ChartingPlotSettingsViewModel PlotSettingsViewModel { get; }
        public ResultsAreaViewModel ResultsAreaViewModel { get; }
        public DisplayContainerViewModelAttributes GraphsDisplayContainerViewModelAttributes { get; }
        public DisplayContainerViewModelAttributes StatisticsDisplayContainerViewModelAttributes { get; }

        public override double GetLargePanelMinimumHeight()
        {
            // Passes 300 for the graphs and 75 for the statistics to GetMinimumHeight and adds the
            // splitter height between the two containers.
            return GraphsDisplayContainerViewModelAttributes.GetMinimumHeight(300d)
                   + NationalInstruments.InstrumentFramework.Constants.InstrumentPanels.DisplayContainerSplitterHeight
                   + StatisticsDisplayContainerViewModelAttributes.GetMinimumHeight(75d);
        }

        public IEnumerable<IViewModelAttribute> GetXAxisConfigurationAttributes() => CompositeChartViewModel.GetXAxisConfigurationViewModelAttributesForTierTwo();

        public IEnumerable<IViewModelAttribute> GetYAxisConfigurationAttributes() => CompositeChartViewModel.GetYAxisConfigurationViewModelAttributesForTierTwo();

        public override void LogSmuModeUsageCount()
        { }

        public override void OnChangeAttributes(IReadOnlyCollection<IAttribute> attributes, InstrumentMemento instrumentMemento)
        {
            // Only the first active measurement's ChartCollection of each channel is checked; a
            // channel with no active measurements yields null and is skipped.
            bool HasAnyChartCollectionAttributeChanged(IReadOnlyCollection<IAttribute> changedAttributes, InstrumentMemento instrumentMemento)
            {
                foreach (var channel in instrumentMemento.Channels.OfType<SourceAndSampleChannel>())
                {
                    var chartCollectionAttribute = channel.ActiveMeasurements
                                                    .Select(m => m.ChartCollection)
                                                    .FirstOrDefault();
                    if (chartCollectionAttribute != null && changedAttributes.Contains(chartCollectionAttribute))
                    {
                        return true;
                    }
                }

                return false;
            }

            // The chart collection scan runs only when the monitor mode is not waiting for
            // sessions under the current debug status, because && short-circuits.
            if (!instrumentMemento.MonitorMode.CurrentValue.IsWaitingForSessions(instrumentMemento.DebugStatus.CurrentValue) && HasAnyChartCollectionAttributeChanged(attributes, instrumentMemento))
            {
                CompositeChartViewModel.UpdateAxisStartTimeIfChartsCleared();
            }
        }

        public override void ClearGraph()
        {
            // Clear the graph on a new component test only if the RetainGraphData is not set
            if (InstrumentViewModel.InstrumentMemento.RetainGraphData.CurrentValue)
            {
                return;
            }

            // Reached only when RetainGraphData is false.
            CompositeChartViewModel.ClearGraph();
        }

        public void LogChartingMeasurements(VpsCeipLogger.MeasurementsSnapshotSource source)
        {
            InstrumentViewModel.LogChartingMeasurements(source);
        }

        protected override void FinalizeSourceAndSampleViewModel()
        {
            // Base finalization runs first, then the snapshot is logged with the FinalizeViewModel
            // source.
            base.FinalizeSourceAndSampleViewModel();
            LogChartingMeasurements(VpsCeipLogger.MeasurementsSnapshotSource.FinalizeViewModel);
        }
    }
}

/*
 * Holds the measurements plotted on one chart and a matching observable list of their chart data.
 * Adding or removing a measurement updates both lists at the same position, so entry i of
 * ChartData is always the data of the i-th active measurement. Both operations then raise change
 * notification for ChartPlotViewModels. The time-extent methods read the first and last sample of
 * each non-empty data collection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NationalInstruments.Controls;
using NationalInstruments.InstrumentFramework.Axis;
using NationalInstruments.InstrumentFramework.Charting;
using NationalInstruments.InstrumentFramework.Controls;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal sealed class ChartViewModel : BaseChartViewModel
    {
        public ChartViewModel(CompositeChartViewModel compositeChartViewModel, string axisLabel, string axisIdentifierPrefix)
            : base(compositeChartViewModel, axisLabel, axisIdentifierPrefix)
        {
        }

        /// <summary>
        /// Bound for display. Removal finds an entry by its index in _activeMeasurementViewModels,
        /// so this list must stay in the same order as that one.
        /// </summary>
        public ObservableCollection<ChartCollection<PrecisionDateTime, double>> ChartData { get; } = new ObservableCollection<ChartCollection<PrecisionDateTime, double>>();

        public IEnumerable<ChartingMeasurementViewModel> ActiveChartingMeasurementViewModels
        {
            get
            {
                return _activeMeasurementViewModels;
            }
        }

        /// <summary>
        /// A measurement that is already present is not added a second time. The notification is
        /// still raised in that case.
        /// </summary>
        public void AddMeasurementViewModel(ChartingMeasurementViewModel viewModel)
        {
            if (!_activeMeasurementViewModels.Contains(viewModel))
            {
                _activeMeasurementViewModels.Add(viewModel);
                this.ChartData.Add(viewModel.ChartData);
            }

            NotifyPropertyChanged(nameof(ChartPlotViewModels));
        }

        /// <summary>
        /// Finds the position in the measurement list and removes that same position from
        /// ChartData. An unknown measurement leaves both lists unchanged, but the notification is
        /// still raised.
        /// </summary>
        public void RemoveMeasurementViewModel(ChartingMeasurementViewModel viewModel)
        {
            if (_activeMeasurementViewModels.Any())
            {
                var idx = _activeMeasurementViewModels.IndexOf(viewModel);
                if (idx > -1)
                {
                    this.ChartData.RemoveAt(idx);
                    _activeMeasurementViewModels.RemoveAt(idx);
                }
            }

            NotifyPropertyChanged(nameof(ChartPlotViewModels));
        }

        /// <summary>
        /// Rebuilds ChartData from each measurement's current ChartData property, in the same
        /// order, so the chart picks up any new collection instances those measurements now hold.
        /// </summary>
        public void ReassignChartDataCollections()
        {
            this.ChartData.Clear();
            foreach (var viewModel in _activeMeasurementViewModels)
            {
                this.ChartData.Add(viewModel.ChartData);
            }
        }

        public override bool DoesChartContainData()
        {
            return this.ChartData.Any(chartCollection => chartCollection.Count > 0);
        }

        /// <summary>
        /// Looks only at non-empty collections and takes the index of the last sample in each, then
        /// the maximum. The result is whole seconds plus the fractional part; for example, 12 whole
        /// seconds and 0.25 fractional gives 12.25.
        /// </summary>
        public override double GetLatestChartDataTimeAsDouble()
        {
            var latestChartDataTime = this.ChartData.Where(chartCollection => chartCollection.Count > 0)
                .Select(samples => samples.Last().Index).Max();
            return latestChartDataTime.WholeSeconds + latestChartDataTime.FractionalSeconds;
        }

        /// <summary>
        /// Mirrors the latest-time method: it takes the first sample of each non-empty collection
        /// and returns the minimum as a double.
        /// </summary>
        public override double GetEarliestChartDataTimeAsDouble()
        {
            var earliestChartDataTime = this.ChartData.Where(chartCollection => chartCollection.Count > 0).Select(samples => samples.First().Index).Min();
            return earliestChartDataTime.WholeSeconds + earliestChartDataTime.FractionalSeconds;
        }

        protected override IEnumerable<IPlotViewModel> GetChartPlotViewModels()
        {
            return _activeMeasurementViewModels.Select(m => m.PlotViewModel);
        }

        /// <summary>
        /// A chart counts as in use while it holds at least one measurement.
        /// </summary>
        protected override bool GetIsInUse()
        {
            return _activeMeasurementViewModels.Any();
        }

        /// <summary>
        /// Order matters, because indexes here must match ChartData.
        /// </summary>
        private readonly IList<ChartingMeasurementViewModel> _activeMeasurementViewModels = new List<ChartingMeasurementViewModel>();
    }
}

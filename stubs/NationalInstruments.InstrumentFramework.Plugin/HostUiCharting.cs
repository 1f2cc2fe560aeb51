// Stand-in for the host application's UI framework: charting view models (one chart per value axis under one shared time axis), the chart information the plot list is ordered by.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NationalInstruments.InstrumentFramework.Axis;
using NationalInstruments.InstrumentFramework.Controls;

namespace NationalInstruments.InstrumentFramework.Charting
{
    public interface IChartViewModel
    {
        bool DoesMeasurementTypeMatchAxisLabel(string measurementTypeWithUnits);
    }

    public interface IChartInformation
    {
        int GetChartIndexForAxisLabel(string axisLabel);
    }

    public abstract class BaseChartViewModel : BaseViewModel, IChartViewModel
    {
        protected BaseChartViewModel(BaseCompositeChartViewModel compositeChartViewModel, string axisLabel, string axisIdentifierPrefix)
        {
            CompositeChartViewModel = compositeChartViewModel;
            AxisLabel = axisLabel;
            AxisIdentifier = axisIdentifierPrefix + axisLabel;
        }

        public BaseCompositeChartViewModel CompositeChartViewModel { get; }

        public string AxisLabel { get; }

        public string AxisIdentifier { get; }

        public DoubleAxisConfigurationViewModel VerticalAxisConfigurationViewModel => CompositeChartViewModel.GetAxisConfigurationViewModel(AxisIdentifier) as DoubleAxisConfigurationViewModel;

        public TimeAxisConfigurationViewModel TimeAxisConfigurationViewModel => CompositeChartViewModel.SynchronizedTimeAxisConfigurationViewModel;

        public IEnumerable<IPlotViewModel> ChartPlotViewModels => GetChartPlotViewModels().ToList();

        public bool IsInUse => GetIsInUse();

        public bool DoesMeasurementTypeMatchAxisLabel(string measurementTypeWithUnits)
        {
            return AxisLabel == measurementTypeWithUnits;
        }

        public abstract bool DoesChartContainData();

        public abstract double GetLatestChartDataTimeAsDouble();

        public abstract double GetEarliestChartDataTimeAsDouble();

        public void NotifyAxisConfigurationChanged()
        {
            NotifyPropertyChanged(nameof(VerticalAxisConfigurationViewModel));
            NotifyPropertyChanged(nameof(TimeAxisConfigurationViewModel));
        }

        protected abstract IEnumerable<IPlotViewModel> GetChartPlotViewModels();

        protected abstract bool GetIsInUse();
    }

    public abstract class BaseCompositeChartViewModel : BaseViewModel, IAxisConfigurationObserver, IFinalizeViewModelObserver, IChartInformation
    {
        private readonly IInstrumentViewModel _instrumentViewModel;
        private readonly IAttributeUpdateStrategy _attributeUpdater;
        private readonly Dictionary<AxisConfiguration, AxisConfigurationViewModel> _axisConfigurationViewModels = new Dictionary<AxisConfiguration, AxisConfigurationViewModel>();

        protected BaseCompositeChartViewModel(IInstrumentViewModel instrumentViewModel, IAttributeUpdateStrategy attributeUpdater)
        {
            _instrumentViewModel = instrumentViewModel;
            _attributeUpdater = attributeUpdater;
            _instrumentViewModel.AddFinalizeObserver(this);
            OnAddAxisConfigurations(_instrumentViewModel.Instrument.AddAxisConfigurationObserver(this));
            AddDummyChartIfNeeded();
        }

        public ObservableCollection<BaseChartViewModel> ChartViewModels { get; } = new ObservableCollection<BaseChartViewModel>();

        public TimeAxisConfigurationViewModel SynchronizedTimeAxisConfigurationViewModel => _axisConfigurationViewModels.Values.OfType<TimeAxisConfigurationViewModel>().FirstOrDefault();

        public AxisConfigurationViewModel GetAxisConfigurationViewModel(string axisIdentifier)
        {
            return _axisConfigurationViewModels.Values.FirstOrDefault(viewModel => viewModel.Identifier.CurrentValue == axisIdentifier);
        }

        public BaseChartViewModel GetChartViewModelForBaseMeasurementTypeWithUnitsOrDefault(string baseMeasurementTypeWithUnits)
        {
            return ChartViewModels.FirstOrDefault(chartViewModel => !(chartViewModel is DummyChartViewModel) && chartViewModel.DoesMeasurementTypeMatchAxisLabel(baseMeasurementTypeWithUnits));
        }

        public int GetChartIndexForAxisLabel(string axisLabel)
        {
            var chart = GetChartViewModelForBaseMeasurementTypeWithUnitsOrDefault(axisLabel);
            return chart == null ? -1 : ChartViewModels.IndexOf(chart);
        }

        public void RemoveUnusedChartViewModels()
        {
            foreach (var chartViewModel in ChartViewModels.Where(chartViewModel => !chartViewModel.IsInUse).ToList())
            {
                ChartViewModels.Remove(chartViewModel);
            }
        }

        public void AddDummyChartIfNeeded()
        {
            if (ChartViewModels.Count == 0)
            {
                ChartViewModels.Add(new DummyChartViewModel(this));
            }
        }

        public double GetAxisStartTimeAsDouble()
        {
            var chartsWithData = ChartViewModels.Where(chartViewModel => chartViewModel.DoesChartContainData()).ToList();
            if (!chartsWithData.Any())
            {
                return SynchronizedTimeAxisConfigurationViewModel?.StartTime ?? 0.0;
            }

            return chartsWithData.Min(chartViewModel => chartViewModel.GetEarliestChartDataTimeAsDouble());
        }

        public IEnumerable<IViewModelAttribute> GetXAxisConfigurationViewModelAttributesForTierTwo()
        {
            var builder = new TierTwoViewModelAttributeBuilder(_attributeUpdater);
            var timeAxis = SynchronizedTimeAxisConfigurationViewModel;
            if (timeAxis != null)
            {
                using (builder.AddGroup("X Axis"))
                {
                    builder.AddItem(timeAxis.ChartLengthInSeconds);
                }
            }

            return builder.ViewModelAttributes;
        }

        public IEnumerable<IViewModelAttribute> GetYAxisConfigurationViewModelAttributesForTierTwo()
        {
            var builder = new TierTwoViewModelAttributeBuilder(_attributeUpdater);
            foreach (var chartViewModel in ChartViewModels)
            {
                var axis = chartViewModel.VerticalAxisConfigurationViewModel;
                if (axis == null)
                {
                    continue;
                }

                using (builder.AddGroup(chartViewModel.AxisLabel))
                {
                    builder.AddItem(axis.AutoScale);
                    builder.AddItem(axis.Minimum);
                    builder.AddItem(axis.Maximum);
                    builder.AddItem(axis.ScaleKind);
                }
            }

            return builder.ViewModelAttributes;
        }

        public void OnAddAxisConfigurations(IEnumerable<AxisConfiguration> addedAxisConfigurations)
        {
            foreach (var axisConfiguration in addedAxisConfigurations.Where(configuration => !_axisConfigurationViewModels.ContainsKey(configuration)))
            {
                _axisConfigurationViewModels[axisConfiguration] = axisConfiguration.CreateAxisConfigurationViewModel(axisConfiguration, _instrumentViewModel, null);
            }

            NotifyAxisConfigurationsChanged();
        }

        public void OnRemoveAxisConfigurations(IEnumerable<AxisConfiguration> removedAxisConfigurations)
        {
            foreach (var axisConfiguration in removedAxisConfigurations)
            {
                if (_axisConfigurationViewModels.TryGetValue(axisConfiguration, out var viewModel))
                {
                    viewModel.FinalizeViewModel();
                    _axisConfigurationViewModels.Remove(axisConfiguration);
                }
            }

            NotifyAxisConfigurationsChanged();
        }

        protected virtual void FinalizeCompositeChartViewModel()
        {
        }

        private void NotifyAxisConfigurationsChanged()
        {
            foreach (var chartViewModel in ChartViewModels)
            {
                chartViewModel.NotifyAxisConfigurationChanged();
            }

            NotifyPropertyChanged(nameof(SynchronizedTimeAxisConfigurationViewModel));
        }

        private sealed class DummyChartViewModel : BaseChartViewModel
        {
            public DummyChartViewModel(BaseCompositeChartViewModel compositeChartViewModel)
                : base(compositeChartViewModel, string.Empty, string.Empty)
            {
            }

            public override bool DoesChartContainData()
            {
                return false;
            }

            public override double GetLatestChartDataTimeAsDouble()
            {
                return 0.0;
            }

            public override double GetEarliestChartDataTimeAsDouble()
            {
                return 0.0;
            }

            protected override IEnumerable<IPlotViewModel> GetChartPlotViewModels()
            {
                return Enumerable.Empty<IPlotViewModel>();
            }

            protected override bool GetIsInUse()
            {
                return false;
            }
        }
    }

    public static class CompositePlotItemSortingUtility
    {
        public static void ReorderPlotVisibilityItemsSource<T>(IList<T> plotVisibilityItems, IChartInformation chartInformation)
            where T : IPlotVisibilityItemViewModel
        {
            var ordered = plotVisibilityItems
                .Select((item, position) => new { item, position, chartIndex = chartInformation.GetChartIndexForAxisLabel(item.PlotVisibilityGroupLabel) })
                .OrderBy(entry => entry.chartIndex < 0 ? int.MaxValue : entry.chartIndex)
                .ThenBy(entry => entry.position)
                .Select(entry => entry.item)
                .ToList();
            plotVisibilityItems.Clear();
            foreach (var item in ordered)
            {
                plotVisibilityItems.Add(item);
            }
        }
    }
}

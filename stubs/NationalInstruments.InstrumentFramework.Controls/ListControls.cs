// Stand-in for the host application's instrument-panels list control: a table of list-mode steps (one column per array attribute), its view model and the parameters of a column.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace NationalInstruments.InstrumentFramework.Controls
{
    public sealed class ListModeControlColumnParameters
    {
        public ListModeControlColumnParameters(IDoubleArrayAttribute attribute, double[] defaultValues)
        {
            Attribute = attribute;
            DefaultValues = defaultValues;
        }

        public IDoubleArrayAttribute Attribute { get; }

        public double[] DefaultValues { get; }
    }

    public sealed class ListStepRow
    {
        public ListStepRow(int step, double[] values)
        {
            Step = step;
            Values = values;
        }

        public int Step { get; }

        public double[] Values { get; }
    }

    public class ListControlViewModel : BaseViewModel
    {
        private readonly IInstrumentViewModel _instrumentViewModel;
        private readonly IViewModelAttributeActionList _attributeActionList;

        public ListControlViewModel(IInstrumentViewModel instrumentViewModel, int maxListStepSize, int minListStepSize, bool isVPSModel, string stepLabel, string stepCountLabel, string stepCountHelpIdentifier, IList<ListModeControlColumnParameters> columnParameters)
        {
            _instrumentViewModel = instrumentViewModel;
            MaxListStepSize = maxListStepSize;
            MinListStepSize = minListStepSize;
            IsVPSModel = isVPSModel;
            StepLabel = stepLabel;
            StepCountLabel = stepCountLabel;
            StepCountHelpIdentifier = stepCountHelpIdentifier;
            ColumnParameters = columnParameters.ToList();
            ImportCommand = new RelayCommand(parameter => ImportDataFromFileDelegate?.Invoke(MaxListStepSize));
            PasteCommand = new RelayCommand(parameter => PasteFromClipBoardDelegate?.Invoke(MaxListStepSize));

            _attributeActionList = AttributeActionListFactory.CreateViewModelAttributeActionList(NotifyPropertyChanged);
            foreach (var column in ColumnParameters)
            {
                _attributeActionList.Add(column.Attribute, RefreshListItems);
            }

            _instrumentViewModel.AddAttributeActionList(_attributeActionList);
            RefreshListItems();
        }

        public int MaxListStepSize { get; }

        public int MinListStepSize { get; }

        public bool IsVPSModel { get; }

        public string StepLabel { get; }

        public string StepCountLabel { get; }

        public string StepCountHelpIdentifier { get; }

        public IReadOnlyList<ListModeControlColumnParameters> ColumnParameters { get; }

        public ObservableCollection<ListStepRow> Rows { get; } = new ObservableCollection<ListStepRow>();

        public int StepCount => Rows.Count;

        public Action<int> ImportDataFromFileDelegate { get; set; }

        public Action<int> PasteFromClipBoardDelegate { get; set; }

        public ICommand ImportCommand { get; }

        public ICommand PasteCommand { get; }

        public void RefreshListItems()
        {
            var columns = ColumnParameters.Select(column => column.Attribute.CurrentValue ?? new double[0]).ToList();
            int stepCount = columns.Count == 0 ? 0 : columns.Max(values => values.Length);
            Rows.Clear();
            for (int step = 0; step < stepCount; step++)
            {
                int index = step;
                Rows.Add(new ListStepRow(step + 1, columns.Select(values => index < values.Length ? values[index] : double.NaN).ToArray()));
            }

            NotifyPropertyChanged(nameof(StepCount));
        }

        public void UnregisterAttributeNotificationLists()
        {
            _instrumentViewModel.RemoveAttributeActionList(_attributeActionList);
        }
    }

    public class ListControl : UserControl
    {
        public ListControl(ListControlViewModel viewModel, bool forTierTwo)
        {
            ViewModel = viewModel;
            ForTierTwo = forTierTwo;
            DataContext = viewModel;

            var grid = new DataGrid
            {
                AutoGenerateColumns = false,
                IsReadOnly = !forTierTwo,
                ItemsSource = viewModel.Rows
            };
            grid.Columns.Add(new DataGridTextColumn { Header = viewModel.StepLabel, Binding = new Binding(nameof(ListStepRow.Step)) });
            for (int column = 0; column < viewModel.ColumnParameters.Count; column++)
            {
                grid.Columns.Add(new DataGridTextColumn
                {
                    Header = viewModel.ColumnParameters[column].Attribute.ColumnName,
                    Binding = new Binding(nameof(ListStepRow.Values) + "[" + column + "]")
                });
            }

            Content = grid;
        }

        public ListControlViewModel ViewModel { get; }

        public bool ForTierTwo { get; }
    }
}

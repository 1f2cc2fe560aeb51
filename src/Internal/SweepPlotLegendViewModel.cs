/*
 * Maintains the outer-channel legend of a sweep plot, split across a left and a right data grid.
 * UpdateSweepLegends turns each outer sweep point not yet shown into an item, using
 * OuterSweepIndex as the count already added. Items go to the left grid while their 1-based step
 * fits the row threshold. RearrangeItemsForNewPlotLegendSize recomputes that threshold from the
 * legend height and moves items across the boundary, keeping their order. ClearPlotLegends empties
 * both grids and restarts the index.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using NationalInstruments.InstrumentFramework.Controls;
using System.Windows;
using Resources_Strings = NationalInstruments.InstrumentFramework.Vps.Resources.Strings;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal sealed class SweepPlotLegendViewModel : BaseViewModel
    {
        /// <summary>
        /// Pixel heights are read once from shared resource dictionaries and feed the row threshold
        /// calculation.
        /// </summary>
        private static readonly double _displayContainerHeaderPixels =
            (double)InstrumentPanelsResources.Instance["DisplaySectionHeaderHeight"];

        private static readonly double _plotLegendHeaderPixels =
            (double)VpsResources.Instance["ColumnHeaderHeight"];

        private static readonly double _plotLegendRowPixels =
            (double)VpsResources.Instance["RowHeight"];

        private const int LeftColumnIndex = 1;
        private const int RightColumnIndex = 2;
        /// <summary>
        /// Produces the header as the outer-channel text, a dash, then the channel name.
        /// </summary>
        private const string FormatForPlotLegendHeader = "{0} - {1}";
        /// <summary>
        /// Number of rows the left grid holds. It stays 0 until the first resize, so until then
        /// GetColumn sends every new item to the right grid.
        /// </summary>
        private int _thresholdForTwoColumn;
        private string _outerChannelName = Resources_Strings.OuterChannel;

        public ObservableCollection<SweepPlotLegendItem> SweepPlotLegendItemsForLeftDataGrid { get; } = new();

        public ObservableCollection<SweepPlotLegendItem> SweepPlotLegendItemsForRightDataGrid { get; } = new();

        /// <summary>
        /// Four templates are added here, and four headers below in the same order: step, voltage,
        /// current and status.
        /// </summary>
        public ObservableCollection<DataTemplate> SweepPlotLegendColumnTemplates { get; } = new();

        public ObservableCollection<string> SweepPlotLegendColumnHeaders { get; } = new();

        public SweepPlotLegendViewModel()
        {
            CreateSweepPlotLegendColumnTemplates();
            CreatePlotLegendColumnHeaders();
            OuterSweepIndex = 0;
        }

        public string OuterChannelName
        {
            get { return _outerChannelName; }
            private set
            {
                _outerChannelName = value;
                NotifyPropertyChanged(nameof(OuterChannelName));
            }
        }

        /// <summary>
        /// Number of outer points already turned into legend items, which is also the step index of
        /// the next one.
        /// </summary>
        public int OuterSweepIndex { get; private set; }

        public void UpdateSweepLegends(SweepChannel outerChannel)
        {
            _ = outerChannel.SmuSweepPointCollection.CurrentValue.Points;
            // Which of X and Y holds voltage depends on the operating mode, resolved per point
            // below.
            var xValues = outerChannel.SmuSweepPointCollection.CurrentValue.Points.Select(x => x.X).ToArray();
            var yValues = outerChannel.SmuSweepPointCollection.CurrentValue.Points.Select(x => x.Y).ToArray();
            // Indexed by the same point index, so it needs an entry for every point or indexing
            // throws.
            var compliance = outerChannel.SmuComplianceConfiguration.Compliance.GetCurrentValueOfArray();
            var totalOuterSweepPoints = xValues.Length;
            var isConstantVoltage = outerChannel.OperatingMode.CurrentValue == OperatingMode.ConstantVoltage;

            // Starting at OuterSweepIndex makes each call incremental. For example, with 3 items
            // shown and 5 points, only points 3 and 4 are added; with no new points, nothing is
            // added.
            for (var i = OuterSweepIndex; i < totalOuterSweepPoints; i++)
            {
                var voltageInCompliance = false;
                var amperageInCompliance = false;

                // The single per-point flag marks the voltage readback in constant voltage and the
                // current readback otherwise.
                if (isConstantVoltage)
                {
                    voltageInCompliance = compliance[i];
                }
                else
                {
                    amperageInCompliance = compliance[i];
                }

                // The 1-based step decides the grid. For example, with a threshold of 4, steps 1
                // to 4 go left and step 5 onward go right.
                var column = GetColumn(OuterSweepIndex + 1);

                var voltageReadback = isConstantVoltage ? xValues[i] : yValues[i];
                var amperageReadback = isConstantVoltage ? yValues[i] : xValues[i];

                SweepPlotLegendItem item;
                // Both branches build the same item; only the target grid differs.
                if (column == LeftColumnIndex)
                {
                    item = new SweepPlotLegendItem(
                        OuterSweepIndex,
                        voltageReadback,
                        amperageReadback,
                        voltageInCompliance,
                        amperageInCompliance);
                    SweepPlotLegendItemsForLeftDataGrid.Add(item);
                }
                else
                {
                    item = new SweepPlotLegendItem(
                        OuterSweepIndex,
                        voltageReadback,
                        amperageReadback,
                        voltageInCompliance,
                        amperageInCompliance);
                    SweepPlotLegendItemsForRightDataGrid.Add(item);
                }

                // The level-side readback is formatted from its nearest level range, and the other
                // readback from the channel's current limit range.
                if (outerChannel.OperatingMode.CurrentValue == OperatingMode.ConstantVoltage)
                {
                    CustomValueFormatterUtility.FindNearestRangeAndUpdateFormat(
                        outerChannel.VoltageLevelRange,
                        item.VoltageReadbackValue.ReadbackValue);
                    CustomValueFormatterUtility.UpdateFormatForDoubleAttribute(
                        outerChannel.AmperageLimitRange.CurrentValue,
                        item.AmperageReadbackValue.ReadbackValue);
                }
                else
                {
                    CustomValueFormatterUtility.FindNearestRangeAndUpdateFormat(
                        outerChannel.AmperageLevelRange,
                        item.AmperageReadbackValue.ReadbackValue);
                    CustomValueFormatterUtility.UpdateFormatForDoubleAttribute(
                        outerChannel.VoltageLimitRange.CurrentValue,
                        item.VoltageReadbackValue.ReadbackValue);
                }

                // Advancing once per point keeps OuterSweepIndex equal to the next unprocessed
                // point.
                OuterSweepIndex++;
            }
        }

        public void UpdateOuterChannelName(string outerChannelName)
        {
            OuterChannelName = string.Format(
                FormatForPlotLegendHeader,
                Resources_Strings.OuterChannel,
                outerChannelName);
        }

        /// <summary>
        /// Resetting the index makes the next UpdateSweepLegends rebuild items from the first
        /// point.
        /// </summary>
        public void ClearPlotLegends()
        {
            SweepPlotLegendItemsForLeftDataGrid.Clear();
            SweepPlotLegendItemsForRightDataGrid.Clear();
            OuterSweepIndex = 0;
        }

        public void RearrangeItemsForNewPlotLegendSize(double height)
        {
            // For example, a height of 200 with headers of 30 and 20 and a row height of 25 gives
            // floor(150 / 25) = 6 rows.
            _thresholdForTwoColumn = (int)Math.Floor(
                (height - _displayContainerHeaderPixels - _plotLegendHeaderPixels) / _plotLegendRowPixels);

            // In the case that plot legend height is so small that there is 1 or negative values in the left
            // data grid.
            if (_thresholdForTwoColumn <= 0)
            {
                _thresholdForTwoColumn = 1;
            }

            // Remove or add items into the right sweep plot data grid based on new threshold
            var currentLeftDataGridItemsCount = SweepPlotLegendItemsForLeftDataGrid.Count;
            // Positive means the left grid has free slots, filled from the front of the right
            // grid; negative means the left grid has surplus items, moved to the front of the
            // right grid.
            var amountToAdjust = _thresholdForTwoColumn - currentLeftDataGridItemsCount;

            // In the case where right data grid threshold is greater than the current left threshold
            if (amountToAdjust > 0)
            {
                // One attempt per free slot, each moving the right grid's first item to the left
                // grid's end. For example, left 3, threshold 6 and right 2 moves both items,
                // leaving the left grid with 5.
                for (var i = currentLeftDataGridItemsCount; i < _thresholdForTwoColumn; i++)
                {
                    if (SweepPlotLegendItemsForRightDataGrid.Count > 0 &&
                        SweepPlotLegendItemsForLeftDataGrid.Count < _thresholdForTwoColumn)
                    {
                        // Remove the first item in the right data grid and add it to the end of the left data grid
                        var firstRightDataGridItem = SweepPlotLegendItemsForRightDataGrid[0];
                        SweepPlotLegendItemsForRightDataGrid.RemoveAt(0);
                        SweepPlotLegendItemsForLeftDataGrid.Add(firstRightDataGridItem);
                    }
                }
            }
            else if (amountToAdjust < 0) // In the case where the right data grid threshold is less than left threshold
            {
                // Takes items from the end of the left grid and inserts each at the front of the
                // right grid, so step order is kept. For example, left 6 and threshold 4 moves
                // item 6, then item 5, so the right grid begins 5, 6.
                for (var i = 0; i < currentLeftDataGridItemsCount - _thresholdForTwoColumn; i++)
                {
                    if (SweepPlotLegendItemsForLeftDataGrid.Count <= _thresholdForTwoColumn)
                    {
                        break;
                    }

                    // Remove the last item in the left data grid and add it to the right data grid
                    if (currentLeftDataGridItemsCount - i - 1 < SweepPlotLegendItemsForLeftDataGrid.Count)
                    {
                        var leftDatagridItem =
                            SweepPlotLegendItemsForLeftDataGrid[currentLeftDataGridItemsCount - i - 1];
                        SweepPlotLegendItemsForLeftDataGrid.RemoveAt(currentLeftDataGridItemsCount - i - 1);
                        SweepPlotLegendItemsForRightDataGrid.Insert(0, leftDatagridItem);
                    }
                }
            }
        }

        /// <summary>
        /// Any step above the threshold goes right; a threshold of 0 sends every step right.
        /// </summary>
        private int GetColumn(int outerChannelSweepIndex)
        {
            if (outerChannelSweepIndex > _thresholdForTwoColumn)
            {
                return RightColumnIndex;
            }

            return LeftColumnIndex;
        }

        private void CreateSweepPlotLegendColumnTemplates()
        {
            SweepPlotLegendColumnTemplates.Add((DataTemplate)VpsResources.Instance["PlotLegendColumnOneTemplate"]);
            SweepPlotLegendColumnTemplates.Add((DataTemplate)VpsResources.Instance["PlotLegendColumnTwoTemplate"]);
            SweepPlotLegendColumnTemplates.Add((DataTemplate)VpsResources.Instance["PlotLegendColumnThreeTemplate"]);
            SweepPlotLegendColumnTemplates.Add((DataTemplate)VpsResources.Instance["PlotLegendColumnFourTemplate"]);
        }

        private void CreatePlotLegendColumnHeaders()
        {
            SweepPlotLegendColumnHeaders.Add(Resources_Strings.Step);
            SweepPlotLegendColumnHeaders.Add(Resources_Strings.Voltage);
            SweepPlotLegendColumnHeaders.Add(Resources_Strings.Current);
            SweepPlotLegendColumnHeaders.Add(Resources_Strings.Status);
        }
    }
}

/*
 * Builds one sweep plot legend row from an outer sweep step's voltage and current readbacks and
 * their compliance flags. Each readback is wrapped with volt or ampere metric units. Status shows
 * the compliance text when either flag is set, and the row takes a color from the shared plot
 * palette.
 */
using NationalInstruments.InstrumentFramework.Controls;
using Resources_Strings = NationalInstruments.InstrumentFramework.Vps.Resources.Strings;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal sealed class SweepPlotLegendItem : BaseViewModel
    {
        public SweepPlotLegendItem(
            int sweepPlotIndex,
            double voltageReadback,
            double amperageReadback,
            bool voltageInCompliance,
            bool amperageInCompliance)
        {
            VoltageReadbackValue =
                new SweepPlotLegendReadbackWithCompliance(
                    voltageReadback,
                    UnitsFactory.CreateMetricUnits(Units.Volt),
                    voltageInCompliance);
            AmperageReadbackValue =
                new SweepPlotLegendReadbackWithCompliance(
                    amperageReadback,
                    UnitsFactory.CreateMetricUnits(Units.Ampere),
                    amperageInCompliance);
            Status = voltageInCompliance || amperageInCompliance
                ? Resources_Strings.Compliance
                : string.Empty;

            // The color can never change, so it is safe to cache the color of each plot in PlotLegend.
            var brush =
                FreezableUtility.CreateFrozenSolidColorBrush(
                    PlotColors.PlotColorList[sweepPlotIndex % PlotColors.PlotColorList.Count]);
            // The color index wraps with modulo while the displayed step is 1-based. For example,
            // with 8 palette colors, index 9 uses color 1 and shows as step 10.
            OuterSweepIndex = new SweepPlotLegendBrushWithIndex(brush, sweepPlotIndex + 1);
        }

        public SweepPlotLegendBrushWithIndex OuterSweepIndex { get; private set; }

        public SweepPlotLegendReadbackWithCompliance VoltageReadbackValue { get; private set; }

        public SweepPlotLegendReadbackWithCompliance AmperageReadbackValue { get; private set; }

        public string Status { get; private set; }
    }
}

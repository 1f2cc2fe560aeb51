/*
 * Reads an LCR measurement from the simulated SMU and feeds it to an LCR measurement strategy
 * built without a channel, then checks the chart values it records. The tests cover a normal
 * reading reaching the chart of every LCR quantity and an obsolete reading charted as a gap. They
 * also cover the strategy's check that time stamps only move forward.
 */
using System.Linq;
using NationalInstruments.InstrumentFramework.Vps.Internal;
using SimulatedSmu;
using Xunit;

namespace NationalInstruments.InstrumentFramework.Vps.Tests
{
    /// <summary>
    /// J18: an LCR reading of the simulated SMU (1 kOhm parallel 100 nF) as the channel's LCR measurement
    /// strategy charts it. The strategy is built without its channel: SourceAndSampleChannel needs WPF
    /// (Constants), and the chart path never touches the channel.
    /// </summary>
    public class LcrTests
    {
        private static LcrMeasurement ReadLcr()
        {
            // Opens a session, switches the source to LCR and turns the output on before reading.
            // The read must succeed and must not be obsolete.
            var driver = SimulatedSmuFixture.CreateDriverOperations();
            var source = new SourceIdentificationInformation(SimulatedSmuFixture.Source, SimulatedSmuDevice.SimulatedProductIdentifier, "localhost");
            driver.CreateSessionForChannel(source, SessionType.Default);
            driver.ConfigureOperatingMode(SimulatedSmuFixture.Source, OperatingMode.LCR);
            driver.ConfigureOutputEnable(SimulatedSmuFixture.Source, true);
            Assert.True(driver.Read(SimulatedSmuFixture.Source, OperatingMode.LCR, out IMeasurement measurement, out bool isReadbackValueObsolete));
            Assert.False(isReadbackValueObsolete);
            return (LcrMeasurement)measurement;
        }

        [Fact]
        public void LcrReadingReachesTheChartOfEveryQuantity()
        {
            var strategy = new LcrMeasurementStrategy(null);

            strategy.UpdateMeasurementValues(ReadLcr(), false);

            // Maps each measurement type to the last point of its chart. The key set must equal
            // the full LCR list, so no quantity is skipped.
            var latest = strategy.Measurements.ToDictionary(configuration => configuration.MeasurementType, configuration => configuration.ChartCollection.CurrentValue.Last().Value);
            Assert.Equal(LcrMeasurementExtensions.LcrMeasurements.OrderBy(type => type), latest.Keys.OrderBy(type => type));
            Assert.All(latest.Values, value => Assert.False(double.IsNaN(value)));
            // The third argument is a tolerance: capacitance must be within 1 nF of 100 nF and
            // resistance within 10 ohms of 1 kOhm.
            Assert.Equal(100e-9, latest[MeasurementType.LcrParallelCapacitance], 1e-9);
            Assert.Equal(1000, latest[MeasurementType.LcrParallelResistance], 10.0);
            // Of all the quantities, only parallel capacitance and parallel resistance are
            // enabled, in that order.
            Assert.Equal(
                new[] { MeasurementType.LcrParallelCapacitance, MeasurementType.LcrParallelResistance },
                strategy.EnabledMeasurements.Select(configuration => configuration.MeasurementType));
        }

        [Fact]
        public void ObsoleteReadingLeavesAGapInEveryChart()
        {
            var strategy = new LcrMeasurementStrategy(null);

            strategy.UpdateMeasurementValues(ReadLcr(), true);

            // An obsolete reading still adds exactly one point to each chart, but that point's
            // value is NaN.
            Assert.All(strategy.Measurements, configuration => Assert.True(double.IsNaN(configuration.ChartCollection.CurrentValue.Single().Value)));
        }

        [Fact]
        public void ReadingThatGoesBackInTimeIsNotCharted()
        {
            var strategy = new LcrMeasurementStrategy(null);
            var reading = ReadLcr();
            var earlier = reading.TimeStamp + new PrecisionTimeSpan(-1);
            var later = reading.TimeStamp + new PrecisionTimeSpan(1);

            strategy.UpdateMeasurementValues(reading, false);
            strategy.UpdateMeasurementValues(reading, false);

            // After the same reading is given twice, its own time stamp and an earlier one fail
            // the check and only a later one passes, so an equal stamp counts as not moving
            // forward.
            Assert.False(strategy.IsTimeStampMonotonic(earlier));
            Assert.False(strategy.IsTimeStampMonotonic(reading.TimeStamp));
            Assert.True(strategy.IsTimeStampMonotonic(later));
        }
    }
}

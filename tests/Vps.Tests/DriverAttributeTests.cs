/*
 * Writes single driver attributes to a source-and-sample channel on the simulated SMU through
 * on-the-fly containers and reads the results back through the driver. xUnit builds a new instance
 * per test, so each test gets its own driver and channel. The constructor opens a default session
 * for the fixture source before any attribute is written. Each test checks what reached the device
 * by reading a measurement or querying attributes back.
 */
using System.Collections.Generic;
using NationalInstruments.InstrumentFramework.Vps.Internal;
using Xunit;
using static NationalInstruments.InstrumentFramework.Vps.Tests.SimulatedSmuFixture;

namespace NationalInstruments.InstrumentFramework.Vps.Tests
{
    /// <summary>
    /// J6, J7, J13: the driver attributes of a source-and-sample channel, written and read back on the fly
    /// through their <see cref="OnTheFlyDriverAttributeContainer"/> against the simulated SMU.
    /// </summary>
    public class DriverAttributeTests
    {
        private static readonly HelpSource Help = new HelpSource("Vps.Tests");

        private readonly IDriverOperations _driver = CreateDriverOperations();
        private readonly IChannel _channel = CreateChannel();

        public DriverAttributeTests()
        {
            _driver.CreateSessionForChannel(new SourceIdentificationInformation(Source, SimulatedSmu.SimulatedSmuDevice.SimulatedProductIdentifier, "localhost"), SessionType.Default);
        }

        /// <summary>
        /// Wraps one attribute, plus any dependants, in a container bound to the test's channel and
        /// writes it to the driver, passing null as the second argument.
        /// </summary>
        private void ConfigureOnTheFly(IDriverAttribute attribute, params IDriverAttribute[] dependants)
        {
            new OnTheFlyDriverAttributeContainer(_channel, attribute, dependants).ConfigureDriverAttributes(_driver, null);
        }

        private SmuMeasurement Read(OperatingMode operatingMode)
        {
            // Fails the test if the read does not succeed and drops the obsolete flag. The cast to
            // SmuMeasurement holds for the non-LCR mode read here.
            Assert.True(_driver.Read(Source, operatingMode, out IMeasurement measurement, out _));
            return (SmuMeasurement)measurement;
        }

        [Fact]
        public void DcVoltageLevelLimitAndOutputSetOnTheFlyReachTheLoad()
        {
            _driver.ConfigureOperatingMode(Source, OperatingMode.ConstantVoltage);
            ConfigureOnTheFly(new AmperageLimitAttribute(AttributeAccessBehavior.MonitorModeReadOnly, UpdateBehavior.Immediate, Help, 0, 0.1, 0.01, 0.001, null));
            ConfigureOnTheFly(new VoltageLevelAttribute(AttributeAccessBehavior.MonitorModeReadOnly, UpdateBehavior.Immediate, Help, -6, 6, 2, 0.1, null));
            ConfigureOnTheFly(new OutputEnabledAttribute(AttributeAccessBehavior.MonitorModeReadOnly, UpdateBehavior.Immediate, Help, true, "On", "Off"));

            // At 2 V the expected 0.002 A means the simulated load draws 1 mA per volt. That is
            // well under the 0.01 A limit, so the source is not in compliance.
            SmuMeasurement measurement = Read(OperatingMode.ConstantVoltage);
            Assert.Equal(2.0, measurement.Voltage, 9);
            Assert.Equal(0.002, measurement.Amperage, 9);
            Assert.False(measurement.InCompliance);

            // Lowering the limit to 0.001 A, below the 0.002 A the load draws, puts the output in
            // compliance.
            ConfigureOnTheFly(new AmperageLimitAttribute(AttributeAccessBehavior.MonitorModeReadOnly, UpdateBehavior.Immediate, Help, 0, 0.1, 0.001, 0.001, null));
            Assert.True(Read(OperatingMode.ConstantVoltage).InCompliance);
        }

        [Fact]
        public void OnTheFlyConfigureWritesOnlyTheMasterAndQueryReadsAllBack()
        {
            var level = new VoltageLevelAttribute(AttributeAccessBehavior.MonitorModeReadOnly, UpdateBehavior.Immediate, Help, -20, 20, 3, 0.1, null);
            var output = new OutputEnabledAttribute(AttributeAccessBehavior.MonitorModeReadOnly, UpdateBehavior.Immediate, Help, true, "On", "Off");
            var range = new VoltageLevelRangeAttribute(AttributeAccessBehavior.MonitorModeReadOnly, UpdateBehavior.Immediate, Help,
                EnumAttribute<double>.ConvertEnumStringPairsToInformationPairs(new Dictionary<double, string> { { 0.6, "600 mV" }, { 6, "6 V" }, { 20, "20 V" } }), 0.6);
            var container = new OnTheFlyDriverAttributeContainer(_channel, level, new IDriverAttribute[] { output, range });
            _driver.ConfigureVoltageLevelRange(Source, 6);

            // Only the level is written. The output attribute's initial value of on is not sent,
            // so the driver still reports the output off.
            container.ConfigureDriverAttributes(_driver, null);
            Assert.False(_driver.QueryOutputEnabled(Source));

            // Clearing the level first shows the query really reads 3 back. The range comes back
            // as 6, the value set on the driver, not the 0.6 the attribute was built with.
            level.CurrentValue = 0;
            container.QueryDriverAttributes(_driver, CreateMemento());
            Assert.Equal(3.0, level.CurrentValue);
            Assert.False(output.CurrentValue);
            Assert.Equal(6.0, range.CurrentValue);
        }
    }
}

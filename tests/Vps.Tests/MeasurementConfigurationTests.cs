using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.InstrumentFramework.Converters;
using NationalInstruments.InstrumentFramework.Vps.Internal;
using SimulatedSmu;
using Xunit;

namespace NationalInstruments.InstrumentFramework.Vps.Tests
{
    /// <summary>
    /// Mends of the first commit that decide a result on a WPF-free path (see the slips list).
    /// </summary>
    public class MeasurementConfigurationTests
    {
        /// <summary>
        /// MeasurementUnitsInformation's prefix table was never filled, so building any measurement
        /// configuration threw; each unit now offers the prefixes of its Constants table.
        /// </summary>
        [Fact]
        public void EveryMeasurementOffersTheEntryPrefixesOfItsUnit()
        {
            var volts = new[] { MetricPrefix.Nano, MetricPrefix.Micro, MetricPrefix.Milli, MetricPrefix.None };
            var amperes = new[] { MetricPrefix.Pico, MetricPrefix.Nano, MetricPrefix.Micro, MetricPrefix.Milli, MetricPrefix.None };
            var expected = new Dictionary<Units, MetricPrefix[]>
            {
                { Units.Volt, volts },
                { Units.VoltRms, volts },
                { Units.Ampere, amperes },
                { Units.AmpereRms, amperes },
                { Units.Ohm, new[] { MetricPrefix.None, MetricPrefix.Milli, MetricPrefix.Kilo, MetricPrefix.Mega, MetricPrefix.Giga } },
                { Units.Siemens, volts },
                { Units.Henry, new[] { MetricPrefix.Nano, MetricPrefix.Micro, MetricPrefix.Milli, MetricPrefix.None, MetricPrefix.Kilo } },
                { Units.Farad, new[] { MetricPrefix.Pico, MetricPrefix.Nano, MetricPrefix.Micro, MetricPrefix.Milli, MetricPrefix.None, MetricPrefix.Kilo } },
                { Units.Degree, new[] { MetricPrefix.None } },
                { Units.CustomUnit, new[] { MetricPrefix.None } },
            };
            var types = LcrMeasurementExtensions.LcrMeasurements.Concat(new[] { MeasurementType.SmuVoltage, MeasurementType.SmuCurrent });

            foreach (var type in types)
            {
                var units = MeasurementConfigurationFactory.CreateSourceAndSampleMeasurementConfiguration(type, DoubleFormattingMode.UseSignificantFigures, true).UnitInformation;
                Assert.Equal(expected[units.Units], units.SupportedEntryPrefixes);
            }
        }

        /// <summary>
        /// J15 read-back (Channel.QueryConfiguration -> TransientResponseConfiguration.QueryCustomParameters):
        /// a device that reports NotSupported leaves the shown mode as it was (the mend replaced an
        /// undeclared ArbitraryTransientResponse).
        /// </summary>
        [Fact]
        public void TransientResponseReadBackIgnoresNotSupported()
        {
            var driver = SimulatedSmuFixture.CreateDriverOperations();
            var source = new SourceIdentificationInformation(SimulatedSmuFixture.Source, SimulatedSmuDevice.SimulatedProductIdentifier, "localhost");
            var configuration = new TransientResponseConfiguration(source, (IDeviceCapabilities)new SimulatedSmuDevice("SMU1", 4).DeviceCapabilities, UpdateBehavior.OnConfigure, ChannelFunction.Sweep);

            foreach (var reported in new[] { TransientResponseMode.Fast, TransientResponseMode.NotSupported })
            {
                driver.ConfigureTransientResponse(SimulatedSmuFixture.Source, reported);
                driver.QueryAdvancedOptions(SimulatedSmuFixture.Source, out _, out _, out TransientResponseMode transientResponseMode, out _, out _, out _);
                using (var setter = new BatchedAttributeSetter(new NoChannelsMemento()))
                {
                    // The channel is read only for custom parameters, which sweep channels do not offer.
                    configuration.QueryCustomParameters(null, driver, transientResponseMode, setter);
                }

                Assert.Equal(TransientResponseMode.Fast, configuration.TransientResponseMode.CurrentValue);
            }
        }

        /// <summary>The memento the batched setter locks on (a proxy cannot implement its internal members).</summary>
        private sealed class NoChannelsMemento : IInstrumentMemento
        {
            public IEnumerable<IChannel> Channels => Array.Empty<IChannel>();

            public IEnumAttribute<MonitorMode> MonitorMode => null;

            public IEnumAttribute<DebugStatus> DebugStatus => null;

            public IPinMapService PinMapService => null;

            public IDisposable GuardStateChangeWatcher() => null;

            IEnumerable<SourceAndSampleChannel> IInstrumentMemento.GetQualifyingChannelsForActiveSmuMode() => Array.Empty<SourceAndSampleChannel>();

            IEnumerable<SourceAndSampleChannel> IInstrumentMemento.GetChannelsInOperatingMode(OperatingMode operatingMode) => Array.Empty<SourceAndSampleChannel>();
        }
    }
}

/*
 * Exercises saving and restoring settings through the configuration lexicon into a JSON object,
 * mainly a channel's transient response settings on the simulated SMU. A helper builds a fresh
 * transient response configuration for the fixture source on device SMU1, so each save and restore
 * pair uses two separate objects. The tests cover reading back the saved function key,
 * round-tripping custom parameters, and keeping preset modes to one key. They also cover which
 * channel functions offer the custom mode and reading the mode back from the driver.
 */
using System.Linq;
using NationalInstruments.InstrumentFramework.Vps.Internal;
using Newtonsoft.Json.Linq;
using Xunit;
using static NationalInstruments.InstrumentFramework.Vps.Tests.SimulatedSmuFixture;

namespace NationalInstruments.InstrumentFramework.Vps.Tests
{
    /// <summary>
    /// J33 save and restore through the plug-in's <see cref="ConfigurationLexicon"/>, and J15 the transient
    /// response settings of a channel on the simulated SMU, which take part in it.
    /// </summary>
    public class ConfigurationExchangeTests
    {
        /// <summary>
        /// Looks up SMU1 in a new fixture device manager and builds the configuration from its
        /// product identifier, server and capabilities, with immediate updates. The given channel
        /// function decides whether Custom is offered.
        /// </summary>
        private static TransientResponseConfiguration CreateTransientResponse(ChannelFunction channelFunction)
        {
            var device = CreateDeviceManager().GetDeviceInformation("SMU1");
            return new TransientResponseConfiguration(new SourceIdentificationInformation(Source, device.ProductIdentifier, device.Server),
                (IDeviceCapabilities)device.DeviceCapabilities, UpdateBehavior.Immediate, channelFunction);
        }

        [Fact]
        public void TheSavedFunctionIsReadBackAndIsEmptyWhenAbsent()
        {
            var lexicon = new ConfigurationLexicon();

            // GetFunction reads the value under the lexicon's ActiveFunction key and returns an
            // empty string when that key is missing.
            Assert.Equal("SourceAndSample", lexicon.GetFunction(new JObject { [lexicon.ActiveFunction] = "SourceAndSample" }));
            Assert.Equal(string.Empty, lexicon.GetFunction(new JObject()));
        }

        [Fact]
        public void CustomTransientResponseRoundTripsWithItsParameters()
        {
            var saved = CreateTransientResponse(ChannelFunction.SourceAndSample);
            saved.TransientResponseMode.CurrentValue = TransientResponseMode.Custom;
            saved.VoltageGainBandwidth.CurrentValue = 5000;
            saved.AmperagePoleZeroRatio.CurrentValue = 0.7;
            var container = new JObject();
            // Saving uses one lexicon and restoring uses another new one, so the keys must not
            // depend on lexicon instance state. The same section name is used on both sides.
            new ConfigurationLexicon().ExchangeConfiguration(container, "Transient Response", saved, true);

            var restored = CreateTransientResponse(ChannelFunction.SourceAndSample);
            new ConfigurationLexicon().ExchangeConfiguration(container, "Transient Response", restored, false);

            Assert.Equal(TransientResponseMode.Custom, restored.TransientResponseMode.CurrentValue);
            Assert.Equal(5000, restored.VoltageGainBandwidth.CurrentValue);
            Assert.Equal(0.7, restored.AmperagePoleZeroRatio.CurrentValue);
        }

        [Fact]
        public void PresetTransientResponseSavesNoCustomParameters()
        {
            var saved = CreateTransientResponse(ChannelFunction.SourceAndSample);
            saved.TransientResponseMode.CurrentValue = TransientResponseMode.Fast;
            var container = new JObject();

            saved.ExchangeConfiguration(new ConfigurationLexicon(), container, true);

            // With a preset mode such as Fast, the container holds exactly one property, the mode
            // key, and no gain bandwidth or pole-zero values.
            Assert.Equal(new[] { new ConfigurationLexicon().TransientResponseMode }, container.Properties().Select(property => property.Name));
        }

        [Fact]
        public void CustomTransientResponseIsOfferedOnlyToSourceAndSampleChannels()
        {
            Assert.Contains(TransientResponseMode.Custom, CreateTransientResponse(ChannelFunction.SourceAndSample).TransientResponseMode.SupportedEnumValueInformationPairs.Keys);
            Assert.DoesNotContain(TransientResponseMode.Custom, CreateTransientResponse(ChannelFunction.Sweep).TransientResponseMode.SupportedEnumValueInformationPairs.Keys);
        }

        /// <summary>
        /// J15 read-back (Channel.QueryConfiguration -> TransientResponseConfiguration.QueryCustomParameters):
        /// a device that reports NotSupported leaves the shown mode as it was.
        /// </summary>
        [Fact]
        public void TransientResponseReadBackIgnoresNotSupported()
        {
            var driver = CreateDriverOperations();
            var configuration = CreateTransientResponse(ChannelFunction.Sweep);

            // First the device reports Fast, which the query applies; then it reports
            // NotSupported, which must leave Fast in place, so both passes expect Fast.
            foreach (var reported in new[] { TransientResponseMode.Fast, TransientResponseMode.NotSupported })
            {
                driver.ConfigureTransientResponse(Source, reported);
                // Only the transient response mode from the advanced options is used; the other
                // outputs are discarded.
                driver.QueryAdvancedOptions(Source, out _, out _, out TransientResponseMode transientResponseMode, out _, out _, out _);
                using (var setter = new BatchedAttributeSetter(CreateMemento()))
                {
                    // The channel is read only for custom parameters, which sweep channels do not offer.
                    configuration.QueryCustomParameters(null, driver, transientResponseMode, setter);
                }

                Assert.Equal(TransientResponseMode.Fast, configuration.TransientResponseMode.CurrentValue);
            }
        }
    }
}

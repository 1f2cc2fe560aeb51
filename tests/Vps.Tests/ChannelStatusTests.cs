/*
 * Checks two parts of the channel view without any UI. Channel list view options are written into
 * a JSON object and read back into a fresh instance, and pin-map channel groups are merged across
 * power instruments. Each test builds its inputs directly and asserts on the result.
 */
using System.Collections.Generic;
using NationalInstruments.InstrumentFramework.Vps.Internal;
using NationalInstruments.Semiconductor.Specifications;
using Newtonsoft.Json.Linq;
using Xunit;
using PinMapInstrument = NationalInstruments.Semiconductor.Specifications.IInstrument;

namespace NationalInstruments.InstrumentFramework.Vps.Tests
{
    /// <summary>
    /// J30 (channel list view options) and J31 (pin-map channel groups), at their WPF-free model parts.
    /// </summary>
    public class ChannelStatusTests
    {
        [Fact]
        public void ViewOptionsSurviveSaveAndRestore()
        {
            // The same container is written with the flag true and read back with false, so a
            // value only survives if both directions use the same key.
            var saved = new ChannelsViewOptions();
            saved.IsCompactView.CurrentValue = true;
            saved.ShowIdleChannels.CurrentValue = false;
            saved.ShowPowerCalculation.CurrentValue = true;
            var container = new JObject();
            saved.ExchangeConfiguration(new ConfigurationLexicon(), container, true);

            var restored = new ChannelsViewOptions();
            restored.ExchangeConfiguration(new ConfigurationLexicon(), container, false);

            Assert.True(restored.IsCompactView.CurrentValue);
            Assert.False(restored.ShowIdleChannels.CurrentValue);
            Assert.True(restored.ShowPowerCalculation.CurrentValue);
        }

        [Fact]
        public void PinMapGroupsOfTheSameNameJoinAcrossSmusAndOtherInstrumentsAreSkipped()
        {
            // Groups with the same name on different SMUs join into one list of
            // "instrument/channel" names in instrument order, so Vdd expects SMU1/0, SMU1/1,
            // SMU2/2. The multimeter passed between them adds nothing.
            var first = new NIDCPowerInstrument("SMU1");
            first.ChannelGroups["Vdd"] = new List<string> { "0", "1" };
            var second = new NIDCPowerInstrument("SMU2");
            second.ChannelGroups["Vdd"] = new List<string> { "2" };
            second.ChannelGroups["Io"] = new List<string> { "3" };
            var multimeter = SimulatedSmuFixture.Stand<PinMapInstrument>(("Name", "DMM1"), ("InstrumentType", "Multimeter"));

            var groups = PinMapHelpers.GetDCPowerChannelGroups(new PinMapInstrument[] { first, multimeter, second });

            // The SortedSet makes the key check independent of dictionary order.
            Assert.Equal(new[] { "Io", "Vdd" }, new SortedSet<string>(groups.Keys));
            Assert.Equal(new[] { "SMU1/0", "SMU1/1", "SMU2/2" }, groups["Vdd"]);
            Assert.Equal(new[] { "SMU2/3" }, groups["Io"]);
        }
    }
}

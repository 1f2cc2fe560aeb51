/*
 * Checks how Channel.GetSupportedRanges filters a channel's current ranges by ganging and by
 * pulsing, and how merged channel states map to a ganging configuration.
 */
using System;
using System.Linq;
using NationalInstruments.InstrumentFramework.Vps.Internal;
using Xunit;

namespace NationalInstruments.InstrumentFramework.Vps.Tests
{
    /// <summary>
    /// J22: the merged state picks the ranges a channel offers
    /// (ToGangingConfiguration -> Channel.GetSupportedRanges, as the Dc/Pulse QueryConfiguration joins them).
    /// </summary>
    public class RangeTests
    {
        /// <summary>
        /// Builds a bipolar symmetric amp range from 0 to the maximum, labelled with the maximum
        /// and tagged with a ganging and the pulsing-only and constant-output-only flags.
        /// </summary>
        private static IRange Amps(double maximum, GangingConfiguration ganging, bool pulsingOnly = false, bool constantOutputModeOnly = false)
        {
            return RangeFactory.CreateRange(0, maximum, UnitsFactory.CreateMetricUnits(Units.Amps), $"{maximum} A", 0, maximum,
                pulsingOnly, ganging, constantOutputModeOnly, false, RangeType.BipolarSymmetric);
        }

        [Theory]
        [InlineData(MergedChannels.Channels_23, 2.0)]
        [InlineData(MergedChannels.Channels_0123, 4.0)]
        public void MergedChannelsAreOfferedOnlyTheRangesOfTheirGanging(MergedChannels mergedChannels, double expectedMaximum)
        {
            var ranges = new[] { Amps(1, GangingConfiguration.X1), Amps(2, GangingConfiguration.X2), Amps(4, GangingConfiguration.X4) };

            // Channels 2 and 3 merge to X2 and keep only the 2 A range; all four merge to X4 and
            // keep only the 4 A range.
            var supported = Channel.GetSupportedRanges(ranges, false, mergedChannels.ToGangingConfiguration());

            Assert.Equal(new[] { expectedMaximum }, supported.Select(range => range.Maximum));
        }

        [Fact]
        public void AMergedStateTheCodeDoesNotKnowIsRefused()
        {
            // A value outside the enum's named members is rejected with
            // ArgumentOutOfRangeException rather than mapped to some ganging.
            Assert.Throws<ArgumentOutOfRangeException>(() => ((MergedChannels)99).ToGangingConfiguration());
        }

        [Fact]
        public void PulsingReplacesTheDcRangeOfTheSameMaximumAndDropsConstantOutputOnlyRanges()
        {
            var dc = Amps(1, GangingConfiguration.X1);
            var pulsed = Amps(1, GangingConfiguration.X1, pulsingOnly: true);
            var constantOnly = Amps(0.01, GangingConfiguration.X1, constantOutputModeOnly: true);
            var ranges = new[] { dc, pulsed, constantOnly };

            // Without pulsing, the DC 1 A range and the constant-output-only range are kept and
            // the pulsing-only one is dropped. With pulsing, the pulsed 1 A range replaces the DC
            // range of the same maximum and the constant-output-only range is dropped.
            Assert.Equal(new[] { dc, constantOnly }, Channel.GetSupportedRanges(ranges, false, GangingConfiguration.X1).Cast<IRange>());
            Assert.Equal(new[] { pulsed }, Channel.GetSupportedRanges(ranges, true, GangingConfiguration.X1).Cast<IRange>());
        }
    }
}

using Xunit;

namespace NationalInstruments.InstrumentFramework.Vps.Tests
{
    public class MeasurementAutorangeSettingsTests
    {
        [Fact]
        public void SettingsThatDifferInOneValueAreNotEqual()
        {
            var first = new SmuMeasurementAutorangeSettings { IsSmuMeasurementAutorangeEnabled = true, MinimumApertureTime = 1 };
            var second = first with { MinimumApertureTime = 2 };

            Assert.NotEqual(first, second);
            Assert.Equal(first, second with { MinimumApertureTime = 1 });
        }
    }
}

/*
 * Uses xUnit to check three things. First, that the operating-mode predicates sort every mode into
 * exactly one family and that the combined predicates agree with the basic ones. Second, that
 * setpoint bounds follow range polarity and overranging. Third, that list import takes one column
 * from comma-separated file text or tab-separated clipboard text, and refuses missing columns,
 * lists over the limit and non-numeric cells. The tests share no state; the file test writes a
 * uniquely named temp file and deletes it in finally.
 */
using System;
using System.IO;
using System.Linq;
using NationalInstruments.Core.IO;
using NationalInstruments.InstrumentFramework.Vps.Internal;
using Xunit;
using Range = NationalInstruments.InstrumentFramework.Vps.Internal.Range;
using Strings = NationalInstruments.InstrumentFramework.Vps.Resources.Strings;

namespace NationalInstruments.InstrumentFramework.Vps.Tests
{
    /// <summary>
    /// J6–J12: the operating-mode families the strategies dispatch on, the setpoint bounds of a range
    /// (J6–J9) and the list data a list channel imports from a file or the clipboard (J10, J11).
    /// </summary>
    public class SourceAndSampleTests
    {
        [Fact]
        public void EverySourceAndSampleModeBelongsToExactlyOneFamily()
        {
            // Enum.GetValues enumerates every declared mode, so a mode added later that falls in
            // no family, or in two, fails this loop.
            foreach (OperatingMode mode in Enum.GetValues<OperatingMode>())
            {
                bool[] families = { mode.IsIdle(), mode.IsDcMode(), mode.IsPulsingMode(), mode.IsListMode(), mode.IsLcrMode() };
                Assert.Equal(1, families.Count(isInFamily => isInFamily));
                Assert.Equal(mode.IsListMode() || mode.IsPulsingMode(), mode.IsListOrPulsingMode());
                Assert.False(mode.IsAnyVoltageMode() && mode.IsAnyAmperageMode());
                Assert.Equal(mode.IsDcMode() || mode.IsPulsingMode() || mode.IsListMode(), mode.IsAnyVoltageMode() || mode.IsAnyAmperageMode());
                Assert.Equal(mode.IsDcVoltageOrListVoltageMode(), mode.IsAnyVoltageMode() && !mode.IsPulsingMode());
                Assert.Equal(mode.IsDcAmperageOrListAmperageMode(), mode.IsAnyAmperageMode() && !mode.IsPulsingMode());
                Assert.Equal(mode.IsLcrSweepMode(), mode.IsLcrMode() && mode != OperatingMode.LCR);
            }
        }

        [Theory]
        [InlineData(RangeType.BipolarSymmetric, false, -6, 6)]
        [InlineData(RangeType.BipolarAsymmetric, false, -1, 6)]
        [InlineData(RangeType.UnipolarNegative, false, -6, 1)]
        [InlineData(RangeType.BipolarSymmetric, true, -6.6, 6.6)]
        public void SetpointBoundsFollowTheRangePolarityAndOverranging(RangeType rangeType, bool overranging, double minimum, double maximum)
        {
            // An asymmetric -1..6 range makes each case show how bounds are derived: symmetric
            // mirrors the maximum to -6..6, asymmetric keeps -1..6, unipolar negative is expected
            // at -6..1, and overranging uses 6.6 mirrored to -6.6.
            var range = new Range { Minimum = -1, Maximum = 6, MinimumOverRange = -1.1, MaximumOverRange = 6.6, RangeType = rangeType };

            OperatingModeUtility.GetMinAndMaxForSetPointRange(range, overranging, out double actualMinimum, out double actualMaximum);

            // Comparing to 9 decimal places absorbs floating-point rounding in values such as
            // -6.6.
            Assert.Equal(minimum, actualMinimum, 9);
            Assert.Equal(maximum, actualMaximum, 9);
        }

        [Fact]
        public void ListImportReadsTheRequestedColumnOfAFileOrTheClipboard()
        {
            // The GUID in the name keeps parallel or repeated runs from sharing a file.
            string path = Path.Combine(Path.GetTempPath(), $"vps-list-{Guid.NewGuid():N}.csv");
            File.WriteAllText(path, "1.5,0.01\n2.5,0.02\n-3,0.03\n");
            try
            {
                // The column index is zero-based and 10 is the longest list accepted, as the
                // length test below shows.
                Assert.Equal(new[] { 1.5, 2.5, -3 }, ListDataUtility.ParseCsvFileData(path, 0, 10));
                Assert.Equal(new[] { 0.01, 0.02, 0.03 }, ListDataUtility.ParseCsvFileData(path, 1, 10));
            }
            finally
            {
                File.Delete(path);
            }

            // Clipboard text is split on tabs, so column 1 yields the second value of each row.
            Assert.Equal(new[] { 0.1, 0.2 }, ListDataUtility.ParseCsvClipBoardData("1\t0.1\n2\t0.2\n", 1, 10));
        }

        [Fact]
        public void ListImportRefusesMissingColumnsTooLongListsAndUnreadableText()
        {
            // Asking for column 1 of a one-column row fails; given a source path, the message
            // names the file.
            var missingColumn = Assert.Throws<InvalidFileException>(() => ListDataUtility.GetAttributeValueFromParsedData(new[] { new[] { 1.0 } }, 1, 10, "/tmp/steps.csv"));
            Assert.Contains("steps.csv", missingColumn.Message);

            // Without a path the failure is reported with the clipboard message instead.
            Assert.Equal(Strings.PasteFromClipBoardErrorDescription,
                Assert.Throws<InvalidFileException>(() => ListDataUtility.GetAttributeValueFromParsedData(new[] { new[] { 1.0 } }, 1, 10)).Message);

            // Three rows against a limit of 2 raise a different exception type, whose message
            // carries both counts.
            var tooLong = Assert.Throws<InstrumentFrameworkException>(() => ListDataUtility.ParseCsvClipBoardData("1\n2\n3\n", 0, 2));
            Assert.Equal(string.Format(Strings.SequenceLengthError, 3, 2), tooLong.Message);

            // A non-numeric cell such as volts is reported as unreadable pasted data.
            Assert.Equal(Strings.PasteFromClipBoardErrorDescription,
                Assert.Throws<InvalidFileException>(() => ListDataUtility.ParseCsvClipBoardData("1\nvolts\n", 0, 10)).Message);
        }
    }
}

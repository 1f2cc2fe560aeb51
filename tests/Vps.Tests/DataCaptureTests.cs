/*
 * Checks the comma-separated header and record lines that data capture items produce for
 * source-and-sample channels, single- and two-channel sweeps, and configuration metadata. It also
 * checks the names given to captured measurement types. Each test instance switches the current
 * culture to invariant and restores it on dispose, which xUnit calls after each test. That way
 * numbers format as "1.5" rather than with a local decimal comma that would break the comma split.
 */
using System;
using System.Globalization;
using System.Linq;
using NationalInstruments.InstrumentFramework.Controls;
using NationalInstruments.InstrumentFramework.Vps.Internal;
using Xunit;
using Strings = NationalInstruments.InstrumentFramework.Vps.Resources.Strings;

namespace NationalInstruments.InstrumentFramework.Vps.Tests
{
    /// <summary>
    /// J36: the records a data capture writes for source-and-sample channels and sweeps; every value has
    /// to sit under its column name.
    /// </summary>
    public class DataCaptureTests : IDisposable
    {
        private readonly CultureInfo _culture = CultureInfo.CurrentCulture;

        public DataCaptureTests()
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        }

        public void Dispose()
        {
            CultureInfo.CurrentCulture = _culture;
        }

        /// <summary>
        /// Finds the column's index in the split header and takes the same index from the split
        /// record. A missing column gives -1 and the indexer throws, and a value holding a comma
        /// would shift every later column.
        /// </summary>
        private static string ValueUnder(IDataItem item, string columnName)
        {
            return item.FormattedRecord.Split(',')[Array.IndexOf(item.FormattedHeader.Split(','), columnName)];
        }

        [Fact]
        public void SourceAndSampleRecordHasItsReadbacksUnderTheirColumns()
        {
            var item = new SourceAndSampleDataItem { TimeStamp = PrecisionDateTime.Now, VoltageReadBackValue = 1.5, AmperageReadBackValue = 0.0015, InCompliance = true, TimeFormat = TimeFormat.DateAndTime };

            Assert.Equal("1.5", ValueUnder(item, Strings.CaptureDataVoltage));
            Assert.Equal("0.0015", ValueUnder(item, Strings.CaptureDataCurrent));
            Assert.Equal("True", ValueUnder(item, Strings.CaptureDataInCompliance));
            // The empty record must have as many fields as the header so that rows without
            // readings still line up.
            Assert.Equal(item.FormattedHeader.Split(',').Length, SourceAndSampleDataItem.EmptyRecord.Split(',').Length);
        }

        [Theory]
        [InlineData(OperatingMode.ConstantVoltage, OperatingMode.ConstantCurrent)]
        [InlineData(OperatingMode.ConstantCurrent, OperatingMode.ConstantVoltage)]
        public void SweepRecordsPutTheSourcedQuantityUnderItsColumn(OperatingMode innerMode, OperatingMode outerMode)
        {
            // Run once with each inner mode, the readbacks must land under the same voltage and
            // current columns whichever quantity is sourced. InCompliance is left unset and reads
            // back as False.
            var single = new SingleChannelSweepDataItem(innerMode) { VoltageReadBackValue = 2, AmperageReadBackValue = 0.002 };
            Assert.Equal("2", ValueUnder(single, Strings.CaptureDataVoltage));
            Assert.Equal("0.002", ValueUnder(single, Strings.CaptureDataCurrent));
            Assert.Equal("False", ValueUnder(single, Strings.CaptureDataInCompliance));

            var two = new TwoChannelSweepDataItem(innerMode, outerMode)
            {
                InnerChannelVoltageReadBackValue = 3,
                InnerChannelAmperageReadBackValue = 0.003,
                OuterChannelVoltageReadBackValue = "4",
                OuterChannelAmperageReadBackValue = "0.004",
                OuterChannelInCompliance = true
            };
            Assert.Equal("3", ValueUnder(two, Strings.CaptureDataInnerChannelVoltage));
            Assert.Equal("0.003", ValueUnder(two, Strings.CaptureDataInnerChannelCurrent));
            Assert.Equal("4", ValueUnder(two, Strings.CaptureDataOuterChannelVoltage));
            Assert.Equal("0.004", ValueUnder(two, Strings.CaptureDataOuterChannelCurrent));
            Assert.Equal("True", ValueUnder(two, Strings.CaptureDataOuterChannelComplianceStatus));
        }

        [Fact]
        public void CapturedMeasurementsAreNamedByQuantity()
        {
            // LcrDcBias is left out of the check; every remaining type must get a non-empty name.
            var named = Enum.GetValues<MeasurementType>().Where(type => type != MeasurementType.LcrDcBias).ToList();
            var names = named.Select(DataCaptureMeasurement.GetDataCaptureNameFromMeasurementType).ToList();

            Assert.All(names, name => Assert.False(string.IsNullOrEmpty(name)));
            Assert.Equal(Strings.CaptureDataVoltage, DataCaptureMeasurement.GetDataCaptureNameFromMeasurementType(MeasurementType.LcrDcVoltageLevel));
            Assert.Equal(Strings.CaptureDataCurrent, DataCaptureMeasurement.GetDataCaptureNameFromMeasurementType(MeasurementType.LcrDcCurrentLevel));
            // The distinct count must be exactly two below the number of types, which allows two
            // repeated names. Examples are the DC voltage and current levels sharing the plain
            // voltage and current captions asserted above.
            Assert.Equal(named.Count - 2, names.Distinct().Count());
        }

        [Fact]
        public void ConfigurationMetadataIsOneLabelledRecordWithoutHeader()
        {
            var item = new MetadataItem("{\"SMU Mode\":\"SourceAndSample\"}");

            // Metadata is a single record of the label and the raw JSON joined by one comma, with
            // an empty header.
            Assert.Equal(Strings.CaptureDataMetaData + ",{\"SMU Mode\":\"SourceAndSample\"}", item.FormattedRecord);
            Assert.Equal(string.Empty, item.FormattedHeader);
        }
    }
}

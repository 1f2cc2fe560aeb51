/*
 * Builds data capture records for the instrument's current SMU mode and appends them to the
 * caller's list; nothing is kept between calls. CollectChannelData picks one of three paths by
 * SmuMode: a single-channel sweep, a two-channel sweep, or, for any other mode, source-and-sample
 * readbacks. The sweep paths find the inner and outer channels by their sweep role and turn each
 * channel's last sweep into voltage, current and compliance arrays through CreateSweepChannelData,
 * then emit one record per sweep point. The source-and-sample path emits one record per captured
 * channel with its timestamp, readbacks and compliance flag.
 */
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.InstrumentFramework.Controls;
using NationalInstruments.InstrumentFramework.Vps.Resources;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Turns the channel data of the active SMU mode into data capture records: the latest readbacks of
    /// the source-and-sample channels, or the points of the last sweep.
    /// </summary>
    internal static class TdmsCaptureHelper
    {
        /// <summary>
        /// Adds the records of the active SMU mode to <paramref name="dataItems"/>.
        /// </summary>
        /// <param name="instrumentViewModel">The view model of the instrument, or null before it exists;
        /// while it shows pins, only the channels it shows are captured.</param>
        /// <param name="instrumentMemento">The memento of the instrument.</param>
        /// <param name="dataItems">The list the records are added to.</param>
        public static void CollectChannelData(InstrumentViewModel instrumentViewModel, InstrumentMemento instrumentMemento, IList<DataCapture.IDataItem> dataItems)
        {
            switch (instrumentMemento.SmuMode.CurrentValue)
            {
                case SmuMode.SingleChannelSweep:
                    CollectSingleChannelSweepData(instrumentMemento, dataItems);
                    break;
                case SmuMode.TwoChannelSweep:
                    CollectTwoChannelSweepData(instrumentMemento, dataItems);
                    break;
                default:
                    CollectSourceAndSampleData(instrumentViewModel, instrumentMemento, dataItems);
                    break;
            }
        }

        private static void CollectSourceAndSampleData(InstrumentViewModel instrumentViewModel, InstrumentMemento instrumentMemento, IList<DataCapture.IDataItem> dataItems)
        {
            // A null view model falls back to the memento's enabled channels that pass the user
            // filter; in pin-aware mode only the shown source-and-sample channels that are enabled
            // are taken.
            IEnumerable<SourceAndSampleChannel> channels = instrumentViewModel != null && instrumentViewModel.IsInPinAwareMode
                ? instrumentViewModel.PinAwareChannels.OfType<SourceAndSampleChannel>().Where(channel => channel.Enabled.CurrentValue)
                : instrumentMemento.EnabledChannels.Where(channel => channel.MatchesUserFilter);

            foreach (var channel in channels)
            {
                dataItems.Add(new SourceAndSampleDataItem
                {
                    TimeStamp = channel.Timestamp.CurrentValue,
                    VoltageReadBackValue = channel.MeasurementReadbacks.GetReadback(MeasurementType.SmuVoltage).CurrentValue,
                    AmperageReadBackValue = channel.MeasurementReadbacks.GetReadback(MeasurementType.SmuCurrent).CurrentValue,
                    InCompliance = channel.InCompliance.CurrentValue,
                    TimeFormat = TimeFormat.DateAndTime
                });
            }
        }

        private static void CollectSingleChannelSweepData(InstrumentMemento instrumentMemento, IList<DataCapture.IDataItem> dataItems)
        {
            var innerChannel = GetSweepChannel(instrumentMemento, SweepChannelType.Inner);
            // Without an inner sweep channel there is nothing to capture, so no records are added.
            if (innerChannel == null)
            {
                return;
            }

            var operatingMode = innerChannel.OperatingMode.CurrentValue;
            var channelData = CreateSweepChannelData(innerChannel);
            // First cannot fail here, because CreateSweepChannelData always adds both a voltage
            // and a current measurement and exactly one compliance entry.
            var voltages = channelData.MeasurementData.First(measurement => measurement.MeasurementType == MeasurementType.SmuVoltage).Data;
            var currents = channelData.MeasurementData.First(measurement => measurement.MeasurementType == MeasurementType.SmuCurrent).Data;
            var compliance = channelData.ComplianceData.First().ComplianceData;
            // The voltage and current arrays are the X and Y arrays of the same points, so they
            // have as many entries as XDataPoints and indexing by step stays in range.
            for (int step = 0; step < channelData.XDataPoints.Length; step++)
            {
                // The compliance array may be shorter than the points; a step past its end is
                // recorded as not in compliance.
                dataItems.Add(new SingleChannelSweepDataItem(operatingMode)
                {
                    StepNumber = step,
                    VoltageReadBackValue = voltages[step],
                    AmperageReadBackValue = currents[step],
                    InCompliance = step < compliance.Length && compliance[step]
                });
            }
        }

        /// <summary>
        /// One record per inner sweep point; the outer channel values belong to the outer step the inner
        /// point was taken at and stay empty where the outer channel has no reading for that step.
        /// </summary>
        private static void CollectTwoChannelSweepData(InstrumentMemento instrumentMemento, IList<DataCapture.IDataItem> dataItems)
        {
            var innerChannel = GetSweepChannel(instrumentMemento, SweepChannelType.Inner);
            var outerChannel = GetSweepChannel(instrumentMemento, SweepChannelType.Outer);
            // Both roles must be filled; if either channel is missing, no records are added.
            if (innerChannel == null || outerChannel == null)
            {
                return;
            }

            var innerData = CreateSweepChannelData(innerChannel);
            var outerData = CreateSweepChannelData(outerChannel);
            var innerVoltages = innerData.MeasurementData.First(measurement => measurement.MeasurementType == MeasurementType.SmuVoltage).Data;
            var innerCurrents = innerData.MeasurementData.First(measurement => measurement.MeasurementType == MeasurementType.SmuCurrent).Data;
            var innerCompliance = innerData.ComplianceData.First().ComplianceData;
            var outerVoltages = outerData.MeasurementData.First(measurement => measurement.MeasurementType == MeasurementType.SmuVoltage).Data;
            var outerCurrents = outerData.MeasurementData.First(measurement => measurement.MeasurementType == MeasurementType.SmuCurrent).Data;
            var outerCompliance = outerData.ComplianceData.First().ComplianceData;
            // Each outer step is assumed to hold one full inner sweep of NumberOfSweepPoints
            // points. Clamping to at least 1 keeps the division below from dividing by zero when
            // the point count is 0.
            int innerPointsPerOuterStep = System.Math.Max(1, (int)innerChannel.NumberOfSweepPoints.CurrentValue);

            for (int point = 0; point < innerData.XDataPoints.Length; point++)
            {
                // Maps an inner point to its outer step by integer division: with 5 inner points
                // per step, point 12 gives 12 / 5 = 2, the third outer step.
                int outerStep = point / innerPointsPerOuterStep;
                // If the outer sweep has fewer readings than that step, for example 2 readings for
                // step 2, the outer values stay empty instead of indexing past the array.
                bool hasOuterReading = outerStep < outerData.XDataPoints.Length;
                // Outer readbacks are written as strings formatted with the invariant culture, so
                // an empty string can mark a step that has no reading, while the inner values stay
                // numbers.
                dataItems.Add(new TwoChannelSweepDataItem(innerChannel.OperatingMode.CurrentValue, outerChannel.OperatingMode.CurrentValue)
                {
                    InnerChannelVoltageReadBackValue = innerVoltages[point],
                    InnerChannelAmperageReadBackValue = innerCurrents[point],
                    InnerChannelInCompliance = point < innerCompliance.Length && innerCompliance[point],
                    OuterChannelVoltageReadBackValue = hasOuterReading ? outerVoltages[outerStep].ToString(System.Globalization.CultureInfo.InvariantCulture) : string.Empty,
                    OuterChannelAmperageReadBackValue = hasOuterReading ? outerCurrents[outerStep].ToString(System.Globalization.CultureInfo.InvariantCulture) : string.Empty,
                    OuterChannelInCompliance = outerStep < outerCompliance.Length && outerCompliance[outerStep]
                });
            }
        }

        private static SweepChannel GetSweepChannel(InstrumentMemento instrumentMemento, SweepChannelType sweepChannelType)
        {
            // Returns the first channel in the given sweep role, or null when no channel has it.
            return instrumentMemento.Channels.OfType<SweepChannel>().FirstOrDefault(channel => channel.SweepChannelType.CurrentValue == sweepChannelType);
        }

        /// <summary>
        /// Collects the points of the last sweep of a channel. The sourced quantity is the X value of each
        /// point: the voltage in constant-voltage mode and the current otherwise.
        /// </summary>
        private static DataCaptureChannelData<double> CreateSweepChannelData(SweepChannel channel)
        {
            var points = channel.SmuSweepPointCollection.CurrentValue.ToList();
            // The swept quantity is X: in constant-voltage mode X holds voltages and Y holds
            // currents; in every other mode the two are swapped, which the measurements below
            // undo.
            bool sourcesVoltage = channel.OperatingMode.CurrentValue == OperatingMode.ConstantVoltage;
            double[] xValues = points.Select(point => point.X).ToArray();
            double[] yValues = points.Select(point => point.Y).ToArray();
            var measurements = new[]
            {
                new DataCaptureMeasurement(MeasurementType.SmuVoltage, Strings.VoltageAxisLabel, sourcesVoltage ? xValues : yValues),
                new DataCaptureMeasurement(MeasurementType.SmuCurrent, Strings.CurrentAxisLabel, sourcesVoltage ? yValues : xValues)
            };
            // Compliance flags are copied from the channel's SMU compliance configuration; their
            // count is not checked against the point count, so readers bound-check it.
            var compliance = new[]
            {
                new DataCaptureCompliance(Strings.Compliance, channel.SmuComplianceConfiguration.Compliance.GetCurrentValueOfArray().ToArray())
            };

            // The X values also set the number of records, since the sweep collectors loop over
            // XDataPoints.
            return new DataCaptureChannelData<double>(xValues, measurements, compliance);
        }
    }
}

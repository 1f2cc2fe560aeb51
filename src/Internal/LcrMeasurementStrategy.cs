/*
 * Drives the measurement display of a source-and-sample channel in LCR mode. The constructor
 * builds one measurement configuration per specification entry and two boolean compliance charts,
 * DC and AC, of equal capacity. For each sample, UpdateReadbackValues writes the latest values and
 * compliance flags into the channel's attributes. UpdateMeasurementValues appends them to the
 * chart collections. UpdateStatistics then reads the channel readbacks back, so it reflects
 * whatever UpdateReadbackValues last wrote. The same Measurements list is used for resizing,
 * clearing, synchronizing attributes and exchanging configuration through the lexicon.
 */
using NationalInstruments.Controls;
using NationalInstruments.InstrumentFramework.Vps.Internal;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using NationalInstruments.InstrumentFramework.Vps.Resources;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal sealed class LcrMeasurementStrategy : IMeasurementStrategy, IConfigurationExchange
    {
        private readonly SourceAndSampleChannel _sourceAndSampleChannel;
        /// <summary>
        /// The order here becomes the order of Measurements; only parallel capacitance and parallel
        /// resistance start enabled.
        /// </summary>
        private static readonly IEnumerable<(MeasurementType MeasurementType, bool EnableByDefault)> _measurementSpecification =
            new List<(MeasurementType, bool)>
            {
                (MeasurementType.LcrParallelCapacitance, true),
                (MeasurementType.LcrParallelInductance, false),
                (MeasurementType.LcrParallelResistance, true),
                (MeasurementType.LcrSeriesCapacitance, false),
                (MeasurementType.LcrSeriesInductance, false),
                (MeasurementType.LcrSeriesResistance, false),
                (MeasurementType.LcrDissipationFactor, false),
                (MeasurementType.LcrQualityFactor, false),
                (MeasurementType.LcrImpedanceReal, false),
                (MeasurementType.LcrImpedanceImaginary, false),
                (MeasurementType.LcrImpedanceMagnitude, false),
                (MeasurementType.LcrImpedancePhase, false),
                (MeasurementType.LcrAdmittanceReal, false),
                (MeasurementType.LcrAdmittanceImaginary, false),
                (MeasurementType.LcrAdmittanceMagnitude, false),
                (MeasurementType.LcrAdmittancePhase, false),
                (MeasurementType.LcrDcVoltageLevel, false),
                (MeasurementType.LcrDcCurrentLevel, false),
                (MeasurementType.LcrAcVoltageReal, false),
                (MeasurementType.LcrAcVoltageImaginary, false),
                (MeasurementType.LcrAcCurrentReal, false),
                (MeasurementType.LcrAcCurrentImaginary, false),
            };

        public LcrMeasurementStrategy(SourceAndSampleChannel sourceAndSampleChannel)
        {
            _sourceAndSampleChannel = sourceAndSampleChannel;
            // ToList materializes the configurations once, so every later enumeration of
            // Measurements sees the same objects instead of re-running the deferred Select and
            // creating new ones.
            Measurements = _measurementSpecification.Select(specification =>
                MeasurementConfigurationFactory.CreateSourceAndSampleMeasurementConfiguration(
                    specification.MeasurementType,
                    DoubleFormattingMode.UseSignificantFigures,
                    Constants.NumberOfDigitsForLcrMeasurementReadbacks,
                    specification.EnableByDefault)
                ).ToList();

            // Both compliance collections get this same capacity, and UpdateMeasurementSizes later
            // resizes them together with the measurement charts.
            var size = AxisUtilities.GetMaximumChartBufferSize(20d);
            // Compliance charts store one bool per timestamp, are always read-only and are updated
            // only remotely.
            var chartCollectionAttribute = AttributeFactory.CreateChartCollectionAttribute<PrecisionDateTime, bool>(AttributeAccessBehavior.AlwaysReadOnly,
                UpdateBehavior.OnlyUpdateRemotely,
                new HelpSource("Vps.SourceAndSampleChannel.ComplianceMeasurements"),
                new ChartCollection<PrecisionDateTime, bool>(size));

            var acChartCollectionAttribute = AttributeFactory.CreateChartCollectionAttribute<PrecisionDateTime, bool>(AttributeAccessBehavior.AlwaysReadOnly,
                UpdateBehavior.OnlyUpdateRemotely,
                new HelpSource("Vps.SourceAndSampleChannel.ComplianceMeasurements"),
                new ChartCollection<PrecisionDateTime, bool>(size));

            DcCompliance = new ComplianceConfiguration(Strings.ComplianceDc, chartCollectionAttribute);
            AcCompliance = new ComplianceConfiguration(Strings.ComplianceAc, acChartCollectionAttribute);
            // Exposed in DC-then-AC order.
            ComplianceConfigurations = new[] { DcCompliance, AcCompliance };
        }

        /// <summary>
        /// Returns all the measurements for the LCR Meter channel.
        /// </summary>
        public IEnumerable<SourceAndSampleMeasurementConfiguration> Measurements { get; }

        private ComplianceConfiguration DcCompliance { get; }

        private ComplianceConfiguration AcCompliance { get; }

        public void UpdateReadbackValues(IMeasurement measurement, bool isReadbackValueObsolete)
        {
            // The caller must pass an LcrMeasurement; any other type makes the cast yield null,
            // and the first member access below throws.
            var lcrMeasurement = measurement as LcrMeasurement;
            foreach (SourceAndSampleMeasurementConfiguration config in Measurements)
            {
                var measurementType = config.MeasurementType;
                var readback = _sourceAndSampleChannel.MeasurementReadbacks.GetReadback(measurementType);
                readback.CurrentValue = lcrMeasurement.GetMeasurement(measurementType);
                // Every configuration, enabled or not, gets the same warning flag, true when
                // either DC or AC compliance is reached, so all readouts warn together.
                config.ShowWarning.CurrentValue = lcrMeasurement.DcInCompliance || lcrMeasurement.AcInCompliance;
            }
            // The combined flag is DC OR AC; the two separate flags below keep each source visible
            // on its own.
            _sourceAndSampleChannel.InCompliance.CurrentValue = lcrMeasurement.DcInCompliance || lcrMeasurement.AcInCompliance;
            _sourceAndSampleChannel.InAcCompliance.CurrentValue = lcrMeasurement.AcInCompliance;
            _sourceAndSampleChannel.InDcCompliance.CurrentValue = lcrMeasurement.DcInCompliance;
            _sourceAndSampleChannel.Timestamp.CurrentValue = lcrMeasurement.TimeStamp;
            _sourceAndSampleChannel.IsReadbackValueObsolete.CurrentValue = isReadbackValueObsolete;
            // When the measurement carries no impedance range, the channel keeps its previous
            // range value.
            if (lcrMeasurement.ImpedanceRange != null)
            {
                _sourceAndSampleChannel.LcrConfiguration.LcrImpedanceRange.CurrentValue = lcrMeasurement.ImpedanceRange.Value;
            }
        }

        public void UpdateMeasurementValues(IMeasurement measurement, bool isReadbackValueObsolete)
        {
            var lcrMeasurement = measurement as LcrMeasurement;
            // For an obsolete sample, each chart still gets a point at this timestamp, but with
            // NaN and false compliance instead of stale readings, so all collections stay aligned
            // point for point.
            if (isReadbackValueObsolete)
            {
                foreach (SourceAndSampleMeasurementConfiguration config in Measurements)
                {
                    config.ChartCollection.Append(lcrMeasurement!.TimeStamp, double.NaN);
                }
                DcCompliance.ChartCollectionAttribute.Append(lcrMeasurement!.TimeStamp, false);
                AcCompliance.ChartCollectionAttribute.Append(lcrMeasurement!.TimeStamp, false);
            }
            else
            {
                foreach (SourceAndSampleMeasurementConfiguration config in Measurements)
                {
                    var measurementType = config.MeasurementType;
                    config.ChartCollection.Append(lcrMeasurement.TimeStamp, lcrMeasurement.GetMeasurement(measurementType));
                }
                DcCompliance.ChartCollectionAttribute.Append(lcrMeasurement.TimeStamp, lcrMeasurement.DcInCompliance);
                AcCompliance.ChartCollectionAttribute.Append(lcrMeasurement.TimeStamp, lcrMeasurement.AcInCompliance);
            }
        }

        /// <summary>
        /// Resizes every chart, including disabled ones and both compliance charts, so their
        /// capacities stay equal.
        /// </summary>
        public void UpdateMeasurementSizes(int newSize)
        {
            foreach (SourceAndSampleMeasurementConfiguration config in Measurements)
            {
                config.ChartCollection.UpdateCapacity(newSize);
            }
            DcCompliance.ChartCollectionAttribute.UpdateCapacity(newSize);
            AcCompliance.ChartCollectionAttribute.UpdateCapacity(newSize);
        }

        /// <summary>
        /// Checks only the first enabled measurement's chart. It returns true when nothing is
        /// enabled or that chart holds fewer than two points. Otherwise the new timestamp must be
        /// strictly later than the chart's last index: a last point at t=5 with a new t=5 gives
        /// false.
        /// </summary>
        public bool IsTimeStampMonotonic(PrecisionDateTime timeStamp)
        {
            var measurements = EnabledMeasurements;
            if (!measurements.Any())
            {
                return true;
            }

            var firstMeasurement = measurements.First();
            if (firstMeasurement.ChartCollection.CurrentValue.Any() &&
                firstMeasurement.ChartCollection.CurrentValue.Count > 1)
            {
                return firstMeasurement.ChartCollection.CurrentValue.Last().Index < timeStamp;
            }

            return true;
        }

        public void ClearMeasurements()
        {
            foreach (SourceAndSampleMeasurementConfiguration config in Measurements)
            {
                config.ChartCollection.Clear();
            }
            DcCompliance.ChartCollectionAttribute.Clear();
            AcCompliance.ChartCollectionAttribute.Clear();
        }

        /// <summary>
        /// Only enabled measurements are updated, using the channel readback values; run it after
        /// UpdateReadbackValues so the statistics see the current sample.
        /// </summary>
        public void UpdateStatistics(IDriverOperations driverOperations)
        {
            var enabledMeasurements = Measurements.Where(m => m.Enabled.CurrentValue);
            foreach (SourceAndSampleMeasurementConfiguration config in enabledMeasurements)
            {
                var valueAttribute = _sourceAndSampleChannel.MeasurementReadbacks.GetReadback(config.MeasurementType);
                config.Statistics.UpdateWithValue(valueAttribute.CurrentValue);
            }
        }

        /// <summary>
        /// Resets the statistics of every measurement, including disabled ones.
        /// </summary>
        public void ResetStatistics()
        {
            foreach (SourceAndSampleMeasurementConfiguration config in Measurements)
            {
                config.Statistics.ResetStatistics();
            }
        }

        /// <summary>
        /// Returns the DC and AC compliance chart attributes first, then each measurement's
        /// synchronized attributes in Measurements order.
        /// </summary>
        public IEnumerable<IAttribute> CollectSynchronizedAttributes()
        {
            var attributes = new List<IAttribute>()
            {
                DcCompliance.ChartCollectionAttribute,
                AcCompliance.ChartCollectionAttribute
            };
            foreach (SourceAndSampleMeasurementConfiguration config in Measurements)
            {
                attributes.AddRange(config.CollectSynchronizedMeasurementAttributes());
            }
            return attributes;
        }

        /// <summary>
        /// The export flag sets the direction: each configuration is written to or read from the
        /// container under its own LexiconKey, disabled ones included.
        /// </summary>
        public void ExchangeConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export)
        {
            foreach (var config in Measurements)
            {
                lexicon.ExchangeConfiguration(
                    container,
                    config.LexiconKey,
                    config,
                    export);
            }
        }

        /// <summary>
        /// Evaluated lazily on each access, so it reflects the Enabled values at the time it is
        /// enumerated.
        /// </summary>
        public IEnumerable<SourceAndSampleMeasurementConfiguration> EnabledMeasurements
            => Measurements.Where(m => m.Enabled.CurrentValue);

        public IEnumerable<ComplianceConfiguration> ComplianceConfigurations { get; }
    }
}

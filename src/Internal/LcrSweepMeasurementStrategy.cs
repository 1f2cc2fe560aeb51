/*
 * Holds the LCR measurement configurations of a sweep channel and moves acquired LcrMeasurement
 * results into channel readbacks, plotted samples and compliance flags. The constructor registers
 * one configuration per LCR measurement type, takes the first enabled-set snapshot and creates the
 * DC and AC compliance configurations. UpdateReadbackValues handles a single reading,
 * UpdateMeasurementValues appends a batch of sweep points paired with x values from the channel's
 * sweep sequence cache, and ClearMeasurements empties samples and compliance. Which measurements
 * receive data depends on the snapshot, not the live Enabled flags, so Enabled changes take effect
 * only after UpdateEnabledMeasurementsSnapshot runs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Newtonsoft.Json.Linq;
using NationalInstruments.InstrumentFramework.Vps.Internal;

namespace NationalInstruments.InstrumentFramework.Vps.Internal;

/// <summary>
/// A measurement strategy for LCR sweep channels.
/// </summary>
internal sealed class LcrSweepMeasurementStrategy : IConfigurationExchange
{
    private readonly SweepChannel _sweepChannel;
    private readonly SweepComplianceConfiguration _dcCompliance;
    private readonly SweepComplianceConfiguration _acCompliance;
    /// <summary>
    /// Keyed by measurement type; the constructor registers each LCR type once.
    /// </summary>
    private readonly Dictionary<MeasurementType, SweepMeasurementConfiguration> _measurements = new();

    // Enabled measurements are implemented as snapshot attributes so that acquisition (via UpdateMeasurementValues()) is
    // based on the state of measurements when the sweep was started. Changes to the enabled
    // measurements between acquisitions do not affect the ongoing sweep.
    private readonly IArrayAttribute<MeasurementType> _enabledMeasurementsSnapshot =
        AttributeFactory.CreateArrayAttribute<MeasurementType>(
            AttributeAccessBehavior.AlwaysReadWrite,
            UpdateBehavior.Synchronized,
            new HelpSource());

    public LcrSweepMeasurementStrategy(SweepChannel sweepChannel)
    {
        _sweepChannel = sweepChannel;

        // Enabled by default.
        AddEnabledMeasurementConfiguration(MeasurementType.LcrParallelCapacitance);
        AddDisabledMeasurementConfiguration(MeasurementType.LcrParallelInductance);
        // Only parallel capacitance and parallel resistance start enabled, the same two types the
        // view model strategy shows in its non-scrollable readback list.
        AddEnabledMeasurementConfiguration(MeasurementType.LcrParallelResistance);

        // Disabled by default.
        AddDisabledMeasurementConfiguration(MeasurementType.LcrSeriesCapacitance);
        AddDisabledMeasurementConfiguration(MeasurementType.LcrSeriesInductance);
        AddDisabledMeasurementConfiguration(MeasurementType.LcrSeriesResistance);
        AddDisabledMeasurementConfiguration(MeasurementType.LcrDissipationFactor);
        AddDisabledMeasurementConfiguration(MeasurementType.LcrQualityFactor);
        AddDisabledMeasurementConfiguration(MeasurementType.LcrImpedanceReal);
        AddDisabledMeasurementConfiguration(MeasurementType.LcrImpedanceImaginary);
        AddDisabledMeasurementConfiguration(MeasurementType.LcrImpedanceMagnitude);
        AddDisabledMeasurementConfiguration(MeasurementType.LcrImpedancePhase);
        AddDisabledMeasurementConfiguration(MeasurementType.LcrAdmittanceReal);
        AddDisabledMeasurementConfiguration(MeasurementType.LcrAdmittanceImaginary);
        AddDisabledMeasurementConfiguration(MeasurementType.LcrAdmittanceMagnitude);
        AddDisabledMeasurementConfiguration(MeasurementType.LcrAdmittancePhase);
        AddDisabledMeasurementConfiguration(MeasurementType.LcrDcVoltageLevel);
        AddDisabledMeasurementConfiguration(MeasurementType.LcrDcCurrentLevel);
        AddDisabledMeasurementConfiguration(MeasurementType.LcrAcVoltageReal);
        AddDisabledMeasurementConfiguration(MeasurementType.LcrAcVoltageImaginary);
        AddDisabledMeasurementConfiguration(MeasurementType.LcrAcCurrentReal);
        AddDisabledMeasurementConfiguration(MeasurementType.LcrAcCurrentImaginary);

        // Taken after every configuration exists, so the snapshot starts with exactly the two
        // enabled types.
        UpdateEnabledMeasurementsSnapshot();

        // ComplianceConfigurations lists DC first, then AC.
        _dcCompliance = SweepComplianceConfiguration.Create(
            Resources.Strings.ComplianceDc,
            "Vps.SweepChannel.LcrSweepMeasurementStrategy.DcCompliance");
        _acCompliance = SweepComplianceConfiguration.Create(
            Resources.Strings.ComplianceAc,
            "Vps.SweepChannel.LcrSweepMeasurementStrategy.AcCompliance");
        ComplianceConfigurations = new[] { _dcCompliance, _acCompliance };
    }

    /// <summary>
    /// Gets all supported measurement configurations.
    /// </summary>
    public IEnumerable<SweepMeasurementConfiguration> Measurements => _measurements.Values;

    /// <summary>
    /// Gets enabled measurement configurations.
    /// </summary>
    public IEnumerable<BaseMeasurementConfiguration> EnabledMeasurements => Measurements.Where(m => m.Enabled.CurrentValue);

    /// <summary>
    /// Gets the supported compliance configurations.
    /// </summary>
    public IEnumerable<SweepComplianceConfiguration> ComplianceConfigurations { get; }

    /// <summary>
    /// The dictionary indexer throws KeyNotFoundException for a type the constructor did not
    /// register.
    /// </summary>
    public SweepMeasurementConfiguration GetMeasurementConfiguration(MeasurementType measurementType) => _measurements[measurementType];

    /// <summary>
    /// Updates readback values.
    /// </summary>
    public void UpdateReadbackValues(IMeasurement measurement)
    {
        // The measurement must be an LcrMeasurement; any other type leaves this null and the first
        // member access below throws.
        var lcrMeasurement = measurement as LcrMeasurement;
        foreach (var readback in Measurements)
        {
            var measurementType = readback.MeasurementType;
            // The channel readback is written for every type, whereas the configuration value
            // below is written only for types in the snapshot.
            _sweepChannel.MeasurementReadbacks.GetReadback(measurementType).CurrentValue =
                lcrMeasurement.GetMeasurement(measurementType);

            if (_enabledMeasurementsSnapshot.CurrentValue.Contains(measurementType))
            {
                readback.Value.CurrentValue = lcrMeasurement.GetMeasurement(measurementType);
            }
            else
            {
                // Types missing from the snapshot get NaN instead of a measured value.
                readback.Value.CurrentValue = double.NaN;
            }

            // Every configuration shows the warning when either the DC or the AC compliance flag
            // is set.
            readback.ShowWarning.CurrentValue = lcrMeasurement.DcInCompliance || lcrMeasurement.AcInCompliance;
        }

        _sweepChannel.InCompliance.CurrentValue = lcrMeasurement.DcInCompliance || lcrMeasurement.AcInCompliance;
        _sweepChannel.InAcCompliance.CurrentValue = lcrMeasurement.AcInCompliance;
        _sweepChannel.InDcCompliance.CurrentValue = lcrMeasurement.DcInCompliance;
        _sweepChannel.Timestamp.CurrentValue = lcrMeasurement.TimeStamp;
        // Marks the readback values just written as current.
        _sweepChannel.IsReadbackValueObsolete.CurrentValue = false;
    }

    /// <summary>
    /// Updates measurement values.
    /// </summary>
    public void UpdateMeasurementValues(IEnumerable<IMeasurement> measurements)
    {
        // Cast is lazy, so the sequence is enumerated once per enabled type and twice more for
        // compliance; a non-LcrMeasurement item throws InvalidCastException on enumeration.
        var typedMeasurements = measurements.Cast<LcrMeasurement>();
        var allXAxisData = _sweepChannel.LcrConfiguration.LcrSweepSequenceCache.CachedSequenceData.CurrentValue;

        foreach (var enabledMeasurementType in _enabledMeasurementsSnapshot.CurrentValue)
        {
            var samples = _measurements[enabledMeasurementType].Samples;
            // The x value continues from the samples already held: with 3 existing samples and a
            // batch of 2, the points take x from allXAxisData[3] and allXAxisData[4]. The cached
            // sequence must be at least as long as existing samples plus the batch.
            var startIndex = samples.CurrentValue.Count;
            var points = typedMeasurements.Select(
                    lcrMeasurement => lcrMeasurement.GetMeasurement(enabledMeasurementType))
                .Select((yValue, indexOffset) => new Point(allXAxisData[startIndex + indexOffset], yValue));

            samples.Append(points);
        }

        // One AC and one DC compliance flag are appended per measurement, regardless of which
        // types are enabled.
        _acCompliance.Compliance.AddRange(typedMeasurements.Select(x => x.AcInCompliance)
            .ToArray());
        _dcCompliance.Compliance.AddRange(typedMeasurements.Select(x => x.DcInCompliance)
            .ToArray());
    }

    /// <summary>
    /// Clears measurement samples for all measurements.
    /// </summary>
    public void ClearMeasurements()
    {
        foreach (var measurement in Measurements)
        {
            measurement.Samples.Clear();
        }

        _dcCompliance.Clear();
        _acCompliance.Clear();
    }

    /// <summary>
    /// Order: snapshot first, then each configuration's attributes, then AC and DC compliance.
    /// </summary>
    public IEnumerable<IAttribute> CollectSynchronizedAttributes()
    {
        var attributes = new List<IAttribute> { _enabledMeasurementsSnapshot };

        foreach (var measurementConfiguration in Measurements)
        {
            attributes.AddRange(measurementConfiguration.CollectSynchronizedMeasurementAttributes());
        }

        attributes.AddRange(_acCompliance.CollectSynchronizedAttributes());
        attributes.AddRange(_dcCompliance.CollectSynchronizedAttributes());

        return attributes;
    }

    /// <summary>
    /// Only the measurement configurations are exchanged, each under its own LexiconKey; the
    /// snapshot and compliance data are not.
    /// </summary>
    public void ExchangeConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export)
    {
        foreach (var measurementconfiguration in Measurements)
        {
            lexicon.ExchangeConfiguration(container, measurementconfiguration.LexiconKey,
                measurementconfiguration, export);
        }
    }

    /// <summary>
    /// This method should be called before the measure loop starts (i.e. in the constructor of the derived channel) and whenever a
    /// property changes that would change the enabled state of a measurement. This enables the measurement
    /// loop to calculate with the values that were in place when the sweep was started.
    /// </summary>
    public void UpdateEnabledMeasurementsSnapshot() => _enabledMeasurementsSnapshot.CurrentValue = EnabledMeasurements
        .Select(m => m.MeasurementType).ToArray();

    /// <summary>
    /// Checks the snapshot, not the live Enabled flag.
    /// </summary>
    public bool MeasurementEnabledInSnapshot(MeasurementType measurementType) =>
        _enabledMeasurementsSnapshot.CurrentValue.Contains(measurementType);

    private void AddEnabledMeasurementConfiguration(MeasurementType measurementType) =>
        AddMeasurementConfiguration(measurementType, true);

    private void AddDisabledMeasurementConfiguration(MeasurementType measurementType) =>
        AddMeasurementConfiguration(measurementType, false);

    /// <summary>
    /// Assignment through the indexer replaces any configuration already registered for the type.
    /// </summary>
    private void AddMeasurementConfiguration(MeasurementType measurementType, bool enabled) =>
        _measurements[measurementType] = MeasurementConfigurationFactory.CreateSweepMeasurementConfiguration(
            measurementType, DoubleFormattingMode.SignificantDigits, Constants.NumberOfDigitsForLcrMeasurementReadbacks, enabled);
}

using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using NationalInstruments.Semiconductor.Specifications;
using NationalInstruments.InstrumentFramework.Cursors;

#nullable enable
namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Internal implementation of VPS Waveform attributes
    /// </summary>
    internal sealed partial class WaveformAcquisitionConfiguration : IConfigurationExchange
    {
        private const int SampleRateSignificantDigits = 5;

        private readonly SourceAndSampleChannel _sourceAndSampleChannel;

        /// <summary>
        /// Initializes a new instance of the <see cref="WaveformAcquisitionConfiguration"/> class.
        /// </summary>
        /// <param name="sourceAndSampleChannel">The source and sample channel.</param>
        public WaveformAcquisitionConfiguration(SourceAndSampleChannel sourceAndSampleChannel)
        {
            MeasureRecordLength = AttributeFactory.CreateIntegerAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.OnLoad,
                new HelpSource("Vps.SourceAndSampleChannel.MeasureRecordLength"),
                UnitsFactory.CreateIntegerUnits(Units.Samples),
                int.MinValue,
                int.MaxValue,
                0);

            SampleRate = CreateSampleRateAttribute();

            WaveformFetchCompleted = AttributeFactory.CreateBooleanAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.OnLoad,
                new HelpSource("Vps.SourceAndSampleChannel.WaveformFetchCompleted"),
                false);

            WaveformAcquisitionType = CreateWaveformAcquisitionTypeAttribute();

            VoltagePlotVisible = AttributeFactory.CreateBooleanAttribute(
                AttributeAccessBehavior.AlwaysReadWrite,
                UpdateBehavior.OnConfigure,
                new HelpSource("Vps.SourceAndSampleChannel.WaveformVoltagePlotVisible"),
                true);

            AmperagePlotVisible = AttributeFactory.CreateBooleanAttribute(
                AttributeAccessBehavior.AlwaysReadWrite,
                UpdateBehavior.OnConfigure,
                new HelpSource("Vps.SourceAndSampleChannel.WaveformAmperagePlotVisible"),
                true);

            _sourceAndSampleChannel = sourceAndSampleChannel;
            AcquisitionCompletedButGenerationStillInProgress = false;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WaveformAcquisitionConfiguration"/> class.
        /// </summary>
        /// <param name="clone">Original that we are cloning.</param>
        /// <param name="sourceAndSampleChannel">The source and sample channel that hosts this implementation.</param>
        public WaveformAcquisitionConfiguration(WaveformAcquisitionConfiguration clone, SourceAndSampleChannel sourceAndSampleChannel)
        {
            // The two cached completed waveforms are not copied, so a duplicate returns NaN from
            // GetValueAtTime until it completes its own fetch.
            MeasureRecordLength = clone.MeasureRecordLength.Duplicate();
            SampleRate = clone.SampleRate.Duplicate();
            WaveformFetchCompleted = clone.WaveformFetchCompleted.Duplicate();
            VoltageWaveformAttribute = clone.VoltageWaveformAttribute.Duplicate();
            AmperageWaveformAttribute = clone.AmperageWaveformAttribute.Duplicate();
            WaveformComplianceAttribute = clone.WaveformComplianceAttribute.Duplicate();
            _sourceAndSampleChannel = sourceAndSampleChannel;
            AcquisitionCompletedButGenerationStillInProgress = clone.AcquisitionCompletedButGenerationStillInProgress;
            WaveformAcquisitionType = clone.WaveformAcquisitionType.Duplicate();
            VoltagePlotVisible = clone.VoltagePlotVisible.Duplicate();
            AmperagePlotVisible = clone.AmperagePlotVisible.Duplicate();
        }

        /// <inheritdoc cref="IWaveformAttributes.VoltageWaveformAttribute"/>
        public IDoubleWaveformAttribute VoltageWaveformAttribute { get; } = CreateDoubleWaveformAttribute(
            new HelpSource("Vps.SourceAndSampleChannel.VoltageWaveform"),
            Units.Volts);

        /// <inheritdoc cref="IWaveformAttributes.AmperageWaveformAttribute"/>
        public IDoubleWaveformAttribute AmperageWaveformAttribute { get; } = CreateDoubleWaveformAttribute(
            new HelpSource("Vps.SourceAndSampleChannel.AmperageWaveform"),
            Units.Amps);

        /// <inheritdoc cref="IWaveformAttributes.WaveformComplianceAttribute"/>
        public IArrayAttribute<bool> WaveformComplianceAttribute { get; } = AttributeFactory.CreateArrayAttribute<bool>(
            AttributeAccessBehavior.AlwaysReadOnly,
            UpdateBehavior.OnFetch,
            new HelpSource("Vps.SourceAndSampleChannel.WaveformCompliance"),
            Array.Empty<bool>());

        /// <inheritdoc cref="IWaveformAttributes.MeasureRecordLength"/>
        public IIntegerAttribute MeasureRecordLength { get; }

        /// <inheritdoc cref="IWaveformAttributes.SampleRate"/>
        public IDoubleAttribute SampleRate { get; }

        /// <inheritdoc cref="IWaveformAttributes.WaveformFetchCompleted"/>
        public IBooleanAttribute WaveformFetchCompleted { get; }

        /// <inheritdoc cref="IWaveformAttributes.AcquisitionCompletedButGenerationStillInProgress"/>
        public bool AcquisitionCompletedButGenerationStillInProgress { get; set; }

        /// <inheritdoc cref="IWaveformAttributes.WaveformAcquisitionType"/>
        public IEnumAttribute<WaveformAcquisitionType> WaveformAcquisitionType { get; }

        /// <inheritdoc cref="IWaveformAttributes.VoltagePlotVisible"/>
        public IBooleanAttribute VoltagePlotVisible { get; }

        /// <inheritdoc cref="IWaveformAttributes.AmperagePlotVisible"/>
        public IBooleanAttribute AmperagePlotVisible { get; }
        
        private AnalogWaveform<double>? LastCompletedVoltageWaveform { get; set; }

        private AnalogWaveform<double>? LastCompletedAmperageWaveform { get; set; }

        /// <summary>
        /// Create a copy of this configuration.
        /// </summary>
        /// <param name="sourceAndSampleChannel">The channel that will host the newly created duplicate. This must be a clone of our
        /// original channel (e.g. this._sourceAndSampleChannel).</param>
        /// <returns>The new configuration.</returns>
        public WaveformAcquisitionConfiguration Duplicate(SourceAndSampleChannel sourceAndSampleChannel)
        {
            return new WaveformAcquisitionConfiguration(this, sourceAndSampleChannel);
        }

        /// <summary>
        /// Clears the acquired waveforms and compliance data.
        /// </summary>
        public void ResetWaveformMeasurement()
        {
            VoltageWaveformAttribute.ClearWaveform();
            AmperageWaveformAttribute.ClearWaveform();
            // The compliance array is cleared together with both waveforms so all three stay the
            // same length as samples are appended.
            WaveformComplianceAttribute.CurrentValue = Array.Empty<bool>();
        }

        /// <inheritdoc/>
        internal IEnumerable<IAttribute> CollectSynchronizedAttributes()
        {
            return
                new List<IAttribute>
                {
                    MeasureRecordLength,
                    SampleRate,
                    WaveformFetchCompleted,
                    VoltageWaveformAttribute,
                    AmperageWaveformAttribute,
                    WaveformComplianceAttribute,
                    WaveformAcquisitionType,
                    VoltagePlotVisible,
                    AmperagePlotVisible
                };
        }

        /// <inheritdoc />
        public void ExchangeConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export)
        {
            // The cast requires the lexicon passed in to be a ConfigurationLexicon. Only plot
            // visibility is saved or loaded here.
            var configurationLexicon = (ConfigurationLexicon)lexicon;
            lexicon.ExchangeConfiguration(
                container,
                configurationLexicon.WaveformVoltagePlotVisible,
                VoltagePlotVisible,
                export);
            lexicon.ExchangeConfiguration(
                container,
                configurationLexicon.WaveformAmperagePlotVisible,
                AmperagePlotVisible,
                export);
        }

        /// <summary>
        /// Configures driver operations in preparation for fetching the waveform.
        /// </summary>
        /// <param name="instrumentMemento">The current instrument memento.</param>
        /// <param name="driverOperations">The instance of <see cref="IDriverOperations"/>.</param>
        internal void ConfigureMeasureSettings(
            InstrumentMemento instrumentMemento,
            IDriverOperations driverOperations)
        {
            var sourceName = _sourceAndSampleChannel.Source.CurrentValue;
            var operatingMode = _sourceAndSampleChannel.OperatingMode.CurrentValue;
            driverOperations.ConfigureTriggersForWaveformFetch(sourceName, operatingMode);
            // The acquisition attributes must be set before the record length is sent, because
            // they compute MeasureRecordLength from the queried sample period.
            ConfigureAcquisitionAttributes(instrumentMemento, driverOperations);
            driverOperations.ConfigureMeasureRecordLength(
                sourceName,
                (int)MeasureRecordLength.CurrentValue);

            AdjustAndConfigureMeasureBuffer(driverOperations);
            // The flag is cleared because a new configuration starts a new acquisition. Execute
            // sets it again when a capture completes.
            AcquisitionCompletedButGenerationStillInProgress = false;
        }

        /// <summary>
        /// Performs fetching of the waveform, if possible.
        /// </summary>
        /// <param name="instrumentMemento">The current instrument memento.</param>
        /// <param name="driverOperations">The instance of <see cref="IDriverOperations"/>.</param>
        /// <returns>
        /// <see langword="true"/> when fetching is possible; <see langword="false"/> otherwise.
        /// </returns>
        internal bool Execute(InstrumentMemento instrumentMemento, IDriverOperations driverOperations)
        {
            int measureRecordLength = (int)MeasureRecordLength.CurrentValue;
            // When the read fails, the waveforms, compliance flags and completion state are left
            // as they were.
            if (!driverOperations.TryReadWaveform(
                    _sourceAndSampleChannel.SourceIdInfo,
                    measureRecordLength,
                    out double[] voltageWaveform,
                    out double[] amperageWaveform,
                    out bool[] compliance,
                    out double sampleInterval))
            {
                return false;
            }

            // Attribute updates and the cached completed waveforms change together under the
            // memento lock, so readers holding the same lock never see a half-updated capture.
            lock (instrumentMemento)
            {
                // A previous capture that already reached the record length is cleared before new
                // samples are appended, so each capture starts empty. Partial fetches keep
                // appending to the same waveform.
                if (WaveformFetchCompleted.CurrentValue)
                {
                    ResetWaveformMeasurement();
                    WaveformFetchCompleted.CurrentValue = false;
                }

                var commonTimestamp = PrecisionDateTime.Now;

                AppendSamplesToWaveformAttributes(voltageWaveform, amperageWaveform, sampleInterval);
                WaveformComplianceAttribute.AddRange(compliance);
                // The capture counts as complete once the voltage waveform holds the full record
                // length. Only the voltage count is checked, because both waveforms are appended
                // together with the same sample counts.
                WaveformFetchCompleted.CurrentValue
                    = VoltageWaveformAttribute.CurrentValue.SampleCount >= measureRecordLength;

                // When fetch has completed, save a copy of the completed waveform until next fetch, so that we can do
                // data updates according to that same waveform if needed while the fetch is resetting the attributes
                // with the next acquisition. On VPS this can happen on DutyCyclerated list operation that has short
                // period, where we are fetching faster than we generate.
                if (WaveformFetchCompleted.CurrentValue)
                {
                    // The completed samples are made read-only before they are shared as the last
                    // completed waveforms, so later reads see fixed data.
                    VoltageWaveformAttribute.CurrentValue.MakeSamplesReadOnly();
                    AmperageWaveformAttribute.CurrentValue.MakeSamplesReadOnly();
                    LastCompletedVoltageWaveform = VoltageWaveformAttribute.CurrentValue;
                    LastCompletedAmperageWaveform = AmperageWaveformAttribute.CurrentValue;
                    AcquisitionCompletedButGenerationStillInProgress = true;
                }

                // The channel's point measurement takes the last sample of this fetch. An empty
                // fetch gives 0 and false through LastOrDefault.
                var measurement = new SmuMeasurement(
                    voltageWaveform.LastOrDefault(),
                    amperageWaveform.LastOrDefault(),
                    commonTimestamp,
                    compliance.LastOrDefault());

                _sourceAndSampleChannel.UpdateChannelMeasurementValues(measurement, false);
                _sourceAndSampleChannel.UpdateMeasurementAttributesFormatting();
            }

            return true;
        }

        /// <summary>
        /// Ensures the SMU is not in the process of generating.
        /// </summary>
        /// <param name="driverOperations">The instance of <see cref="IDriverOperations"/>.</param>
        internal void WaitForGenerationToComplete(IDriverOperations driverOperations)
        {
            // The wait happens only after a full capture in list or pulsing mode with the output
            // on. In any other state there is no generation in progress to wait for.
            if (WaveformFetchCompleted.CurrentValue
                && _sourceAndSampleChannel.OperatingMode.CurrentValue.IsListOrPulsingMode()
                && _sourceAndSampleChannel.OutputEnabled.CurrentValue)
            {
                driverOperations.WaitForGenerationToComplete(
                    _sourceAndSampleChannel.Source.CurrentValue,
                    _sourceAndSampleChannel.OperatingMode.CurrentValue);
            }
        }

        /// <summary>
        /// Configures driver operations in preparation for fetching the waveform.
        /// </summary>
        /// <param name="instrumentMemento">The current instrument memento.</param>
        /// <param name="driverOperations">The instance of <see cref="IDriverOperations"/>.</param>
        internal void Configure(InstrumentMemento instrumentMemento, IDriverOperations driverOperations)
        {
            // Old data is always cleared first, so a disabled channel keeps no stale waveforms
            // even though it skips the driver configuration.
            ResetWaveformMeasurement();
            WaveformFetchCompleted.CurrentValue = false;

            if (!_sourceAndSampleChannel.Enabled.CurrentValue)
            {
                return;
            }

            ConfigureMeasureSettings(instrumentMemento, driverOperations);
        }

        internal void ConfigureAcquisitionAttributes(
            InstrumentMemento instrumentMemento,
            IDriverOperations driverOperations)
        {
            // A two-sample record is committed first so the driver can report the sample period
            // before the real record length is known. The real length is configured afterwards in
            // ConfigureMeasureSettings.
            driverOperations.ConfigureMeasureRecordLength(_sourceAndSampleChannel.Source.CurrentValue, Constants.DummyValueForMeasureRecordLength);
            driverOperations.CommitSession(_sourceAndSampleChannel.Source.CurrentValue);

            // This is only so that we know the sample period.
            var deltaTime
                = driverOperations.QueryMeasureRecordDeltaTime(_sourceAndSampleChannel.SourceIdInfo);

            if (WaveformAcquisitionType.CurrentValue == Internal.WaveformAcquisitionType.SinglePoint)
            {
                MeasureRecordLength.CurrentValue = 2; // There needs to be at least 2 so that we have sample period.
            }
            else
            {
                // The record spans the capture time rounded to the nearest whole sample period,
                // plus one sample for time zero. For example, a capture time of 0.01 s with a
                // delta time of 0.0001 s gives (int)(100 + 0.5) + 1 = 101 samples.
                MeasureRecordLength.CurrentValue
                    = (int)(instrumentMemento.WaveformSettings.WaveformAcquisitionCaptureTime.CurrentValue
                          / deltaTime + 0.5) + 1; // +1 because the first sample in not part of time window.
            }

            // The sample rate is the reciprocal of the queried delta time. For example, 0.0001 s
            // gives 10000 samples per second.
            SampleRate.CurrentValue = 1.0 / deltaTime;
        }

        /// <summary>
        /// Returns the last acquired waveform value at the given time.
        /// </summary>
        /// <param name="secondsSinceTriggerPosition">Time position where the value is requested.</param>
        /// <param name="yAxisUnits">Read from Voltage or Amperage cache, depending on the unit's value.</param>
        /// <returns>Acquired value, or Double.NaN when the time is not available in cache (e.g. because it hasn't been fetched yet).</returns>
        internal double GetValueAtTime(double secondsSinceTriggerPosition, Units yAxisUnits)
        {
            // Only a completed capture is read here, never the waveform being filled. This way a
            // lookup made during the next fetch still sees a whole record.
            AnalogWaveform<double>? measuredWaveform = yAxisUnits switch
            {
                Units.Volts => LastCompletedVoltageWaveform,
                Units.Amps => LastCompletedAmperageWaveform,
                _ => null
            };
            
            if (measuredWaveform is null)
            {
                return double.NaN;
            }
            
            int sampleCount = measuredWaveform.SampleCount;

            if (sampleCount == 0)
            {
                return double.NaN;
            }

            double sampleInterval = measuredWaveform.PrecisionTiming.SampleInterval.TotalSeconds;

            // To get readable consistent numbers, round the index to nearest integer. Note: we round half away from zero explicitly.
            // Note: we don't want to coerce into range here, because that would mean for example time -1e-9 would return the first waveform value,
            //       although that time is clearly before the waveform.
            //       Instead, we will let the caller decide what to do with times outside of waveform time fram. We have NaN for this purpose.
            int index = (int)Math.Round(secondsSinceTriggerPosition / sampleInterval, MidpointRounding.AwayFromZero);
            // An index outside 0..sampleCount-1 returns NaN instead of being clamped. For example,
            // with an interval of 0.001 s, a time of 0.0014 s rounds to index 1, and a time of
            // -0.0006 s rounds to -1 and gives NaN.
            return index != MathUtility.CoerceIntoRange(0, sampleCount - 1, index) ? double.NaN : measuredWaveform.Samples[index].Value;
        }

        private static IDoubleWaveformAttribute CreateDoubleWaveformAttribute(IHelpSource helpsource, Units units)
        {
            return AttributeFactory.CreateDoubleWaveformAttribute(
                AttributeAccessBehavior.AlwaysReadWrite,
                UpdateBehavior.OnFetch,
                helpsource,
                double.NegativeInfinity,
                double.PositiveInfinity,
                UnitsFactory.CreateMetricUnits(units));
        }

        private void AppendSamplesToWaveformAttributes(double[] voltageWaveform, double[] amperageWaveform, double sampleInterval)
        {
            // The waveforms use PrecisionDateTime.MinValue as their start time, so sample timing
            // is relative. GetValueAtTime relies only on the sample interval.
            VoltageWaveformAttribute.AppendWaveform(
                PrecisionDateTime.MinValue,
                new PrecisionTimeSpan(sampleInterval),
                voltageWaveform,
                VoltageWaveformAttribute.Minimum,
                VoltageWaveformAttribute.Maximum,
                VoltageWaveformAttribute.Units,
                VoltageWaveformAttribute.Name);
            AmperageWaveformAttribute.AppendWaveform(
                PrecisionDateTime.MinValue,
                new PrecisionTimeSpan(sampleInterval),
                amperageWaveform,
                AmperageWaveformAttribute.Minimum,
                AmperageWaveformAttribute.Maximum,
                AmperageWaveformAttribute.Units,
                AmperageWaveformAttribute.Name);
        }

        private void AdjustAndConfigureMeasureBuffer(IDriverOperations driverOperations)
        {
            int defaultBufferSize
                = _sourceAndSampleChannel.DeviceCapabilities.DefaultMeasureBufferSizeInSamples(_sourceAndSampleChannel.SourceIdInfo);

            long measureRecordLength = MeasureRecordLength.CurrentValue;

            // The buffer is first reset to the device default, so the queried size is the driver's
            // value for the current settings and not a multiple left over from an earlier
            // configure.
            driverOperations.ConfigureMeasureBufferSize(_sourceAndSampleChannel.Source.CurrentValue, defaultBufferSize);

            driverOperations.QueryMeasureBufferSize(_sourceAndSampleChannel.Source.CurrentValue, out int measureBufferSize);
            if (measureRecordLength > measureBufferSize)
            {
                // The buffer grows to the next whole multiple of the default size above the record
                // length, capped at three times the default. For example, a default of 1000 and a
                // record of 2500 gives 3000. A record of 5000 still gives only 3000, so the buffer
                // can end up smaller than the record.
                int multiples = (int)(measureRecordLength / measureBufferSize) + 1;
                if (multiples > Constants.MaximumValueForBufferMultiplier)
                {
                    multiples = Constants.MaximumValueForBufferMultiplier;
                }

                measureBufferSize = multiples * measureBufferSize;
            }

            driverOperations.ConfigureMeasureBufferSize(
                _sourceAndSampleChannel.Source.CurrentValue,
                measureBufferSize);
        }

        private IEnumAttribute<WaveformAcquisitionType> CreateWaveformAcquisitionTypeAttribute()
        {
            var items = new Dictionary<WaveformAcquisitionType, string>
            {
                { Internal.WaveformAcquisitionType.SinglePoint, Internal.WaveformAcquisitionType.SinglePoint.ToString() },
                { Internal.WaveformAcquisitionType.HardwareTimedMultiPoint, Internal.WaveformAcquisitionType.HardwareTimedMultiPoint.ToString() },
            };

            return AttributeFactory.CreateEnumAttribute(
                AttributeAccessBehavior.AlwaysReadWrite,
                UpdateBehavior.OnLoad,
                new HelpSource("Vps.SourceAndSampleChannel.WaveformAcquisitionType"),
                items,
                Internal.WaveformAcquisitionType.HardwareTimedMultiPoint);
        }
    }
}

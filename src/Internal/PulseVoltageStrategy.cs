/*
 * Implements the pulse-voltage operating mode of a source-and-sample channel. It holds driver
 * attributes for the pulse and bias voltage levels, the voltage range, and the pulse and bias
 * current limits with their range, plus software-limit sets for both voltage levels.
 * UpdateConfiguration writes these values to the driver in a fixed order. QueryConfiguration reads
 * the driver first and then queues the attribute writes on a batched setter, so nothing changes
 * until that setter runs. Current-limit handling goes to one of two compliance-limit-symmetry
 * strategies, picked by the symmetry value, and ExchangeConfiguration moves the attributes to or
 * from JSON, restoring ranges before setpoints.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal sealed class PulseVoltageStrategy : ISmuOperatingModeStrategy
    {
        /// <summary>
        /// Shared channel state: device capabilities, merged channels, output enable, overranging,
        /// source delay and the compliance-limit symmetry setting.
        /// </summary>
        private readonly SourceAndSampleChannel _sourceAndSampleChannel;
        /// <summary>
        /// Supplies the pulse on and off times used by GetWaveformPreviewData.
        /// </summary>
        private readonly CompositePulsingStrategy _compositePulsingStrategy;
        /// <summary>
        /// Holds one strategy per symmetry value, both built in the constructor and both given this
        /// instance so they can reach its current-limit attributes.
        /// </summary>
        private readonly IReadOnlyDictionary<ComplianceLimitSymmetry, IComplianceLimitSymmetryStrategy> _strategyForComplianceLimitSymmetryDictionary;

        /// <summary>
        /// Has no setter, so it stays at double.MaxValue for the life of the instance.
        /// </summary>
        public double MaximumConductionVoltageOnThreshold { get; } = double.MaxValue;

        public PulseVoltageStrategy(SourceAndSampleChannel sourceAndSampleChannel, IOperatingModeStrategy compositePulsingStrategy)
        {
            _sourceAndSampleChannel = sourceAndSampleChannel;
            // The parameter is typed as the interface but cast to the concrete class, so passing
            // any other implementation throws InvalidCastException here.
            _compositePulsingStrategy = (CompositePulsingStrategy)compositePulsingStrategy;

            // One capabilities object for this channel's source feeds every attribute factory call
            // below and the software-limit defaults.
            var sourceCapabilities = (ISourceCapabilities)sourceAndSampleChannel.DeviceCapabilities.CapabilitiesForSource(sourceAndSampleChannel.SourceIdInfo);
            PulseVoltageLevel = DriverAttributeFactory.CreatePulseVoltageLevelAttribute(sourceCapabilities,
                UpdateBehavior.FreshIfAvailable);
            PulseBiasVoltageLevel = DriverAttributeFactory.CreatePulseBiasVoltageLevelAttribute(sourceCapabilities,
                UpdateBehavior.FreshIfAvailable);
            // Only the two range attributes also receive the channel's RangesToFilterOut; the
            // level and limit attributes get only the capabilities and update behavior.
            PulseVoltageLevelRange = DriverAttributeFactory.CreatePulseVoltageLevelRangeAttribute(sourceCapabilities,
                UpdateBehavior.FreshIfAvailable, sourceAndSampleChannel.RangesToFilterOut);
            PulseAmperageLimit = DriverAttributeFactory.CreatePulseAmperageLimitAttribute(sourceCapabilities,
                UpdateBehavior.FreshIfAvailable);
            PulseAmperageLimitLow = DriverAttributeFactory.CreatePulseAmperageLimitLowAttribute(sourceCapabilities,
                UpdateBehavior.FreshIfAvailable);
            PulseAmperageLimitHigh = DriverAttributeFactory.CreatePulseAmperageLimitHighAttribute(sourceCapabilities,
                UpdateBehavior.FreshIfAvailable);
            PulseBiasAmperageLimit = DriverAttributeFactory.CreatePulseBiasAmperageLimitAttribute(sourceCapabilities,
                UpdateBehavior.FreshIfAvailable);
            PulseBiasAmperageLimitLow =
                DriverAttributeFactory.CreatePulseBiasAmperageLimitLowAttribute(sourceCapabilities,
                    UpdateBehavior.FreshIfAvailable);
            PulseBiasAmperageLimitHigh =
                DriverAttributeFactory.CreatePulseBiasAmperageLimitHighAttribute(sourceCapabilities,
                    UpdateBehavior.FreshIfAvailable);
            PulseAmperageLimitRange = DriverAttributeFactory.CreatePulseAmperageLimitRangeAttribute(sourceCapabilities,
                UpdateBehavior.FreshIfAvailable, sourceAndSampleChannel.RangesToFilterOut);

            // The duplicated formatter is passed to both software-limit sets below, so those two
            // sets share this one instance.
            DoubleValueFormatter customDoubleFormatter =
                Constants.DoubleValueFormatterForVoltageSoftwareLimits.Duplicate();
            // Defaults come from the voltage level ranges and the ganging configuration of the
            // currently merged channels; ChangeMonitorMode repeats the same computation later with
            // whatever merged channels are current then.
            OperatingModeUtility.GetStartingValuesForSoftwareLimits(
                sourceCapabilities.VoltageLevelRanges.Cast<Range>(), true,
                _sourceAndSampleChannel.MergedChannels.CurrentValue.ToGangingConfiguration(),
                out var defaultSoftwareLimitLow, out var defaultSoftwareLimitHigh);

            PulseVoltageLevelSoftwareLimitAttributes = new SetpointLevelSoftwareLimitAttributes(defaultSoftwareLimitLow,
                defaultSoftwareLimitHigh, customDoubleFormatter,
                "Vps.SourceAndSampleChannel.PulseVoltageLevelSoftwareLimitLow",
                "Vps.SourceAndSampleChannel.PulseVoltageLevelSoftwareLimitHigh");

            // The bias set starts from the same low and high defaults as the pulse set, and only
            // its identifier strings differ.
            PulseBiasVoltageLevelSoftwareLimitAttributes = new SetpointLevelSoftwareLimitAttributes(defaultSoftwareLimitLow,
                defaultSoftwareLimitHigh, customDoubleFormatter,
                "Vps.SourceAndSampleChannel.PulseBiasVoltageLevelSoftwareLimitLow",
                "Vps.SourceAndSampleChannel.PulseBiasVoltageLevelSoftwareLimitHigh");

            // Built after every attribute is assigned, because both strategies receive this partly
            // constructed instance.
            _strategyForComplianceLimitSymmetryDictionary =
                new Dictionary<ComplianceLimitSymmetry, IComplianceLimitSymmetryStrategy>()
                {
                    { ComplianceLimitSymmetry.Asymmetric,
                        new AsymmetricPulseAmperageLimitStrategy(_sourceAndSampleChannel, this) },
                    { ComplianceLimitSymmetry.Symmetric,
                        new SymmetricPulseAmperageLimitStrategy(_sourceAndSampleChannel, this) },
                };

            // Without symmetry support the four low/high current-limit attributes are marked
            // unavailable; the same SupportsComplianceLimitSymmetry check leaves them out of
            // synchronization and configuration exchange.
            if (!_sourceAndSampleChannel.SupportsComplianceLimitSymmetry)
            {
                PulseAmperageLimitLow.MarkNotAvailable();
                PulseAmperageLimitHigh.MarkNotAvailable();
                PulseBiasAmperageLimitLow.MarkNotAvailable();
                PulseBiasAmperageLimitHigh.MarkNotAvailable();
            }
        }

        public double MinimumCaptureTime => -1d;

        public CompositePulsingStrategy CompositePulsingStrategy => _compositePulsingStrategy;

        public IDoubleAttribute PulseVoltageLevel { get; }

        public SetpointLevelSoftwareLimitAttributes PulseVoltageLevelSoftwareLimitAttributes { get; }

        public IDoubleAttribute PulseBiasVoltageLevel { get; }

        public SetpointLevelSoftwareLimitAttributes PulseBiasVoltageLevelSoftwareLimitAttributes { get; }

        public IEnumAttribute<double> PulseVoltageLevelRange { get; }

        public IDoubleAttribute PulseAmperageLimit { get; }

        public IDoubleAttribute PulseAmperageLimitLow { get; }

        public IDoubleAttribute PulseAmperageLimitHigh { get; }

        public IDoubleAttribute PulseBiasAmperageLimit { get; }

        public IDoubleAttribute PulseBiasAmperageLimitLow { get; }

        public IDoubleAttribute PulseBiasAmperageLimitHigh { get; }

        public IEnumAttribute<double> PulseAmperageLimitRange { get; }

        /// <summary>
        /// Looked up on every access from the channel's current symmetry value, so changing that
        /// setting switches strategies with no other step; a value outside the two keys throws
        /// KeyNotFoundException.
        /// </summary>
        public IComplianceLimitSymmetryStrategy ActiveComplianceLimitSymmetryStrategy =>
            _strategyForComplianceLimitSymmetryDictionary[_sourceAndSampleChannel.ComplianceLimitSymmetry.CurrentValue];

        public bool IsWaveformPreviewAvailableInDebugControlMode => true;

        public bool UsesAdvancedSequences => false;

        /// <summary>
        /// Pushes the current attribute values to the driver for this channel's source, then fixes
        /// the source delay at zero.
        /// </summary>
        public void UpdateConfiguration(IDriverOperations driverOperations, IUpdateInformation updateInformation)
        {
            var source = _sourceAndSampleChannel.SourceIdInfo.Source;
            // The active advanced sequence is cleared only on sources whose capabilities report
            // sequence-mode support.
            if (_sourceAndSampleChannel.DeviceCapabilities.SupportsSequenceModeForSource(_sourceAndSampleChannel.SourceIdInfo))
            {
                driverOperations.ClearActiveAdvancedSequence(source);
            }
            // Source mode is set to single point before the operating mode is switched to pulse
            // voltage.
            driverOperations.ConfigureSourceMode(source, SourceMode.SinglePoint);
            driverOperations.ConfigureOperatingMode(source, OperatingMode.PulseVoltage);
            // Points the shared output-enabled attribute's help at the pulse-specific identifier
            // while this mode is configured.
            _sourceAndSampleChannel.OutputEnabled.HelpSource.UpdateIdentifier(
                "Vps.SourceAndSampleChannel.PulseOutputEnabled");
            driverOperations.ConfigureOutputEnable(source, _sourceAndSampleChannel.OutputEnabled.CurrentValue);
            // Bias level goes before pulse level, with the voltage range last, matching the
            // argument order of QueryPulseVoltageLevels.
            driverOperations.ConfigurePulseVoltageLevels(source, PulseBiasVoltageLevel.CurrentValue,
                PulseVoltageLevel.CurrentValue, PulseVoltageLevelRange.CurrentValue);
            // The symmetry is written to the driver first, then the strategy chosen from the
            // channel's current symmetry configures the matching current limits.
            _sourceAndSampleChannel.ConfigureComplianceLimitSymmetry(driverOperations);
            ActiveComplianceLimitSymmetryStrategy.Configure(driverOperations);
            // In this mode the source delay cannot be edited and is forced to 0.
            _sourceAndSampleChannel.SourceDelay.MarkReadOnly();
            _sourceAndSampleChannel.SourceDelay.CurrentValue = 0;
        }

        /// <summary>
        /// All driver reads happen right away, while attribute writes wait in one batched action so
        /// they are applied together later.
        /// </summary>
        public void QueryConfiguration(IDriverOperations driverOperations,
            BatchedAttributeSetter batchedAttributeSetter)
        {
            var source = _sourceAndSampleChannel.SourceIdInfo.Source;
            // The strategy is chosen from this queried value rather than through
            // ActiveComplianceLimitSymmetryStrategy, which reads the channel's current attribute
            // value instead.
            var complianceLimitSymmetry =
                _sourceAndSampleChannel.QueryComplianceLimitSymmetry(driverOperations, batchedAttributeSetter);
            _strategyForComplianceLimitSymmetryDictionary[complianceLimitSymmetry]
                .Query(driverOperations, batchedAttributeSetter);
            var newMergedChannels = driverOperations.QueryMergedChannels(_sourceAndSampleChannel.Source.CurrentValue);
            // Symmetric limits are read whatever the symmetry mode, but the action below applies
            // them only when the merged channels have changed.
            driverOperations.QuerySymmetricPulseAmperageLimits(_sourceAndSampleChannel.Source.CurrentValue,
                out var pulseBiasAmperageLimit, out var pulseAmperageLimit, out var pulseCurrentLimitRange);
            driverOperations.QueryPulseVoltageLevels(source, out var pulseBiasVoltageLevel,
                out var pulseVoltageLevel, out var pulseVoltageLevelRange);

            // The lambda captures the queried locals; everything inside runs only when the batched
            // setter executes its actions.
            batchedAttributeSetter.AddAction(() =>
            {
                _sourceAndSampleChannel.OutputEnabled.HelpSource.UpdateIdentifier(
                    "Vps.SourceAndSampleChannel.PulseOutputEnabled");
                // When the merged-channel set differs from the stored one, the current-limit range
                // choices are rebuilt and the queried limits reapplied; when it matches, this
                // action discards those queried limit values.
                if (_sourceAndSampleChannel.MergedChannels.CurrentValue != newMergedChannels)
                {
                    _sourceAndSampleChannel.MergedChannels.CurrentValue = newMergedChannels;
                    // Supported ranges are keyed by their Maximum and labelled with their
                    // Description; ToDictionary throws ArgumentException if two ranges share a
                    // maximum.
                    var pulseCurrentLimitSupportedRanges = _sourceAndSampleChannel.GetSupportedRanges(
                        _sourceAndSampleChannel.SourceCapabilities.AmperageLimitRanges, false);
                    PulseAmperageLimitRange.UpdateSupportedEnumValueInformationPairs(
                        EnumAttribute<double>.ConvertEnumStringPairsToInformationPairs(
                            pulseCurrentLimitSupportedRanges
                                .ToDictionary(range => range.Maximum, range => range.Description)));
                    // Assigned only after the supported values are replaced, so the queried range
                    // is checked against the new list.
                    PulseAmperageLimitRange.CurrentValue = pulseCurrentLimitRange;

                    PulseAmperageLimit.CurrentValue = pulseAmperageLimit;
                    PulseBiasAmperageLimit.CurrentValue = pulseBiasAmperageLimit;
                    // Each limit's interval is recomputed after its value is written, so the
                    // interval follows the new value.
                    PulseAmperageLimit.UpdateIntervalBasedOnCurrentValue();
                    PulseBiasAmperageLimit.UpdateIntervalBasedOnCurrentValue();
                }

                // Setting the range first lets the two helpers recompute level bounds for it
                // before the levels are written. For example, a queried range of 6 V narrows
                // bounds before a 5 V level is applied.
                PulseVoltageLevelRange.CurrentValue = pulseVoltageLevelRange;
                UpdateSetpointsBasedOnRangeForPulseLevelAttributes(_sourceAndSampleChannel.SourceCapabilities);
                UpdateSetpointsBasedOnRangeForBiasLevelAttributes(_sourceAndSampleChannel.SourceCapabilities);
                PulseVoltageLevel.CurrentValue = pulseVoltageLevel;
                PulseBiasVoltageLevel.CurrentValue = pulseBiasVoltageLevel;
                PulseVoltageLevel.UpdateIntervalBasedOnCurrentValue();
                PulseBiasVoltageLevel.UpdateIntervalBasedOnCurrentValue();
            }, true);
        }

        /// <summary>
        /// Nothing in this mode needs finishing after UpdateConfiguration.
        /// </summary>
        public void EndUpdateConfiguration(IDriverOperations driverOperations) { }

        /// <summary>
        /// Recomputes setpoint bounds for the pulse level, then the bias level, then whichever
        /// current-limit setpoint the active symmetry strategy owns.
        /// </summary>
        public void UpdateSetPointsBasedOnRange(ISourceCapabilities sourceCapabilities)
        {
            UpdateSetpointsBasedOnRangeForPulseLevelAttributes(sourceCapabilities);

            UpdateSetpointsBasedOnRangeForBiasLevelAttributes(sourceCapabilities);

            ActiveComplianceLimitSymmetryStrategy.UpdateSetpoint(sourceCapabilities);
        }

        /// <summary>
        /// No attribute of this mode changes the layout, so the sequence is empty.
        /// </summary>
        public IEnumerable<IAttribute> GetAttributesCausingLayoutChange()
        {
            return Enumerable.Empty<IAttribute>();
        }

        /// <summary>
        /// Sets the display format of the voltage and current readbacks from the selected pulse
        /// voltage range and pulse current-limit range.
        /// </summary>
        public void UpdateMeasurementAttributesFormatting()
        {
            CustomValueFormatterUtility.UpdateFormatForDoubleAttribute(PulseVoltageLevelRange.CurrentValue,
                _sourceAndSampleChannel.MeasurementReadbacks.GetReadback(MeasurementType.SmuVoltage));
            CustomValueFormatterUtility.UpdateFormatForDoubleAttribute(PulseAmperageLimitRange.CurrentValue,
                _sourceAndSampleChannel.MeasurementReadbacks.GetReadback(MeasurementType.SmuCurrent));
        }

        /// <summary>
        /// Lists attributes kept identical across synchronized channels; the four low/high limits
        /// join only when symmetry is supported, matching the constructor's availability rule.
        /// </summary>
        public IEnumerable<IAttribute> CollectSynchronizedChannelAttributes()
        {
            var identicalAttributes = new List<IAttribute>()
            {
                PulseVoltageLevel,
                PulseBiasVoltageLevel,
                PulseVoltageLevelRange,
                PulseAmperageLimit,
                PulseBiasAmperageLimit,
                PulseAmperageLimitRange,
            };
            identicalAttributes.AddRange(PulseVoltageLevelSoftwareLimitAttributes.CollectSynchronizedChannelAttributes());
            identicalAttributes.AddRange(PulseBiasVoltageLevelSoftwareLimitAttributes.CollectSynchronizedChannelAttributes());
            if (_sourceAndSampleChannel.SupportsComplianceLimitSymmetry)
            {
                identicalAttributes.Add(PulseAmperageLimitLow);
                identicalAttributes.Add(PulseAmperageLimitHigh);
                identicalAttributes.Add(PulseBiasAmperageLimitLow);
                identicalAttributes.Add(PulseBiasAmperageLimitHigh);
            }
            return identicalAttributes;
        }

        /// <summary>
        /// Builds six display entries from formatted values or range strings, labelled with
        /// localized names; the low/high current limits are not included.
        /// </summary>
        public IEnumerable<IAttributeDisplayInformation> CollectAttributesForTestStandExport(string source)
        {
            return new IAttributeDisplayInformation[]
            {
                AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(
                    PulseVoltageLevel.FormattedValueWithUnits,
                    Resources.Strings.PulseVoltageLevel,
                    source),
                AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(
                    PulseBiasVoltageLevel.FormattedValueWithUnits,
                    Resources.Strings.PulseBiasVoltageLevel,
                    source),
                AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(
                    PulseVoltageLevelRange.CurrentValueAsString,
                    Resources.Strings.PulseVoltageLevelRange,
                    source),
                AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(
                    PulseAmperageLimit.FormattedValueWithUnits,
                    Resources.Strings.PulseCurrentLimit,
                    source),
                AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(
                    PulseBiasAmperageLimit.FormattedValueWithUnits,
                    Resources.Strings.PulseBiasCurrentLimit,
                    source),
                AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(
                    PulseAmperageLimitRange.CurrentValueAsString,
                    Resources.Strings.PulseCurrentLimitRange,
                    source)
            };
        }

        /// <summary>
        /// Returns two samples, the pulse level for the on time and the bias level for the off
        /// time. For example, level 5, bias 0, on 0.001 and off 0.009 give (5, 0.001) then (0,
        /// 0.009).
        /// </summary>
        public IReadOnlyList<WaveformPreviewSample> GetWaveformPreviewData(double totalDuration)
        {
            return new[]
            {
                new WaveformPreviewSample(
                    PulseVoltageLevel.CurrentValue,
                    _compositePulsingStrategy.PulseOnTime.CurrentValue),
                new WaveformPreviewSample(
                    PulseBiasVoltageLevel.CurrentValue,
                    _compositePulsingStrategy.PulseOffTime.CurrentValue),
            };
        }

        /// <summary>
        /// When export is true, attribute values are written into the container; when it is false,
        /// they are read from it. The step order matters on import.
        /// </summary>
        public void ExchangeConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export)
        {
            // Concrete lexicon keys are needed, so any other lexicon implementation throws
            // InvalidCastException here.
            var conLexicon = (ConfigurationLexicon)lexicon;
            // The software-limits-enabled flags are exchanged first, before the setpoint bounds
            // are recomputed during import.
            PulseVoltageLevelSoftwareLimitAttributes
                .ExchangeConfigurationForSoftwareLimitsEnabled(lexicon, container, export,
                    conLexicon.PulseVoltageLevelSoftwareLimitsEnabled);
            PulseBiasVoltageLevelSoftwareLimitAttributes
                .ExchangeConfigurationForSoftwareLimitsEnabled(lexicon, container, export,
                    conLexicon.PulseBiasVoltageLevelSoftwareLimitsEnabled);

            // Ranges are exchanged before levels and limits, so the bounds computed next on import
            // use the imported ranges.
            lexicon.ExchangeConfiguration(container, conLexicon.PulseVoltageLevelRange, PulseVoltageLevelRange,
                export);
            lexicon.ExchangeConfiguration(container, conLexicon.PulseAmperageLimitRange, PulseAmperageLimitRange,
                export);
            // Only on import are the setpoint bounds recomputed, between restoring the ranges and
            // restoring the levels and limits that must fit them.
            if (!export)
            {
                var sourceCapabilities = (ISourceCapabilities)_sourceAndSampleChannel.DeviceCapabilities
                    .CapabilitiesForSource(_sourceAndSampleChannel.SourceIdInfo);
                UpdateSetPointsBasedOnRange(sourceCapabilities);
            }

            lexicon.ExchangeConfiguration(container, conLexicon.PulseVoltageLevel, PulseVoltageLevel, export);
            lexicon.ExchangeConfiguration(container, conLexicon.PulseBiasVoltageLevel, PulseBiasVoltageLevel,
                export);
            lexicon.ExchangeConfiguration(container, conLexicon.PulseAmperageLimit, PulseAmperageLimit, export);
            lexicon.ExchangeConfiguration(container, conLexicon.PulseBiasAmperageLimit, PulseBiasAmperageLimit,
                export);
            // Software-limit low and high values come after the levels and limits, so the
            // recomputation above on import used the limit values that were in place before this
            // exchange.
            PulseVoltageLevelSoftwareLimitAttributes.ExchangeConfigurationForSoftwareLimits(lexicon,
                container, export,
                conLexicon.PulseVoltageLevelSoftwareLimitLow,
                conLexicon.PulseVoltageLevelSoftwareLimitHigh);
            PulseBiasVoltageLevelSoftwareLimitAttributes.ExchangeConfigurationForSoftwareLimits(lexicon,
                container, export,
                conLexicon.PulseBiasVoltageLevelSoftwareLimitLow,
                conLexicon.PulseBiasVoltageLevelSoftwareLimitHigh);
            // The asymmetric low/high limits are written or read only when the channel supports
            // symmetry, matching their availability.
            if (_sourceAndSampleChannel.SupportsComplianceLimitSymmetry)
            {
                lexicon.ExchangeConfiguration(container, conLexicon.PulseAmperageLimitHigh,
                    PulseAmperageLimitHigh, export);
                lexicon.ExchangeConfiguration(container, conLexicon.PulseAmperageLimitLow,
                    PulseAmperageLimitLow, export);
                lexicon.ExchangeConfiguration(container, conLexicon.PulseBiasAmperageLimitHigh,
                    PulseBiasAmperageLimitHigh, export);
                lexicon.ExchangeConfiguration(container, conLexicon.PulseBiasAmperageLimitLow,
                    PulseBiasAmperageLimitLow, export);
            }
        }

        /// <summary>
        /// Recomputes the default software limits from the current capabilities and merged
        /// channels, then hands the same low and high values to both the pulse and the bias limit
        /// sets along with the memento.
        /// </summary>
        public void ChangeMonitorMode(IInstrumentMemento instrumentMemento, IDriverOperations driverOperations)
        {
            OperatingModeUtility.GetStartingValuesForSoftwareLimits(
                ((ISourceCapabilities)_sourceAndSampleChannel.DeviceCapabilities
                    .CapabilitiesForSource(_sourceAndSampleChannel.SourceIdInfo)).VoltageLevelRanges.Cast<Range>(),
                true, _sourceAndSampleChannel.MergedChannels.CurrentValue.ToGangingConfiguration(),
                out var defaultSoftwareLimitLow, out var defaultSoftwareLimitHigh);

            PulseVoltageLevelSoftwareLimitAttributes.UpdateSoftwareLimitsMonitorMode(instrumentMemento,
                defaultSoftwareLimitLow, defaultSoftwareLimitHigh);
            PulseBiasVoltageLevelSoftwareLimitAttributes.UpdateSoftwareLimitsMonitorMode(instrumentMemento,
                defaultSoftwareLimitLow, defaultSoftwareLimitHigh);
        }

        /// <summary>
        /// Finds the voltage ranges supported at X1 ganging with the true flag and selects one
        /// using PulseVoltageLevelRange. It refreshes the software limits for the overranging
        /// setting, then bounds the pulse level by that range, narrowed by software limits when
        /// they are enabled.
        /// </summary>
        private void UpdateSetpointsBasedOnRangeForPulseLevelAttributes(ISourceCapabilities sourceCapabilities)
        {
            var voltageLevelRanges =
                Channel.GetSupportedRanges(sourceCapabilities.VoltageLevelRanges.Cast<Range>(), true,
                    GangingConfiguration.X1).ToList();
            var selectedRange =
                _sourceAndSampleChannel.GetSelectedRangeForAttribute(voltageLevelRanges, PulseVoltageLevelRange);

            PulseVoltageLevelSoftwareLimitAttributes.UpdateSoftwareLimitsBasedOnOverranging(
                voltageLevelRanges, _sourceAndSampleChannel.EnableOverranging.CurrentValue);

            IRange rangeForPulseVoltageLevel;
            if (PulseVoltageLevelSoftwareLimitAttributes.SoftwareLimitsEnabled.CurrentValue)
            {
                // The selected range is cast to Range, so this branch throws InvalidCastException
                // if it is another IRange implementation.
                rangeForPulseVoltageLevel = PulseVoltageLevelSoftwareLimitAttributes.GetRangeForSetpointAttribute(
                    (Range)selectedRange, _sourceAndSampleChannel.EnableOverranging.CurrentValue);
            }
            else
            {
                rangeForPulseVoltageLevel = selectedRange;
            }

            // The full range list goes along with the chosen range and the enabled flag, so the
            // channel has all of these when it bounds the setpoint.
            _sourceAndSampleChannel.UpdateSetpointBasedOnRange(
                PulseVoltageLevel,
                rangeForPulseVoltageLevel,
                PulseVoltageLevelSoftwareLimitAttributes.SoftwareLimitsEnabled.CurrentValue,
                voltageLevelRanges);
        }

        /// <summary>
        /// Same steps as the pulse-level helper but with the false flag in GetSupportedRanges; the
        /// selection still uses PulseVoltageLevelRange, since bias has no range attribute of its
        /// own.
        /// </summary>
        private void UpdateSetpointsBasedOnRangeForBiasLevelAttributes(ISourceCapabilities sourceCapabilities)
        {
            var voltageLevelRanges =
                Channel.GetSupportedRanges(sourceCapabilities.VoltageLevelRanges.Cast<Range>(), false,
                    GangingConfiguration.X1).ToList();
            var selectedRange =
                _sourceAndSampleChannel.GetSelectedRangeForAttribute(voltageLevelRanges, PulseVoltageLevelRange);

            PulseBiasVoltageLevelSoftwareLimitAttributes.UpdateSoftwareLimitsBasedOnOverranging(
                voltageLevelRanges, _sourceAndSampleChannel.EnableOverranging.CurrentValue);

            IRange rangeForPulseBiasVoltageLevel;
            // With software limits off, the bias level is bounded by the selected range unchanged.
            if (PulseBiasVoltageLevelSoftwareLimitAttributes.SoftwareLimitsEnabled.CurrentValue)
            {
                rangeForPulseBiasVoltageLevel =
                    PulseBiasVoltageLevelSoftwareLimitAttributes.GetRangeForSetpointAttribute(
                        (Range)selectedRange, _sourceAndSampleChannel.EnableOverranging.CurrentValue);
            }
            else
            {
                rangeForPulseBiasVoltageLevel = selectedRange;
            }

            _sourceAndSampleChannel.UpdateSetpointBasedOnRange(
                PulseBiasVoltageLevel,
                rangeForPulseBiasVoltageLevel,
                PulseBiasVoltageLevelSoftwareLimitAttributes.SoftwareLimitsEnabled.CurrentValue,
                voltageLevelRanges);
        }

        /// <summary>
        /// Voltage maps to the pulse voltage range and current to the pulse current-limit range;
        /// any other measurement type returns null.
        /// </summary>
        public IEnumAttribute<double> GetRangeAttribute(MeasurementType measurementType)
        {
            switch (measurementType)
            {
                case MeasurementType.SmuVoltage:
                    return PulseVoltageLevelRange;
                case MeasurementType.SmuCurrent:
                    return PulseAmperageLimitRange;
                default:
                    return null;
            }
        }

        /// <summary>
        /// The provider wraps whatever GetRangeAttribute returns, including null for types other
        /// than voltage and current.
        /// </summary>
        public IStatisticsValueSourceRangeProvider CreateRangeProvider(MeasurementType measurementType,
            IAttributeUpdateStrategy attributeUpdateStrategy)
        {
            return new EnumDoubleAttributeValueSourceRangeProvider(GetRangeAttribute(measurementType),
                attributeUpdateStrategy);
        }
    }
}

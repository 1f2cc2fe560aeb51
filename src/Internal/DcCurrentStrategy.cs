/*
 * Runs an SMU channel in constant-current mode. It writes the channel's attribute values to the
 * driver and reads the driver's state back into those attributes. It also keeps the amperage
 * setpoint inside its range and software limits, and supplies range attributes, measurement
 * formatting, export rows and a one-sample waveform preview. Voltage compliance is handed to one
 * of two compliance-symmetry strategies, picked on each use from the channel's current symmetry
 * value. QueryConfiguration does every driver read first and puts all attribute writes into one
 * batched action. All methods share the SourceAndSampleChannel given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.InstrumentFramework.Vps.Resources;
using Newtonsoft.Json.Linq;


namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Operating mode strategy used when the SMU's operating mode is set to constant current.
    /// </summary>
    internal sealed class DcCurrentStrategy : ISmuOperatingModeStrategy
    {
        /// <summary>
        /// The channel every method reads from and writes to; the same instance is passed to each
        /// compliance-symmetry strategy built in the constructor.
        /// </summary>
        private readonly SourceAndSampleChannel _sourceAndSampleChannel;

        /// <summary>
        /// Has entries for Asymmetric and Symmetric only. Both
        /// ActiveComplianceLimitSymmetryStrategy and QueryConfiguration index it directly, so any
        /// other symmetry value would throw KeyNotFoundException.
        /// </summary>
        private readonly IReadOnlyDictionary<ComplianceLimitSymmetry, IComplianceLimitSymmetryStrategy>
            _strategyForComplianceLimitSymmetryDictionary;

        /// <summary>
        /// Works out default low/high software limits for the amperage setpoint, using the source's
        /// amperage level ranges and the channel-merging (ganging) configuration in effect now. It
        /// then builds the compliance strategies that fit whether the source supports voltage
        /// limits.
        /// </summary>
        public DcCurrentStrategy(SourceAndSampleChannel sourceAndSampleChannel)
        {
            _sourceAndSampleChannel = sourceAndSampleChannel;
            var levelSoftwareLimitFormatter = Constants.DoubleValueFormatterForAmperageSoftwareLimits.Duplicate();
            // The defaults depend on MergedChannels at construction time; ChangeMonitorMode
            // recomputes them with the same call, so the two must stay in step.
            OperatingModeUtility.GetStartingValuesForSoftwareLimits(
                _sourceAndSampleChannel.DeviceCapabilities.CapabilitiesForSource(
                        _sourceAndSampleChannel.SourceIdInfo).AmperageLevelRanges.Cast<Range>(), false,
                    _sourceAndSampleChannel.MergedChannels.CurrentValue.ToGangingConfiguration(),
                        out double levelLowDefault, out double amperageLevelHighDefault);

            // The low and high software limit attributes start at the defaults computed just
            // above.
            AmperageLevelSoftwareLimitAttributes = new SetpointLevelSoftwareLimitAttributes(levelLowDefault,
                amperageLevelHighDefault, levelSoftwareLimitFormatter, "Vps.SourceAndSampleChannel.AmperageLevelSoftwareLimitLow",
                "Vps.SourceAndSampleChannel.AmperageLevelSoftwareLimitHigh");

            // Without voltage-limit support, both symmetry keys map to separate
            // NoVoltageLimitSupportStrategy instances, so changing the symmetry does not change
            // how limits are handled.
            if (!_sourceAndSampleChannel.SourceCapabilities.SupportsVoltageLimits)
            {
                _strategyForComplianceLimitSymmetryDictionary = new Dictionary<ComplianceLimitSymmetry, IComplianceLimitSymmetryStrategy>()
                {
                    { ComplianceLimitSymmetry.Asymmetric, new NoVoltageLimitSupportStrategy(_sourceAndSampleChannel)},
                    { ComplianceLimitSymmetry.Symmetric, new NoVoltageLimitSupportStrategy(_sourceAndSampleChannel) },
                };
            }
            else
            {
                _strategyForComplianceLimitSymmetryDictionary = new Dictionary<ComplianceLimitSymmetry, IComplianceLimitSymmetryStrategy>()
                {
                    { ComplianceLimitSymmetry.Asymmetric, new AsymmetricVoltageLimitStrategy(_sourceAndSampleChannel)},
                    { ComplianceLimitSymmetry.Symmetric, new SymmetricVoltageLimitStrategy(_sourceAndSampleChannel) },
                };
            }
        }

        /// <summary>
        /// Pushes the whole constant-current configuration to the driver in order: sequence and
        /// source mode, operating mode, voltage limit, compliance, amperage level, slew rates,
        /// measurement autorange, output enable, conduction voltage, LCR cable length, then source
        /// delay.
        /// </summary>
        public void UpdateConfiguration(IDriverOperations driverOperations, IUpdateInformation updateInformation)
        {
            var source = _sourceAndSampleChannel.Source.CurrentValue;
            // An active advanced sequence is cleared only on devices that support sequence mode
            // for this source, and always before single-point mode is forced.
            if (_sourceAndSampleChannel.DeviceCapabilities.SupportsSequenceModeForSource(_sourceAndSampleChannel.SourceIdInfo))
            {
                driverOperations.ClearActiveAdvancedSequence(source);
            }

            driverOperations.ConfigureSourceMode(source, SourceMode.SinglePoint);

            // The voltage level range is set from the maximum of the source's default voltage
            // level range, not from a user attribute.
            driverOperations.ConfigureVoltageLevelRange(source, _sourceAndSampleChannel.SourceCapabilities.VoltageLevelRangeDefault.Maximum);
            driverOperations.ConfigureOperatingMode(source, OperatingMode.ConstantCurrent);

            _sourceAndSampleChannel.OutputEnabled.HelpSource.UpdateIdentifier("Vps.Channel.OutputEnabled");
            // Autorange is always written, but a fixed range is sent only when autorange is off.
            // The same pattern applies to the amperage level range below.
            driverOperations.ConfigureVoltageLimitAutorange(source, _sourceAndSampleChannel.VoltageLimitAutorange.CurrentValue);
            if (!_sourceAndSampleChannel.VoltageLimitAutorange.CurrentValue)
            {
                driverOperations.ConfigureVoltageLimitRange(source, _sourceAndSampleChannel.VoltageLimitRange.CurrentValue);
            }

            // The channel's symmetry is configured first. The strategy picked from the channel's
            // current symmetry then writes the matching voltage limits.
            _sourceAndSampleChannel.ConfigureComplianceLimitSymmetry(driverOperations);
            ActiveComplianceLimitSymmetryStrategy.Configure(driverOperations);

            driverOperations.ConfigureAmperageLevelAutorange(source,
                _sourceAndSampleChannel.AmperageLevelAutorange.CurrentValue);
            if (!_sourceAndSampleChannel.AmperageLevelAutorange.CurrentValue)
            {
                driverOperations.ConfigureAmperageLevelRange(source, _sourceAndSampleChannel.AmperageLevelRange.CurrentValue);
            }
            // The amperage level is written after its range and autorange setting.
            driverOperations.ConfigureAmperageLevel(source, _sourceAndSampleChannel.AmperageLevel.CurrentValue);

            // Rising and falling slew rates are written only when the device reports current slew
            // support for this source.
            if (SupportsCurrentSlewRate)
            {
                driverOperations.ConfigureCurrentLevelRisingSlewRate(source,
                    _sourceAndSampleChannel.CurrentLevelRisingSlewRate.CurrentValue);

                driverOperations.ConfigureCurrentLevelFallingSlewRate(source,
                    _sourceAndSampleChannel.CurrentLevelFallingSlewRate.CurrentValue);
            }

            if (_sourceAndSampleChannel.SupportsSmuMeasurementAutorange)
            {
                //Disable SequenceDeltaTimeEnable for specific devices 
                if (_sourceAndSampleChannel.DeviceCapabilities.SequenceStepDeltaTimeRange(_sourceAndSampleChannel.SourceIdInfo) != null)
                {
                    // Step delta time is turned off only on devices that report a non-null
                    // SequenceStepDeltaTimeRange for this source.
                    driverOperations.ConfigureSequenceStepDeltaTimeEnabled(source, false);
                }

                //Disable SMU Measure Autoranging for any device in Waveform Acquisition mode
                bool smuAutorangeEnabled = _sourceAndSampleChannel.SmuMeasurementAutorange.CurrentValue &&
                    _sourceAndSampleChannel.SmuMode.CurrentValue != SmuMode.WaveformAcquisition;

                // For example, if SmuMeasurementAutorange is true but SmuMode is
                // WaveformAcquisition, false is sent here and the advanced settings, behavior and
                // minimum-range writes below are skipped.
                driverOperations.ConfigureSmuMeasurementAutorange(source, smuAutorangeEnabled);
                if (smuAutorangeEnabled)
                {
                    driverOperations.ConfigureSmuMeasurementAutorangeAdvancedSettings(source,
                        _sourceAndSampleChannel.AutorangeApertureTimeMode.CurrentValue,
                        _sourceAndSampleChannel.AutorangeMinimumApertureTime.CurrentValue,
                        _sourceAndSampleChannel.AutorangeMinimumApertureTimeUnit.CurrentValue);

                    driverOperations.ConfigureSmuMeasurementAutorangeBehavior(source,
                        _sourceAndSampleChannel.AutorangeBehavior.CurrentValue);

                    // The minimum voltage range attribute is refreshed from the voltage limit, its
                    // range and its autorange setting before its value is sent to the driver.
                    Channel.UpdateMeasurementAutorangeMinimumRangeAttribute(
                        _sourceAndSampleChannel.AutorangeMinimumVoltageRange, 
                        _sourceAndSampleChannel.VoltageLimitAutorange,
                        _sourceAndSampleChannel.VoltageLimit, 
                        _sourceAndSampleChannel.VoltageLimitRange);
                    
                    driverOperations.ConfigureSmuMeasurementAutorangeMinimumVoltageRange(source, 
                        _sourceAndSampleChannel.AutorangeMinimumVoltageRange.CurrentValue);
                }
            }

            // Output enable is written only after all levels, limits and autorange settings have
            // been configured.
            driverOperations.ConfigureOutputEnable(source, _sourceAndSampleChannel.OutputEnabled.CurrentValue);

            if (SupportsConductionVoltage)
            {
                driverOperations.ConfigureConductionVoltageOnThreshold(source,
                    _sourceAndSampleChannel.ConductionVoltageOnThreshold.CurrentValue);

                driverOperations.ConfigureConductionVoltageOffThreshold(source,
                    _sourceAndSampleChannel.ConductionVoltageOffThreshold.CurrentValue);

                // Unlike the two thresholds, which are written on every update, the conduction
                // voltage mode is written only when that attribute is among the changed driver
                // attributes.
                if (updateInformation.ChangedDriverAttributes.Contains(_sourceAndSampleChannel.ConductionVoltageMode))
                {
                    driverOperations.ConfigureConductionVoltageMode(source,
                        _sourceAndSampleChannel.ConductionVoltageMode.CurrentValue);
                }
            }
            
            if (_sourceAndSampleChannel.SupportsLcrOperatingMode)
            {
                driverOperations.ConfigureLcrCableLength(source, _sourceAndSampleChannel.LcrConfiguration.LcrCompensation.CableType.CurrentValue);
            }
            // Source delay access is refreshed before the attribute itself is updated.
            _sourceAndSampleChannel.SourceDelay.UpdateReadWriteAccess();
            OperatingModeUtility.UpdateSourceDelayAttribute(_sourceAndSampleChannel, true);
        }

        /// <summary>
        /// Reads amperage level, range, autorange, merged channels and optional features from the
        /// driver into locals, then adds one batched action that copies them onto the channel
        /// attributes. Compliance limits are queried last through the matching strategy.
        /// </summary>
        public void QueryConfiguration(IDriverOperations driverOperations,
            BatchedAttributeSetter batchedAttributeSetter)
        {
            var source = _sourceAndSampleChannel.Source.CurrentValue;

            double setpoint;
            double rangeAmperage;
            bool isLevelAutoranged;
            // These defaults cover features the device does not support. They are never applied,
            // because each assignment inside the batched action is guarded by the same support
            // check as its query.
            double currentLevelRisingSlewRate = 0;
            double currentLevelFallingSlewRate = 0;
            double vOnThreshold = 0.0;
            double vOffThreshold = 0.0;
            ConductionVoltageMode conductionVoltageMode = ConductionVoltageMode.Automatic;

            // The merged-channel state is read so the batched action can tell whether the amperage
            // range choices need rebuilding.
            var mergedChannels = driverOperations.QueryMergedChannels(source);
            driverOperations.QueryAmperageLevel(source, out setpoint);
            driverOperations.QueryAmperageLevelRange(source, out rangeAmperage);
            driverOperations.QueryAmperageLevelAutorange(source, out isLevelAutoranged);

            if (SupportsCurrentSlewRate)
            {
                driverOperations.QueryCurrentLevelRisingSlewRate(source, out currentLevelRisingSlewRate);
                driverOperations.QueryCurrentLevelFallingSlewRate(source, out currentLevelFallingSlewRate);
            }

            // An empty settings object and a 0.0 minimum range stand in when measurement autorange
            // is unsupported; the action does not copy them in that case.
            var autorangeSettings = new SmuMeasurementAutorangeSettings();
            var autorangeMinVoltageRange = 0.0;
            if (_sourceAndSampleChannel.SupportsSmuMeasurementAutorange)
            {
                autorangeSettings = driverOperations.QuerySmuMeasurementAutorangeSettings(source);
                autorangeMinVoltageRange = driverOperations.QuerySmuMeasurementAutorangeMinimumVoltageRange(source);
            }

            if (SupportsConductionVoltage)
            {
                // The on-threshold range is changed immediately, not in the batch, with its upper
                // bound at the current voltage limit range (the same value as
                // MaximumConductionVoltageOnThreshold).
                _sourceAndSampleChannel.ConductionVoltageOnThreshold.UpdateRange(Constants.MinimumConductionVoltageOnThreshold,
                    _sourceAndSampleChannel.VoltageLimitRange.CurrentValue,
                    _sourceAndSampleChannel.ConductionVoltageOnThreshold.Units);

                driverOperations.QueryConductionVoltageOnThreshold(source, out vOnThreshold);
                driverOperations.QueryConductionVoltageOffThreshold(source, out vOffThreshold);
                driverOperations.QueryConductionVoltageMode(source, out conductionVoltageMode);
            }
            
            // ZeroMeters is kept when LCR mode is unsupported; the action only copies cableLength
            // when LCR is supported.
            var cableLength = CableLength.ZeroMeters;
            if (_sourceAndSampleChannel.SupportsLcrOperatingMode)
            {
                driverOperations.QueryLcrCableLength(source, out cableLength);
            }
            
            // The action captures the queried locals, so every driver read above has finished
            // before any attribute changes.
            batchedAttributeSetter.AddAction(() =>
            {
                _sourceAndSampleChannel.OutputEnabled.HelpSource.UpdateIdentifier("Vps.Channel.OutputEnabled");
                _sourceAndSampleChannel.AmperageLevel.CurrentValue =
                    setpoint;
                _sourceAndSampleChannel.AmperageLevelAutorange.CurrentValue = isLevelAutoranged;
                _sourceAndSampleChannel.AmperageLevelRange.CurrentValue = rangeAmperage;
                
                //Need to ensure waveform acquisition mode is not processed
                if (_sourceAndSampleChannel.SmuMode.CurrentValue != SmuMode.WaveformAcquisition &&
                    _sourceAndSampleChannel.SupportsSmuMeasurementAutorange)
                {
                    // Autorange attributes are left unchanged in waveform acquisition mode,
                    // matching UpdateConfiguration, which sends autorange as off in that mode.
                    _sourceAndSampleChannel.SmuMeasurementAutorange.CurrentValue = autorangeSettings.IsSmuMeasurementAutorangeEnabled; 
                    _sourceAndSampleChannel.UpdateAutorangeApertureTimeConfigurationFromQuery(autorangeSettings);

                    _sourceAndSampleChannel.AutorangeBehavior.CurrentValue = autorangeSettings.AutorangeBehavior; 

                    _sourceAndSampleChannel.AutorangeMinimumVoltageRange.CurrentValue = autorangeMinVoltageRange;
                    // The interval is refreshed after the new minimum range value is set.
                    _sourceAndSampleChannel.AutorangeMinimumVoltageRange.UpdateIntervalBasedOnCurrentValue();
                }

                if (SupportsConductionVoltage)
                {
                    _sourceAndSampleChannel.ConductionVoltageOnThreshold.CurrentValue =
                        vOnThreshold;
                    _sourceAndSampleChannel.ConductionVoltageOffThreshold.CurrentValue =
                        vOffThreshold;
                    _sourceAndSampleChannel.ConductionVoltageMode.CurrentValue =
                        conductionVoltageMode;
                }
                
                if (_sourceAndSampleChannel.SupportsLcrOperatingMode)
                {
                    _sourceAndSampleChannel.LcrConfiguration.LcrCompensation.CableType.CurrentValue =
                        cableLength;
                }
                
                // Range choices are rebuilt only when the merging configuration changed. Each
                // supported range becomes an entry keyed by its maximum with its description, so
                // two ranges sharing a maximum would make ToDictionary throw.
                if (_sourceAndSampleChannel.MergedChannels.CurrentValue != mergedChannels)
                {
                    _sourceAndSampleChannel.MergedChannels.CurrentValue = mergedChannels;

                    // Updating supported ranges for AmperageLevelRange attribute acc. to current channel-merging configuration
                    var modifiedRanges =
                        _sourceAndSampleChannel.GetSupportedRanges(
                            _sourceAndSampleChannel.SourceCapabilities.AmperageLevelRanges, false);

                    _sourceAndSampleChannel.AmperageLevelRange.UpdateSupportedEnumValueInformationPairs(
                        EnumAttribute<double>.ConvertEnumStringPairsToInformationPairs(
                            modifiedRanges.ToDictionary(range => range.Maximum, range => range.Description)));
                }

                if (SupportsCurrentSlewRate)
                {
                    _sourceAndSampleChannel.CurrentLevelRisingSlewRate.CurrentValue =
                        currentLevelRisingSlewRate;
                    _sourceAndSampleChannel.CurrentLevelFallingSlewRate.CurrentValue =
                        currentLevelFallingSlewRate;
                }

                // Runs last, so the setpoint's interval reflects the range and autorange values
                // set above.
                _sourceAndSampleChannel.AmperageLevel.UpdateIntervalBasedOnCurrentValue();
            }, true);

            // The dictionary is indexed by the symmetry returned from this query, not through
            // ActiveComplianceLimitSymmetryStrategy, which reads the channel attribute instead.
            var compliance = _sourceAndSampleChannel.QueryComplianceLimitSymmetry(driverOperations,batchedAttributeSetter);
            _strategyForComplianceLimitSymmetryDictionary[compliance].Query(driverOperations,batchedAttributeSetter);
        }

        /// <summary>
        /// Constant-current mode needs no work after an update.
        /// </summary>
        public void EndUpdateConfiguration(IDriverOperations driverOperations)
        {
        }

        /// <summary>
        /// Fits the amperage setpoint to the supported ranges under the current merging. The chosen
        /// range is a composite autorange when autorange is on, otherwise the range selected in
        /// AmperageLevelRange. Software limits are first adjusted for overranging; if limits are
        /// enabled, the setpoint range comes from them. The setpoint is forced into range only when
        /// limits are enabled or autorange is on. The active compliance strategy then fits its own
        /// setpoint.
        /// </summary>
        public void UpdateSetPointsBasedOnRange(ISourceCapabilities sourceCapabilities)
        {
            var supportedAmperageLevelRanges = _sourceAndSampleChannel.GetSupportedRanges(sourceCapabilities.AmperageLevelRanges.Cast<Range>(), false).ToList();
            var selectedRange = _sourceAndSampleChannel.AmperageLevelAutorange.CurrentValue ? _sourceAndSampleChannel.CreateAutorange(supportedAmperageLevelRanges) : _sourceAndSampleChannel.GetSelectedRangeForAttribute(supportedAmperageLevelRanges, _sourceAndSampleChannel.AmperageLevelRange);
            AmperageLevelSoftwareLimitAttributes.UpdateSoftwareLimitsBasedOnOverranging(supportedAmperageLevelRanges, _sourceAndSampleChannel.EnableOverranging.CurrentValue);
            var amperageRange = AmperageLevelSoftwareLimitAttributes.SoftwareLimitsEnabled.CurrentValue ? AmperageLevelSoftwareLimitAttributes.GetRangeForSetpointAttribute((Range)selectedRange, _sourceAndSampleChannel.EnableOverranging.CurrentValue) : selectedRange;
            var enableUpdateRange = AmperageLevelSoftwareLimitAttributes.SoftwareLimitsEnabled.CurrentValue || _sourceAndSampleChannel.AmperageLevelAutorange.CurrentValue;
            _sourceAndSampleChannel.UpdateSetpointBasedOnRange(_sourceAndSampleChannel.AmperageLevel, amperageRange,
                enableUpdateRange, supportedAmperageLevelRanges);

            ActiveComplianceLimitSymmetryStrategy.UpdateSetpoint(sourceCapabilities);
        }

        /// <summary>
        /// No attribute changes the panel layout in this mode, so the sequence is empty.
        /// </summary>
        public IEnumerable<IAttribute> GetAttributesCausingLayoutChange()
        {
            yield break;
        }

        /// <summary>
        /// Sets the display format of the current and voltage readbacks from a range. With
        /// measurement autorange, it uses the ranges actually used for the last fetch; without it,
        /// it uses the configured amperage level range and voltage limit range.
        /// </summary>
        public void UpdateMeasurementAttributesFormatting()
        {
            double voltageRange, amperageRange;
            if (_sourceAndSampleChannel.SupportsSmuMeasurementAutorange)
            {
                voltageRange = _sourceAndSampleChannel.ActualVoltageRangeForLastFetch.CurrentValue;
                amperageRange = _sourceAndSampleChannel.ActualAmperageRangeForLastFetch.CurrentValue;
            }
            else
            {
                voltageRange = _sourceAndSampleChannel.VoltageLimitRange.CurrentValue;
                amperageRange = _sourceAndSampleChannel.AmperageLevelRange.CurrentValue;
            }

            CustomValueFormatterUtility.UpdateFormatForDoubleAttribute(
                amperageRange, _sourceAndSampleChannel.MeasurementReadbacks.GetReadback(MeasurementType.SmuCurrent));

            CustomValueFormatterUtility.UpdateFormatForDoubleAttribute(
                voltageRange, _sourceAndSampleChannel.MeasurementReadbacks.GetReadback(MeasurementType.SmuVoltage));
        }

        /// <summary>
        /// Only the software limit attributes are reported for channel synchronization.
        /// </summary>
        public IEnumerable<IAttribute> CollectSynchronizedChannelAttributes()
        {
            return AmperageLevelSoftwareLimitAttributes.CollectSynchronizedChannelAttributes();
        }

        /// <summary>
        /// Yields amperage level, range mode and range, then symmetry-dependent voltage limit rows,
        /// then voltage limit range mode and range. A symmetry other than Symmetric or Asymmetric
        /// yields no limit rows.
        /// </summary>
        public IEnumerable<IAttributeDisplayInformation> CollectAttributesForTestStandExport(string source)
        {
            var channel = _sourceAndSampleChannel;

            yield return AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(channel.AmperageLevel.FormattedValueWithUnits, Strings.AmperageLevel, source);

            yield return AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(channel.AmperageLevelAutorange.CurrentValueAsString, Strings.AmperageLevelRangeMode, source);

            yield return AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(channel.AmperageLevelRange.CurrentValueAsString, Strings.AmperageLevelRange, source);

            if (channel.ComplianceLimitSymmetry.CurrentValue == ComplianceLimitSymmetry.Symmetric)
            {
                yield return AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(Strings.Symmetric, Strings.ComplianceLimitSymmetry, source);

                yield return AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(channel.VoltageLimit.FormattedValueWithUnits, Strings.VoltageLimit, source);
            }
            else if (channel.ComplianceLimitSymmetry.CurrentValue == ComplianceLimitSymmetry.Asymmetric)
            {
                yield return AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(Strings.Asymmetric, Strings.ComplianceLimitSymmetry, source);

                yield return AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(channel.VoltageLimitLow.FormattedValueWithUnits, Strings.VoltageLimitLow, source);

                yield return AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(channel.VoltageLimitHigh.FormattedValueWithUnits, Strings.VoltageLimitHigh, source);
            }

            yield return AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(channel.VoltageLimitAutorange.CurrentValueAsString, Strings.VoltageLimitRangeMode, source);

            yield return AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(channel.VoltageLimitRange.CurrentValueAsString, Strings.VoltageLimitRange, source);
        }

        /// <summary>
        /// The preview is one sample at the current amperage setpoint that lasts the whole
        /// duration.
        /// </summary>
        public IReadOnlyList<WaveformPreviewSample> GetWaveformPreviewData(double totalDuration)
            => new[]
                {
                    new WaveformPreviewSample(_sourceAndSampleChannel.AmperageLevel.CurrentValue, totalDuration)
                };

        /// <summary>
        /// On import, the enabled flag is read first. UpdateSetPointsBasedOnRange then runs with
        /// the imported flag before the low and high limits are exchanged. The cast throws
        /// InvalidCastException for a lexicon that is not a ConfigurationLexicon.
        /// </summary>
        public void ExchangeConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export)
        {
            var configurationLexicon = (ConfigurationLexicon)lexicon;
            
            AmperageLevelSoftwareLimitAttributes.ExchangeConfigurationForSoftwareLimitsEnabled(lexicon, container, export, configurationLexicon.AmperageLevelSoftwareLimitsEnabled);
            
            if (!export)
            {
                var sourceCapabilities = (ISourceCapabilities)_sourceAndSampleChannel.DeviceCapabilities.CapabilitiesForSource(_sourceAndSampleChannel.SourceIdInfo);
                UpdateSetPointsBasedOnRange(sourceCapabilities);
            }

            AmperageLevelSoftwareLimitAttributes.ExchangeConfigurationForSoftwareLimits(lexicon, container, export,
                configurationLexicon.AmperageLevelSoftwareLimitLow, configurationLexicon.AmperageLevelSoftwareLimitHigh);
        }

        /// <summary>
        /// Recomputes the default limits the same way as the constructor, from the current merging,
        /// and passes them with the memento to the software limit attributes.
        /// </summary>
        public void ChangeMonitorMode(IInstrumentMemento instrumentMemento, IDriverOperations driverOperations)
        {
            OperatingModeUtility.GetStartingValuesForSoftwareLimits(
                _sourceAndSampleChannel.DeviceCapabilities.CapabilitiesForSource(
                    _sourceAndSampleChannel.SourceIdInfo).AmperageLevelRanges.Cast<Range>(), false,
                _sourceAndSampleChannel.MergedChannels.CurrentValue.ToGangingConfiguration(),
                out double levelLowDefault, out double levelHighDefault);
            AmperageLevelSoftwareLimitAttributes.UpdateSoftwareLimitsMonitorMode(instrumentMemento,
                levelLowDefault, levelHighDefault);
        }

        /// <summary>
        /// Voltage maps to the voltage limit range and current to the amperage level range; any
        /// other type gives null.
        /// </summary>
        public IEnumAttribute<double> GetRangeAttribute(MeasurementType measurementType)
        {
            switch (measurementType)
            {
                case MeasurementType.SmuVoltage:
                    return _sourceAndSampleChannel.VoltageLimitRange;
                case MeasurementType.SmuCurrent:
                    return _sourceAndSampleChannel.AmperageLevelRange;
                default:
                    return null;
            }
        }
        
        /// <summary>
        /// With measurement autorange, providers follow the ranges actually used for the last
        /// fetch, and null is returned for other measurement types. Otherwise the provider wraps
        /// the enum range from GetRangeAttribute, which is null for other types.
        /// </summary>
        public IStatisticsValueSourceRangeProvider CreateRangeProvider(MeasurementType measurementType,
            IAttributeUpdateStrategy attributeUpdateStrategy)
        {
            if (_sourceAndSampleChannel.SupportsSmuMeasurementAutorange)
            {
                switch (measurementType)
                {
                    case MeasurementType.SmuVoltage:
                        return new DoubleAttributeValueSourceRangeProvider(_sourceAndSampleChannel.ActualVoltageRangeForLastFetch, attributeUpdateStrategy);
                    case MeasurementType.SmuCurrent:
                        return new DoubleAttributeValueSourceRangeProvider(_sourceAndSampleChannel.ActualAmperageRangeForLastFetch, attributeUpdateStrategy);
                    default:
                        return null;
                }
            }
            
            return new EnumDoubleAttributeValueSourceRangeProvider(GetRangeAttribute(measurementType), attributeUpdateStrategy);
        }

        public bool SupportsCurrentSlewRate =>
            _sourceAndSampleChannel.DeviceCapabilities.SupportsCurrentSlewRate(
                _sourceAndSampleChannel.SourceIdInfo);

        public double MinimumCaptureTime => -1;

        /// <summary>
        /// The same upper bound that QueryConfiguration applies to the on-threshold range.
        /// </summary>
        public double MaximumConductionVoltageOnThreshold =>
            _sourceAndSampleChannel.VoltageLimitRange.CurrentValue;

        public bool SupportsConductionVoltage =>
            _sourceAndSampleChannel.DeviceCapabilities.SupportsConductionVoltage(
                _sourceAndSampleChannel.SourceIdInfo);

        public SetpointLevelSoftwareLimitAttributes AmperageLevelSoftwareLimitAttributes { get; }

        /// <summary>
        /// Looked up on every access, so callers always get the strategy for the channel's current
        /// symmetry.
        /// </summary>
        public IComplianceLimitSymmetryStrategy ActiveComplianceLimitSymmetryStrategy => _strategyForComplianceLimitSymmetryDictionary[_sourceAndSampleChannel.ComplianceLimitSymmetry.CurrentValue];

        public bool IsWaveformPreviewAvailableInDebugControlMode => true;
        /// <summary>
        /// Matches UpdateConfiguration, which clears any active sequence and forces single-point
        /// source mode.
        /// </summary>
        public bool UsesAdvancedSequences => false;
    }
}

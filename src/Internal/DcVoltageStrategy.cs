/*
 * Runs the constant-voltage, single-point DC operating mode for one source-and-sample channel. It
 * pushes the channel's attribute values to the driver, reads the driver's state back into those
 * attributes, and keeps setpoint ranges, software limits, readback formatting and export rows in
 * step with the mode. UpdateConfiguration writes settings in a fixed order: ranges before levels,
 * and output enable near the end, so driver-side clipping does not collide with limits.
 * QueryConfiguration runs every driver query first and defers the attribute writes through a
 * batched setter. Current-limit handling is handed to a symmetric or asymmetric strategy, chosen
 * from the channel's symmetry setting each time it is used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.InstrumentFramework.Vps.Resources;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Built once per channel. Apart from the software-limit attributes and the two symmetry
    /// strategies created in the constructor, all state is read from the shared channel on each
    /// call.
    /// </summary>
    internal sealed class DcVoltageStrategy : ISmuOperatingModeStrategy
    {
        private readonly SourceAndSampleChannel _sourceAndSampleChannel;
        /// <summary>
        /// Holds one strategy per symmetry value, Asymmetric and Symmetric, and both wrap the same
        /// channel. A lookup with any other key throws KeyNotFoundException.
        /// </summary>
        private readonly IReadOnlyDictionary<ComplianceLimitSymmetry, IComplianceLimitSymmetryStrategy> _strategyForComplianceLimitSymmetryDictionary;

        public DcVoltageStrategy(SourceAndSampleChannel sourceAndSampleChannel)
        {
            _sourceAndSampleChannel = sourceAndSampleChannel;
            // Works on a duplicate of the shared voltage software-limit formatter rather than the
            // constant instance itself.
            var softwareLimitsValueFormatter = Constants.DoubleValueFormatterForVoltageSoftwareLimits.Duplicate();
            // Derives the starting low and high software limits from the source's voltage level
            // ranges. The current merged-channel state is converted to a ganging configuration for
            // this. ChangeMonitorMode repeats the same call.
            OperatingModeUtility.GetStartingValuesForSoftwareLimits(_sourceAndSampleChannel.DeviceCapabilities.CapabilitiesForSource(_sourceAndSampleChannel.SourceIdInfo).VoltageLevelRanges.Cast<Range>(), false, _sourceAndSampleChannel.MergedChannels.CurrentValue.ToGangingConfiguration(), out var lowerLimit, out var upperLimit);
            VoltageLevelSoftwareLimitAttributes = new SetpointLevelSoftwareLimitAttributes(lowerLimit, upperLimit, softwareLimitsValueFormatter, "Vps.SourceAndSampleChannel.VoltageLevelSoftwareLimitLow", "Vps.SourceAndSampleChannel.VoltageLevelSoftwareLimitHigh");
            _strategyForComplianceLimitSymmetryDictionary = new Dictionary<ComplianceLimitSymmetry, IComplianceLimitSymmetryStrategy>
            {
                { ComplianceLimitSymmetry.Asymmetric, new AsymmetricAmperageLimitStrategy(_sourceAndSampleChannel) },
                { ComplianceLimitSymmetry.Symmetric, new SymmetricAmperageLimitStrategy(_sourceAndSampleChannel) }
            };
        }

        public SetpointLevelSoftwareLimitAttributes VoltageLevelSoftwareLimitAttributes { get; }

        public double MinimumCaptureTime => -1.0;

        /// <summary>
        /// The conduction on-threshold may not exceed the present voltage setpoint.
        /// QueryConfiguration uses the same value as the upper end of the on-threshold range.
        /// </summary>
        public double MaximumConductionVoltageOnThreshold => _sourceAndSampleChannel.VoltageLevel.CurrentValue;

        public bool SupportsConductionVoltage
        {
            get
            {
                return _sourceAndSampleChannel.DeviceCapabilities.SupportsConductionVoltage(_sourceAndSampleChannel.SourceIdInfo);
            }
        }

        /// <summary>
        /// Looked up on every access. Switching ComplianceLimitSymmetry therefore changes which
        /// strategy Configure, UpdateSetpoint and the view model use, without rebuilding anything.
        /// </summary>
        public IComplianceLimitSymmetryStrategy ActiveComplianceLimitSymmetryStrategy => _strategyForComplianceLimitSymmetryDictionary[_sourceAndSampleChannel.ComplianceLimitSymmetry.CurrentValue];

        public bool IsWaveformPreviewAvailableInDebugControlMode => true;
        public bool UsesAdvancedSequences => false;

        /// <summary>
        /// Pushes the channel's current values to the driver. Any advanced sequence is cleared and
        /// the mode is set first. Then come current-limit range and limits, voltage range and
        /// level, measurement autorange, output enable, conduction voltage and LCR cable settings.
        /// Last, the source delay attribute is refreshed.
        /// </summary>
        public void UpdateConfiguration(IDriverOperations driverOperations, IUpdateInformation updateInformation)
        {
            var source = _sourceAndSampleChannel.Source.CurrentValue;

            // Clears any advanced sequence left on the source, but only when the capabilities
            // report sequence support for it.
            if (_sourceAndSampleChannel.DeviceCapabilities.SupportsSequenceModeForSource(_sourceAndSampleChannel.SourceIdInfo))
            {
                driverOperations.ClearActiveAdvancedSequence(source);
            }

            driverOperations.ConfigureSourceMode(source, SourceMode.SinglePoint);
            driverOperations.ConfigureOperatingMode(source, OperatingMode.ConstantVoltage);

            // QueryConfiguration sets the same help identifier, so both paths leave output-enabled
            // help pointing at the channel entry.
            _sourceAndSampleChannel.OutputEnabled.HelpSource.UpdateIdentifier("Vps.Channel.OutputEnabled");

            driverOperations.ConfigureAmperageLimitAutorange(source, _sourceAndSampleChannel.AmperageLimitAutorange.CurrentValue);
            // With autorange on, the driver chooses the range, so an explicit range is written
            // only when autorange is off. The voltage level range below follows the same rule.
            if (!_sourceAndSampleChannel.AmperageLimitAutorange.CurrentValue)
            {
                driverOperations.ConfigureAmperageLimitRange(source, _sourceAndSampleChannel.AmperageLimitRange.CurrentValue);
            }

            // Set amperage level after range to avoid value clipping on the driver/device
            _sourceAndSampleChannel.ConfigureComplianceLimitSymmetry(driverOperations);
            // The symmetry mode has just been written, so the active strategy configures its
            // limits against the mode the driver now uses.
            ActiveComplianceLimitSymmetryStrategy.Configure(driverOperations);

            driverOperations.ConfigureVoltageLevelAutorange(source, _sourceAndSampleChannel.VoltageLevelAutorange.CurrentValue);
            if (!_sourceAndSampleChannel.VoltageLevelAutorange.CurrentValue)
            {
                driverOperations.ConfigureVoltageLevelRange(source, _sourceAndSampleChannel.VoltageLevelRange.CurrentValue);
            }

            // Configure the voltage level after the range, because the driver will clip
            // the set point value to be in the new range when setting the range.  This can cause an
            // exception if the driver clips it outside of the software limits.
            driverOperations.ConfigureVoltageLevel(source, _sourceAndSampleChannel.VoltageLevel.CurrentValue);

            if (_sourceAndSampleChannel.SupportsSmuMeasurementAutorange)
            {
                // A non-null step delta-time range means the source has this setting. It is
                // switched off before measurement autorange is configured.
                if (_sourceAndSampleChannel.DeviceCapabilities.SequenceStepDeltaTimeRange(_sourceAndSampleChannel.SourceIdInfo) != null)
                {
                    driverOperations.ConfigureSequenceStepDeltaTimeEnabled(source, false);
                }
                // Autorange is forced off in waveform acquisition mode even when the attribute is
                // true. For example, SmuMeasurementAutorange true with SmuMode WaveformAcquisition
                // writes false and skips all the advanced settings below.
                var autoRange = _sourceAndSampleChannel.SmuMeasurementAutorange.CurrentValue && !(_sourceAndSampleChannel.SmuMode.CurrentValue == SmuMode.WaveformAcquisition);
                driverOperations.ConfigureSmuMeasurementAutorange(source, autoRange);

                if (autoRange)
                {
                    driverOperations.ConfigureSmuMeasurementAutorangeAdvancedSettings(source, _sourceAndSampleChannel.AutorangeApertureTimeMode.CurrentValue,
                                                                                      _sourceAndSampleChannel.AutorangeMinimumApertureTime.CurrentValue,
                                                                                      _sourceAndSampleChannel.AutorangeMinimumApertureTimeUnit.CurrentValue);

                    driverOperations.ConfigureSmuMeasurementAutorangeBehavior(source, _sourceAndSampleChannel.AutorangeBehavior.CurrentValue);

                    // Recomputes the allowed minimum current range from the current-limit
                    // autorange, limit and range. This happens before that attribute's value is
                    // sent to the driver.
                    Channel.UpdateMeasurementAutorangeMinimumRangeAttribute(_sourceAndSampleChannel.AutorangeMinimumCurrentRange,
                                                                            _sourceAndSampleChannel.AmperageLimitAutorange,
                                                                            _sourceAndSampleChannel.AmperageLimit,
                                                                            _sourceAndSampleChannel.AmperageLimitRange);

                    driverOperations.ConfigureSmuMeasurementAutorangeMinimumCurrentRange(source, _sourceAndSampleChannel.AutorangeMinimumCurrentRange.CurrentValue);
                }
            }

            // Configure the output enabled after the range, because the driver will clip
            // the set point value to be in the new range when setting the range.  This can cause an
            // exception if the driver clips it to exceed the compliance limit high when the
            // compliance limit low is greater than the original set point postive value.

            driverOperations.ConfigureOutputEnable(source, _sourceAndSampleChannel.OutputEnabled.CurrentValue);

            // The ConductionVoltageMode is only configured when it changes.
            if (SupportsConductionVoltage)
            {
                // Both thresholds are written on every update. Only the mode depends on the change
                // list.
                driverOperations.ConfigureConductionVoltageOnThreshold(source, _sourceAndSampleChannel.ConductionVoltageOnThreshold.CurrentValue);
                driverOperations.ConfigureConductionVoltageOffThreshold(source, _sourceAndSampleChannel.ConductionVoltageOffThreshold.CurrentValue);
                if (updateInformation.ChangedDriverAttributes.Contains(_sourceAndSampleChannel.ConductionVoltageMode))
                {
                    driverOperations.ConfigureConductionVoltageMode(source, _sourceAndSampleChannel.ConductionVoltageMode.CurrentValue);
                }
            }

            // SMU LCR operating mode only attributes
            if (_sourceAndSampleChannel.SupportsLcrOperatingMode)
            {
                // The LCR compensation cable type is sent as the cable length, and only on sources
                // that support the LCR operating mode.
                driverOperations.ConfigureLcrCableLength(source, _sourceAndSampleChannel.LcrConfiguration.LcrCompensation.CableType.CurrentValue);
            }

            // Source delay access and value are refreshed last, after every driver write for this
            // mode.
            _sourceAndSampleChannel.SourceDelay.UpdateReadWriteAccess();
            OperatingModeUtility.UpdateSourceDelayAttribute(_sourceAndSampleChannel, true);
        }

        /// <summary>
        /// Works in two phases. All driver queries run immediately, while the resulting attribute
        /// writes are queued as one action on batchedAttributeSetter. The compliance-symmetry query
        /// and the matching strategy's query are then added after that action.
        /// </summary>
        public void QueryConfiguration(IDriverOperations driverOperations, BatchedAttributeSetter batchedAttributeSetter)
        {
            var source = _sourceAndSampleChannel.Source.CurrentValue;
            // Defaults only. They are replaced by queried values when conduction voltage is
            // supported, and the deferred action applies them only under the same check.
            var conductionVoltageOnThreshold = 0.0;
            var conductionVoltageOffThreshold = 0.0;
            var conductionVoltageMode = ConductionVoltageMode.Automatic;

            MergedChannels mergedChannels = driverOperations.QueryMergedChannels(source);
            driverOperations.QueryAmperageLimit(source, out var amperageLimit);
            driverOperations.QueryAmperageLimitRange(source, out var amperageLimitRange);
            driverOperations.QueryAmperageLimitAutorange(source, out var isLimitAutorange);

            driverOperations.QueryVoltageLevel(source, out var setpoint);
            driverOperations.QueryVoltageLevelRange(source, out var voltageLevelRange);
            driverOperations.QueryVoltageLevelAutorange(source, out var isLevelAutorange);

            // Default settings are kept when the source lacks measurement autorange, and the
            // deferred action skips them under the same check.
            var autorangeSettings = new SmuMeasurementAutorangeSettings();
            var autorangeMinCurrentRange = 0.0;

            if (_sourceAndSampleChannel.SupportsSmuMeasurementAutorange)
            {
                autorangeSettings = driverOperations.QuerySmuMeasurementAutorangeSettings(source);
                autorangeMinCurrentRange = driverOperations.QuerySmuMeasurementAutorangeMinimumCurrentRange(source);
            }

            if (SupportsConductionVoltage)
            {
                // Caps the on-threshold range at the attribute's present VoltageLevel, not at the
                // setpoint just queried, which is applied only later in the batch. For example,
                // with VoltageLevel at 5 V the on-threshold range runs from the constant minimum
                // up to 5 V.
                _sourceAndSampleChannel.ConductionVoltageOnThreshold.UpdateRange(Constants.MinimumConductionVoltageOnThreshold, _sourceAndSampleChannel.VoltageLevel.CurrentValue, _sourceAndSampleChannel.ConductionVoltageOnThreshold.Units);
                driverOperations.QueryConductionVoltageOnThreshold(source, out conductionVoltageOnThreshold);
                driverOperations.QueryConductionVoltageOffThreshold(source, out conductionVoltageOffThreshold);
                driverOperations.QueryConductionVoltageMode(source, out conductionVoltageMode);
            }

            // Zero meters is kept when LCR mode is unsupported. It is never applied in that case.
            var cableLength = CableLength.ZeroMeters;
            if (_sourceAndSampleChannel.SupportsLcrOperatingMode)
            {
                driverOperations.QueryLcrCableLength(source, out cableLength);
            }

            // The closure captures the queried values and applies them when the batch runs. The
            // true flag keeps it from being reapplied during validation.
            batchedAttributeSetter.AddAction(() =>
            {
                _sourceAndSampleChannel.OutputEnabled.HelpSource.UpdateIdentifier("Vps.Channel.OutputEnabled");

                // Current-limit values are rewritten only when the queried merged-channel state
                // differs from the attribute's. In that case the valid limit ranges are rebuilt
                // for the new ganging before the limit interval is recalculated. When merging is
                // unchanged, the queried limit, autorange and range are not applied here.
                if (_sourceAndSampleChannel.MergedChannels.CurrentValue != mergedChannels)
                {
                    _sourceAndSampleChannel.MergedChannels.CurrentValue = mergedChannels;
                    _sourceAndSampleChannel.AmperageLimit.CurrentValue = amperageLimit;
                    _sourceAndSampleChannel.AmperageLimitAutorange.CurrentValue = isLimitAutorange;
                    _sourceAndSampleChannel.AmperageLimitRange.CurrentValue = amperageLimitRange;
                    var validAmperageLimitRanges = _sourceAndSampleChannel.GetSupportedRanges(_sourceAndSampleChannel.SourceCapabilities.AmperageLimitRanges, false);
                    // Range choices are keyed by each range's Maximum, with its Description as the
                    // text. ToDictionary throws if two ranges share a maximum.
                    _sourceAndSampleChannel.AmperageLimitRange.UpdateSupportedEnumValueInformationPairs(EnumAttribute<double>.ConvertEnumStringPairsToInformationPairs(validAmperageLimitRanges.ToDictionary(range => range.Maximum, range => range.Description)));
                    _sourceAndSampleChannel.AmperageLimit.UpdateIntervalBasedOnCurrentValue();
                }

                // Setting the set point value will clip it to the min/max values if outside of current range, but this should be fine, because when
                // the software limits are enabled the range is set to the maximum range.
                _sourceAndSampleChannel.VoltageLevel.CurrentValue = setpoint;
                _sourceAndSampleChannel.VoltageLevelAutorange.CurrentValue = isLevelAutorange;
                _sourceAndSampleChannel.VoltageLevelRange.CurrentValue = voltageLevelRange;

                // Measurement autorange settings are written back only outside waveform
                // acquisition, where UpdateConfiguration forces autorange off. Values read while
                // in that mode therefore never overwrite these attributes.
                if (_sourceAndSampleChannel.SmuMode.CurrentValue != SmuMode.WaveformAcquisition && _sourceAndSampleChannel.SupportsSmuMeasurementAutorange)
                {
                    _sourceAndSampleChannel.SmuMeasurementAutorange.CurrentValue = autorangeSettings.IsSmuMeasurementAutorangeEnabled;
                    _sourceAndSampleChannel.UpdateAutorangeApertureTimeConfigurationFromQuery(autorangeSettings);
                    _sourceAndSampleChannel.AutorangeBehavior.CurrentValue = autorangeSettings.AutorangeBehavior;
                    _sourceAndSampleChannel.AutorangeMinimumCurrentRange.CurrentValue = autorangeMinCurrentRange;
                    _sourceAndSampleChannel.AutorangeMinimumCurrentRange.UpdateIntervalBasedOnCurrentValue();
                }

                if (SupportsConductionVoltage)
                {
                    _sourceAndSampleChannel.ConductionVoltageOnThreshold.CurrentValue = conductionVoltageOnThreshold;
                    _sourceAndSampleChannel.ConductionVoltageOffThreshold.CurrentValue = conductionVoltageOffThreshold;
                    _sourceAndSampleChannel.ConductionVoltageMode.CurrentValue = conductionVoltageMode;
                }

                if (_sourceAndSampleChannel.SupportsLcrOperatingMode)
                {
                    _sourceAndSampleChannel.LcrConfiguration.LcrCompensation.CableType.CurrentValue = cableLength;
                }

                // The voltage level interval is recalculated last, after level, autorange and
                // range are all applied.
                _sourceAndSampleChannel.VoltageLevel.UpdateIntervalBasedOnCurrentValue();
            }, true /* Unregister during validation because the query should not be reapplied to a renamed channel during validation */);

            // The strategy is picked from the symmetry value just returned. It is not picked from
            // ActiveComplianceLimitSymmetryStrategy, which reads the attribute's current value.
            var complianceLimitSymmetry = _sourceAndSampleChannel.QueryComplianceLimitSymmetry(driverOperations, batchedAttributeSetter);
            _strategyForComplianceLimitSymmetryDictionary[complianceLimitSymmetry].Query(driverOperations, batchedAttributeSetter);
        }

        public void EndUpdateConfiguration(IDriverOperations driverOperations)
        {
            // Empty because no logic needed to end updates in configuration
        }

        /// <summary>
        /// Recomputes the voltage setpoint's allowed range from the source capabilities. It takes
        /// the autorange span or the selected fixed range and adjusts the software limits for
        /// overranging. When limits are enabled, it narrows the range to them. Finally, the active
        /// symmetry strategy updates the current-limit setpoint.
        /// </summary>
        public void UpdateSetPointsBasedOnRange(ISourceCapabilities sourceCapabilities)
        {
            // Ranges are listed for X1 ganging here, unlike the constructor and ChangeMonitorMode,
            // which use the merged-channel ganging.
            var ranges = Channel.GetSupportedRanges(sourceCapabilities.VoltageLevelRanges.Cast<Range>(), false, GangingConfiguration.X1).ToList();
            var selectedSourceRange = _sourceAndSampleChannel.VoltageLevelAutorange.CurrentValue
                ? _sourceAndSampleChannel.CreateAutorange(ranges)
                : _sourceAndSampleChannel.GetSelectedRangeForAttribute(ranges, _sourceAndSampleChannel.VoltageLevelRange);

            VoltageLevelSoftwareLimitAttributes.UpdateSoftwareLimitsBasedOnOverranging(ranges, _sourceAndSampleChannel.EnableOverranging.CurrentValue);

            // With software limits enabled, the selected range is cast to Range. A selection of
            // another type would throw InvalidCastException there.
            var rangeForSetpointAttribute = VoltageLevelSoftwareLimitAttributes.SoftwareLimitsEnabled.CurrentValue
                ? VoltageLevelSoftwareLimitAttributes.GetRangeForSetpointAttribute((Range)selectedSourceRange, _sourceAndSampleChannel.EnableOverranging.CurrentValue)
                : selectedSourceRange;

            // The result is false only when both software limits and autorange are off. For
            // example, limits off with autorange on still gives true.
            var voltageLevelAttributeStrictlyAdheresToRange = VoltageLevelSoftwareLimitAttributes.SoftwareLimitsEnabled.CurrentValue || _sourceAndSampleChannel.VoltageLevelAutorange.CurrentValue;
            _sourceAndSampleChannel.UpdateSetpointBasedOnRange(_sourceAndSampleChannel.VoltageLevel, rangeForSetpointAttribute, voltageLevelAttributeStrictlyAdheresToRange, ranges);

            ActiveComplianceLimitSymmetryStrategy.UpdateSetpoint(sourceCapabilities);
        }

        public IEnumerable<IAttribute> GetAttributesCausingLayoutChange()
        {
            // No attribute changes the layout in this mode, so the sequence is empty.
            return Enumerable.Empty<IAttribute>();
        }

        /// <summary>
        /// Sets the display format of the voltage and current readbacks from a range. With
        /// measurement autorange, it uses the actual ranges of the last fetch. Otherwise it uses
        /// the configured voltage level range and current limit range.
        /// </summary>
        public void UpdateMeasurementAttributesFormatting()
        {
            double voltageRange;
            double amperageRange;
            if (_sourceAndSampleChannel.SupportsSmuMeasurementAutorange)
            {
                voltageRange = _sourceAndSampleChannel.ActualVoltageRangeForLastFetch.CurrentValue;
                amperageRange = _sourceAndSampleChannel.ActualAmperageRangeForLastFetch.CurrentValue;
            }
            else
            {
                voltageRange = _sourceAndSampleChannel.VoltageLevelRange.CurrentValue;
                amperageRange = _sourceAndSampleChannel.AmperageLimitRange.CurrentValue;
            }

            CustomValueFormatterUtility.UpdateFormatForDoubleAttribute(voltageRange, _sourceAndSampleChannel.MeasurementReadbacks.GetReadback(MeasurementType.SmuVoltage));
            CustomValueFormatterUtility.UpdateFormatForDoubleAttribute(amperageRange, _sourceAndSampleChannel.MeasurementReadbacks.GetReadback(MeasurementType.SmuCurrent));
        }

        public IEnumerable<IAttribute> CollectSynchronizedChannelAttributes()
        {
            return VoltageLevelSoftwareLimitAttributes.CollectSynchronizedChannelAttributes();
        }

        /// <summary>
        /// Yields rows lazily in a fixed order: voltage level, range mode and range; then the
        /// symmetry rows; then current range mode and range. Symmetric adds one limit row and
        /// Asymmetric adds a low and a high row. Any other symmetry value adds no limit rows.
        /// </summary>
        public IEnumerable<IAttributeDisplayInformation> CollectAttributesForTestStandExport(string source)
        {
            var channel = _sourceAndSampleChannel;
            yield return AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(channel.VoltageLevel.FormattedValueWithUnits, Strings.VoltageLevel, source);
            yield return AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(channel.VoltageLevelAutorange.CurrentValueAsString, Strings.VoltageLevelRangeMode, source);
            yield return AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(channel.VoltageLevelRange.CurrentValueAsString, Strings.VoltageLevelRange, source);

            switch (channel.ComplianceLimitSymmetry.CurrentValue)
            {
                case ComplianceLimitSymmetry.Symmetric:
                    yield return AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(Strings.Symmetric, Strings.ComplianceLimitSymmetry, source);
                    yield return AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(channel.AmperageLimit.FormattedValueWithUnits, Strings.AmperageLimit, source);
                    break;
                case ComplianceLimitSymmetry.Asymmetric:
                    yield return AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(Strings.Asymmetric, Strings.ComplianceLimitSymmetry, source);
                    yield return AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(channel.AmperageLimitLow.FormattedValueWithUnits, Strings.AmperageLimitLow, source);
                    yield return AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(channel.AmperageLimitHigh.FormattedValueWithUnits, Strings.AmperageLimitHigh, source);
                    break;
            }
            yield return AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(channel.AmperageLimitAutorange.CurrentValueAsString, Strings.AmperageLimitRangeMode, source);
            yield return AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(channel.AmperageLimitRange.CurrentValueAsString, Strings.AmperageLimitRange, source);
        }

        /// <summary>
        /// The preview is one constant sample at the present level lasting the whole duration. For
        /// example, 5 V with totalDuration 2 gives the single sample (5, 2).
        /// </summary>
        public IReadOnlyList<WaveformPreviewSample> GetWaveformPreviewData(double totalDuration)
        {
            return new[] { new WaveformPreviewSample(_sourceAndSampleChannel.VoltageLevel.CurrentValue, totalDuration) };
        }

        /// <summary>
        /// The lexicon is cast to ConfigurationLexicon, so any other implementation throws
        /// InvalidCastException. On import, the enabled flag is read first. Setpoints are then
        /// re-ranged using that flag, and only then are the low and high limits exchanged. Export
        /// skips the re-ranging.
        /// </summary>
        public void ExchangeConfiguration(IConfigurationLexicon lexicon, Newtonsoft.Json.Linq.JContainer container, bool export)
        {
            var configurationLexicon = (ConfigurationLexicon)lexicon;
            VoltageLevelSoftwareLimitAttributes.ExchangeConfigurationForSoftwareLimitsEnabled(lexicon, container, export, configurationLexicon.VoltageLevelSoftwareLimitsEnabled);

            if (!export)
            {
                // The capabilities are cast to ISourceCapabilities, which
                // UpdateSetPointsBasedOnRange requires.
                var sourceCapabilities = (ISourceCapabilities)_sourceAndSampleChannel.DeviceCapabilities.CapabilitiesForSource(_sourceAndSampleChannel.SourceIdInfo);
                UpdateSetPointsBasedOnRange(sourceCapabilities);
            }

            VoltageLevelSoftwareLimitAttributes.ExchangeConfigurationForSoftwareLimits(lexicon, container, export, configurationLexicon.VoltageLevelSoftwareLimitLow, configurationLexicon.VoltageLevelSoftwareLimitHigh);
        }

        /// <summary>
        /// Recomputes the starting software limits exactly as the constructor does and passes them,
        /// with the memento, to the software-limit attributes. driverOperations is not used.
        /// </summary>
        public void ChangeMonitorMode(IInstrumentMemento instrumentMemento, IDriverOperations driverOperations)
        {
            OperatingModeUtility.GetStartingValuesForSoftwareLimits(_sourceAndSampleChannel.DeviceCapabilities.CapabilitiesForSource(_sourceAndSampleChannel.SourceIdInfo).VoltageLevelRanges.Cast<Range>(), false, _sourceAndSampleChannel.MergedChannels.CurrentValue.ToGangingConfiguration(), out var lowerLimit, out var upperLimit);
            VoltageLevelSoftwareLimitAttributes.UpdateSoftwareLimitsMonitorMode(instrumentMemento, lowerLimit, upperLimit);
        }

        /// <summary>
        /// With measurement autorange, ranges come from the last fetch's actual ranges. Only
        /// voltage and current are handled there; other types return null. Without autorange, the
        /// configured range attribute is wrapped, and for other types GetRangeAttribute passes null
        /// into the provider.
        /// </summary>
        public IStatisticsValueSourceRangeProvider? CreateRangeProvider(MeasurementType measurementType, IAttributeUpdateStrategy attributeUpdateStrategy)
        {
            if (_sourceAndSampleChannel.SupportsSmuMeasurementAutorange)
            {
                switch (measurementType)
                {
                    case MeasurementType.SmuVoltage:
                        return new DoubleAttributeValueSourceRangeProvider(_sourceAndSampleChannel.ActualVoltageRangeForLastFetch, attributeUpdateStrategy);
                    case MeasurementType.SmuCurrent:
                        return new DoubleAttributeValueSourceRangeProvider(_sourceAndSampleChannel.ActualAmperageRangeForLastFetch, attributeUpdateStrategy);
                }
            }
            else
            {
                return new EnumDoubleAttributeValueSourceRangeProvider(GetRangeAttribute(measurementType), attributeUpdateStrategy);
            }

            return null;
        }

        /// <summary>
        /// Voltage maps to the voltage level range and current to the current limit range. Any
        /// other type returns null.
        /// </summary>
        public IEnumAttribute<double>? GetRangeAttribute(MeasurementType measurementType)
        {
            if (measurementType == MeasurementType.SmuVoltage)
            {
                return _sourceAndSampleChannel.VoltageLevelRange;
            }
            if (measurementType == MeasurementType.SmuCurrent)
            {
                return _sourceAndSampleChannel.AmperageLimitRange;
            }

            return null;
        }
    }
}

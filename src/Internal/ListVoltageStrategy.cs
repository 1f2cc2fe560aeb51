/*
 * Runs a source channel in list-voltage mode. It holds the voltage list, the duration list, the
 * begin and end behaviors and the range attributes, sends them to the driver as an advanced
 * voltage sequence, and reads the driver settings back. UpdateConfiguration sets the limits,
 * range, source mode and output first, then the sequence, then the measure and conduction-voltage
 * settings; EndUpdateConfiguration then creates a commit step from the first voltage.
 * QueryConfiguration reads driver values at once but applies them to attributes inside a batched
 * action. Compliance limits go to one of two strategies, chosen by the channel's current symmetry.
 * Whether the device reports a step delta time range decides whether DurationList is edited by the
 * user or rebuilt from the source delay.
 */
using NationalInstruments.InstrumentFramework.Converters;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Strategy used while the channel's operating mode is list voltage; it shares the channel
    /// object with the compliance-limit strategies it creates.
    /// </summary>
    internal sealed class ListVoltageStrategy : ISmuOperatingModeStrategy
    {
        /// <summary>
        /// Holds exactly the Asymmetric and Symmetric entries, built once per constructed instance;
        /// a lookup with any other symmetry value would throw KeyNotFoundException.
        /// </summary>
        private readonly IReadOnlyDictionary<ComplianceLimitSymmetry, IComplianceLimitSymmetryStrategy> _strategyForComplianceLimitSymmetryDictionary;
        private readonly SourceAndSampleChannel _sourceAndSampleChannel;
        /// <summary>
        /// _sourceAndSampleChannel must be assigned first, because CreateVoltageListAttribute and
        /// CreateListVoltageRangeAttribute read it.
        /// </summary>
        public ListVoltageStrategy(IDeviceCapabilities deviceCapabilities, SourceAndSampleChannel sourceAndSampleChannel)
        {
            _sourceAndSampleChannel = sourceAndSampleChannel;
            VoltageList = CreateVoltageListAttribute();
            DurationList = OperatingModeUtility.CreateDurationListAttribute(deviceCapabilities, sourceAndSampleChannel);
            VoltageSequenceEndBehavior = OperatingModeUtility.CreateSequenceEndBehaviorAttribute();
            VoltageSequenceBeginBehavior = CreateSequenceBeginBehaviorAttribute();
            ListVoltageRange = CreateListVoltageRangeAttribute(deviceCapabilities);
            ListVoltageRangeBehavior = OperatingModeUtility.CreateListRangeBehaviorAttribtue();
            // True only when the device returns a non-null step delta time range for this source;
            // the rest of the class uses it to choose between user durations and source-delay
            // durations.
            SupportsStepDeltaTime = _sourceAndSampleChannel.DeviceCapabilities.SequenceStepDeltaTimeRange(_sourceAndSampleChannel.SourceIdInfo) != null;
            _strategyForComplianceLimitSymmetryDictionary = new Dictionary<ComplianceLimitSymmetry, IComplianceLimitSymmetryStrategy>()
            {
                { ComplianceLimitSymmetry.Asymmetric, new AsymmetricAmperageLimitStrategy(_sourceAndSampleChannel) },
                { ComplianceLimitSymmetry.Symmetric, new SymmetricAmperageLimitStrategy(_sourceAndSampleChannel) }
            };
        }
        /// <summary>
        /// Copy constructor: every attribute is duplicated, so edits to the copy leave the original
        /// alone. The channel and the strategy dictionary are shared by reference, so both copies
        /// talk to the same channel and compliance strategies.
        /// </summary>
        public ListVoltageStrategy(ListVoltageStrategy clone)
        {
            VoltageList = clone.VoltageList.Duplicate();
            DurationList = clone.DurationList.Duplicate();
            VoltageSequenceEndBehavior = clone.VoltageSequenceEndBehavior.Duplicate();
            VoltageSequenceBeginBehavior = clone.VoltageSequenceBeginBehavior.Duplicate();
            ListVoltageRange = clone.ListVoltageRange.Duplicate();
            ListVoltageRangeBehavior = clone.ListVoltageRangeBehavior.Duplicate();
            _sourceAndSampleChannel = clone._sourceAndSampleChannel;
            _strategyForComplianceLimitSymmetryDictionary = clone._strategyForComplianceLimitSymmetryDictionary;
            SupportsStepDeltaTime = clone.SupportsStepDeltaTime;
        }
        public bool SupportsStepDeltaTime { get; }
        public IDoubleArrayAttribute VoltageList { get; }
        public IDoubleArrayAttribute DurationList { get; }
        public IEnumAttribute<SequenceBeginBehavior> VoltageSequenceBeginBehavior { get; }
        /// <summary>
        /// Looked up on every access from the channel's current symmetry, so it follows changes
        /// made by ConfigureComplianceLimitSymmetry without being cached.
        /// </summary>
        public IComplianceLimitSymmetryStrategy ActiveComplianceLimitSymmetryStrategy => _strategyForComplianceLimitSymmetryDictionary[_sourceAndSampleChannel.ComplianceLimitSymmetry.CurrentValue];
        public IEnumAttribute<SequenceEndBehavior> VoltageSequenceEndBehavior { get; }
        public IBooleanAttribute ListVoltageRangeBehavior { get; }
        public IEnumAttribute<double> ListVoltageRange { get; }
        /// <summary>
        /// Taken from the channel's VoltageLevel rather than the list; QueryConfiguration uses the
        /// same value as the upper limit of the on-threshold range.
        /// </summary>
        public double MaximumConductionVoltageOnThreshold => _sourceAndSampleChannel.VoltageLevel.CurrentValue;
        public bool SupportsConductionVoltage => _sourceAndSampleChannel.DeviceCapabilities.SupportsConductionVoltage(_sourceAndSampleChannel.SourceIdInfo);
        /// <summary>
        /// With step delta time the capture time is the sum of the durations, e.g. [0.1, 0.2, 0.05]
        /// gives 0.35 s. Without it each point lasts one source delay, e.g. 4 voltages with a 0.01
        /// s delay give 0.04 s.
        /// </summary>
        public double MinimumCaptureTime
        {
            get
            {
                if (SupportsStepDeltaTime)
                {
                    return DurationList.CurrentValue.Sum();
                }
                else
                {
                    return _sourceAndSampleChannel.SourceDelay.CurrentValue * VoltageList.Length;
                }
            }
        }
        public bool IsWaveformPreviewAvailableInDebugControlMode
        {
            get
            {
                return false;
            }
        }
        public bool UsesAdvancedSequences
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Pushes the whole list-voltage setup to the driver; EndUpdateConfiguration is expected to
        /// follow to create the commit step.
        /// </summary>
        public void UpdateConfiguration(IDriverOperations driverOperations, IUpdateInformation updateInformation)
        {
            var sourceName = _sourceAndSampleChannel.Source.CurrentValue;
            // Measurement autorange is turned off only on channels that support it, before any
            // sequence settings are sent.
            if (_sourceAndSampleChannel.SupportsSmuMeasurementAutorange)
            {
                driverOperations.ConfigureSmuMeasurementAutorange(sourceName, false);
            }
            // Durations are rebuilt here, so the DurationList passed to
            // ConfigureAdvancedVoltageSequence below already reflects the current source delay.
            UpdateDurationListBasedOnSourceDelay();
            ConfigureVoltageParameters(driverOperations, sourceName);
            driverOperations.ConfigureAdvancedVoltageSequence(sourceName,
                                                               SupportsStepDeltaTime,
                                                               VoltageSequenceBeginBehavior.CurrentValue,
                                                               VoltageSequenceEndBehavior.CurrentValue,
                                                               _sourceAndSampleChannel.OperatingMode.CurrentValue,
                                                               VoltageList.CurrentValue,
                                                               DurationList.CurrentValue,
                                                               _sourceAndSampleChannel.OutputEnabled.CurrentValue);
            // Source delay access is re-evaluated only after the sequence has been configured.
            _sourceAndSampleChannel.SourceDelay.UpdateReadWriteAccess();
            driverOperations.ConfigureMeasureSettingsForSequenceMode(sourceName);
            if (SupportsConductionVoltage)
            {
                driverOperations.ConfigureConductionVoltageOnThreshold(sourceName, _sourceAndSampleChannel.ConductionVoltageOnThreshold.CurrentValue);
                driverOperations.ConfigureConductionVoltageOffThreshold(sourceName, _sourceAndSampleChannel.ConductionVoltageOffThreshold.CurrentValue);
                // The mode is sent only when the caller reports it as changed; with a null
                // updateInformation the ?. gives null, the == true test fails, and the mode is
                // skipped.
                if (updateInformation?.ChangedDriverAttributes.Contains(_sourceAndSampleChannel.ConductionVoltageMode) == true)
                {
                    driverOperations.ConfigureConductionVoltageMode(sourceName, _sourceAndSampleChannel.ConductionVoltageMode.CurrentValue);
                }
            }
            // The LCR cable length is sent only on channels that support the LCR operating mode.
            if (_sourceAndSampleChannel.SupportsLcrOperatingMode)
            {
                driverOperations.ConfigureLcrCableLength(sourceName, _sourceAndSampleChannel.LcrConfiguration.LcrCompensation.CableType.CurrentValue);
            }
        }
        /// <summary>
        /// Driver reads run at once, but attribute assignments are deferred into the batched
        /// setter. The zero and Automatic defaults are only written back inside the same feature
        /// checks, so they never reach attributes on unsupported channels.
        /// </summary>
        public void QueryConfiguration(IDriverOperations driverOperations, BatchedAttributeSetter batchedAttributeSetter)
        {
            var conductionVoltageOnThreshold = 0.0;
            var conductionVoltageOffThreshold = 0.0;
            var conductionVoltageMode = Vps.ConductionVoltageMode.Automatic;
            driverOperations.QueryVoltageLevelRange(_sourceAndSampleChannel.Source.CurrentValue, out var voltageLevelRange);
            var cableLength = CableLength.ZeroMeters;
            if (SupportsConductionVoltage)
            {
                // Unlike the batched writes, this range update happens immediately: the on
                // threshold is limited to 0 through the current voltage level before the driver
                // value is read back.
                _sourceAndSampleChannel.ConductionVoltageOnThreshold.UpdateRange(0, _sourceAndSampleChannel.VoltageLevel.CurrentValue, _sourceAndSampleChannel.ConductionVoltageOnThreshold.Units);
                driverOperations.QueryConductionVoltageOnThreshold(_sourceAndSampleChannel.Source.CurrentValue, out conductionVoltageOnThreshold);
                driverOperations.QueryConductionVoltageOffThreshold(_sourceAndSampleChannel.Source.CurrentValue, out conductionVoltageOffThreshold);
                driverOperations.QueryConductionVoltageMode(_sourceAndSampleChannel.Source.CurrentValue, out conductionVoltageMode);
            }
            if (_sourceAndSampleChannel.SupportsLcrOperatingMode)
            {
                driverOperations.QueryLcrCableLength(_sourceAndSampleChannel.Source.CurrentValue, out cableLength);
            }
            batchedAttributeSetter.AddAction(() =>
            {
                // The output-enabled help is pointed at the sequence help topic, the same
                // identifier ConfigureVoltageParameters sets.
                _sourceAndSampleChannel.OutputEnabled.HelpSource.UpdateIdentifier("Vps.SourceAndSampleChannel.SequenceOutputEnabled");
                ListVoltageRange.CurrentValue = voltageLevelRange;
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
            }, true);
            // The symmetry read from the driver, not the attribute's current value, selects which
            // strategy queries the limits.
            var complianceLimitSymmetry = _sourceAndSampleChannel.QueryComplianceLimitSymmetry(driverOperations, batchedAttributeSetter);
            _strategyForComplianceLimitSymmetryDictionary[complianceLimitSymmetry].Query(driverOperations, batchedAttributeSetter);
        }
        /// <summary>
        /// Requires a non-empty VoltageList, since First() throws InvalidOperationException on an
        /// empty array; the operating mode is passed as ListVoltage rather than read from the
        /// channel.
        /// </summary>
        public void EndUpdateConfiguration(IDriverOperations driverOperations)
        {
            driverOperations.CreateCommitStep(_sourceAndSampleChannel.Source.CurrentValue, SupportsStepDeltaTime, VoltageSequenceBeginBehavior.CurrentValue, VoltageList.CurrentValue.First(), OperatingMode.ListVoltage, _sourceAndSampleChannel.OutputEnabled.CurrentValue);
        }
        /// <summary>
        /// Delegates to whichever compliance strategy matches the channel's current symmetry.
        /// </summary>
        public void UpdateSetPointsBasedOnRange(ISourceCapabilities sourceCapabilities)
        {
            ActiveComplianceLimitSymmetryStrategy.UpdateSetpoint(sourceCapabilities);
        }
        /// <summary>
        /// Only toggling the adjust-to-list range behavior changes the layout, because it switches
        /// the range between editable and read-only.
        /// </summary>
        public IEnumerable<IAttribute> GetAttributesCausingLayoutChange()
        {
            return new List<IAttribute> { ListVoltageRangeBehavior };
        }
        public void UpdateMeasurementAttributesFormatting()
        {
            // Readback formatting follows the selected ranges: voltage readbacks use the list
            // voltage range, current readbacks the amperage limit range.
            CustomValueFormatterUtility.UpdateFormatForDoubleAttribute(ListVoltageRange.CurrentValue, _sourceAndSampleChannel.MeasurementReadbacks.GetReadback(MeasurementType.SmuVoltage));
            CustomValueFormatterUtility.UpdateFormatForDoubleAttribute(_sourceAndSampleChannel.AmperageLimitRange.CurrentValue, _sourceAndSampleChannel.MeasurementReadbacks.GetReadback(MeasurementType.SmuCurrent));
        }
        public IEnumerable<IAttribute> CollectSynchronizedChannelAttributes()
        {
            // These six attributes are shared when channels are synchronized; the channel-level
            // attributes used elsewhere are not included.
            return new List<IAttribute> { VoltageList, DurationList, VoltageSequenceBeginBehavior, VoltageSequenceEndBehavior, ListVoltageRange, ListVoltageRangeBehavior };
        }
        /// <summary>
        /// Builds rows in a fixed order: begin behavior and durations appear only with step delta
        /// time, giving either 5 rows or 3 (voltage list, end behavior, range).
        /// </summary>
        public IEnumerable<IAttributeDisplayInformation> CollectAttributesForTestStandExport(string source)
        {
            var attributeDisplayInformationList = new List<IAttributeDisplayInformation>();
            if (SupportsStepDeltaTime)
            {
                attributeDisplayInformationList.Add(AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(VoltageSequenceBeginBehavior.CurrentValueAsString, Resources.Strings.SequenceBeginBehavior, source));
            }
            // Each formatted list value becomes one comma-separated item, e.g. three voltages give
            // three items joined by ", ".
            var voltageListString = string.Join(", ", VoltageList.FormattedValueWithUnits);
            attributeDisplayInformationList.Add(AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(voltageListString, Resources.Strings.VoltageList, source));
            if (SupportsStepDeltaTime)
            {
                var durationListString = string.Join(", ", DurationList.FormattedValueWithUnits);
                attributeDisplayInformationList.Add(AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(durationListString, Resources.Strings.DurationList, source));
            }
            attributeDisplayInformationList.AddRange(new[]
            {
                AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(VoltageSequenceEndBehavior.CurrentValueAsString, Resources.Strings.SequenceEndBehavior, source),
                AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(ListVoltageRange.CurrentValueAsString, Resources.Strings.VoltageSequenceRange, source)
            });
            return attributeDisplayInformationList;
        }
        public IReadOnlyList<WaveformPreviewSample> GetWaveformPreviewData(double totalDuration)
        {
            // Zip pairs each voltage with the duration at the same index and stops at the shorter
            // list, e.g. 3 voltages and 2 durations give only 2 samples.
            var previewSamples = VoltageList.GetCurrentValueOfArray().Zip(DurationList.GetCurrentValueOfArray(), (a, b) => new WaveformPreviewSample(a, b)).ToList();
            // The tail reads previewSamples[Count - 1], so an empty list here would throw
            // ArgumentOutOfRangeException.
            if (VoltageSequenceEndBehavior.CurrentValue == SequenceEndBehavior.HoldLastSetpoint)
            {
                // HoldLastSetpoint adds a 1 ms tail at the last step's level, so the preview shows the
                // level being held after the sequence.
                previewSamples.Add(new WaveformPreviewSample(previewSamples[previewSamples.Count - 1].Level, 0.001));
            }
            else if (VoltageSequenceEndBehavior.CurrentValue == SequenceEndBehavior.DisableOutput)
            {
                // DisableOutput ends the preview with a 1 ms tail at 0 V; any other end behavior
                // adds no tail.
                previewSamples.Add(new WaveformPreviewSample(0.0, 0.001));
            }
            return previewSamples.ToArray();
        }
        /// <summary>
        /// Exchanges settings in both directions with the same call per attribute, where the export
        /// flag chooses the direction; the order of calls matters on import.
        /// </summary>
        public void ExchangeConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export)
        {
            // The cast throws InvalidCastException if the lexicon is not a ConfigurationLexicon.
            var voltageLexicon = (ConfigurationLexicon)lexicon;
            lexicon.ExchangeConfiguration(container, voltageLexicon.VoltageList, VoltageList, export);
            lexicon.ExchangeConfiguration(container, voltageLexicon.VoltageDurationList, DurationList, export);
            // The begin behavior is exchanged only on devices with step delta time, matching the
            // TestStand export.
            if (SupportsStepDeltaTime)
            {
                lexicon.ExchangeConfiguration(container, voltageLexicon.VoltageSequenceBeginBehavior, VoltageSequenceBeginBehavior, export);
            }
            lexicon.ExchangeConfiguration(container, voltageLexicon.VoltageSequenceEndBehavior, VoltageSequenceEndBehavior, export);
            // On import only, compliance setpoints are refitted to the source capabilities before
            // the range attributes are read back.
            if (!export)
            {
                var sourceCapabilities = (ISourceCapabilities)(_sourceAndSampleChannel.DeviceCapabilities).CapabilitiesForSource(_sourceAndSampleChannel.SourceIdInfo);
                UpdateSetPointsBasedOnRange(sourceCapabilities);
            }
            lexicon.ExchangeConfiguration(container, voltageLexicon.ListVoltageRange, ListVoltageRange, export);
            lexicon.ExchangeConfiguration(container, voltageLexicon.AdjustToVoltageList, ListVoltageRangeBehavior, export);
        }
        /// <summary>
        /// Leaving or entering monitor mode only turns off the adjust-to-list range behavior;
        /// neither argument is used.
        /// </summary>
        public void ChangeMonitorMode(IInstrumentMemento instrumentMemento, IDriverOperations driverOperations)
        {
            ListVoltageRangeBehavior.CurrentValue = false;
        }
        public void ImportDataFromFile(int maximumListLength)
        {
            // After loading, durations are rebuilt, so without step delta time any imported
            // durations are replaced by the repeated source delay.
            OperatingModeUtility.ImportDataFromFile(new[] { VoltageList, DurationList }, maximumListLength, SupportsStepDeltaTime);
            UpdateDurationListBasedOnSourceDelay();
        }
        public void PasteFromClipBoard(int maximumListLength)
        {
            // Same as ImportDataFromFile but reads from the clipboard; durations are rebuilt
            // afterwards for the same reason.
            OperatingModeUtility.PasteFromClipBoard(new[] { VoltageList, DurationList }, maximumListLength, SupportsStepDeltaTime);
            UpdateDurationListBasedOnSourceDelay();
        }
        /// <summary>
        /// Sends the limits, range, source mode, operating mode and output enable, and refits the
        /// voltage list limits to the range in use.
        /// </summary>
        private void ConfigureVoltageParameters(IDriverOperations driverOperations, string sourceName)
        {
            driverOperations.ConfigureAmperageLimitAutorange(sourceName, _sourceAndSampleChannel.AmperageLimitAutorange.CurrentValue);
            // An explicit amperage limit range is sent only when limit autorange is off.
            if (!_sourceAndSampleChannel.AmperageLimitAutorange.CurrentValue)
            {
                driverOperations.ConfigureAmperageLimitRange(sourceName, _sourceAndSampleChannel.AmperageLimitRange.CurrentValue);
            }
            // Adjust-to-list mode picks the range from the list values and locks the range
            // attribute. Otherwise the user's range stays editable and the list limits are
            // refitted to it.
            if (ListVoltageRangeBehavior.CurrentValue)
            {
                SelectRangeBasedOnListVoltage(_sourceAndSampleChannel.DeviceCapabilities);
                ListVoltageRange.MarkReadOnly();
            }
            else
            {
                ListVoltageRange.UpdateReadWriteAccess();
                // Candidate ranges exclude pulsing ranges and assume single-channel (X1) ganging.
                var rangesForRelay = Channel.GetSupportedRanges(((ISourceCapabilities)_sourceAndSampleChannel.DeviceCapabilities.CapabilitiesForSource(_sourceAndSampleChannel.SourceIdInfo)).VoltageLevelRanges.Cast<Range>(), includePulsingRanges: false, gangingConfiguration: GangingConfiguration.X1).ToList();
                OperatingModeUtility.GetMinAndMaxForSetPointRange(_sourceAndSampleChannel.GetSelectedRangeForAttribute(rangesForRelay, ListVoltageRange), _sourceAndSampleChannel.EnableOverranging.CurrentValue, out var min, out var max);
                // The old list maximum is kept so a change in the allowed span can be detected
                // after the refit.
                var prevDefaultVoltageRange = VoltageList.Maximum;
                VoltageList.UpdateRangeAndValue(VoltageList.CurrentValue, min, max, VoltageList.Units);
                // When the list maximum moved, the range is marked dirty so dependent state is
                // refreshed.
                if (!EqualityUtility.EqualWithinTolerance(prevDefaultVoltageRange, VoltageList.Maximum))
                {
                    ListVoltageRange.MarkDirty();
                }
            }
            // Symmetry must be configured before the active strategy is used, because
            // ActiveComplianceLimitSymmetryStrategy picks its strategy from the symmetry's current
            // value.
            _sourceAndSampleChannel.ConfigureComplianceLimitSymmetry(driverOperations);
            ActiveComplianceLimitSymmetryStrategy.Configure(driverOperations);
            // Voltage autorange is disabled first, so the fixed ListVoltageRange sent next is the
            // one used for the whole sequence.
            driverOperations.ConfigureVoltageLevelAutorange(sourceName, false);
            driverOperations.ConfigureVoltageLevelRange(sourceName, ListVoltageRange.CurrentValue);
            driverOperations.ConfigureSourceMode(sourceName, SourceMode.Sequence);
            driverOperations.ConfigureOperatingMode(sourceName, OperatingMode.ListVoltage);
            _sourceAndSampleChannel.OutputEnabled.HelpSource.UpdateIdentifier("Vps.SourceAndSampleChannel.SequenceOutputEnabled");
            driverOperations.ConfigureOutputEnable(sourceName, _sourceAndSampleChannel.OutputEnabled.CurrentValue);
        }
        /// <summary>
        /// The limits come from the source's default voltage range. Values are shown with 5
        /// significant digits in volts, with milli, micro and nano prefixes.
        /// </summary>
        private IDoubleArrayAttribute CreateVoltageListAttribute()
        {
            var sourceCapabilities = (ISourceCapabilities)_sourceAndSampleChannel.DeviceCapabilities.CapabilitiesForSource(_sourceAndSampleChannel.SourceIdInfo);
            var valueFormatter = NumericValueFormatterFactory.CreateSignificantDigitsDoubleValueFormatter(UnitsFactory.CreateMetricUnits(Units.Volts, new List<MetricPrefix>() { MetricPrefix.Milli, MetricPrefix.Micro, MetricPrefix.Nano }), 5);
            return AttributeFactory.CreateDoubleArrayAttribute(AttributeAccessBehavior.MonitorModeReadOnly, UpdateBehavior.Immediate,
                                                               new HelpSource("Vps.Channel.VoltageList"),
                                                               sourceCapabilities.VoltageLevelRangeDefault.Minimum,
                                                               sourceCapabilities.VoltageLevelRangeDefault.Maximum, OperatingModeUtility.GetDefaultValuesForVoltageList(), valueFormatter, Resources.Strings.Voltage);
        }
        private IEnumAttribute<double> CreateListVoltageRangeAttribute(IDeviceCapabilities deviceCapabilities)
        {
            return DriverAttributeFactory.CreateVoltageLevelRangeAttribute((ISourceCapabilities)deviceCapabilities.CapabilitiesForSource(_sourceAndSampleChannel.SourceIdInfo), UpdateBehavior.Immediate, new List<Range>());
        }
        /// <summary>
        /// Picks a range that fits the list values (overranging considered), coerces the range
        /// attribute to that range's maximum, and then refits the list limits to it.
        /// </summary>
        private void SelectRangeBasedOnListVoltage(IDeviceCapabilities deviceCapabilities)
        {
            var desiredRange = OperatingModeUtility.GetDesiredRangeForList(((ISourceCapabilities)deviceCapabilities.CapabilitiesForSource(_sourceAndSampleChannel.SourceIdInfo)).VoltageLevelRanges.ToList(), VoltageList, _sourceAndSampleChannel.EnableOverranging.CurrentValue);
            OperatingModeUtility.GetMinAndMaxForSetPointRange(desiredRange, _sourceAndSampleChannel.EnableOverranging.CurrentValue, out var min, out var max);
            ListVoltageRange.CoerceAndUpdateValue(desiredRange.Maximum);
            var prevDefaultVoltageRange = VoltageList.Maximum;
            VoltageList.UpdateRangeAndValue(VoltageList.CurrentValue, min, max, VoltageList.Units);
            // Same dirty check as in ConfigureVoltageParameters: the range is marked dirty only
            // when the list maximum actually changed.
            if (!EqualityUtility.EqualWithinTolerance(prevDefaultVoltageRange, VoltageList.Maximum))
            {
                ListVoltageRange.MarkDirty();
            }
        }
        private IEnumAttribute<SequenceBeginBehavior> CreateSequenceBeginBehaviorAttribute()
        {
            // Offers two begin behaviors, defaulting to FirstSetpoint.
            var valueStringMap = new Dictionary<SequenceBeginBehavior, string>()
            {
                { SequenceBeginBehavior.FirstSetpoint, Resources.Strings.SequenceBeginFirstSetpoint },
                { SequenceBeginBehavior.ZeroVolts, Resources.Strings.SequenceBeginZeroVolts }
            };
            return AttributeFactory.CreateEnumAttribute(AttributeAccessBehavior.MonitorModeOrInactiveInControllerModeReadOnly,
                                                        UpdateBehavior.Immediate,
                                                        new HelpSource("Vps.SourceAndSampleChannel.SequenceBeginBehavior"),
                                                        valueStringMap,
                                                        SequenceBeginBehavior.FirstSetpoint);
        }
        private void UpdateDurationListBasedOnSourceDelay()
        {
            //Advanced Sequence mode supports verity of both step type.
            //there will be 4 possibilities: Non settling step, settling step, minimum update interval, and maximum update interval
            if (SupportsStepDeltaTime)
            {
                OperatingModeUtility.UpdateSourceDelayAttributeForListMode(DurationList, _sourceAndSampleChannel.SourceDelay, VoltageSequenceEndBehavior.CurrentValue);
            }
            //Basic Sequence mode has both delta time and source delay steps in the same sequence with source delay step surrounding the delta time steps.
            //Omit settling step and use source delay step only
            else
            {
                // One source-delay duration per voltage, e.g. 3 voltages and a 0.005 s delay give
                // [0.005, 0.005, 0.005].
                DurationList.CurrentValue = Enumerable.Repeat(_sourceAndSampleChannel.SourceDelay.CurrentValue, VoltageList.Length).ToArray();
            }
        }
        /// <summary>
        /// Returns null for any measurement type other than SMU voltage or SMU current.
        /// </summary>
        public IEnumAttribute<double> GetRangeAttribute(MeasurementType measurementType)
        {
            if (measurementType == MeasurementType.SmuVoltage)
            {
                return ListVoltageRange;
            }
            else if (measurementType == MeasurementType.SmuCurrent)
            {
                return _sourceAndSampleChannel.AmperageLimitRange;
            }
            return null;
        }
        public IStatisticsValueSourceRangeProvider CreateRangeProvider(MeasurementType measurementType, IAttributeUpdateStrategy attributeUpdateStrategy)
        {
            // A null range attribute from GetRangeAttribute is passed straight to the provider for
            // other measurement types.
            return new EnumDoubleAttributeValueSourceRangeProvider(GetRangeAttribute(measurementType), attributeUpdateStrategy);
        }
    }
}

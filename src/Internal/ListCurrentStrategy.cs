/*
 * Implements the list-current operating mode for a source-measure channel. It holds the attributes
 * for a sequence of current setpoints, their per-step durations, the begin and end behavior, and
 * the current range, and it writes them to the driver or reads them back. UpdateConfiguration
 * pushes the whole sequence through the driver operations, and EndUpdateConfiguration creates the
 * commit step from the first setpoint. QueryConfiguration reads driver values into locals and
 * applies them later through a batched setter. Voltage-limit (compliance) handling goes to one of
 * two strategies, chosen by the channel's ComplianceLimitSymmetry value. Most channel-wide state
 * lives in the shared SourceAndSampleChannel, which all of these methods read and update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using NationalInstruments.Controls;
using NationalInstruments.InstrumentFramework.Converters;
using NationalInstruments.InstrumentFramework.Plugins;
using NationalInstruments.InstrumentFramework.Vps.Resources;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Owns only the list, duration, begin/end behavior and range attributes it exposes. Slew
    /// rates, conduction voltage, source delay, output enable and limits are read from and written
    /// to the shared channel object.
    /// </summary>
    internal sealed class ListCurrentStrategy : ISmuOperatingModeStrategy
    {
        /// <summary>
        /// Both symmetry values are always keys, so looking up any ComplianceLimitSymmetry value in
        /// ActiveComplianceLimitSymmetryStrategy or QueryConfiguration finds an entry.
        /// </summary>
        private readonly IReadOnlyDictionary<ComplianceLimitSymmetry, IComplianceLimitSymmetryStrategy> _strategyForComplianceLimitSymmetryDictionary;
        private readonly SourceAndSampleChannel _sourceAndSampleChannel;

        /// <summary>
        /// Builds the mode's attributes from the channel's source capabilities. The step-delta flag
        /// and the compliance strategies are fixed here for the life of the instance.
        /// </summary>
        public ListCurrentStrategy(IDeviceCapabilities deviceCapabilities,
            SourceAndSampleChannel sourceAndSampleChannel)
        {
            // Must be assigned first, because CreateAmperageListAttribute and
            // CreateListAmperageRangeAttribute read the channel's capabilities and source id
            // through this field.
            _sourceAndSampleChannel = sourceAndSampleChannel;
            AmperageList = CreateAmperageListAttribute();
            DurationList = OperatingModeUtility.CreateDurationListAttribute(deviceCapabilities, sourceAndSampleChannel);
            AmperageSequenceBeginBehavior = CreateSequenceBeginBehaviorAttribute();
            AmperageSequenceEndBehavior = OperatingModeUtility.CreateSequenceEndBehaviorAttribute();
            ListAmperageRange = CreateListAmperageRangeAttribute(deviceCapabilities);
            ListAmperageRangeBehavior = OperatingModeUtility.CreateListRangeBehaviorAttribtue();
            // The device supports step delta time exactly when it reports a non-null range for it.
            // This flag then decides, throughout the class, whether durations are user-entered or
            // derived from the source delay.
            SupportsStepDeltaTime = _sourceAndSampleChannel.DeviceCapabilities.SequenceStepDeltaTimeRange(_sourceAndSampleChannel.SourceIdInfo) != null;
            // Without voltage-limit support, both keys map to NoVoltageLimitSupportStrategy, so
            // changing the symmetry setting does not change which behavior runs.
            if (!_sourceAndSampleChannel.SourceCapabilities.SupportsVoltageLimits)
            {
                _strategyForComplianceLimitSymmetryDictionary = new Dictionary<ComplianceLimitSymmetry, IComplianceLimitSymmetryStrategy>
                {
                    {ComplianceLimitSymmetry.Asymmetric, new NoVoltageLimitSupportStrategy(_sourceAndSampleChannel)},
                    {ComplianceLimitSymmetry.Symmetric, new NoVoltageLimitSupportStrategy(_sourceAndSampleChannel)}
                };
            }
            else
            {
                _strategyForComplianceLimitSymmetryDictionary = new Dictionary<ComplianceLimitSymmetry, IComplianceLimitSymmetryStrategy>
                {
                    {ComplianceLimitSymmetry.Asymmetric, new AsymmetricVoltageLimitStrategy(_sourceAndSampleChannel)},
                    {ComplianceLimitSymmetry.Symmetric, new SymmetricVoltageLimitStrategy(_sourceAndSampleChannel)}
                };
            }
        }

        /// <summary>
        /// The six attributes are duplicated so the copy can be edited on its own. The channel and
        /// the symmetry-strategy dictionary are shared by reference with the source instance.
        /// </summary>
        public ListCurrentStrategy(ListCurrentStrategy clone)
        {
            AmperageList = clone.AmperageList.Duplicate();
            DurationList = clone.DurationList.Duplicate();
            AmperageSequenceBeginBehavior = clone.AmperageSequenceBeginBehavior.Duplicate();
            AmperageSequenceEndBehavior = clone.AmperageSequenceEndBehavior.Duplicate();
            ListAmperageRange = clone.ListAmperageRange.Duplicate();
            ListAmperageRangeBehavior = clone.ListAmperageRangeBehavior.Duplicate();
            _sourceAndSampleChannel = clone._sourceAndSampleChannel;
            _strategyForComplianceLimitSymmetryDictionary = clone._strategyForComplianceLimitSymmetryDictionary;
            SupportsStepDeltaTime = clone.SupportsStepDeltaTime;
        }

        public bool SupportsStepDeltaTime { get; }
        /// <summary>
        /// Asked of the device capabilities on every access rather than cached like
        /// SupportsStepDeltaTime.
        /// </summary>
        public bool SupportsCurrentSlewRate
        {
            get
            {
                return _sourceAndSampleChannel.DeviceCapabilities.SupportsCurrentSlewRate(_sourceAndSampleChannel.SourceIdInfo);
            }
        }

        public IDoubleArrayAttribute AmperageList { get; }

        public IDoubleArrayAttribute DurationList { get; }

        public IEnumAttribute<SequenceBeginBehavior> AmperageSequenceBeginBehavior { get; }

        /// <summary>
        /// Resolved from the symmetry attribute's current value at the moment of access, so it
        /// follows changes to that attribute without rebuilding the dictionary.
        /// </summary>
        public IComplianceLimitSymmetryStrategy ActiveComplianceLimitSymmetryStrategy
        {
            get
            {
                return _strategyForComplianceLimitSymmetryDictionary[_sourceAndSampleChannel.ComplianceLimitSymmetry.CurrentValue];
            }
        }

        public IEnumAttribute<SequenceEndBehavior> AmperageSequenceEndBehavior { get; }

        public IBooleanAttribute ListAmperageRangeBehavior { get; }

        public IEnumAttribute<double> ListAmperageRange { get; }

        /// <summary>
        /// With step delta time, the result is the sum of the durations: 0.01, 0.02 and 0.03 give
        /// 0.06. Otherwise it is the source delay times the list length: a delay of 0.005 with 4
        /// currents gives 0.02.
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
                    return _sourceAndSampleChannel.SourceDelay.CurrentValue * AmperageList.Length;
                }
            }
        }

        /// <summary>
        /// Equals the voltage limit range, the same value QueryConfiguration uses as the upper
        /// bound of the on-threshold attribute's range.
        /// </summary>
        public double MaximumConductionVoltageOnThreshold
        {
            get
            {
                return _sourceAndSampleChannel.VoltageLimitRange.CurrentValue;
            }
        }

        public bool SupportsConductionVoltage
        {
            get
            {
                return _sourceAndSampleChannel.DeviceCapabilities.SupportsConductionVoltage(_sourceAndSampleChannel.SourceIdInfo);
            }
        }

        public bool IsWaveformPreviewAvailableInDebugControlMode { get { return false; } }

        public bool UsesAdvancedSequences { get { return true; } }

        /// <summary>
        /// Writes the list-current configuration to the driver. The voltage level range is set
        /// first, measurement autorange is turned off where supported, and durations are refreshed
        /// before the sequence is sent. Conduction voltage and LCR cable settings are written only
        /// when the channel supports them.
        /// </summary>
        public void UpdateConfiguration(IDriverOperations driverOperations,
            IUpdateInformation updateInformation)
        {
            var sourceName = _sourceAndSampleChannel.Source.CurrentValue;
            // Current is the sourced quantity in this mode, so the voltage level range is simply
            // set to the maximum of the default voltage level range.
            driverOperations.ConfigureVoltageLevelRange(sourceName, _sourceAndSampleChannel.SourceCapabilities.VoltageLevelRangeDefault.Maximum);

            if (_sourceAndSampleChannel.SupportsSmuMeasurementAutorange)
            {
                driverOperations.ConfigureSmuMeasurementAutorange(sourceName, false);
            }

            // Must run before ConfigureAdvancedAmperageSequence. Otherwise the sequence would be
            // sent with durations that do not reflect the current source delay or list length.
            UpdateDurationListBasedOnSourceDelay();
            ConfigureAmperageParameters(driverOperations, sourceName);

            driverOperations.ConfigureAdvancedAmperageSequence(sourceName,
                SupportsStepDeltaTime,
                AmperageSequenceBeginBehavior.CurrentValue,
                AmperageSequenceEndBehavior.CurrentValue,
                _sourceAndSampleChannel.OperatingMode.CurrentValue,
                AmperageList.CurrentValue,
                DurationList.CurrentValue,
                _sourceAndSampleChannel.OutputEnabled.CurrentValue);

            // Runs after the sequence has been configured, so the source delay's access state is
            // refreshed against the newly written list settings.
            _sourceAndSampleChannel.SourceDelay.UpdateReadWriteAccess();

            driverOperations.ConfigureMeasureSettingsForSequenceMode(sourceName);

            if (SupportsConductionVoltage)
            {
                driverOperations.ConfigureConductionVoltageOnThreshold(
                    sourceName, _sourceAndSampleChannel.ConductionVoltageOnThreshold.CurrentValue);
                driverOperations.ConfigureConductionVoltageOffThreshold(
                    sourceName, _sourceAndSampleChannel.ConductionVoltageOffThreshold.CurrentValue);

                // The mode is only written when updateInformation lists it as changed. A null
                // updateInformation makes the ?. chain yield null, and null == true is false, so
                // nothing is written.
                if (updateInformation?.ChangedDriverAttributes.Contains(_sourceAndSampleChannel.ConductionVoltageMode) == true)
                {
                    driverOperations.ConfigureConductionVoltageMode(
                        sourceName, _sourceAndSampleChannel.ConductionVoltageMode.CurrentValue);
                }
            }

            if (_sourceAndSampleChannel.SupportsLcrOperatingMode)
            {
                driverOperations.ConfigureLcrCableLength(sourceName, _sourceAndSampleChannel.LcrConfiguration.LcrCompensation.CableType.CurrentValue);
            }
        }

        /// <summary>
        /// Reads driver values into locals first, then queues a single action on
        /// batchedAttributeSetter that assigns them to the attributes. Locals for unsupported
        /// features keep their defaults, and the action only assigns them under the same Supports
        /// checks used for the queries.
        /// </summary>
        public void QueryConfiguration(IDriverOperations driverOperations,
            BatchedAttributeSetter batchedAttributeSetter)
        {
            double amperageLevelRange;
            double currentLevelRisingSlewRate = 0;
            double currentLevelFallingSlewRate = 0;
            double conductionVoltageOnThreshold = 0;
            double conductionVoltageOffThreshold = 0;
            ConductionVoltageMode conductionVoltageMode = ConductionVoltageMode.Automatic;

            driverOperations.QueryAmperageLevelRange(
                _sourceAndSampleChannel.Source.CurrentValue, out amperageLevelRange);
            if (SupportsCurrentSlewRate)
            {
                driverOperations.QueryCurrentLevelRisingSlewRate(
                    _sourceAndSampleChannel.Source.CurrentValue, out currentLevelRisingSlewRate);
                driverOperations.QueryCurrentLevelFallingSlewRate(
                    _sourceAndSampleChannel.Source.CurrentValue, out currentLevelFallingSlewRate);
            }

            if (SupportsConductionVoltage)
            {
                // Applied immediately rather than inside the batched action. The on-threshold
                // range becomes 0 up to the current voltage limit range before the threshold is
                // queried.
                _sourceAndSampleChannel.ConductionVoltageOnThreshold.UpdateRange(
                    0,
                    _sourceAndSampleChannel.VoltageLimitRange.CurrentValue,
                    _sourceAndSampleChannel.ConductionVoltageOnThreshold.Units);
                driverOperations.QueryConductionVoltageOnThreshold(
                    _sourceAndSampleChannel.Source.CurrentValue, out conductionVoltageOnThreshold);
                driverOperations.QueryConductionVoltageOffThreshold(
                    _sourceAndSampleChannel.Source.CurrentValue, out conductionVoltageOffThreshold);
                driverOperations.QueryConductionVoltageMode(
                    _sourceAndSampleChannel.Source.CurrentValue, out conductionVoltageMode);
            }

            var cableLength = CableLength.ZeroMeters;
            if (_sourceAndSampleChannel.SupportsLcrOperatingMode)
            {
                driverOperations.QueryLcrCableLength(_sourceAndSampleChannel.Source.CurrentValue, out cableLength);
            }

            // Every attribute assignment below is deferred until the batched setter runs its
            // actions. The locals captured by the lambda hold the values read from the driver
            // above.
            batchedAttributeSetter.AddAction(() =>
            {
                // Switches the output-enable help to the sequence variant, the same identifier
                // ConfigureAmperageParameters sets when writing the configuration.
                _sourceAndSampleChannel.OutputEnabled.HelpSource.UpdateIdentifier("Vps.SourceAndSampleChannel.SequenceOutputEnabled");
                ListAmperageRange.CurrentValue = amperageLevelRange;

                if (_sourceAndSampleChannel.SupportsLcrOperatingMode)
                {
                    _sourceAndSampleChannel.LcrConfiguration.LcrCompensation.CableType.CurrentValue = cableLength;
                }

                if (SupportsCurrentSlewRate)
                {
                    _sourceAndSampleChannel.CurrentLevelRisingSlewRate.CurrentValue =
                        currentLevelRisingSlewRate;
                    _sourceAndSampleChannel.CurrentLevelFallingSlewRate.CurrentValue =
                        currentLevelFallingSlewRate;
                }

                if (SupportsConductionVoltage)
                {
                    _sourceAndSampleChannel.ConductionVoltageOnThreshold.CurrentValue =
                        conductionVoltageOnThreshold;
                    _sourceAndSampleChannel.ConductionVoltageOffThreshold.CurrentValue =
                        conductionVoltageOffThreshold;
                    _sourceAndSampleChannel.ConductionVoltageMode.CurrentValue =
                        conductionVoltageMode;

                }

            }, true);

            // The strategy that queries compliance limits is picked by the symmetry read from the
            // driver, not by the attribute's current value.
            var symmetry = _sourceAndSampleChannel.QueryComplianceLimitSymmetry(
                driverOperations, batchedAttributeSetter);
            _strategyForComplianceLimitSymmetryDictionary[symmetry].Query(
                driverOperations, batchedAttributeSetter);
        }

        /// <summary>
        /// Only the first current in the list goes into the commit step. First() throws on an empty
        /// list, so the list must hold at least one entry here.
        /// </summary>
        public void EndUpdateConfiguration(IDriverOperations driverOperations)
        {
            driverOperations.CreateCommitStep(
                _sourceAndSampleChannel.Source.CurrentValue,
                SupportsStepDeltaTime,
                AmperageSequenceBeginBehavior.CurrentValue,
                AmperageList.CurrentValue.First(),
                OperatingMode.ListCurrent,
                _sourceAndSampleChannel.OutputEnabled.CurrentValue);
        }

        /// <summary>
        /// Delegates to the compliance strategy for the current symmetry, so only that strategy's
        /// setpoints are adjusted.
        /// </summary>
        public void UpdateSetPointsBasedOnRange(ISourceCapabilities sourceCapabilities)
        {
            ActiveComplianceLimitSymmetryStrategy.UpdateSetpoint(sourceCapabilities);
        }

        /// <summary>
        /// Only the range behavior changes the layout. Toggling it switches the range between an
        /// automatically chosen read-only value and a user-editable one.
        /// </summary>
        public IEnumerable<IAttribute> GetAttributesCausingLayoutChange()
        {
            return new List<IAttribute> { ListAmperageRangeBehavior };
        }

        /// <summary>
        /// Current readbacks are formatted against the list current range, and voltage readbacks
        /// against the voltage limit range.
        /// </summary>
        public void UpdateMeasurementAttributesFormatting()
        {
            CustomValueFormatterUtility.UpdateFormatForDoubleAttribute(
                ListAmperageRange.CurrentValue,
                _sourceAndSampleChannel.MeasurementReadbacks.GetReadback(MeasurementType.SmuCurrent));
            CustomValueFormatterUtility.UpdateFormatForDoubleAttribute(
                _sourceAndSampleChannel.VoltageLimitRange.CurrentValue,
                _sourceAndSampleChannel.MeasurementReadbacks.GetReadback(MeasurementType.SmuVoltage));
        }

        /// <summary>
        /// These six mode-specific attributes are kept in sync across synchronized channels.
        /// Channel-wide attributes such as source delay or symmetry are not part of this list.
        /// </summary>
        public IEnumerable<IAttribute> CollectSynchronizedChannelAttributes()
        {
            return new List<IAttribute> {
                AmperageList,
                DurationList,
                AmperageSequenceBeginBehavior,
                AmperageSequenceEndBehavior,
                ListAmperageRange,
                ListAmperageRangeBehavior };
        }

        /// <summary>
        /// Builds the export entries in a fixed order: begin behavior, current list, durations, end
        /// behavior, range. Begin behavior and durations appear only with step delta time, because
        /// without it durations are derived from the source delay.
        /// </summary>
        public IEnumerable<IAttributeDisplayInformation> CollectAttributesForTestStandExport(string source)
        {
            var attributeDisplayInformation = new List<IAttributeDisplayInformation>();

            if (SupportsStepDeltaTime)
            {
                attributeDisplayInformation.Add(
                    AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(
                        AmperageSequenceBeginBehavior.CurrentValueAsString,
                        Strings.SequenceBeginBehavior,
                        source));
            }

            // Each formatted value with units is joined with ", " into one display string.
            var ampList = string.Join(", ", AmperageList.FormattedValueWithUnits);
            attributeDisplayInformation.Add(
                AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(
                    ampList,
                    Strings.CurrentList,
                    source));

            if (SupportsStepDeltaTime)
            {
                var durationList = string.Join(", ", DurationList.FormattedValueWithUnits);
                attributeDisplayInformation.Add(
                    AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(
                        durationList,
                        Strings.DurationList,
                        source));
            }

            attributeDisplayInformation.AddRange(new List<IAttributeDisplayInformation>()
            {
                AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(
                    AmperageSequenceEndBehavior.CurrentValueAsString,
                    Strings.SequenceEndBehavior,
                    source),
                AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(
                    ListAmperageRange.CurrentValueAsString,
                    Strings.AmperageSequenceRange,
                    source),
            });

            return attributeDisplayInformation;
        }

        /// <summary>
        /// Pairs each current with the duration at the same index. Zip stops at the shorter list,
        /// so 3 currents with 2 durations give 2 samples.
        /// </summary>
        public IReadOnlyList<WaveformPreviewSample> GetWaveformPreviewData(double totalDuration)
        {
            var samples = AmperageList
                .GetCurrentValueOfArray()
                .Zip(DurationList.GetCurrentValueOfArray(),
                    (a, b) => new WaveformPreviewSample(a, b))
                .ToList();

            //Vertical lines indicating sequence end behaviors
            if (AmperageSequenceEndBehavior.CurrentValue == SequenceEndBehavior.HoldLastSetpoint)
            {
                // HoldLastSetpoint appends a short step at the last level so the preview draws the
                // held end state. With an empty current list, samples[samples.Count - 1] would
                // throw, so this relies on the list having at least one entry.
                samples.Add(new WaveformPreviewSample(samples[samples.Count - 1].Level, 0.001));
            }
            else if (AmperageSequenceEndBehavior.CurrentValue == SequenceEndBehavior.DisableOutput)
            {
                // DisableOutput ends the preview with a 1 ms step at zero. Any other end behavior
                // adds no extra sample.
                samples.Add(new WaveformPreviewSample(0, 0.001));
            }

            return samples.ToArray();
        }

        /// <summary>
        /// Casts to the concrete ConfigurationLexicon to get its keys, so any other implementation
        /// throws InvalidCastException. Begin behavior is exchanged only with step delta time,
        /// matching what CollectAttributesForTestStandExport shows.
        /// </summary>
        public void ExchangeConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export)
        {
            var castedLexicon = (ConfigurationLexicon)lexicon;
            lexicon.ExchangeConfiguration(container, castedLexicon.AmperageList, AmperageList, export);
            lexicon.ExchangeConfiguration(container, castedLexicon.AmperageDurationList, DurationList, export);
            if (SupportsStepDeltaTime)
            {
                lexicon.ExchangeConfiguration(container, castedLexicon.AmperageSequenceBeginBehavior, AmperageSequenceBeginBehavior, export);
            }
            lexicon.ExchangeConfiguration(container, castedLexicon.AmperageSequenceEndBehavior, AmperageSequenceEndBehavior, export);
            // On import only, setpoints are re-fitted to the source capabilities after the list
            // and end behavior are loaded and before the range and range behavior are read.
            if (!export)
            {
                var sourceCapabilities = (ISourceCapabilities)_sourceAndSampleChannel.DeviceCapabilities.CapabilitiesForSource(_sourceAndSampleChannel.SourceIdInfo);
                UpdateSetPointsBasedOnRange(sourceCapabilities);
            }
            lexicon.ExchangeConfiguration(container, castedLexicon.ListAmperageRange, ListAmperageRange, export);
            lexicon.ExchangeConfiguration(container, castedLexicon.AdjustToAmperageList, ListAmperageRangeBehavior, export);
        }

        /// <summary>
        /// Entering monitor mode turns off automatic range selection from the list. Both parameters
        /// are unused here.
        /// </summary>
        public void ChangeMonitorMode(IInstrumentMemento instrumentMemento, IDriverOperations driverOperations)
        {
            ListAmperageRangeBehavior.CurrentValue = false;
        }

        /// <summary>
        /// Durations are refreshed after import so that, without step delta time, they are rebuilt
        /// to match the new list length.
        /// </summary>
        public void ImportDataFromFile(int maximumListLength)
        {
            OperatingModeUtility.ImportDataFromFile(new[] { AmperageList, DurationList }, maximumListLength, SupportsStepDeltaTime);
            UpdateDurationListBasedOnSourceDelay();
        }

        /// <summary>
        /// Same follow-up as ImportDataFromFile, for data pasted from the clipboard.
        /// </summary>
        public void PasteFromClipBoard(int maximumListLength)
        {
            OperatingModeUtility.PasteFromClipBoard(new[] { AmperageList, DurationList }, maximumListLength, SupportsStepDeltaTime);
            UpdateDurationListBasedOnSourceDelay();

        }

        /// <summary>
        /// Writes the sourcing parameters in order: voltage limit autorange, slew rates, manual
        /// voltage limit range, current range handling, compliance, level range, sequence source
        /// mode, operating mode and output enable.
        /// </summary>
        private void ConfigureAmperageParameters(IDriverOperations driverOperations, string sourceName)
        {
            driverOperations.ConfigureVoltageLimitAutorange(sourceName, _sourceAndSampleChannel.VoltageLimitAutorange.CurrentValue);
            if (SupportsCurrentSlewRate)
            {
                driverOperations.ConfigureCurrentLevelRisingSlewRate(
                    sourceName,
                    _sourceAndSampleChannel.CurrentLevelRisingSlewRate.CurrentValue);
                driverOperations.ConfigureCurrentLevelFallingSlewRate(
                    sourceName,
                    _sourceAndSampleChannel.CurrentLevelFallingSlewRate.CurrentValue);
            }

            // The voltage limit range is written explicitly only when autorange is off.
            if (!_sourceAndSampleChannel.VoltageLimitAutorange.CurrentValue)
            {
                driverOperations.ConfigureVoltageLimitRange(sourceName, _sourceAndSampleChannel.VoltageLimitRange.CurrentValue);
            }

            // In automatic mode the range is chosen from the list values and locked read-only. In
            // manual mode the range stays editable, and the list bounds are fitted to the chosen
            // range instead.
            if (ListAmperageRangeBehavior.CurrentValue)
            {
                SelectRangeBasedOnListAmperage(_sourceAndSampleChannel.DeviceCapabilities);
                ListAmperageRange.MarkReadOnly();
            }
            else
            {
                ListAmperageRange.UpdateReadWriteAccess();

                var sourceCapabilities = (ISourceCapabilities)_sourceAndSampleChannel.DeviceCapabilities.CapabilitiesForSource(_sourceAndSampleChannel.SourceIdInfo);

                var supportedRanges = _sourceAndSampleChannel.GetSupportedRanges(
                    sourceCapabilities.AmperageLevelRanges.Cast<Range>(), false).ToList();

                double minSetPointRange;
                double maxSetPointRange;

                OperatingModeUtility.GetMinAndMaxForSetPointRange(_sourceAndSampleChannel.GetSelectedRangeForAttribute(supportedRanges, ListAmperageRange),
                    _sourceAndSampleChannel.EnableOverranging.CurrentValue,
                    out minSetPointRange,
                    out maxSetPointRange);

                // The list maximum is recorded before the refit. If UpdateRangeAndValue moves it
                // beyond tolerance, the range attribute is marked dirty.
                var currentListMax = AmperageList.Maximum;
                AmperageList.UpdateRangeAndValue(
                    AmperageList.CurrentValue,
                    minSetPointRange,
                    maxSetPointRange,
                    AmperageList.Units);

                if (!EqualityUtility.EqualWithinTolerance(currentListMax, AmperageList.Maximum))
                {
                    ListAmperageRange.MarkDirty();
                }
            }

            // Symmetry is configured before the active strategy is used, because that strategy is
            // looked up from the symmetry attribute.
            _sourceAndSampleChannel.ConfigureComplianceLimitSymmetry(driverOperations);
            ActiveComplianceLimitSymmetryStrategy.Configure(driverOperations);
            // Level autorange is turned off so that the explicit ListAmperageRange value written
            // next is the range the driver uses.
            driverOperations.ConfigureAmperageLevelAutorange(sourceName, false);
            driverOperations.ConfigureAmperageLevelRange(sourceName, ListAmperageRange.CurrentValue);
            driverOperations.ConfigureSourceMode(sourceName, SourceMode.Sequence);
            driverOperations.ConfigureOperatingMode(sourceName, OperatingMode.ListCurrent);
            _sourceAndSampleChannel.OutputEnabled.HelpSource.UpdateIdentifier("Vps.SourceAndSampleChannel.SequenceOutputEnabled");
            driverOperations.ConfigureOutputEnable(sourceName, _sourceAndSampleChannel.OutputEnabled.CurrentValue);
        }

        /// <summary>
        /// The list attribute's bounds come from the default amperage level range, and its values
        /// display in A, mA or µA.
        /// </summary>
        private IDoubleArrayAttribute CreateAmperageListAttribute()
        {
            ISourceCapabilities sourceCapabilities = (ISourceCapabilities)_sourceAndSampleChannel.DeviceCapabilities.CapabilitiesForSource(_sourceAndSampleChannel.SourceIdInfo);

            var rangedDeviceUnitsFormatter = NumericValueFormatterFactory.CreateSignificantDigitsDoubleValueFormatter(UnitsFactory.CreateMetricUnits(Units.Amps, new List<MetricPrefix> { MetricPrefix.None, MetricPrefix.Milli, MetricPrefix.Micro }));

            IDoubleArrayAttribute amperagePreviewListAttribute = AttributeFactory.CreateDoubleArrayAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.DeferredUntilCommit,
                new HelpSource("Vps.Channel.AmperageList"),
                sourceCapabilities.AmperageLevelRangeDefault.Minimum,
                sourceCapabilities.AmperageLevelRangeDefault.Maximum,
                OperatingModeUtility.GetDefaultValuesForAmperageList(),
                rangedDeviceUnitsFormatter,
                Strings.Current);
            return amperagePreviewListAttribute;
        }

        /// <summary>
        /// The begin behavior offers first setpoint or zero amps, with first setpoint as the
        /// default.
        /// </summary>
        private IEnumAttribute<SequenceBeginBehavior> CreateSequenceBeginBehaviorAttribute()
        {
            var displayMap = new Dictionary<SequenceBeginBehavior, string>
            {
                {SequenceBeginBehavior.FirstSetpoint, Strings.SequenceBeginFirstSetpoint},
                {SequenceBeginBehavior.ZeroAmps, Strings.SequenceBeginZeroAmps},
            };

            var enumAttribute = AttributeFactory.CreateEnumAttribute(
                AttributeAccessBehavior.MonitorModeOrInactiveInControllerModeReadOnly,
                UpdateBehavior.DeferredUntilCommit,
                new HelpSource("Vps.SourceAndSampleChannel.SequenceBeginBehavior"),
                displayMap,
                SequenceBeginBehavior.FirstSetpoint);

            return enumAttribute;
        }

        /// <summary>
        /// The range attribute is built from the source capabilities with an empty list of ranges.
        /// </summary>
        private IEnumAttribute<double> CreateListAmperageRangeAttribute(IDeviceCapabilities deviceCapabilities)
        {
            var sourceCapabilities = (ISourceCapabilities)deviceCapabilities.CapabilitiesForSource(_sourceAndSampleChannel.SourceIdInfo);
            return DriverAttributeFactory.CreateAmperageLevelRangeAttribute(sourceCapabilities, UpdateBehavior.DeferredUntilCommit, new List<Range>());
        }

        /// <summary>
        /// Chooses the range from the supported ranges, the list values and the overranging
        /// setting. The range value is coerced to that range's maximum, and the list bounds are
        /// then fitted to it.
        /// </summary>
        private void SelectRangeBasedOnListAmperage(IDeviceCapabilities deviceCapabilities)
        {
            var sourceCapabilities = (ISourceCapabilities)deviceCapabilities.CapabilitiesForSource(_sourceAndSampleChannel.SourceIdInfo);

            var supportedRanges = _sourceAndSampleChannel.GetSupportedRanges(
                sourceCapabilities.AmperageLevelRanges, false).ToList<IRange>();

            var desiredRange = OperatingModeUtility.GetDesiredRangeForList(
                supportedRanges, AmperageList, _sourceAndSampleChannel.EnableOverranging.CurrentValue);

            double minSetPointRange;
            double maxSetPointRange;

            OperatingModeUtility.GetMinAndMaxForSetPointRange(desiredRange,
                _sourceAndSampleChannel.EnableOverranging.CurrentValue,
                out minSetPointRange,
                out maxSetPointRange);
            ListAmperageRange.CoerceAndUpdateValue(desiredRange.Maximum);

            var currentListMax = AmperageList.Maximum;
            AmperageList.UpdateRangeAndValue(
                AmperageList.CurrentValue,
                minSetPointRange,
                maxSetPointRange,
                AmperageList.Units);

            // As in the manual path, the range is marked dirty only when refitting changed the
            // list maximum beyond tolerance.
            if (!EqualityUtility.EqualWithinTolerance(currentListMax, AmperageList.Maximum))
            {
                ListAmperageRange.MarkDirty();
            }
        }

        /// <summary>
        /// With step delta time, the utility reconciles the durations with the source delay and end
        /// behavior. Without it, each duration is the source delay: a delay of 0.002 with 3
        /// currents gives [0.002, 0.002, 0.002].
        /// </summary>
        private void UpdateDurationListBasedOnSourceDelay()
        {
            if (SupportsStepDeltaTime)
            {
                OperatingModeUtility.UpdateSourceDelayAttributeForListMode(DurationList, _sourceAndSampleChannel.SourceDelay, AmperageSequenceEndBehavior.CurrentValue);
            }
            else
            {
                DurationList.CurrentValue = Enumerable.Repeat(_sourceAndSampleChannel.SourceDelay.CurrentValue,
                    AmperageList.Length).ToArray();
            }
        }

        /// <summary>
        /// SmuVoltage maps to the voltage limit range and SmuCurrent to the list current range. Any
        /// other type returns null.
        /// </summary>
        public IEnumAttribute<double> GetRangeAttribute(MeasurementType measurementType)
        {
            if (measurementType == MeasurementType.SmuVoltage)
            {
                return _sourceAndSampleChannel.VoltageLimitRange;
            }
            if (measurementType == MeasurementType.SmuCurrent)
            {
                return ListAmperageRange;
            }

            return null;
        }

        /// <summary>
        /// Passes along whatever GetRangeAttribute returns, including null for unmapped measurement
        /// types.
        /// </summary>
        public IStatisticsValueSourceRangeProvider CreateRangeProvider(
            MeasurementType measurementType,
            IAttributeUpdateStrategy attributeUpdateStrategy)
        {
            return new EnumDoubleAttributeValueSourceRangeProvider(
                    GetRangeAttribute(measurementType),
                    attributeUpdateStrategy);
        }
    }
}

/*
 * Implements the pulse-current operating mode of a source-and-sample channel, in which the output
 * alternates between a pulse-on current level and a pulse-off (bias) current level. The
 * constructor builds the level, range and voltage-limit attributes from the source's capabilities.
 * UpdateConfiguration pushes them to the driver, and QueryConfiguration reads them back through
 * one deferred action on a batched setter. ExchangeConfiguration saves or loads them through a
 * configuration lexicon. Voltage-limit handling is handed to a strategy looked up by the channel's
 * compliance-limit symmetry. Each time the range changes, the setpoint intervals are recomputed
 * before any level values are assigned.
 */
using NationalInstruments.InstrumentFramework.Vps.Internal;
using NationalInstruments.InstrumentFramework.Vps.Resources;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Describes the behavior of a <see cref="SourceAndSampleChannel"/> when its <see cref="CapabilityHelpers.HasOperatingMode">operating mode</see> is
    /// <see cref="OperatingMode.PulseCurrent"/>. The channel's pulse-off level is set by <see cref="PulseBiasAmperageLevel"/> and its pulse-on level by
    /// <see cref="PulseAmperageLevel"/>.
    /// </summary>
    internal sealed class PulseCurrentStrategy : ISmuOperatingModeStrategy
    {
        /// <summary>
        /// The owning channel. It supplies the capabilities, merged-channel state, compliance-limit
        /// symmetry and the shared OutputEnabled and SourceDelay attributes that this mode reads
        /// and writes.
        /// </summary>
        readonly SourceAndSampleChannel _sourceAndSampleChannel;
        /// <summary>
        /// Provides the PulseOnTime and PulseOffTime attributes that GetWaveformPreviewData pairs
        /// with the two current levels.
        /// </summary>
        readonly CompositePulsingStrategy _compositePulsingStrategy;
        /// <summary>
        /// Built once in the constructor with both the Asymmetric and the Symmetric key.
        /// ActiveComplianceLimitSymmetryStrategy and QueryConfiguration index it directly, and
        /// neither checks for a missing key first.
        /// </summary>
        readonly IReadOnlyDictionary<ComplianceLimitSymmetry, IComplianceLimitSymmetryStrategy> _strategyForComplianceLimitSymmetryDictionary;

        /// <summary>
        /// Gets the maximum voltage value that the channel can be set to conduct on current forcing. Defaults to <see cref="double.MaxValue"/>.
        /// </summary>
        public double MaximumConductionVoltageOnThreshold { get; } = double.MaxValue;

        /// <summary>
        /// The second argument is typed as IOperatingModeStrategy but must be a
        /// CompositePulsingStrategy. The cast below throws InvalidCastException for any other
        /// implementation.
        /// </summary>
        public PulseCurrentStrategy(SourceAndSampleChannel sourceAndSampleChannel, IOperatingModeStrategy compositePulsingStrategy)
        {
            _sourceAndSampleChannel = sourceAndSampleChannel;
            _compositePulsingStrategy = (CompositePulsingStrategy) compositePulsingStrategy;

            // Every attribute created here uses UpdateBehavior.ApplyImmediately. The two range
            // attributes also receive the channel's RangesToFilterOut.
            var sourceCapabilities = (ISourceCapabilities)sourceAndSampleChannel.DeviceCapabilities.CapabilitiesForSource(sourceAndSampleChannel.SourceIdInfo);
            PulseAmperageLevel = DriverAttributeFactory.CreatePulseAmperageLevelAttribute(sourceCapabilities, UpdateBehavior.ApplyImmediately);
            PulseBiasAmperageLevel = DriverAttributeFactory.CreatePulseBiasAmperageLevelAttribute(sourceCapabilities, UpdateBehavior.ApplyImmediately);
            PulseAmperageLevelRange = DriverAttributeFactory.CreatePulseAmperageLevelRangeAttribute(sourceCapabilities, UpdateBehavior.ApplyImmediately, sourceAndSampleChannel.RangesToFilterOut);
            PulseVoltageLimit = DriverAttributeFactory.CreatePulseVoltageLimitAttribute(sourceCapabilities, UpdateBehavior.ApplyImmediately);
            PulseVoltageLimitLow = DriverAttributeFactory.CreatePulseVoltageLimitLowAttribute(sourceCapabilities, UpdateBehavior.ApplyImmediately);
            PulseVoltageLimitHigh = DriverAttributeFactory.CreatePulseVoltageLimitHighAttribute(sourceCapabilities, UpdateBehavior.ApplyImmediately);
            PulseBiasVoltageLimit = DriverAttributeFactory.CreatePulseBiasVoltageLimitAttribute(sourceCapabilities, UpdateBehavior.ApplyImmediately);
            PulseBiasVoltageLimitLow = DriverAttributeFactory.CreatePulseBiasVoltageLimitLowAttribute(sourceCapabilities, UpdateBehavior.ApplyImmediately);
            PulseBiasVoltageLimitHigh = DriverAttributeFactory.CreatePulseBiasVoltageLimitHighAttribute(sourceCapabilities, UpdateBehavior.ApplyImmediately);
            PulseVoltageLimitRange = DriverAttributeFactory.CreatePulseVoltageLimitRangeAttribute(sourceCapabilities, UpdateBehavior.ApplyImmediately, sourceAndSampleChannel.RangesToFilterOut);

            // The pulse group gets this Duplicate() of the shared constant formatter. The bias
            // group gets a further Duplicate() of it, so the two groups never hold the same
            // formatter reference.
            var doubleValueFormatter = Constants.DoubleValueFormatterForAmperageSoftwareLimits.Duplicate();
            // The starting software limits come from the amperage level ranges and the ganging
            // configuration derived from the currently merged channels. Both groups begin with the
            // same minimum and maximum, and ChangeMonitorMode repeats this calculation later.
            OperatingModeUtility.GetStartingValuesForSoftwareLimits(sourceCapabilities.AmperageLevelRanges.Cast<Range>(), true, _sourceAndSampleChannel.MergedChannels.CurrentValue.ToGangingConfiguration(), out var minSoftwareLimit, out var maxSoftwareLimit);
            PulseAmperageLevelSoftwareLimitAttributes = new SetpointLevelSoftwareLimitAttributes(minSoftwareLimit, maxSoftwareLimit, doubleValueFormatter, "Vps.SourceAndSampleChannel.PulseAmperageLevelSoftwareLimitLow", "Vps.SourceAndSampleChannel.PulseAmperageLevelSoftwareLimitHigh");
            PulseBiasAmperageLevelSoftwareLimitAttributes = new SetpointLevelSoftwareLimitAttributes(minSoftwareLimit, maxSoftwareLimit, doubleValueFormatter.Duplicate(), "Vps.SourceAndSampleChannel.PulseBiasAmperageLevelSoftwareLimitLow", "Vps.SourceAndSampleChannel.PulseBiasAmperageLevelSoftwareLimitHigh");

            // Without voltage-limit support, both symmetry keys map to separate
            // NoVoltageLimitSupportPulseStrategy instances. The symmetry lookup therefore still
            // finds an entry, whichever symmetry the channel reports.
            if (!_sourceAndSampleChannel.SourceCapabilities.SupportsVoltageLimits)
            {
                _strategyForComplianceLimitSymmetryDictionary = new Dictionary<ComplianceLimitSymmetry, IComplianceLimitSymmetryStrategy>
                {
                    {ComplianceLimitSymmetry.Asymmetric, new NoVoltageLimitSupportPulseStrategy(_sourceAndSampleChannel, this)},
                    {ComplianceLimitSymmetry.Symmetric, new NoVoltageLimitSupportPulseStrategy(_sourceAndSampleChannel, this)}
                };
            }
            else
            {
                // With voltage-limit support, the symmetry value selects between the asymmetric
                // strategy (separate low and high limits) and the symmetric strategy.
                _strategyForComplianceLimitSymmetryDictionary = new Dictionary<ComplianceLimitSymmetry, IComplianceLimitSymmetryStrategy>
                {
                    {ComplianceLimitSymmetry.Asymmetric, new AsymmetricPulseVoltageLimitStrategy(_sourceAndSampleChannel, this) },
                    {ComplianceLimitSymmetry.Symmetric, new SymmetricPulseVoltageLimitStrategy(_sourceAndSampleChannel, this) }
                };
            }
            // The low and high limit variants are hidden when the channel cannot switch symmetry.
            // CollectSynchronizedChannelAttributes and ExchangeConfiguration check the same flag,
            // so these four attributes are neither synchronized nor exchanged in that case.
            if (!_sourceAndSampleChannel.SupportsComplianceLimitSymmetry)
            {
                PulseVoltageLimitLow.MarkNotAvailable();
                PulseVoltageLimitHigh.MarkNotAvailable();
                PulseBiasVoltageLimitLow.MarkNotAvailable();
                PulseBiasVoltageLimitHigh.MarkNotAvailable();
            }
        }

        /// <summary>
        /// A constant that does not depend on the pulse levels, the pulse timing or the range.
        /// </summary>
        public double MinimumCaptureTime => -1.0;

        #region CompositePulsingStrategy

        public CompositePulsingStrategy CompositePulsingStrategy => _compositePulsingStrategy;

        #endregion

        #region Attributes

        /// <summary>
        /// Gets an amperage-level attribute that specifies the pulse-on level on the <see cref="SourceAndSampleChannel"/>.
        /// </summary>
        public IDoubleAttribute PulseAmperageLevel { get; }

        /// <summary>
        /// Gets a group of software-limit attributes for the <see cref="PulseAmperageLevel"/> attribute.
        /// </summary>
        public SetpointLevelSoftwareLimitAttributes PulseAmperageLevelSoftwareLimitAttributes { get; }

        /// <summary>
        /// Gets an amperage-level attribute that specifies the pulse-off level on the <see cref="SourceAndSampleChannel"/>.
        /// </summary>
        public IDoubleAttribute PulseBiasAmperageLevel { get; }

        /// <summary>
        /// Gets a group of software-limit attributes for the <see cref="PulseBiasAmperageLevel"/> attribute.
        /// </summary>
        public SetpointLevelSoftwareLimitAttributes PulseBiasAmperageLevelSoftwareLimitAttributes { get; }

        /// <summary>
        /// Gets an amperage-limit-range attribute that specifies the range that the <see cref="PulseAmperageLevel"/> and <see cref="PulseBiasAmperageLevel"/> fit in.
        /// </summary>
        public IEnumAttribute<double> PulseAmperageLevelRange { get; }

        /// <summary>
        /// Gets a voltage-limit attribute that specifies the highest positive voltage which the device should not exceed while driving the <see cref="PulseAmperageLevel"/>
        /// </summary>
        public IDoubleAttribute PulseVoltageLimit { get; }

        /// <summary>
        /// Gets a voltage-limit attribute that specifies the lowest negative voltage which the device should not exceed while driving the <see cref="PulseAmperageLevel"/>
        /// </summary>
        public IDoubleAttribute PulseVoltageLimitLow { get; }

        /// <summary>
        /// Gets a voltage-limit attribute that specifies the highest positive voltage which the device should not exceed while driving the <see cref="PulseAmperageLevel"/>
        /// </summary>
        public IDoubleAttribute PulseVoltageLimitHigh { get; }

        /// <summary>
        /// Gets a voltage-limit attribute that specifies the highest positive voltage which the device should not exceed while driving the <see cref="PulseBiasAmperageLevel"/>
        /// </summary>
        public IDoubleAttribute PulseBiasVoltageLimit { get; }

        /// <summary>
        /// Gets a voltage-limit attribute that specifies the lowest negative voltage which the device should not exceed while driving the <see cref="PulseBiasAmperageLevel"/>
        /// </summary>
        public IDoubleAttribute PulseBiasVoltageLimitLow { get; }

        /// <summary>
        /// Gets a voltage-limit attribute that specifies the highest positive voltage which the device should not exceed while driving the <see cref="PulseBiasAmperageLevel"/>
        /// </summary>
        public IDoubleAttribute PulseBiasVoltageLimitHigh { get; }

        /// <summary>
        /// Gets a voltage-limit-range attribute that specifies the range the <see cref="PulseVoltageLimit"/> falls into.
        /// </summary>
        public IEnumAttribute<double> PulseVoltageLimitRange { get; }

        #endregion

        /// <summary>
        /// Looked up on every access using the channel's current ComplianceLimitSymmetry value.
        /// Because the constructor fills both keys, a change of symmetry takes effect here without
        /// any rebuild.
        /// </summary>
        public IComplianceLimitSymmetryStrategy? ActiveComplianceLimitSymmetryStrategy => _strategyForComplianceLimitSymmetryDictionary[_sourceAndSampleChannel.ComplianceLimitSymmetry.CurrentValue];

        public bool IsWaveformPreviewAvailableInDebugControlMode => true;

        public bool UsesAdvancedSequences => false;

        /// <summary>
        /// Sends the whole pulse-current setup to the driver. The source is first put into
        /// single-point pulse-current mode, then output enable, levels and limits are applied, and
        /// finally the source delay is fixed.
        /// </summary>
        public void UpdateConfiguration(IDriverOperations driverOperations, IUpdateInformation updateInformation)
        {
            var sourceId = _sourceAndSampleChannel.SourceIdInfo.Source;

            // An active advanced sequence is cleared only when the device supports sequence mode
            // for this source, and this happens before the source mode is set to SinglePoint.
            if (_sourceAndSampleChannel.DeviceCapabilities.SupportsSequenceModeForSource(_sourceAndSampleChannel.SourceIdInfo))
                driverOperations.ClearActiveAdvancedSequence(sourceId);

            // The source and operating modes are configured before the output enable and the
            // levels, so the level values are applied with PulseCurrent already selected.
            driverOperations.ConfigureSourceMode(sourceId, SourceMode.SinglePoint);
            driverOperations.ConfigureOperatingMode(sourceId, OperatingMode.PulseCurrent);

            // OutputEnabled is shared with other modes. Here only its help identifier is switched
            // to the pulse variant, and QueryConfiguration does the same inside its deferred
            // action.
            _sourceAndSampleChannel.OutputEnabled.HelpSource.UpdateIdentifier("Vps.SourceAndSampleChannel.PulseOutputEnabled");
            driverOperations.ConfigureOutputEnable(sourceId, _sourceAndSampleChannel.OutputEnabled.CurrentValue);

            // The driver call takes the bias (pulse-off) level first, then the pulse-on level,
            // then the range. Swapping the first two arguments would exchange the on and off
            // levels.
            driverOperations.ConfigurePulseAmperageLevels(sourceId, PulseBiasAmperageLevel.CurrentValue, PulseAmperageLevel.CurrentValue, PulseAmperageLevelRange.CurrentValue);

            // The channel configures the symmetry on the driver first. Only then does the matching
            // strategy apply its voltage limits.
            _sourceAndSampleChannel.ConfigureComplianceLimitSymmetry(driverOperations);
            ActiveComplianceLimitSymmetryStrategy?.Configure(driverOperations);

            // The source delay is made read-only and then forced to zero while this mode is
            // active.
            _sourceAndSampleChannel.SourceDelay.MarkReadOnly();
            _sourceAndSampleChannel.SourceDelay.CurrentValue = 0;
        }

        /// <summary>
        /// All driver queries run immediately. Every write to an attribute is postponed into a
        /// single action on the batched setter, registered with the flag true, so the attributes
        /// change together when the batch runs.
        /// </summary>
        public void QueryConfiguration(IDriverOperations driverOperations, BatchedAttributeSetter batchedAttributeSetter)
        {
            var sourceId = _sourceAndSampleChannel.SourceIdInfo.Source;

            var complianceLimitSymmetry = _sourceAndSampleChannel.QueryComplianceLimitSymmetry(driverOperations, batchedAttributeSetter);
            // The strategy is chosen by the symmetry value the driver just returned, not through
            // ActiveComplianceLimitSymmetryStrategy, which reads the channel attribute instead.
            _strategyForComplianceLimitSymmetryDictionary[complianceLimitSymmetry].Query(driverOperations, batchedAttributeSetter);

            // The merged-channel query takes the Source attribute's current value, while the other
            // queries use the SourceIdInfo source.
            var mergedChannels = driverOperations.QueryMergedChannels(_sourceAndSampleChannel.Source.CurrentValue);
            driverOperations.QueryPulseAmperageLevels(sourceId, out var pulseBiasAmperageLevel, out var pulseAmperageLevel, out var pulseAmperageLevelRange);

            batchedAttributeSetter.AddAction(() =>
            {
                _sourceAndSampleChannel.OutputEnabled.HelpSource.UpdateIdentifier("Vps.SourceAndSampleChannel.PulseOutputEnabled");

                // Range choices are rebuilt only when the queried merged channels differ from the
                // stored value. The new enum pairs are keyed by each supported range's Maximum,
                // with its Description as the text.
                if (_sourceAndSampleChannel.MergedChannels.CurrentValue != mergedChannels)
                {
                    _sourceAndSampleChannel.MergedChannels.CurrentValue = mergedChannels;
                    var supportedAmperageRanges = _sourceAndSampleChannel.GetSupportedRanges(_sourceAndSampleChannel.SourceCapabilities.AmperageLevelRanges, true);
                    PulseAmperageLevelRange.UpdateSupportedEnumValueInformationPairs(EnumAttribute<double>.ConvertEnumStringPairsToInformationPairs(supportedAmperageRanges.ToDictionary(range => range.Maximum, range => range.Description)));
                }

                // The range is assigned first and both setpoint intervals are recomputed from it
                // before the queried levels are written. A level that suits the new range is
                // therefore set against the matching interval, and
                // UpdateIntervalBasedOnCurrentValue then adjusts each interval to the value that
                // was read.
                PulseAmperageLevelRange.CurrentValue = pulseAmperageLevelRange;
                UpdateSetpointsBasedOnRangeForPulseLevelAttributes(_sourceAndSampleChannel.SourceCapabilities);
                UpdateSetpointsBasedOnRangeForBiasLevelAttributes(_sourceAndSampleChannel.SourceCapabilities);

                PulseAmperageLevel.CurrentValue = pulseAmperageLevel;
                PulseBiasAmperageLevel.CurrentValue = pulseBiasAmperageLevel;

                PulseAmperageLevel.UpdateIntervalBasedOnCurrentValue();
                PulseBiasAmperageLevel.UpdateIntervalBasedOnCurrentValue();
            }, true);
        }

        /// <summary>
        /// Nothing remains to finish for this mode once an update has been configured.
        /// </summary>
        public void EndUpdateConfiguration(IDriverOperations driverOperations)
        {
        }

        /// <summary>
        /// Recomputes the intervals of the pulse-on and bias levels, then lets the active symmetry
        /// strategy recompute its voltage-limit setpoint. ExchangeConfiguration calls this during
        /// import, after the ranges are loaded and before the levels are loaded.
        /// </summary>
        public void UpdateSetPointsBasedOnRange(ISourceCapabilities sourceCapabilities)
        {
            UpdateSetpointsBasedOnRangeForPulseLevelAttributes(sourceCapabilities);
            UpdateSetpointsBasedOnRangeForBiasLevelAttributes(sourceCapabilities);
            ActiveComplianceLimitSymmetryStrategy?.UpdateSetpoint(sourceCapabilities);
        }

        /// <summary>
        /// Changing any attribute of this mode leaves the layout unchanged, so the result is always
        /// an empty sequence.
        /// </summary>
        public IEnumerable<IAttribute> GetAttributesCausingLayoutChange()
        {
            return Enumerable.Empty<IAttribute>();
        }

        /// <summary>
        /// The current readback is formatted using the pulse current range, and the voltage
        /// readback using the pulse voltage limit range.
        /// </summary>
        public void UpdateMeasurementAttributesFormatting()
        {
            CustomValueFormatterUtility.UpdateFormatForDoubleAttribute(PulseAmperageLevelRange.CurrentValue, _sourceAndSampleChannel.MeasurementReadbacks.GetReadback(MeasurementType.SmuCurrent));
            CustomValueFormatterUtility.UpdateFormatForDoubleAttribute(PulseVoltageLimitRange.CurrentValue, _sourceAndSampleChannel.MeasurementReadbacks.GetReadback(MeasurementType.SmuVoltage));
        }

        /// <summary>
        /// The six base attributes are always listed. The four low and high limits are added only
        /// when symmetry is supported, and both software-limit groups contribute their own
        /// attributes at the end.
        /// </summary>
        public IEnumerable<IAttribute> CollectSynchronizedChannelAttributes()
        {
            var result = new List<IAttribute>
            {
                PulseAmperageLevel,
                PulseBiasAmperageLevel,
                PulseVoltageLimit,
                PulseBiasVoltageLimit,
                PulseAmperageLevelRange,
                PulseVoltageLimitRange,
            };
            if (_sourceAndSampleChannel.SupportsComplianceLimitSymmetry)
            {
                result.Add(PulseVoltageLimitLow);
                result.Add(PulseVoltageLimitHigh);
                result.Add(PulseBiasVoltageLimitLow);
                result.Add(PulseBiasVoltageLimitHigh);
            }

            result.AddRange(PulseAmperageLevelSoftwareLimitAttributes.CollectSynchronizedChannelAttributes());
            result.AddRange(PulseBiasAmperageLevelSoftwareLimitAttributes.CollectSynchronizedChannelAttributes());

            return result;
        }

        /// <summary>
        /// Exports six entries in a fixed order: pulse level, bias level, level range, voltage
        /// limit, bias voltage limit and voltage limit range. The low and high limits and the
        /// software limits are not part of this export.
        /// </summary>
        public IEnumerable<IAttributeDisplayInformation> CollectAttributesForTestStandExport(string source)
        {
            return new IAttributeDisplayInformation[]
            {
                AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(
                    PulseAmperageLevel.FormattedValueWithUnits,
                    Strings.PulseCurrentLevel,
                    source),

                AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(
                    PulseBiasAmperageLevel.FormattedValueWithUnits,
                    Strings.PulseBiasCurrentLevel,
                    source),

                AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(
                    PulseAmperageLevelRange.CurrentValueAsString,
                    Strings.PulseCurrentLevelRange,
                    source),

                AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(
                    PulseVoltageLimit.FormattedValueWithUnits,
                    Strings.PulseVoltageLimit,
                    source),

                AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(
                    PulseBiasVoltageLimit.FormattedValueWithUnits,
                    Strings.PulseBiasVoltageLimit,
                    source),

                AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(
                    PulseVoltageLimitRange.CurrentValueAsString,
                    Strings.PulseVoltageLimitRange,
                    source),
            };
        }

        /// <summary>
        /// Returns exactly two samples, the pulse-on level for PulseOnTime followed by the bias
        /// level for PulseOffTime. For example, a 10 mA pulse over 1 ms with a 0 A bias over 9 ms
        /// yields (0.01, 0.001) and then (0, 0.009).
        /// </summary>
        public IReadOnlyList<WaveformPreviewSample> GetWaveformPreviewData(double totalDuration)
        {
            return new[] {
                new WaveformPreviewSample(PulseAmperageLevel.CurrentValue, _compositePulsingStrategy.PulseOnTime.CurrentValue),
                new WaveformPreviewSample(PulseBiasAmperageLevel.CurrentValue, _compositePulsingStrategy.PulseOffTime.CurrentValue)
            };
        }

        /// <summary>
        /// The lexicon must be a ConfigurationLexicon, or the cast throws. The order matters on
        /// import: the software-limit enable flags and the ranges are loaded before the levels, so
        /// the setpoint intervals already match the loaded range when the levels arrive.
        /// </summary>
        public void ExchangeConfiguration(IConfigurationLexicon lexicon, Newtonsoft.Json.Linq.JContainer container, bool export)
        {
            var expandedLexicon = (ConfigurationLexicon)lexicon;

            PulseAmperageLevelSoftwareLimitAttributes.ExchangeConfigurationForSoftwareLimitsEnabled(lexicon, container, export, expandedLexicon.PulseAmperageLevelSoftwareLimitsEnabled);
            PulseBiasAmperageLevelSoftwareLimitAttributes.ExchangeConfigurationForSoftwareLimitsEnabled(lexicon, container, export, expandedLexicon.PulseBiasAmperageLevelSoftwareLimitsEnabled);

            lexicon.ExchangeConfiguration(container, expandedLexicon.PulseAmperageLevelRange, PulseAmperageLevelRange, export);
            lexicon.ExchangeConfiguration(container, expandedLexicon.PulseVoltageLimitRange, PulseVoltageLimitRange, export);
            // Only on import are the intervals recomputed from the freshly loaded ranges. On
            // export the attributes are written out unchanged.
            if (!export)
            {
                var sourceCapabilities = (ISourceCapabilities)_sourceAndSampleChannel.DeviceCapabilities.CapabilitiesForSource(_sourceAndSampleChannel.SourceIdInfo);
                UpdateSetPointsBasedOnRange(sourceCapabilities);
            }
            lexicon.ExchangeConfiguration(container, expandedLexicon.PulseAmperageLevel, PulseAmperageLevel, export);
            lexicon.ExchangeConfiguration(container, expandedLexicon.PulseBiasAmperageLevel, PulseBiasAmperageLevel, export);
            lexicon.ExchangeConfiguration(container, expandedLexicon.PulseVoltageLimit, PulseVoltageLimit, export);
            lexicon.ExchangeConfiguration(container, expandedLexicon.PulseBiasVoltageLimit, PulseBiasVoltageLimit, export);

            // The software-limit low and high values are exchanged after the levels, using the
            // enable flags exchanged at the start of this method.
            PulseAmperageLevelSoftwareLimitAttributes.ExchangeConfigurationForSoftwareLimits(lexicon, container, export, expandedLexicon.PulseAmperageLevelSoftwareLimitLow, expandedLexicon.PulseAmperageLevelSoftwareLimitHigh);
            PulseBiasAmperageLevelSoftwareLimitAttributes.ExchangeConfigurationForSoftwareLimits(lexicon, container, export, expandedLexicon.PulseBiasAmperageLevelSoftwareLimitLow, expandedLexicon.PulseBiasAmperageLevelSoftwareLimitHigh);

            // Exchanged only when the channel supports compliance-limit symmetry, matching the
            // attributes that the constructor left available.
            if (_sourceAndSampleChannel.SupportsComplianceLimitSymmetry)
            {
                lexicon.ExchangeConfiguration(container, expandedLexicon.PulseVoltageLimitHigh, PulseVoltageLimitHigh, export);
                lexicon.ExchangeConfiguration(container, expandedLexicon.PulseVoltageLimitLow, PulseVoltageLimitLow, export);
                lexicon.ExchangeConfiguration(container, expandedLexicon.PulseBiasVoltageLimitHigh, PulseBiasVoltageLimitHigh, export);
                lexicon.ExchangeConfiguration(container, expandedLexicon.PulseBiasVoltageLimitLow, PulseBiasVoltageLimitLow, export);
            }
        }

        /// <summary>
        /// Recomputes the starting software limits from the current capabilities and merged-channel
        /// ganging, then passes the same minimum and maximum, together with the memento, to both
        /// the pulse and the bias groups.
        /// </summary>
        public void ChangeMonitorMode(IInstrumentMemento instrumentMemento, IDriverOperations driverOperations)
        {
            OperatingModeUtility.GetStartingValuesForSoftwareLimits(
                ((ISourceCapabilities)_sourceAndSampleChannel.DeviceCapabilities.CapabilitiesForSource(_sourceAndSampleChannel.SourceIdInfo))
                                .AmperageLevelRanges.Cast<Range>(), true, _sourceAndSampleChannel.MergedChannels.CurrentValue.ToGangingConfiguration(),
                out var minSoftwareLimit,
                out var maxSoftwareLimit);

            PulseAmperageLevelSoftwareLimitAttributes.UpdateSoftwareLimitsMonitorMode(instrumentMemento, minSoftwareLimit, maxSoftwareLimit);
            PulseBiasAmperageLevelSoftwareLimitAttributes.UpdateSoftwareLimitsMonitorMode(instrumentMemento, minSoftwareLimit, maxSoftwareLimit);
        }

        /// <summary>
        /// Supported ranges are requested with the flag true here, while the bias version passes
        /// false. When software limits are enabled, the interval comes from the range that the
        /// software-limit group derives from the selected range and the overranging setting;
        /// otherwise the selected range is used directly.
        /// </summary>
        void UpdateSetpointsBasedOnRangeForPulseLevelAttributes(ISourceCapabilities sourceCapabilities)
        {
            var supportedRanges = _sourceAndSampleChannel.GetSupportedRanges(sourceCapabilities.AmperageLevelRanges.Cast<Range>(), true).ToList();

            var currentAppliedRangeForLevel = _sourceAndSampleChannel.GetSelectedRangeForAttribute(supportedRanges, PulseAmperageLevelRange);

            // The software limits are updated for the current overranging setting before the
            // enabled flag decides which range drives the setpoint.
            PulseAmperageLevelSoftwareLimitAttributes.UpdateSoftwareLimitsBasedOnOverranging(supportedRanges, _sourceAndSampleChannel.EnableOverranging.CurrentValue);

            var setpointAttributeUnderlyingRange = PulseAmperageLevelSoftwareLimitAttributes.SoftwareLimitsEnabled.CurrentValue
                ? PulseAmperageLevelSoftwareLimitAttributes.GetRangeForSetpointAttribute((Range)currentAppliedRangeForLevel, _sourceAndSampleChannel.EnableOverranging.CurrentValue)
                : currentAppliedRangeForLevel;

            _sourceAndSampleChannel.UpdateSetpointBasedOnRange(PulseAmperageLevel,
                setpointAttributeUnderlyingRange, PulseAmperageLevelSoftwareLimitAttributes.SoftwareLimitsEnabled.CurrentValue, supportedRanges);
        }

        /// <summary>
        /// Differs from the pulse-on version only in the false flag for GetSupportedRanges and in
        /// using the bias attribute and the bias software-limit group. Both versions read the
        /// selected range from PulseAmperageLevelRange.
        /// </summary>
        void UpdateSetpointsBasedOnRangeForBiasLevelAttributes(ISourceCapabilities sourceCapabilities)
        {
            var supportedRanges = _sourceAndSampleChannel.GetSupportedRanges(sourceCapabilities.AmperageLevelRanges.Cast<Range>(), false).ToList();

            var currentAppliedRangeForLevel = _sourceAndSampleChannel.GetSelectedRangeForAttribute(supportedRanges, PulseAmperageLevelRange);

            PulseBiasAmperageLevelSoftwareLimitAttributes.UpdateSoftwareLimitsBasedOnOverranging(supportedRanges, _sourceAndSampleChannel.EnableOverranging.CurrentValue);

            var setpointAttributeUnderlyingRange = PulseBiasAmperageLevelSoftwareLimitAttributes.SoftwareLimitsEnabled.CurrentValue
                ? PulseBiasAmperageLevelSoftwareLimitAttributes.GetRangeForSetpointAttribute((Range)currentAppliedRangeForLevel, _sourceAndSampleChannel.EnableOverranging.CurrentValue)
                : currentAppliedRangeForLevel;

            _sourceAndSampleChannel.UpdateSetpointBasedOnRange(PulseBiasAmperageLevel,
                setpointAttributeUnderlyingRange, PulseBiasAmperageLevelSoftwareLimitAttributes.SoftwareLimitsEnabled.CurrentValue, supportedRanges);
        }

        #region StatisticsValueSourceRangeProvider

        /// <summary>
        /// SmuVoltage maps to the voltage limit range and SmuCurrent to the current level range.
        /// Any other measurement type yields null.
        /// </summary>
        public IEnumAttribute<double>? GetRangeAttribute(MeasurementType measurementType)
        {
            if (measurementType == MeasurementType.SmuVoltage)
            {
                return PulseVoltageLimitRange;
            }
            else if (measurementType == MeasurementType.SmuCurrent)
            {
                return PulseAmperageLevelRange;
            }

            return null;
        }

        /// <summary>
        /// For a measurement type other than SmuVoltage or SmuCurrent, GetRangeAttribute returns
        /// null. The ! operator only silences the nullable warning, so that null is what the
        /// provider constructor receives.
        /// </summary>
        public IStatisticsValueSourceRangeProvider CreateRangeProvider(MeasurementType measurementType, IAttributeUpdateStrategy attributeUpdateStrategy)
        {
            return new EnumDoubleAttributeValueSourceRangeProvider(GetRangeAttribute(measurementType)!, attributeUpdateStrategy);
        }

        #endregion
    }
}

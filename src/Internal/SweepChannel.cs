using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using NationalInstruments.InstrumentFramework.Axis;
using NationalInstruments.InstrumentFramework.Debug;
using NationalInstruments.InstrumentFramework.Vps.Resources;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// A channel in sweep function: it steps its source through a sequence of points, either as an
    /// SMU (a voltage or current sweep) or as an LCR meter (a frequency or DC bias sweep), and
    /// collects the measured points. In a two-channel sweep one channel is the outer and one the
    /// inner channel.
    /// </summary>
    internal sealed class SweepChannel : Channel
    {
        private const string AxisIdentifierPrefix = "SweepChannel";

        private readonly SmuSweepMeasurementStrategy _smuSweepMeasurementStrategy;
        private readonly LcrSweepMeasurementStrategy _lcrSweepMeasurementStrategy;
        private string _sourceOfLastUpdate;

        /// <summary>
        /// Initializes a new instance of the <see cref="SweepChannel"/> class. The power line
        /// frequency and overranging are the instrument's shared ones.
        /// </summary>
        /// <param name="parameters">The hardware channel parameters of the source.</param>
        /// <param name="instrumentMemento">The memento that holds the channel.</param>
        public SweepChannel(HardwareChannelConstructorParameters<IDeviceCapabilities> parameters, InstrumentMemento instrumentMemento)
            : base(parameters, ChannelFunction.Sweep, instrumentMemento.PowerLineFrequency, instrumentMemento.EnableOverranging)
        {
            // The first sweep channel of the instrument is the inner channel, the next one the outer.
            var hasInnerChannel = instrumentMemento.Channels.OfType<SweepChannel>().Any(channel => channel.SweepChannelType.CurrentValue == Internal.SweepChannelType.Inner);
            SweepChannelType = CreateSweepChannelTypeAttribute(hasInnerChannel ? Internal.SweepChannelType.Outer : Internal.SweepChannelType.Inner);
            SweepInstrumentMode = CreateSweepInstrumentModeAttribute();
            SweepScale = CreateSweepScaleAttribute();
            NumberOfSweepPoints = AttributeFactory.CreateIntegerAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehaviorBasedOnChannelType,
                new HelpSource("Vps.SweepChannel.NumberOfSweepPoints"),
                UnitsFactory.CreateIntegerUnits(Units.Dimensionless),
                Constants.MinimumNumberOfSweepPoints,
                Constants.MaximumNumberOfSweepPointsForInnerChannel,
                DefaultNumberOfSweepPoints);

            var capabilities = SourceCapabilities;
            VoltageSweepStart = CreateSweepLevelAttribute("Vps.SweepChannel.VoltageSweepStart", capabilities.VoltageLevelRangeDefault, capabilities.VoltageLevelDefault, Constants.DoubleValueFormatterForVoltage.Duplicate());
            VoltageSweepStop = CreateSweepLevelAttribute("Vps.SweepChannel.VoltageSweepStop", capabilities.VoltageLevelRangeDefault, capabilities.VoltageLevelRangeDefault.Maximum, Constants.DoubleValueFormatterForVoltage.Duplicate());
            AmperageSweepStart = CreateSweepLevelAttribute("Vps.SweepChannel.AmperageSweepStart", capabilities.AmperageLevelRangeDefault, capabilities.AmperageLevelDefault, Constants.DoubleValueFormatterForAmperage.Duplicate());
            AmperageSweepStop = CreateSweepLevelAttribute("Vps.SweepChannel.AmperageSweepStop", capabilities.AmperageLevelRangeDefault, capabilities.AmperageLevelRangeDefault.Maximum, Constants.DoubleValueFormatterForAmperage.Duplicate());
            LcrFrequencySweepStart = CreateSweepLevelAttribute("Vps.SweepChannel.LcrFrequencySweepStart", capabilities.LcrFrequencyRange, capabilities.LcrFrequencyRange.Minimum, Constants.DoubleValueFormatterForFrequency.Duplicate());
            LcrFrequencySweepStop = CreateSweepLevelAttribute("Vps.SweepChannel.LcrFrequencySweepStop", capabilities.LcrFrequencyRange, capabilities.LcrFrequencyRange.Maximum, Constants.DoubleValueFormatterForFrequency.Duplicate());
            LcrDcBiasSweepStart = CreateSweepLevelAttribute("Vps.SweepChannel.LcrDcBiasSweepStart", capabilities.LcrVoltageBiasLevelRange, capabilities.LcrVoltageBiasLevelDefault, Constants.DoubleValueFormatterForVoltage.Duplicate());
            LcrDcBiasSweepStop = CreateSweepLevelAttribute("Vps.SweepChannel.LcrDcBiasSweepStop", capabilities.LcrVoltageBiasLevelRange, capabilities.LcrVoltageBiasLevelRange.Maximum, Constants.DoubleValueFormatterForVoltage.Duplicate());

            _smuSweepMeasurementStrategy = new SmuSweepMeasurementStrategy(this);
            _lcrSweepMeasurementStrategy = new LcrSweepMeasurementStrategy(this);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SweepChannel"/> class as a copy of another
        /// channel, held by the given collection. The sweep settings are duplicated; the measured
        /// points belong to the original and start empty in the copy.
        /// </summary>
        /// <param name="clone">The channel to copy.</param>
        /// <param name="channelCollection">The collection (an <see cref="InstrumentMemento"/>) that holds the copy.</param>
        public SweepChannel(SweepChannel clone, IChannelCollection channelCollection)
            : base(clone, channelCollection)
        {
            SweepChannelType = clone.SweepChannelType.Duplicate();
            SweepInstrumentMode = clone.SweepInstrumentMode.Duplicate();
            SweepScale = clone.SweepScale.Duplicate();
            NumberOfSweepPoints = clone.NumberOfSweepPoints.Duplicate();
            VoltageSweepStart = clone.VoltageSweepStart.Duplicate();
            VoltageSweepStop = clone.VoltageSweepStop.Duplicate();
            AmperageSweepStart = clone.AmperageSweepStart.Duplicate();
            AmperageSweepStop = clone.AmperageSweepStop.Duplicate();
            LcrFrequencySweepStart = clone.LcrFrequencySweepStart.Duplicate();
            LcrFrequencySweepStop = clone.LcrFrequencySweepStop.Duplicate();
            LcrDcBiasSweepStart = clone.LcrDcBiasSweepStart.Duplicate();
            LcrDcBiasSweepStop = clone.LcrDcBiasSweepStop.Duplicate();
            CompletedUpdatingCurrentSource = clone.CompletedUpdatingCurrentSource;
            _sourceOfLastUpdate = clone._sourceOfLastUpdate;

            _smuSweepMeasurementStrategy = new SmuSweepMeasurementStrategy(this);
            _lcrSweepMeasurementStrategy = new LcrSweepMeasurementStrategy(this);
        }

        #region Sweep definition

        /// <summary>
        /// Gets the SweepChannelType attribute, which tells whether the channel is the inner or the outer channel of the sweep.
        /// </summary>
        public IEnumAttribute<SweepChannelType> SweepChannelType { get; }

        /// <summary>
        /// Gets the SweepInstrumentMode attribute, which determines whether the channel sweeps as an SMU or as an LCR meter.
        /// </summary>
        public IEnumAttribute<SweepInstrumentMode> SweepInstrumentMode { get; }

        /// <summary>
        /// Gets the SweepScale attribute, which determines whether the sweep points are spaced linearly or logarithmically.
        /// </summary>
        public IEnumAttribute<ScaleKind> SweepScale { get; }

        /// <summary>
        /// Gets the NumberOfSweepPoints attribute, which represents the number of points of the sweep, start and stop included.
        /// </summary>
        public IIntegerAttribute NumberOfSweepPoints { get; }

        /// <summary>
        /// Gets the VoltageSweepStart attribute, which represents the first voltage of a voltage sweep.
        /// </summary>
        public IDoubleAttribute VoltageSweepStart { get; }

        /// <summary>
        /// Gets the VoltageSweepStop attribute, which represents the last voltage of a voltage sweep.
        /// </summary>
        public IDoubleAttribute VoltageSweepStop { get; }

        /// <summary>
        /// Gets the AmperageSweepStart attribute, which represents the first current of a current sweep.
        /// </summary>
        public IDoubleAttribute AmperageSweepStart { get; }

        /// <summary>
        /// Gets the AmperageSweepStop attribute, which represents the last current of a current sweep.
        /// </summary>
        public IDoubleAttribute AmperageSweepStop { get; }

        /// <summary>
        /// Gets the LcrFrequencySweepStart attribute, which represents the first stimulus frequency of an LCR frequency sweep.
        /// </summary>
        public IDoubleAttribute LcrFrequencySweepStart { get; }

        /// <summary>
        /// Gets the LcrFrequencySweepStop attribute, which represents the last stimulus frequency of an LCR frequency sweep.
        /// </summary>
        public IDoubleAttribute LcrFrequencySweepStop { get; }

        /// <summary>
        /// Gets the LcrDcBiasSweepStart attribute, which represents the first DC bias voltage of an LCR DC bias sweep.
        /// </summary>
        public IDoubleAttribute LcrDcBiasSweepStart { get; }

        /// <summary>
        /// Gets the LcrDcBiasSweepStop attribute, which represents the last DC bias voltage of an LCR DC bias sweep.
        /// </summary>
        public IDoubleAttribute LcrDcBiasSweepStop { get; }

        /// <summary>
        /// Gets the identifier of the sweep axis with the given label.
        /// </summary>
        public static string GetAxisIdentifier(string axisLabel)
        {
            return AxisIdentifierPrefix + axisLabel;
        }

        #endregion

        #region Source handling

        /// <summary>
        /// Gets the capabilities of the source the channel is set to now.
        /// </summary>
        public ISourceCapabilities CapabilitiesForCurrentSource => (ISourceCapabilities)DeviceCapabilities.CapabilitiesForSource(SourceIdInfo);

        /// <summary>
        /// Gets or sets a value indicating whether the last update completed for the current
        /// source. The sweep mode strategies set it once the channel is configured.
        /// </summary>
        public bool CompletedUpdatingCurrentSource { get; set; }

        /// <summary>
        /// Brings the ranges and limits of the channel in line with its current source, when the
        /// source changed or the last update for it did not complete. In a two-channel sweep the
        /// outer channel is limited to fewer points.
        /// </summary>
        /// <param name="isTwoChannelSweep">Whether the channel takes part in a two-channel sweep.</param>
        public void UpdateSourceIdentificationInformation(bool isTwoChannelSweep)
        {
            var maximumNumberOfSweepPoints = isTwoChannelSweep && SweepChannelType.CurrentValue == Internal.SweepChannelType.Outer
                ? Constants.MaximumNumberOfSweepPointsForOuterChannel
                : Constants.MaximumNumberOfSweepPointsForInnerChannel;
            // The range update coerces the present number of points into the new range.
            NumberOfSweepPoints.UpdateRange(Constants.MinimumNumberOfSweepPoints, maximumNumberOfSweepPoints);

            var sourceName = Source.CurrentValue;
            if (CompletedUpdatingCurrentSource && sourceName == _sourceOfLastUpdate)
            {
                CompletedUpdatingCurrentSource = false;
                return;
            }

            CompletedUpdatingCurrentSource = false;
            _sourceOfLastUpdate = sourceName;

            var capabilities = CapabilitiesForCurrentSource;
            UpdateFilteredRangeAttribute(VoltageLevelRange, GetSupportedRanges(capabilities.VoltageLevelRanges, false), RangesToFilterOut);
            UpdateFilteredRangeAttribute(VoltageLimitRange, GetSupportedRanges(capabilities.VoltageLimitRanges, false), RangesToFilterOut);
            UpdateFilteredRangeAttribute(AmperageLevelRange, GetSupportedRanges(capabilities.AmperageLevelRanges, false), RangesToFilterOut);
            UpdateFilteredRangeAttribute(AmperageLimitRange, GetSupportedRanges(capabilities.AmperageLimitRanges, false), RangesToFilterOut);
            LcrConfiguration.UpdateAttributeRangesBasedOnSource(capabilities);
            TransientResponseConfiguration.UpdateSupportedTransientResponseModes(DeviceCapabilities, SourceIdInfo);
            UpdateSetpointsBasedOnRange();
        }

        /// <summary>
        /// Applies the channel's settings to the driver: the settings common to all channels, then
        /// the sweep sequence as an SMU or as an LCR meter, as the operating mode says.
        /// </summary>
        public void Configure(IDriverOperations driverOperations, IUpdateInformation updateInformation, SessionType preferredSessionType)
        {
            ConfigureChannel(driverOperations, null, updateInformation, preferredSessionType);

            var sourceName = Source.CurrentValue;
            var operatingMode = OperatingMode.CurrentValue;
            var sweepSequence = CalculateSweepSequence();

            if (DeviceCapabilities.SupportsSequenceModeForSource(SourceIdInfo))
            {
                driverOperations.ClearActiveAdvancedSequence(sourceName);
            }

            if (operatingMode.IsLcrSweepMode())
            {
                ConfigureLcrSweep(driverOperations, sourceName, operatingMode, sweepSequence);
            }
            else
            {
                ConfigureSmuSweep(driverOperations, sourceName, operatingMode, sweepSequence);
            }

            driverOperations.ConfigureMeasureSettingsForSequenceMode(sourceName);
            // The output is on for a run only: the update that starts one enables it, any other
            // update turns it off.
            driverOperations.ConfigureOutputEnable(sourceName, updateInformation.IsVisitingStartedState);
        }

        #endregion

        #region Measurements

        /// <summary>
        /// Gets the LCR measurements of the channel.
        /// </summary>
        public IEnumerable<SweepMeasurementConfiguration> LcrMeasurements => _lcrSweepMeasurementStrategy.Measurements;

        /// <summary>
        /// Gets the measured SMU sweep points: the sourced quantity as X, the measured one as Y.
        /// </summary>
        public IPointCollectionAttribute SmuSweepPointCollection => _smuSweepMeasurementStrategy.SmuSweepPointCollection;

        /// <summary>
        /// Gets the compliance flag of every measured SMU sweep point.
        /// </summary>
        public SweepComplianceConfiguration SmuComplianceConfiguration => _smuSweepMeasurementStrategy.InCompliance;

        /// <summary>
        /// Gets the configuration of the given LCR measurement.
        /// </summary>
        public SweepMeasurementConfiguration GetMeasurementConfiguration(MeasurementType measurementType)
        {
            return _lcrSweepMeasurementStrategy.GetMeasurementConfiguration(measurementType);
        }

        /// <summary>
        /// Takes the LCR measurements enabled now as the ones the starting sweep acquires.
        /// </summary>
        public void SnapshotEnabledLcrMeasurementsOnStart()
        {
            _lcrSweepMeasurementStrategy.UpdateEnabledMeasurementsSnapshot();
        }

        /// <summary>
        /// Adds the given LCR measurements to the sweep plots.
        /// </summary>
        public void UpdateChannelMeasurementValues(LcrMeasurement[] measurements)
        {
            _lcrSweepMeasurementStrategy.UpdateMeasurementValues(measurements);
        }

        /// <summary>
        /// Shows the given LCR measurement in the readbacks.
        /// </summary>
        public void UpdateChannelReadbackValues(LcrMeasurement measurement)
        {
            _lcrSweepMeasurementStrategy.UpdateReadbackValues(measurement);
        }

        /// <summary>
        /// Clears the measured points of the SMU and the LCR sweep.
        /// </summary>
        public void ClearGraphData()
        {
            _smuSweepMeasurementStrategy.ClearMeasurements();
            _lcrSweepMeasurementStrategy.ClearMeasurements();
        }

        #endregion

        #region Channel overrides

        /// <inheritdoc/>
        protected override UpdateBehavior UpdateBehaviorBasedOnChannelType => UpdateBehavior.CoerceOnSessionUpdate;

        /// <summary>
        /// Gets the update behavior of the limits; nothing of a sweep changes while it runs.
        /// </summary>
        protected override UpdateBehavior UpdateBehaviorForOnTheFlyAttributes => UpdateBehavior.CoerceOnSessionUpdate;

        /// <inheritdoc/>
        protected override double DefaultValueOfSourceDelayBasedOnChannelType => Constants.DefaultSourceDelayForSweepMode;

        /// <summary>
        /// Gets nothing: sweep channels are not part of the sequencer session export.
        /// </summary>
        public override IEnumerable<IAttributeDisplayInformation> CollectAttributesForTestStandExport()
        {
            return Enumerable.Empty<IAttributeDisplayInformation>();
        }

        /// <inheritdoc/>
        public override IEnumerable<IAttribute> GetChannelAttributesCausingLayoutChange()
        {
            var attributes = base.GetChannelAttributesCausingLayoutChange().ToList();
            attributes.Add(SweepInstrumentMode);
            attributes.Add(SweepChannelType);
            return attributes;
        }

        /// <summary>
        /// Fits the limits and the sweep start and stop levels into the selected ranges.
        /// </summary>
        internal override void UpdateSetpointsBasedOnRange()
        {
            var capabilities = CapabilitiesForCurrentSource;
            UpdateSetpointsForRange(capabilities.AmperageLimitRanges, AmperageLimitRange, AmperageLimitAutorange, (DoubleCoercibleAttribute)AmperageLimit);
            UpdateSetpointsForRange(capabilities.VoltageLimitRanges, VoltageLimitRange, VoltageLimitAutorange, (DoubleCoercibleAttribute)VoltageLimit);
            UpdateSetpointsForRange(capabilities.VoltageLevelRanges, VoltageLevelRange, VoltageLevelAutorange, (DoubleCoercibleAttribute)VoltageSweepStart, (DoubleCoercibleAttribute)VoltageSweepStop);
            UpdateSetpointsForRange(capabilities.AmperageLevelRanges, AmperageLevelRange, AmperageLevelAutorange, (DoubleCoercibleAttribute)AmperageSweepStart, (DoubleCoercibleAttribute)AmperageSweepStop);
        }

        /// <summary>
        /// Formats the voltage and current readbacks for the ranges of the SMU sweep.
        /// </summary>
        internal override void UpdateMeasurementAttributesFormatting()
        {
            if (OperatingMode.CurrentValue.IsLcrSweepMode())
            {
                return;
            }

            // The sourced quantity is formatted for its level range, the measured one for its
            // limit range.
            var isCurrentSweep = OperatingMode.CurrentValue == Vps.OperatingMode.ConstantCurrent;
            var voltageRange = isCurrentSweep ? VoltageLimitRange.CurrentValue : VoltageLevelRange.CurrentValue;
            var amperageRange = isCurrentSweep ? AmperageLevelRange.CurrentValue : AmperageLimitRange.CurrentValue;
            CustomValueFormatterUtility.UpdateFormatForDoubleAttribute(voltageRange, MeasurementReadbacks.GetReadback(MeasurementType.SmuVoltage));
            CustomValueFormatterUtility.UpdateFormatForDoubleAttribute(amperageRange, MeasurementReadbacks.GetReadback(MeasurementType.SmuCurrent));
        }

        /// <summary>
        /// Gets no containers: a running sweep takes no attribute changes.
        /// </summary>
        internal override IDictionary<IAttribute, IOnTheFlyDriverAttributeContainer> OnTheFlyAttributeContainersToRegister()
        {
            return OnTheFlyDriverAttributeContainer.NoneToRegister;
        }

        /// <summary>
        /// Gets no attributes, as none are registered.
        /// </summary>
        internal override IEnumerable<IAttribute> OnTheFlyAttributeContainersToUnregister()
        {
            return OnTheFlyDriverAttributeContainer.NoneToUnregister;
        }

        /// <summary>
        /// Offers only the operating modes of the sweep instrument mode and moves the operating
        /// mode into them. An LCR meter sweep saved for a source without LCR support is coerced to
        /// an SMU sweep.
        /// </summary>
        /// <returns>True if an attribute was coerced to fit the device.</returns>
        internal override bool UpdateAndTryCoerceAttributesIfNeeded(InstrumentDebugState instrumentDebugState, SmuMode smuMode)
        {
            var coerced = false;
            if (SweepInstrumentMode.CurrentValue == Internal.SweepInstrumentMode.LcrMeter && !SupportsLcrOperatingMode)
            {
                SweepInstrumentMode.CurrentValue = Internal.SweepInstrumentMode.Smu;
                coerced = true;
            }

            var isLcrMeter = SweepInstrumentMode.CurrentValue == Internal.SweepInstrumentMode.LcrMeter;
            foreach (var operatingModeInformation in OperatingMode.SupportedEnumValueInformationPairs)
            {
                operatingModeInformation.Value.Enabled = operatingModeInformation.Key.IsLcrSweepMode() == isLcrMeter;
            }

            if (OperatingMode.CurrentValue.IsLcrSweepMode() != isLcrMeter)
            {
                OperatingMode.CurrentValue = isLcrMeter ? Vps.OperatingMode.LcrFrequencySweep : Vps.OperatingMode.ConstantVoltage;
            }

            return coerced;
        }

        /// <inheritdoc/>
        protected internal override IEnumerable<IAttribute> CollectAttributesCausingMeasurementResetForSmuMode()
        {
            return SweepDefinitionAttributes;
        }

        /// <summary>
        /// The attributes that define the sweep, apart from the channel's role in it.
        /// </summary>
        private IEnumerable<IAttribute> SweepDefinitionAttributes => new List<IAttribute>
        {
            SweepInstrumentMode,
            SweepScale,
            NumberOfSweepPoints,
            VoltageSweepStart,
            VoltageSweepStop,
            AmperageSweepStart,
            AmperageSweepStop,
            LcrFrequencySweepStart,
            LcrFrequencySweepStop,
            LcrDcBiasSweepStart,
            LcrDcBiasSweepStop
        };

        /// <inheritdoc/>
        protected override void CreateSourceAttributeBasedOnChannelType(string source)
        {
            // The source of a sweep channel can be changed by the user.
            Source = AttributeFactory.CreateEnumAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehaviorBasedOnChannelType,
                new HelpSource("Vps.SweepChannel.Source"),
                new Dictionary<string, string> { { source, source } },
                source);
        }

        /// <summary>
        /// Reads back the level range and the limit of an SMU sweep. LCR sweeps cannot be queried.
        /// </summary>
        protected override void QueryConfigurationBasedOnChannelType(IDriverOperations driverOperations, BatchedAttributeSetter attributeSetter)
        {
            var sourceName = Source.CurrentValue;
            var operatingMode = driverOperations.QueryOperatingMode(sourceName);
            if (operatingMode == Vps.OperatingMode.ConstantVoltage)
            {
                driverOperations.QueryAmperageLimit(sourceName, out var amperageLimit);
                driverOperations.QueryVoltageLevelAutorange(sourceName, out var isVoltageLevelAutorange);
                driverOperations.QueryVoltageLevelRange(sourceName, out var voltageLevelRange);
                attributeSetter.AddAction(
                    () =>
                    {
                        AmperageLimit.CurrentValue = amperageLimit;
                        AmperageLimit.UpdateIntervalBasedOnCurrentValue();
                        VoltageLevelAutorange.CurrentValue = isVoltageLevelAutorange;
                        VoltageLevelRange.CurrentValue = voltageLevelRange;
                    },
                    true);
            }
            else if (operatingMode == Vps.OperatingMode.ConstantCurrent)
            {
                var supportsVoltageLimits = CapabilitiesForCurrentSource.SupportsVoltageLimits;
                var voltageLimit = VoltageLimit.CurrentValue;
                if (supportsVoltageLimits)
                {
                    driverOperations.QueryVoltageLimit(sourceName, out voltageLimit);
                }

                driverOperations.QueryAmperageLevelAutorange(sourceName, out var isAmperageLevelAutorange);
                driverOperations.QueryAmperageLevelRange(sourceName, out var amperageLevelRange);
                attributeSetter.AddAction(
                    () =>
                    {
                        VoltageLimit.CurrentValue = voltageLimit;
                        VoltageLimit.UpdateIntervalBasedOnCurrentValue();
                        AmperageLevelAutorange.CurrentValue = isAmperageLevelAutorange;
                        AmperageLevelRange.CurrentValue = amperageLevelRange;
                    },
                    true);
            }
        }

        /// <summary>
        /// Offers the voltage and current sweeps, and the LCR frequency and DC bias sweeps on sources
        /// that support LCR.
        /// </summary>
        protected override IEnumAttribute<OperatingMode> CreateOperatingModeAttribute()
        {
            var operatingModeNames = new Dictionary<OperatingMode, string>
            {
                { Vps.OperatingMode.ConstantVoltage, Strings.VoltageMode },
                { Vps.OperatingMode.ConstantCurrent, Strings.CurrentMode }
            };

            if (SupportsLcrOperatingMode)
            {
                operatingModeNames.Add(Vps.OperatingMode.LcrFrequencySweep, Strings.Frequency);
                operatingModeNames.Add(Vps.OperatingMode.LcrDcBiasSweep, Strings.DcBias);
            }

            return AttributeFactory.CreateEnumAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehaviorBasedOnChannelType,
                new HelpSource("Vps.SweepChannel.OperatingMode"),
                operatingModeNames,
                Vps.OperatingMode.ConstantVoltage);
        }

        /// <inheritdoc/>
        protected override IEnumerable<IAttribute> CollectSynchronizedHardwareChannelAttributes()
        {
            var attributes = base.CollectSynchronizedHardwareChannelAttributes().ToList();
            attributes.Add(SweepChannelType);
            attributes.AddRange(SweepDefinitionAttributes);
            attributes.AddRange(_smuSweepMeasurementStrategy.CollectSynchronizedAttributes());
            attributes.AddRange(_lcrSweepMeasurementStrategy.CollectSynchronizedAttributes());
            return attributes;
        }

        /// <inheritdoc/>
        protected override void ExchangeHardwareChannelConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export)
        {
            base.ExchangeHardwareChannelConfiguration(lexicon, container, export);

            var currentLexicon = (ConfigurationLexicon)lexicon;
            lexicon.ExchangeConfiguration(container, currentLexicon.SweepChannelType, SweepChannelType, export);
            lexicon.ExchangeConfiguration(container, currentLexicon.SweepInstrumentMode, SweepInstrumentMode, export);
            lexicon.ExchangeConfiguration(container, currentLexicon.SweepScale, SweepScale, export);
            lexicon.ExchangeConfiguration(container, currentLexicon.NumberOfSweepPoints, NumberOfSweepPoints, export);
            lexicon.ExchangeConfiguration(container, currentLexicon.VoltageSweepStart, VoltageSweepStart, export);
            lexicon.ExchangeConfiguration(container, currentLexicon.VoltageSweepStop, VoltageSweepStop, export);
            lexicon.ExchangeConfiguration(container, currentLexicon.AmperageSweepStart, AmperageSweepStart, export);
            lexicon.ExchangeConfiguration(container, currentLexicon.AmperageSweepStop, AmperageSweepStop, export);
            lexicon.ExchangeConfiguration(container, currentLexicon.LcrFrequencySweepStart, LcrFrequencySweepStart, export);
            lexicon.ExchangeConfiguration(container, currentLexicon.LcrFrequencySweepStop, LcrFrequencySweepStop, export);
            lexicon.ExchangeConfiguration(container, currentLexicon.LcrDcBiasSweepStart, LcrDcBiasSweepStart, export);
            lexicon.ExchangeConfiguration(container, currentLexicon.LcrDcBiasSweepStop, LcrDcBiasSweepStop, export);
            lexicon.ExchangeConfiguration(container, currentLexicon.VoltageLimit, VoltageLimit, export);
            lexicon.ExchangeConfiguration(container, currentLexicon.AmperageLimit, AmperageLimit, export);
            lexicon.ExchangeConfiguration(container, currentLexicon.LcrSweepMeasurementReadbackConfiguration, _lcrSweepMeasurementStrategy, export);

            if (!export)
            {
                // A loaded configuration is applied to the source in full on the next update.
                CompletedUpdatingCurrentSource = false;
            }
        }

        #endregion

        private const int DefaultNumberOfSweepPoints = 11;

        /// <summary>
        /// Gets the sweep points from the start and stop of the current operating mode, spaced as
        /// the sweep scale says. A logarithmic sweep needs a start and stop of the same sign.
        /// </summary>
        private double[] CalculateSweepSequence()
        {
            double start;
            double stop;
            switch (OperatingMode.CurrentValue)
            {
                case Vps.OperatingMode.ConstantCurrent:
                    start = AmperageSweepStart.CurrentValue;
                    stop = AmperageSweepStop.CurrentValue;
                    break;
                case Vps.OperatingMode.LcrFrequencySweep:
                    start = LcrFrequencySweepStart.CurrentValue;
                    stop = LcrFrequencySweepStop.CurrentValue;
                    break;
                case Vps.OperatingMode.LcrDcBiasSweep:
                    start = LcrDcBiasSweepStart.CurrentValue;
                    stop = LcrDcBiasSweepStop.CurrentValue;
                    break;
                default:
                    start = VoltageSweepStart.CurrentValue;
                    stop = VoltageSweepStop.CurrentValue;
                    break;
            }

            var numberOfSweepPoints = NumberOfSweepPoints.CurrentValue;
            var isLogarithmic = SweepScale.CurrentValue == ScaleKind.Logarithmic;
            var sweepSequence = new double[numberOfSweepPoints];
            for (var index = 0; index < numberOfSweepPoints; index++)
            {
                // For example, 1 to 100 in 3 points is 1, 50.5, 100 linearly and 1, 10, 100
                // logarithmically.
                var fraction = (double)index / (numberOfSweepPoints - 1);
                sweepSequence[index] = isLogarithmic
                    ? start * Math.Pow(stop / start, fraction)
                    : start + ((stop - start) * fraction);
            }

            return sweepSequence;
        }

        private void ConfigureSmuSweep(IDriverOperations driverOperations, string sourceName, OperatingMode operatingMode, double[] sweepSequence)
        {
            driverOperations.ConfigureSourceMode(sourceName, SourceMode.Sequence);
            driverOperations.ConfigureOperatingMode(sourceName, operatingMode);

            // Ranges go before the values, so the driver does not clip the values to an old range.
            if (operatingMode == Vps.OperatingMode.ConstantCurrent)
            {
                driverOperations.ConfigureVoltageLimitAutorange(sourceName, VoltageLimitAutorange.CurrentValue);
                if (!VoltageLimitAutorange.CurrentValue)
                {
                    driverOperations.ConfigureVoltageLimitRange(sourceName, VoltageLimitRange.CurrentValue);
                }

                if (CapabilitiesForCurrentSource.SupportsVoltageLimits)
                {
                    driverOperations.ConfigureVoltageLimit(sourceName, VoltageLimit.CurrentValue);
                }

                driverOperations.ConfigureAmperageLevelAutorange(sourceName, AmperageLevelAutorange.CurrentValue);
                if (!AmperageLevelAutorange.CurrentValue)
                {
                    driverOperations.ConfigureAmperageLevelRange(sourceName, AmperageLevelRange.CurrentValue);
                }
            }
            else
            {
                driverOperations.ConfigureAmperageLimitAutorange(sourceName, AmperageLimitAutorange.CurrentValue);
                if (!AmperageLimitAutorange.CurrentValue)
                {
                    driverOperations.ConfigureAmperageLimitRange(sourceName, AmperageLimitRange.CurrentValue);
                }

                driverOperations.ConfigureAmperageLimit(sourceName, AmperageLimit.CurrentValue);

                driverOperations.ConfigureVoltageLevelAutorange(sourceName, VoltageLevelAutorange.CurrentValue);
                if (!VoltageLevelAutorange.CurrentValue)
                {
                    driverOperations.ConfigureVoltageLevelRange(sourceName, VoltageLevelRange.CurrentValue);
                }
            }

            if (SupportsSmuMeasurementAutorange)
            {
                driverOperations.ConfigureSmuMeasurementAutorange(sourceName, SmuMeasurementAutorange.CurrentValue);
            }

            driverOperations.ConfigureSequence(sourceName, sweepSequence);
        }

        private void ConfigureLcrSweep(IDriverOperations driverOperations, string sourceName, OperatingMode operatingMode, double[] sweepSequence)
        {
            var lcrConfiguration = LcrConfiguration;
            driverOperations.ConfigureSourceMode(sourceName, SourceMode.Sequence);
            driverOperations.ConfigureOperatingMode(sourceName, Vps.OperatingMode.LCR);
            UpdateLcrCompensationConfiguration(driverOperations, sourceName);

            // A DC bias sweep steps a voltage bias under a voltage stimulus; a frequency sweep uses
            // the stimulus and bias chosen by the user.
            var isDcBiasSweep = operatingMode == Vps.OperatingMode.LcrDcBiasSweep;
            var stimulusFunction = isDcBiasSweep ? LcrStimulusFunction.Voltage : lcrConfiguration.LcrStimulusFunction.CurrentValue;
            driverOperations.ConfigureLcrStimulusFunction(sourceName, stimulusFunction);
            if (stimulusFunction == LcrStimulusFunction.Voltage)
            {
                driverOperations.ConfigureLcrVoltageLevel(sourceName, lcrConfiguration.LcrVoltageLevel.CurrentValue);
            }
            else
            {
                driverOperations.ConfigureLcrAmperageLevel(sourceName, lcrConfiguration.LcrAmperageLevel.CurrentValue);
            }

            var dcBiasSource = isDcBiasSweep ? LcrDcBiasSource.Voltage : lcrConfiguration.LcrDcBiasSource.CurrentValue;
            driverOperations.ConfigureLcrDcBiasSource(sourceName, dcBiasSource);
            if (isDcBiasSweep)
            {
                driverOperations.ConfigureLcrStimulusFrequency(sourceName, lcrConfiguration.LcrStimulusFrequency.CurrentValue);
            }
            else if (dcBiasSource == LcrDcBiasSource.Voltage)
            {
                driverOperations.ConfigureLcrVoltageBiasLevel(sourceName, lcrConfiguration.LcrVoltageBiasLevel.CurrentValue);
            }
            else if (dcBiasSource == LcrDcBiasSource.Current)
            {
                driverOperations.ConfigureLcrAmperageBiasLevel(sourceName, lcrConfiguration.LcrAmperageBiasLevel.CurrentValue);
            }

            // The range source and load values go first: the impedance ranges below come from them.
            lcrConfiguration.ConfigureLcrImpedanceRangeAndLoadConfiguration(driverOperations, sourceName);

            // The cache holds the X values of the sweep plots and, for a frequency sweep against a
            // load configuration, the impedance range at every frequency.
            lcrConfiguration.LcrSweepSequenceCache.UpdateSweepSequenceData(sweepSequence);
            var impedanceRanges = operatingMode == Vps.OperatingMode.LcrFrequencySweep && lcrConfiguration.LcrImpedanceRangeSource.CurrentValue == LcrImpedanceRangeSource.LoadConfiguration
                ? lcrConfiguration.CalculateImpedanceRangesForFrequencySweep(driverOperations, sourceName)
                : Array.Empty<double>();
            lcrConfiguration.LcrSweepSequenceCache.UpdateSweepSequenceImpedanceRanges(impedanceRanges);

            driverOperations.ConfigureLcrAutomaticLevelControl(sourceName, lcrConfiguration.LcrAutomaticLevelControl.CurrentValue);
            driverOperations.ConfigureLcrDcBiasAutomaticLevelControl(sourceName, lcrConfiguration.LcrDcBiasAutomaticLevelControl.CurrentValue);
            driverOperations.ConfigureLcrMeasurementTime(sourceName, lcrConfiguration.LcrMeasurementTime.CurrentValue);
            driverOperations.ConfigureLcrCustomMeasurementTime(sourceName, lcrConfiguration.LcrCustomMeasurementTime.CurrentValue);

            driverOperations.ConfigureAdvancedLcrSequence(sourceName, operatingMode, sweepSequence);
        }

        private void UpdateSetpointsForRange(IEnumerable<IRange> possibleRanges, IEnumAttribute<double> rangeAttribute, IBooleanAttribute autorangeAttribute, params DoubleCoercibleAttribute[] setpoints)
        {
            var ranges = GetSupportedRanges(possibleRanges, false).ToList();
            var selectedRange = autorangeAttribute.CurrentValue
                ? CreateAutorange(ranges)
                : GetSelectedRangeForAttribute(ranges, rangeAttribute);

            foreach (var setpoint in setpoints)
            {
                UpdateSetpointBasedOnRange(setpoint, selectedRange, autorangeAttribute.CurrentValue, ranges);
            }
        }

        private IDoubleAttribute CreateSweepLevelAttribute(string helpIdentifier, IRange range, double defaultValue, DoubleValueFormatter valueFormatter)
        {
            return AttributeFactory.CreateDoubleCoercibleAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehaviorBasedOnChannelType,
                new HelpSource(helpIdentifier),
                range.Minimum,
                range.Maximum,
                defaultValue,
                valueFormatter);
        }

        private IEnumAttribute<SweepChannelType> CreateSweepChannelTypeAttribute(SweepChannelType sweepChannelType)
        {
            var sweepChannelTypeNames = new Dictionary<SweepChannelType, string>
            {
                { Internal.SweepChannelType.None, Strings.SweepChannel },
                { Internal.SweepChannelType.Outer, Strings.SweepOuterChannel },
                { Internal.SweepChannelType.Inner, Strings.SweepInnerChannel }
            };

            return AttributeFactory.CreateEnumAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehaviorBasedOnChannelType,
                new HelpSource("Vps.SweepChannel.SweepChannelType"),
                sweepChannelTypeNames,
                sweepChannelType);
        }

        private IEnumAttribute<SweepInstrumentMode> CreateSweepInstrumentModeAttribute()
        {
            var sweepInstrumentModeNames = new Dictionary<SweepInstrumentMode, string>
            {
                { Internal.SweepInstrumentMode.Smu, Strings.SmuPersonality },
                { Internal.SweepInstrumentMode.LcrMeter, Strings.LcrMode }
            };

            return AttributeFactory.CreateEnumAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehaviorBasedOnChannelType,
                new HelpSource("Vps.SweepChannel.SweepInstrumentMode"),
                sweepInstrumentModeNames,
                Internal.SweepInstrumentMode.Smu);
        }

        private IEnumAttribute<ScaleKind> CreateSweepScaleAttribute()
        {
            var sweepScaleNames = new Dictionary<ScaleKind, string>
            {
                { ScaleKind.Linear, Strings.Linear },
                { ScaleKind.Logarithmic, Strings.Logarithmic }
            };

            return AttributeFactory.CreateEnumAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehaviorBasedOnChannelType,
                new HelpSource("Vps.SweepChannel.SweepScale"),
                sweepScaleNames,
                ScaleKind.Linear);
        }
    }
}

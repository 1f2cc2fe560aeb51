using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;
using NationalInstruments.InstrumentFramework.Converters;
using NationalInstruments.InstrumentFramework.Debug;
using NationalInstruments.InstrumentFramework.Vps.Resources;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// A channel in source-and-sample function: it sources a DC, pulsed or list setpoint (or runs
    /// LCR measurements) on one source and samples its readbacks. The work of each operating mode
    /// is done by the operating-mode strategy for the channel's current mode; readbacks, charts and
    /// statistics are kept by the SMU or LCR measurement strategy.
    /// </summary>
    internal sealed class SourceAndSampleChannel : Channel, IWaveformPreviewDataProvider, NationalInstruments.InstrumentFramework.Semiconductor.IDuplicatingChannel
    {
        private readonly SmuMeasurementStrategy _smuMeasurementStrategy;
        private readonly LcrMeasurementStrategy _lcrMeasurementStrategy;
        private readonly IReadOnlyDictionary<OperatingMode, IOperatingModeStrategy> _strategyForOperatingModeDictionary;

        /// <summary>
        /// Initializes a new instance of the <see cref="SourceAndSampleChannel"/> class. The power
        /// line frequency, overranging, SMU mode and view options are the instrument's shared ones.
        /// </summary>
        /// <param name="parameters">The hardware channel parameters of the source.</param>
        /// <param name="instrumentMemento">The memento that holds the channel.</param>
        public SourceAndSampleChannel(HardwareChannelConstructorParameters<IDeviceCapabilities> parameters, InstrumentMemento instrumentMemento)
            : base(parameters, ChannelFunction.SourceAndSample, instrumentMemento.PowerLineFrequency, instrumentMemento.EnableOverranging)
        {
            SmuMode = instrumentMemento.SmuMode;
            ChannelsViewOptions = instrumentMemento.ChannelsViewOptions;

            // Setpoints and limits are the attributes that can change while the channel runs.
            VoltageLevel = (VoltageLevelAttribute)DriverAttributeFactory.CreateVoltageLevelAttribute(SourceCapabilities, UpdateBehaviorForOnTheFlyAttributes);
            AmperageLevel = (AmperageLevelAttribute)DriverAttributeFactory.CreateAmperageLevelAttribute(SourceCapabilities, UpdateBehaviorForOnTheFlyAttributes);
            VoltageLimitHigh = (VoltageLimitHighAttribute)DriverAttributeFactory.CreateVoltageLimitHighAttribute(SourceCapabilities, UpdateBehaviorForOnTheFlyAttributes);
            VoltageLimitLow = (VoltageLimitLowAttribute)DriverAttributeFactory.CreateVoltageLimitLowAttribute(SourceCapabilities, UpdateBehaviorForOnTheFlyAttributes);
            AmperageLimitHigh = (AmperageLimitHighAttribute)DriverAttributeFactory.CreateAmperageLimitHighAttribute(SourceCapabilities, UpdateBehaviorForOnTheFlyAttributes);
            AmperageLimitLow = (AmperageLimitLowAttribute)DriverAttributeFactory.CreateAmperageLimitLowAttribute(SourceCapabilities, UpdateBehaviorForOnTheFlyAttributes);
            OutputEnabled = DriverAttributeFactory.CreateOutputEnabledAttribute(UpdateBehaviorForOnTheFlyAttributes, false);

            // Without symmetry support the low and high limits are hidden, as the pulse strategies
            // do with their own low and high limits.
            if (!SupportsComplianceLimitSymmetry)
            {
                VoltageLimitHigh.MarkNotAvailable();
                VoltageLimitLow.MarkNotAvailable();
                AmperageLimitHigh.MarkNotAvailable();
                AmperageLimitLow.MarkNotAvailable();
            }

            CurrentLevelRisingSlewRate = DriverAttributeFactory.CreateCurrentLevelRisingSlewRateAttribute();
            CurrentLevelFallingSlewRate = DriverAttributeFactory.CreateCurrentLevelFallingSlewRateAttribute();

            // The on threshold is bounded again by the active strategy; the largest voltage the
            // source can output is the widest bound either threshold can have.
            ConductionVoltageMode = DriverAttributeFactory.CreateConductionVoltageModeAttribute();
            ConductionVoltageOnThreshold = DriverAttributeFactory.CreateConductionVoltageOnThresholdAttribute(SourceCapabilities.VoltageLevelRangeDefault.Maximum);
            ConductionVoltageOffThreshold = DriverAttributeFactory.CreateConductionVoltageOffThresholdAttribute(SourceCapabilities.VoltageLevelRangeDefault.Maximum);

            ComplianceLimitSymmetry = CreateComplianceLimitSymmetryAttribute();
            AsymmetricLimitsAttribute = AttributeFactory.CreateStringAttribute(
                AttributeAccessBehavior.AlwaysReadOnly,
                UpdateBehavior.NotifyUpdated,
                new HelpSource("Vps.SourceAndSampleChannel.AsymmetricLimits"),
                string.Empty);

            // The ranges the device used become available with the first range it reports.
            ActualVoltageRangeForLastFetch = AttributeFactory.CreateDoubleAttribute(
                AttributeAccessBehavior.AlwaysReadOnly,
                UpdateBehavior.SingleUpdatePerAcquisition,
                new HelpSource("Vps.SourceAndSampleChannel.ActualVoltageRangeForLastFetch"),
                double.MinValue,
                double.MaxValue,
                double.NaN,
                Constants.DoubleValueFormatterForVoltage.Duplicate());
            ActualVoltageRangeForLastFetch.MarkNotAvailable();

            ActualAmperageRangeForLastFetch = AttributeFactory.CreateDoubleAttribute(
                AttributeAccessBehavior.AlwaysReadOnly,
                UpdateBehavior.SingleUpdatePerAcquisition,
                new HelpSource("Vps.SourceAndSampleChannel.ActualAmperageRangeForLastFetch"),
                double.MinValue,
                double.MaxValue,
                double.NaN,
                Constants.DoubleValueFormatterForAmperage.Duplicate());
            ActualAmperageRangeForLastFetch.MarkNotAvailable();

            SupportedInActiveSmuMode = AttributeFactory.CreateBooleanAttribute(
                AttributeAccessBehavior.AlwaysReadOnly,
                UpdateBehavior.NotifyUpdated,
                new HelpSource("Vps.SourceAndSampleChannel.SupportedInActiveSmuMode"),
                true);

            TriggerConfiguration = new TriggerConfiguration(this);
            EventsConfiguration = new EventsConfiguration(this, UpdateBehaviorBasedOnChannelType);
            WaveformAcquisitionConfiguration = new WaveformAcquisitionConfiguration(this);

            _smuMeasurementStrategy = new SmuMeasurementStrategy(this);
            _lcrMeasurementStrategy = new LcrMeasurementStrategy(this);

            // The strategies read the attributes above in their constructors, so they come last.
            _strategyForOperatingModeDictionary = CreateStrategyForOperatingModeDictionary();
            UpdateAsymmetricLimitsAttributeForOperatingMode();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SourceAndSampleChannel"/> class as a copy
        /// of another channel, held by the given collection. The attributes are duplicated; the
        /// operating-mode and measurement strategies are built anew for the copy, since they belong
        /// to the channel that holds them.
        /// </summary>
        /// <param name="clone">The channel to copy.</param>
        /// <param name="channelCollection">The collection (an <see cref="InstrumentMemento"/>) that holds the copy.</param>
        public SourceAndSampleChannel(SourceAndSampleChannel clone, IChannelCollection channelCollection)
            : base(clone, channelCollection)
        {
            var parent = (InstrumentMemento)channelCollection;
            SmuMode = parent.SmuMode;
            ChannelsViewOptions = parent.ChannelsViewOptions;

            VoltageLevel = (VoltageLevelAttribute)clone.VoltageLevel.Duplicate();
            AmperageLevel = (AmperageLevelAttribute)clone.AmperageLevel.Duplicate();
            VoltageLimitHigh = (VoltageLimitHighAttribute)clone.VoltageLimitHigh.Duplicate();
            VoltageLimitLow = (VoltageLimitLowAttribute)clone.VoltageLimitLow.Duplicate();
            AmperageLimitHigh = (AmperageLimitHighAttribute)clone.AmperageLimitHigh.Duplicate();
            AmperageLimitLow = (AmperageLimitLowAttribute)clone.AmperageLimitLow.Duplicate();
            OutputEnabled = clone.OutputEnabled.Duplicate();
            CurrentLevelRisingSlewRate = clone.CurrentLevelRisingSlewRate.Duplicate();
            CurrentLevelFallingSlewRate = clone.CurrentLevelFallingSlewRate.Duplicate();
            ConductionVoltageMode = clone.ConductionVoltageMode.Duplicate();
            ConductionVoltageOnThreshold = clone.ConductionVoltageOnThreshold.Duplicate();
            ConductionVoltageOffThreshold = clone.ConductionVoltageOffThreshold.Duplicate();
            ComplianceLimitSymmetry = clone.ComplianceLimitSymmetry.Duplicate();
            AsymmetricLimitsAttribute = clone.AsymmetricLimitsAttribute.Duplicate();
            ActualVoltageRangeForLastFetch = clone.ActualVoltageRangeForLastFetch.Duplicate();
            ActualAmperageRangeForLastFetch = clone.ActualAmperageRangeForLastFetch.Duplicate();
            SupportedInActiveSmuMode = clone.SupportedInActiveSmuMode.Duplicate();

            TriggerConfiguration = clone.TriggerConfiguration.Duplicate(this);
            EventsConfiguration = clone.EventsConfiguration.Duplicate(this);
            WaveformAcquisitionConfiguration = clone.WaveformAcquisitionConfiguration.Duplicate(this);

            _smuMeasurementStrategy = new SmuMeasurementStrategy(this);
            _lcrMeasurementStrategy = new LcrMeasurementStrategy(this);
            _strategyForOperatingModeDictionary = CreateStrategyForOperatingModeDictionary();
        }

        #region Setpoints and limits

        /// <summary>
        /// Gets the VoltageLevel attribute, which represents the voltage the channel sources in constant voltage mode.
        /// </summary>
        public VoltageLevelAttribute VoltageLevel { get; }

        /// <summary>
        /// Gets the AmperageLevel attribute, which represents the current the channel sources in constant current mode.
        /// </summary>
        public AmperageLevelAttribute AmperageLevel { get; }

        /// <summary>
        /// Gets the VoltageLimitHigh attribute, which represents the upper voltage limit when the limits are asymmetric.
        /// </summary>
        public VoltageLimitHighAttribute VoltageLimitHigh { get; }

        /// <summary>
        /// Gets the VoltageLimitLow attribute, which represents the lower voltage limit when the limits are asymmetric.
        /// </summary>
        public VoltageLimitLowAttribute VoltageLimitLow { get; }

        /// <summary>
        /// Gets the AmperageLimitHigh attribute, which represents the upper current limit when the limits are asymmetric.
        /// </summary>
        public AmperageLimitHighAttribute AmperageLimitHigh { get; }

        /// <summary>
        /// Gets the AmperageLimitLow attribute, which represents the lower current limit when the limits are asymmetric.
        /// </summary>
        public AmperageLimitLowAttribute AmperageLimitLow { get; }

        /// <summary>
        /// Gets the OutputEnabled attribute, which determines whether the channel's output is on.
        /// </summary>
        public IBooleanAttribute OutputEnabled { get; }

        /// <summary>
        /// Gets the ComplianceLimitSymmetry attribute, which determines whether one limit applies to both polarities or separate low and high limits apply.
        /// </summary>
        public IEnumAttribute<ComplianceLimitSymmetry> ComplianceLimitSymmetry { get; }

        /// <summary>
        /// Gets a value indicating whether the source supports asymmetric limits.
        /// </summary>
        public bool SupportsComplianceLimitSymmetry => DeviceCapabilities.SupportsAsymmetricLimitsForSource(SourceIdInfo);

        /// <summary>
        /// Gets the read-only text that shows the low and high limits of the active mode side by side.
        /// </summary>
        public IStringAttribute AsymmetricLimitsAttribute { get; }

        /// <summary>
        /// Gets the CurrentLevelRisingSlewRate attribute, which represents how fast the current level may rise.
        /// </summary>
        public IDoubleAttribute CurrentLevelRisingSlewRate { get; }

        /// <summary>
        /// Gets the CurrentLevelFallingSlewRate attribute, which represents how fast the current level may fall.
        /// </summary>
        public IDoubleAttribute CurrentLevelFallingSlewRate { get; }

        /// <summary>
        /// Gets the ConductionVoltageMode attribute, which determines whether the output waits for a conduction voltage.
        /// </summary>
        public IEnumAttribute<ConductionVoltageMode> ConductionVoltageMode { get; }

        /// <summary>
        /// Gets the ConductionVoltageOnThreshold attribute, which represents the voltage above which the output conducts.
        /// </summary>
        public IDoubleAttribute ConductionVoltageOnThreshold { get; }

        /// <summary>
        /// Gets the ConductionVoltageOffThreshold attribute, which represents the voltage below which the output stops conducting.
        /// </summary>
        public IDoubleAttribute ConductionVoltageOffThreshold { get; }

        /// <summary>
        /// Writes the compliance limit symmetry to the driver, on sources that support it.
        /// </summary>
        public void ConfigureComplianceLimitSymmetry(IDriverOperations driverOperations)
        {
            if (SupportsComplianceLimitSymmetry)
            {
                driverOperations.ConfigureComplianceLimitSymmetry(Source.CurrentValue, ComplianceLimitSymmetry.CurrentValue);
            }
        }

        /// <summary>
        /// Reads the compliance limit symmetry from the driver and queues it on the batched setter.
        /// Sources without symmetry support are always symmetric.
        /// </summary>
        /// <returns>The symmetry in effect on the device.</returns>
        public ComplianceLimitSymmetry QueryComplianceLimitSymmetry(IDriverOperations driverOperations, BatchedAttributeSetter batchedAttributeSetter)
        {
            if (!SupportsComplianceLimitSymmetry)
            {
                return Vps.ComplianceLimitSymmetry.Symmetric;
            }

            var complianceLimitSymmetry = driverOperations.QueryComplianceLimitSymmetry(Source.CurrentValue);
            batchedAttributeSetter.AddAction(() => ComplianceLimitSymmetry.CurrentValue = complianceLimitSymmetry, true);
            return complianceLimitSymmetry;
        }

        /// <summary>
        /// Shows the given low and high limits in <see cref="AsymmetricLimitsAttribute"/>.
        /// </summary>
        public void UpdateAsymmetricLimitsAttribute(IDoubleAttribute limitLow, IDoubleAttribute limitHigh)
        {
            AsymmetricLimitsAttribute.CurrentValue = string.Format(CultureInfo.CurrentCulture, "{0} / {1}", limitLow.FormattedValueWithUnits, limitHigh.FormattedValueWithUnits);
        }

        /// <summary>
        /// Refreshes <see cref="AsymmetricLimitsAttribute"/> when one of the limits shown in it is
        /// among the changed attributes.
        /// </summary>
        public void CheckAndUpdateAsymmetricLimitsAttributes(IEnumerable<IAttribute> changedAttributes)
        {
            var (limitLow, limitHigh) = GetAsymmetricLimitAttributesForOperatingMode();
            if (limitLow == null)
            {
                return;
            }

            if (changedAttributes.Contains(limitLow) || changedAttributes.Contains(limitHigh))
            {
                UpdateAsymmetricLimitsAttribute(limitLow, limitHigh);
            }
        }

        /// <summary>
        /// Gets the bounds of a setpoint in the given range, with or without overranging as the
        /// instrument is set.
        /// </summary>
        internal void GetMinAndMaxForSetPointRange(IRange range, out double minimum, out double maximum)
        {
            OperatingModeUtility.GetMinAndMaxForSetPointRange(range, EnableOverranging.CurrentValue, out minimum, out maximum);
        }

        #endregion

        #region Modes and strategies

        /// <summary>
        /// Gets the instrument's SMU mode.
        /// </summary>
        public IEnumAttribute<SmuMode> SmuMode { get; }

        /// <summary>
        /// Gets the instrument's view options.
        /// </summary>
        public ChannelsViewOptions ChannelsViewOptions { get; }

        /// <summary>
        /// Gets the attribute that tells whether the channel takes part in the active SMU mode.
        /// </summary>
        public IBooleanAttribute SupportedInActiveSmuMode { get; }

        /// <summary>
        /// Gets the operating-mode strategy of every operating mode the channel can be in. Both pulse
        /// modes share one <see cref="CompositePulsingStrategy"/>.
        /// </summary>
        public IReadOnlyDictionary<OperatingMode, IOperatingModeStrategy> StrategyForOperatingModeDictionary => _strategyForOperatingModeDictionary;

        /// <summary>
        /// Gets the strategy of the channel's current operating mode.
        /// </summary>
        public IOperatingModeStrategy ActiveOperatingModeStrategy => _strategyForOperatingModeDictionary[OperatingMode.CurrentValue];

        /// <summary>
        /// Gets a value indicating whether the current operating mode runs an advanced sequence.
        /// </summary>
        public bool UsesAdvancedSequences => ActiveOperatingModeStrategy.UsesAdvancedSequences;

        /// <summary>
        /// Gets the trigger configuration of the channel.
        /// </summary>
        public ITriggerConfiguration TriggerConfiguration { get; }

        /// <summary>
        /// Gets the routing of the channel's hardware events.
        /// </summary>
        public EventsConfiguration EventsConfiguration { get; }

        /// <summary>
        /// Applies the channel's settings to the driver: the settings common to all channels first,
        /// then those of the current operating mode and the event routing. A disabled (idle)
        /// channel has no session and is left alone.
        /// </summary>
        public void Configure(IDriverOperations driverOperations, IUpdateInformation updateInformation, SessionType preferredSessionType)
        {
            if (!Enabled.CurrentValue)
            {
                return;
            }

            ConfigureChannel(driverOperations, null, updateInformation, preferredSessionType);
            ActiveOperatingModeStrategy.UpdateConfiguration(driverOperations, updateInformation);
            EventsConfiguration.Configure(driverOperations);
        }

        /// <summary>
        /// Passes a monitor mode change on to the current operating mode.
        /// </summary>
        public void ChangeMonitorMode(IInstrumentMemento instrumentMemento, IDriverOperations driverOperations)
        {
            ActiveOperatingModeStrategy.ChangeMonitorMode(instrumentMemento, driverOperations);
        }

        #endregion

        #region Measurements

        /// <summary>
        /// Gets the voltage range the device used for the last fetch.
        /// </summary>
        public IDoubleAttribute ActualVoltageRangeForLastFetch { get; }

        /// <summary>
        /// Gets the current range the device used for the last fetch.
        /// </summary>
        public IDoubleAttribute ActualAmperageRangeForLastFetch { get; }

        /// <summary>
        /// Gets the SMU measurements (voltage and current).
        /// </summary>
        public IEnumerable<SourceAndSampleMeasurementConfiguration> SmuMeasurements => _smuMeasurementStrategy.Measurements;

        /// <summary>
        /// Gets the LCR measurements.
        /// </summary>
        public IEnumerable<SourceAndSampleMeasurementConfiguration> LcrMeasurements => _lcrMeasurementStrategy.Measurements;

        /// <summary>
        /// Gets every measurement of the channel, SMU and LCR.
        /// </summary>
        public IEnumerable<SourceAndSampleMeasurementConfiguration> AllMeasurements => SmuMeasurements.Concat(LcrMeasurements);

        /// <summary>
        /// Gets the enabled measurements of the current operating mode.
        /// </summary>
        public IEnumerable<SourceAndSampleMeasurementConfiguration> ActiveMeasurements => ActiveMeasurementStrategy.EnabledMeasurements;

        private IMeasurementStrategy ActiveMeasurementStrategy => OperatingMode.CurrentValue.IsLcrMode() ? (IMeasurementStrategy)_lcrMeasurementStrategy : _smuMeasurementStrategy;

        /// <summary>
        /// Writes a measurement to the readbacks and, when its time stamp moves forward, to the
        /// charts.
        /// </summary>
        public void UpdateChannelMeasurementValues(IMeasurement measurement, bool isReadbackValueObsolete)
        {
            var measurementStrategy = ActiveMeasurementStrategy;
            measurementStrategy.UpdateReadbackValues(measurement, isReadbackValueObsolete);
            if (measurementStrategy.IsTimeStampMonotonic(measurement.TimeStamp))
            {
                measurementStrategy.UpdateMeasurementValues(measurement, isReadbackValueObsolete);
            }
        }

        /// <summary>
        /// Adds the current readbacks to the statistics of the current operating mode.
        /// </summary>
        public void UpdateStatistics(IDriverOperations driverOperations)
        {
            ActiveMeasurementStrategy.UpdateStatistics(driverOperations);
        }

        /// <summary>
        /// Resets the statistics of every measurement.
        /// </summary>
        public void ResetStatistics()
        {
            _smuMeasurementStrategy.ResetStatistics();
            _lcrMeasurementStrategy.ResetStatistics();
        }

        /// <summary>
        /// Clears the chart history of every measurement.
        /// </summary>
        public void ClearChannelHistory()
        {
            _smuMeasurementStrategy.ClearMeasurements();
            _lcrMeasurementStrategy.ClearMeasurements();
        }

        /// <summary>
        /// Resizes the chart history of every measurement to hold the given chart length.
        /// </summary>
        /// <param name="chartLengthInSeconds">The chart length, in seconds.</param>
        public void UpdateChannelHistorySize(double chartLengthInSeconds)
        {
            var size = AxisUtilities.GetMaximumChartBufferSize(chartLengthInSeconds);
            _smuMeasurementStrategy.UpdateMeasurementSizes(size);
            _lcrMeasurementStrategy.UpdateMeasurementSizes(size);
        }

        #endregion

        #region Waveform acquisition

        /// <summary>
        /// Gets the waveform acquisition settings and results of the channel.
        /// </summary>
        public WaveformAcquisitionConfiguration WaveformAcquisitionConfiguration { get; }

        /// <summary>
        /// Gets the attribute that shows or hides the voltage waveform plot.
        /// </summary>
        public IBooleanAttribute VoltagePlotVisible => WaveformAcquisitionConfiguration.VoltagePlotVisible;

        /// <summary>
        /// Gets the attribute that shows or hides the current waveform plot.
        /// </summary>
        public IBooleanAttribute AmperagePlotVisible => WaveformAcquisitionConfiguration.AmperagePlotVisible;

        /// <inheritdoc/>
        public string ChannelAlias => Alias.CurrentValue;

        /// <inheritdoc/>
        public OperatingMode ChannelOperatingMode => OperatingMode.CurrentValue;

        /// <summary>
        /// Gets the shortest capture time that shows the current operating mode's output; a
        /// negative value means the mode sets no minimum.
        /// </summary>
        public double GetWaveformAcquisitionCaptureTime()
        {
            return ActiveOperatingModeStrategy.MinimumCaptureTime;
        }

        /// <inheritdoc/>
        public IReadOnlyList<WaveformPreviewSample> GetWaveformPreviewData(InstrumentMemento instrumentMemento)
        {
            var strategy = ActiveOperatingModeStrategy;
            // In debug control mode the preview is only drawn by modes whose output it can show.
            if (instrumentMemento.MonitorMode.CurrentValue.IsControlMode(instrumentMemento.DebugStatus.CurrentValue) && !strategy.IsWaveformPreviewAvailableInDebugControlMode)
            {
                return Array.Empty<WaveformPreviewSample>();
            }

            return strategy.GetWaveformPreviewData(instrumentMemento.WaveformSettings.WaveformAcquisitionCaptureTime.CurrentValue);
        }

        /// <summary>
        /// Redraws the output preview when a setpoint or the output state changed while running.
        /// </summary>
        public void UpdateWaveformPreviewForImmediateAttributeChanges(InstrumentMemento instrumentMemento, IEnumerable<IAttribute> changedImmediateDriverAttributes)
        {
            var previewAttributes = new IAttribute[] { VoltageLevel, AmperageLevel, OutputEnabled };
            if (changedImmediateDriverAttributes.Intersect(previewAttributes).Any())
            {
                WaveformPreviewUtility.UpdateWaveformPreviewConfiguration(instrumentMemento);
            }
        }

        #endregion

        #region View support

        /// <summary>
        /// Adds the channel's name to its header row in tier one.
        /// </summary>
        public void AddChannelNameToTier1SettingsPanel(ISettingsPanelViewModelAttributeBuilder builder)
        {
            builder.AddItem(Alias.CreateReadOnlyStringViewModelAttribute(builder.AttributeUpdater, builder.Parent, string.Empty, StringControlType.Label));
        }

        /// <summary>
        /// Gets the attributes that the tier one indicator shows in tier two: the channel's name,
        /// its operating mode and its output state.
        /// </summary>
        public IEnumerable<IAttribute> GetAttributesForTierOneIndicatorForTierTwoView()
        {
            return new List<IAttribute> { Alias, OperatingMode, OutputEnabled };
        }

        #endregion

        #region Channel overrides

        /// <inheritdoc/>
        protected override UpdateBehavior UpdateBehaviorBasedOnChannelType => UpdateBehavior.ReconfigureSession;

        /// <inheritdoc/>
        protected override UpdateBehavior UpdateBehaviorForOnTheFlyAttributes => UpdateBehavior.UpdateOnInitialize;

        /// <inheritdoc/>
        protected override double DefaultValueOfSourceDelayBasedOnChannelType => Constants.DefaultDoubleValue;

        /// <inheritdoc/>
        public override IEnumerable<IAttributeDisplayInformation> CollectAttributesForTestStandExport()
        {
            var source = Source.CurrentValue;
            var attributes = new List<IAttributeDisplayInformation>
            {
                AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(OperatingMode.CurrentValueAsString, Strings.OperatingMode, source),
                AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(OutputEnabled.CurrentValueAsString, Strings.OutputEnable, source),
                AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(SenseMode.CurrentValueAsString, Strings.SenseMode, source),
                AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(SourceDelay.FormattedValueWithUnits, Strings.SourceDelay, source)
            };

            if (ApertureTime.Available)
            {
                attributes.Add(AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(ApertureTime.FormattedValueWithUnits, Strings.ApertureTime, source));
                attributes.Add(AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(ApertureTimeUnit.CurrentValueAsString, Strings.ApertureTimeUnit, source));
            }

            attributes.AddRange(ActiveOperatingModeStrategy.CollectAttributesForTestStandExport(source));
            return attributes;
        }

        /// <inheritdoc/>
        public override IEnumerable<IAttribute> GetChannelAttributesCausingLayoutChange()
        {
            var attributes = base.GetChannelAttributesCausingLayoutChange().ToList();
            attributes.Add(ComplianceLimitSymmetry);
            attributes.Add(ConductionVoltageMode);
            attributes.Add(SupportedInActiveSmuMode);
            attributes.AddRange(ActiveOperatingModeStrategy.GetAttributesCausingLayoutChange());
            return attributes;
        }

        /// <inheritdoc/>
        internal override void UpdateSetpointsBasedOnRange()
        {
            ActiveOperatingModeStrategy.UpdateSetPointsBasedOnRange(SourceCapabilities);
        }

        /// <inheritdoc/>
        internal override void UpdateMeasurementAttributesFormatting()
        {
            ActiveOperatingModeStrategy.UpdateMeasurementAttributesFormatting();
        }

        /// <summary>
        /// Gets a container for every attribute of the channel that can be written while it runs:
        /// the master attribute is written and read back together with the range it can move.
        /// </summary>
        internal override IDictionary<IAttribute, IOnTheFlyDriverAttributeContainer> OnTheFlyAttributeContainersToRegister()
        {
            var voltageLevelRange = (IDriverAttribute)VoltageLevelRange;
            var amperageLevelRange = (IDriverAttribute)AmperageLevelRange;
            var voltageLimitRange = (IDriverAttribute)VoltageLimitRange;
            var amperageLimitRange = (IDriverAttribute)AmperageLimitRange;

            var containers = new Dictionary<IAttribute, IOnTheFlyDriverAttributeContainer>
            {
                { VoltageLevel, CreateOnTheFlyContainer(VoltageLevel, voltageLevelRange) },
                { AmperageLevel, CreateOnTheFlyContainer(AmperageLevel, amperageLevelRange) },
                { VoltageLimit, CreateOnTheFlyContainer((IDriverAttribute)VoltageLimit, voltageLimitRange) },
                { AmperageLimit, CreateOnTheFlyContainer((IDriverAttribute)AmperageLimit, amperageLimitRange) },
                { OutputEnabled, CreateOnTheFlyContainer((IDriverAttribute)OutputEnabled) }
            };

            if (SupportsComplianceLimitSymmetry)
            {
                containers.Add(VoltageLimitHigh, CreateOnTheFlyContainer(VoltageLimitHigh, voltageLimitRange));
                containers.Add(VoltageLimitLow, CreateOnTheFlyContainer(VoltageLimitLow, voltageLimitRange));
                containers.Add(AmperageLimitHigh, CreateOnTheFlyContainer(AmperageLimitHigh, amperageLimitRange));
                containers.Add(AmperageLimitLow, CreateOnTheFlyContainer(AmperageLimitLow, amperageLimitRange));
            }

            return containers;
        }

        /// <summary>
        /// Gets the attributes registered by <see cref="OnTheFlyAttributeContainersToRegister"/>.
        /// </summary>
        internal override IEnumerable<IAttribute> OnTheFlyAttributeContainersToUnregister()
        {
            var attributes = new List<IAttribute> { VoltageLevel, AmperageLevel, VoltageLimit, AmperageLimit, OutputEnabled };
            if (SupportsComplianceLimitSymmetry)
            {
                attributes.AddRange(new IAttribute[] { VoltageLimitHigh, VoltageLimitLow, AmperageLimitHigh, AmperageLimitLow });
            }

            return attributes;
        }

        /// <summary>
        /// Brings the channel in line with the debug state and SMU mode. A saved operating mode or
        /// limit symmetry that the present device does not support is coerced to a supported one.
        /// </summary>
        /// <returns>True if an attribute was coerced.</returns>
        internal override bool UpdateAndTryCoerceAttributesIfNeeded(InstrumentDebugState instrumentDebugState, SmuMode smuMode)
        {
            UpdateOperatingModeListBasedOnDebugState(instrumentDebugState);

            SupportedInActiveSmuMode.CurrentValue = smuMode == Vps.SmuMode.SourceAndSample
                || (smuMode == Vps.SmuMode.WaveformAcquisition && DeviceCapabilities.SupportsWaveformAcquisitionForSource(SourceIdInfo));

            var coerced = false;
            if (!_strategyForOperatingModeDictionary.ContainsKey(OperatingMode.CurrentValue))
            {
                OperatingMode.CurrentValue = Vps.OperatingMode.Idle;
                coerced = true;
            }

            if (!SupportsComplianceLimitSymmetry && ComplianceLimitSymmetry.CurrentValue != Vps.ComplianceLimitSymmetry.Symmetric)
            {
                ComplianceLimitSymmetry.CurrentValue = Vps.ComplianceLimitSymmetry.Symmetric;
                coerced = true;
            }

            return coerced;
        }

        /// <inheritdoc/>
        protected internal override IEnumerable<IAttribute> CollectAttributesCausingMeasurementResetForSmuMode()
        {
            return new List<IAttribute>
            {
                ComplianceLimitSymmetry,
                VoltageLimitHigh,
                VoltageLimitLow,
                AmperageLimitHigh,
                AmperageLimitLow
            };
        }

        /// <inheritdoc/>
        protected override void CreateSourceAttributeBasedOnChannelType(string source)
        {
            // A source-and-sample channel stands for exactly one source.
            Source = AttributeFactory.CreateEnumAttribute(
                AttributeAccessBehavior.AlwaysReadOnly,
                UpdateBehaviorBasedOnChannelType,
                new HelpSource("Vps.SourceAndSampleChannel.Source"),
                new Dictionary<string, string> { { source, source } },
                source);
        }

        /// <summary>
        /// Reads back the output state, the settings of the operating mode the device is in and the
        /// start trigger.
        /// </summary>
        protected override void QueryConfigurationBasedOnChannelType(IDriverOperations driverOperations, BatchedAttributeSetter attributeSetter)
        {
            var sourceName = Source.CurrentValue;
            var outputEnabled = driverOperations.QueryOutputEnabled(sourceName);
            attributeSetter.AddAction(() => OutputEnabled.CurrentValue = outputEnabled, true);

            // The strategy follows the mode the device reports; the operating mode attribute is
            // only set when the batched setter is flushed.
            var operatingMode = driverOperations.QueryOperatingMode(sourceName);
            if (_strategyForOperatingModeDictionary.TryGetValue(operatingMode, out var strategy))
            {
                strategy.QueryConfiguration(driverOperations, attributeSetter);
            }

            TriggerConfiguration.Query(driverOperations, attributeSetter, (IInstrumentMemento)ChannelCollection);
        }

        /// <summary>
        /// Offers Idle and every source-and-sample mode the device supports on the source.
        /// </summary>
        protected override IEnumAttribute<OperatingMode> CreateOperatingModeAttribute()
        {
            var supportedOperatingModes = DeviceCapabilities.GetSupportedOperatingModes(SourceIdInfo).ToList();
            var operatingModeNames = new Dictionary<OperatingMode, string> { { Vps.OperatingMode.Idle, Strings.Idle } };
            foreach (var operatingModeName in SourceAndSampleOperatingModeNames)
            {
                if (supportedOperatingModes.Contains(operatingModeName.Key))
                {
                    operatingModeNames.Add(operatingModeName.Key, operatingModeName.Value);
                }
            }

            var defaultOperatingMode = operatingModeNames.ContainsKey(Vps.OperatingMode.ConstantVoltage) ? Vps.OperatingMode.ConstantVoltage : Vps.OperatingMode.Idle;
            return AttributeFactory.CreateEnumAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehaviorBasedOnChannelType,
                new HelpSource("Vps.SourceAndSampleChannel.OperatingMode"),
                operatingModeNames,
                defaultOperatingMode);
        }

        /// <inheritdoc/>
        protected override IEnumerable<IAttribute> CollectSynchronizedHardwareChannelAttributes()
        {
            var attributes = base.CollectSynchronizedHardwareChannelAttributes().ToList();
            attributes.AddRange(new IAttribute[]
            {
                VoltageLevel,
                AmperageLevel,
                OutputEnabled,
                ComplianceLimitSymmetry,
                AsymmetricLimitsAttribute,
                CurrentLevelRisingSlewRate,
                CurrentLevelFallingSlewRate,
                ConductionVoltageMode,
                ConductionVoltageOnThreshold,
                ConductionVoltageOffThreshold,
                ActualVoltageRangeForLastFetch,
                ActualAmperageRangeForLastFetch,
                SupportedInActiveSmuMode
            });

            if (SupportsComplianceLimitSymmetry)
            {
                attributes.AddRange(new IAttribute[] { VoltageLimitHigh, VoltageLimitLow, AmperageLimitHigh, AmperageLimitLow });
            }

            foreach (var strategy in _strategyForOperatingModeDictionary.Values.Distinct())
            {
                attributes.AddRange(strategy.CollectSynchronizedChannelAttributes());
            }

            attributes.AddRange(_smuMeasurementStrategy.CollectSynchronizedAttributes());
            attributes.AddRange(_lcrMeasurementStrategy.CollectSynchronizedAttributes());
            attributes.AddRange(TriggerConfiguration.CollectSynchronizedAttributes());
            attributes.AddRange(EventsConfiguration.CollectSynchronizedAttributes());
            attributes.AddRange(WaveformAcquisitionConfiguration.CollectSynchronizedAttributes());
            return attributes;
        }

        /// <inheritdoc/>
        protected override void ExchangeHardwareChannelConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export)
        {
            base.ExchangeHardwareChannelConfiguration(lexicon, container, export);

            var currentLexicon = (ConfigurationLexicon)lexicon;
            lexicon.ExchangeConfiguration(container, currentLexicon.OutputEnabled, OutputEnabled, export);
            lexicon.ExchangeConfiguration(container, currentLexicon.VoltageLevel, VoltageLevel, export);
            lexicon.ExchangeConfiguration(container, currentLexicon.AmperageLevel, AmperageLevel, export);
            lexicon.ExchangeConfiguration(container, currentLexicon.VoltageLimit, VoltageLimit, export);
            lexicon.ExchangeConfiguration(container, currentLexicon.AmperageLimit, AmperageLimit, export);
            lexicon.ExchangeConfiguration(container, currentLexicon.ComplianceLimitSymmetry, ComplianceLimitSymmetry, export);
            if (SupportsComplianceLimitSymmetry)
            {
                lexicon.ExchangeConfiguration(container, currentLexicon.VoltageLimitHigh, VoltageLimitHigh, export);
                lexicon.ExchangeConfiguration(container, currentLexicon.VoltageLimitLow, VoltageLimitLow, export);
                lexicon.ExchangeConfiguration(container, currentLexicon.AmperageLimitHigh, AmperageLimitHigh, export);
                lexicon.ExchangeConfiguration(container, currentLexicon.AmperageLimitLow, AmperageLimitLow, export);
            }

            lexicon.ExchangeConfiguration(container, currentLexicon.CurrentLevelRisingSlewRate, CurrentLevelRisingSlewRate, export);
            lexicon.ExchangeConfiguration(container, currentLexicon.CurrentLevelFallingSlewRate, CurrentLevelFallingSlewRate, export);
            lexicon.ExchangeConfiguration(container, currentLexicon.ConductionVoltageMode, ConductionVoltageMode, export);
            lexicon.ExchangeConfiguration(container, currentLexicon.ConductionVoltageOnThreshold, ConductionVoltageOnThreshold, export);
            lexicon.ExchangeConfiguration(container, currentLexicon.ConductionVoltageOffThreshold, ConductionVoltageOffThreshold, export);

            lexicon.ExchangeConfiguration(container, currentLexicon.TriggerConfiguration, TriggerConfiguration, export);
            lexicon.ExchangeConfiguration(container, currentLexicon.WaveformAcquisitionConfiguration, WaveformAcquisitionConfiguration, export);
            lexicon.ExchangeConfiguration(container, currentLexicon.SmuMeasurementReadbackConfiguration, _smuMeasurementStrategy, export);
            lexicon.ExchangeConfiguration(container, currentLexicon.LcrMeasurementReadbackConfiguration, _lcrMeasurementStrategy, export);

            // Every mode's settings are kept, so switching mode after loading finds them.
            foreach (var strategy in _strategyForOperatingModeDictionary.Values.Distinct())
            {
                strategy.ExchangeConfiguration(lexicon, container, export);
            }

            if (!export)
            {
                UpdateAsymmetricLimitsAttributeForOperatingMode();
            }
        }

        #endregion

        private static IEnumerable<KeyValuePair<OperatingMode, string>> SourceAndSampleOperatingModeNames => new[]
        {
            new KeyValuePair<OperatingMode, string>(Vps.OperatingMode.ConstantVoltage, Strings.VoltageMode),
            new KeyValuePair<OperatingMode, string>(Vps.OperatingMode.ConstantCurrent, Strings.CurrentMode),
            new KeyValuePair<OperatingMode, string>(Vps.OperatingMode.PulseVoltage, Strings.PulseVoltageMode),
            new KeyValuePair<OperatingMode, string>(Vps.OperatingMode.PulseCurrent, Strings.PulseCurrentMode),
            new KeyValuePair<OperatingMode, string>(Vps.OperatingMode.ListVoltage, Strings.VoltageSequenceMode),
            new KeyValuePair<OperatingMode, string>(Vps.OperatingMode.ListCurrent, Strings.AmperageSequenceMode),
            new KeyValuePair<OperatingMode, string>(Vps.OperatingMode.LCR, Strings.LcrMode)
        };

        private IReadOnlyDictionary<OperatingMode, IOperatingModeStrategy> CreateStrategyForOperatingModeDictionary()
        {
            var supportedOperatingModes = DeviceCapabilities.GetSupportedOperatingModes(SourceIdInfo).ToList();
            var strategyForOperatingMode = new Dictionary<OperatingMode, IOperatingModeStrategy>
            {
                { Vps.OperatingMode.Idle, new IdleOperatingModeStrategy() },
                { Vps.OperatingMode.ConstantVoltage, new DcVoltageStrategy(this) },
                { Vps.OperatingMode.ConstantCurrent, new DcCurrentStrategy(this) }
            };

            // Either pulse mode brings both, since one composite strategy serves the two of them.
            if (supportedOperatingModes.Contains(Vps.OperatingMode.PulseVoltage) || supportedOperatingModes.Contains(Vps.OperatingMode.PulseCurrent))
            {
                var compositePulsingStrategy = new CompositePulsingStrategy(this);
                strategyForOperatingMode.Add(Vps.OperatingMode.PulseVoltage, compositePulsingStrategy);
                strategyForOperatingMode.Add(Vps.OperatingMode.PulseCurrent, compositePulsingStrategy);
            }

            // Either list mode brings both, as the view model expects both list strategies.
            if (supportedOperatingModes.Contains(Vps.OperatingMode.ListVoltage) || supportedOperatingModes.Contains(Vps.OperatingMode.ListCurrent))
            {
                strategyForOperatingMode.Add(Vps.OperatingMode.ListVoltage, new ListVoltageStrategy(DeviceCapabilities, this));
                strategyForOperatingMode.Add(Vps.OperatingMode.ListCurrent, new ListCurrentStrategy(DeviceCapabilities, this));
            }

            if (SupportsLcrOperatingMode)
            {
                strategyForOperatingMode.Add(Vps.OperatingMode.LCR, new LcrOperatingModeStrategy(this));
            }

            return strategyForOperatingMode;
        }

        private IEnumAttribute<ComplianceLimitSymmetry> CreateComplianceLimitSymmetryAttribute()
        {
            var symmetryNames = new Dictionary<ComplianceLimitSymmetry, string> { { Vps.ComplianceLimitSymmetry.Symmetric, Strings.Symmetric } };
            if (SupportsComplianceLimitSymmetry)
            {
                symmetryNames.Add(Vps.ComplianceLimitSymmetry.Asymmetric, Strings.Asymmetric);
            }

            return AttributeFactory.CreateEnumAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehaviorBasedOnChannelType,
                new HelpSource("Vps.SourceAndSampleChannel.ComplianceLimitSymmetry"),
                symmetryNames,
                Vps.ComplianceLimitSymmetry.Symmetric);
        }

        private IOnTheFlyDriverAttributeContainer CreateOnTheFlyContainer(IDriverAttribute masterAttribute, params IDriverAttribute[] dependentAttributes)
        {
            return new OnTheFlyDriverAttributeContainer(this, masterAttribute, dependentAttributes);
        }

        /// <summary>
        /// Gets the low and high limits that the current operating mode shows when the limits are
        /// asymmetric; (null, null) for modes without such limits.
        /// </summary>
        private (IDoubleAttribute LimitLow, IDoubleAttribute LimitHigh) GetAsymmetricLimitAttributesForOperatingMode()
        {
            switch (OperatingMode.CurrentValue)
            {
                case Vps.OperatingMode.ConstantVoltage:
                case Vps.OperatingMode.ListVoltage:
                    return (AmperageLimitLow, AmperageLimitHigh);
                case Vps.OperatingMode.ConstantCurrent:
                case Vps.OperatingMode.ListCurrent:
                    return (VoltageLimitLow, VoltageLimitHigh);
                case Vps.OperatingMode.PulseVoltage:
                    var pulseVoltageStrategy = (PulseVoltageStrategy)((CompositePulsingStrategy)ActiveOperatingModeStrategy).StrategyForOperatingMode[Vps.OperatingMode.PulseVoltage];
                    return (pulseVoltageStrategy.PulseAmperageLimitLow, pulseVoltageStrategy.PulseAmperageLimitHigh);
                case Vps.OperatingMode.PulseCurrent:
                    var pulseCurrentStrategy = (PulseCurrentStrategy)((CompositePulsingStrategy)ActiveOperatingModeStrategy).StrategyForOperatingMode[Vps.OperatingMode.PulseCurrent];
                    return (pulseCurrentStrategy.PulseVoltageLimitLow, pulseCurrentStrategy.PulseVoltageLimitHigh);
                default:
                    return (null, null);
            }
        }

        private void UpdateAsymmetricLimitsAttributeForOperatingMode()
        {
            var (limitLow, limitHigh) = GetAsymmetricLimitAttributesForOperatingMode();
            if (limitLow != null)
            {
                UpdateAsymmetricLimitsAttribute(limitLow, limitHigh);
            }
        }
    }
}

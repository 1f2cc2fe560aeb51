/*
 * Runs instrument-level operations for a memento of SMU channels, handing mode-specific work to
 * one strategy object per SmuMode value. The constructor fills the strategy map. Start,
 * ChangeInstrumentMonitorMode and UpdateInstrumentConfiguration pick the active strategy from the
 * memento's current SmuMode, and polling, execution, querying, stopping and immediate-attribute
 * updates then go through that shared active strategy together with DriverOperations.
 * Configuration updates also keep charting and sweep axes, channel history, statistics and
 * measurements in step with the changed attributes. A warning notification is raised when saved
 * attributes had to be coerced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using NationalInstruments;
using NationalInstruments.InstrumentFramework;
using NationalInstruments.InstrumentFramework.Axis;
using NationalInstruments.InstrumentFramework.Converters;
using NationalInstruments.InstrumentFramework.Debug;
using NationalInstruments.InstrumentFramework.Semiconductor;
using NationalInstruments.InstrumentFramework.Vps.Resources;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Polling, triggered and run-mode interfaces are all served by the same active strategy, so
    /// their behaviour changes whenever the SmuMode selection changes.
    /// </summary>
    internal sealed class InstrumentOperations : InstrumentOperations<InstrumentMemento, IDriverOperations>,
                                                 IPollingInstrumentOperations<InstrumentMemento, IDriverOperations>,
                                                 ITriggeredInstrumentOperations<InstrumentMemento, IDriverOperations>,
                                                 IRunModeInformationStrategy
    {
        /// <summary>
        /// Filled once in the constructor with four modes; lookups use the indexer, so a SmuMode
        /// value without an entry throws KeyNotFoundException.
        /// </summary>
        private readonly IDictionary<SmuMode, ISmuModeStrategy> _strategyForSmuMode = new Dictionary<SmuMode, ISmuModeStrategy>();
        /// <summary>
        /// Starts as the null strategy so forwarding calls made before any mode is selected never
        /// hit a null reference; it is only replaced by a map lookup.
        /// </summary>
        private ISmuModeStrategy _activeSmuModeStrategy = NullSmuModeStrategy.Instance;
        /// <summary>
        /// Attributes whose change resets channel statistics; UpdateInstrumentConfiguration adds
        /// the memento's SmuMode here on each call before testing for an intersection.
        /// </summary>
        private readonly IList<IAttribute> _attributesCausingResetOfInstrumentStatistics = new List<IAttribute>();

        protected override bool SupportsAutoMonitoring { get; } = true;

        public InstrumentOperations(IDriverFactory driverFactory,
                                    IDriverOperations driverOperations,
                                    IInstrumentNotificationCollection notificationCollection,
                                    IWorkSequencer workSequencer)
            : base(driverFactory,
                   driverOperations,
                   notificationCollection,
                   workSequencer)
        {
            // The base constructor has already run at this point, so DriverUtility is read after
            // the base has been set up.
            InitializeSmuModeStrategy();
        }

        /// <summary>
        /// Stop decisions come entirely from the active strategy, so they differ per SmuMode.
        /// </summary>
        bool IRunModeInformationStrategy.ShouldStop => _activeSmuModeStrategy.ShouldStop();

        public UpdateBehavior StopAllOutputsUpdateBehavior => _activeSmuModeStrategy.StopAllOutputsUpdateBehavior;

        protected override String DebugControlModeNotSupportedExceptionMessage =>
            Strings.DebugControlModeNotSupportedForSequencingExceptionMessage;

        /// <summary>
        /// Acts only in Update monitor mode with debugging inactive; for example, a non-idle
        /// channel whose source is not in use is switched to Idle, while channels already idle or
        /// still using their source are left alone.
        /// </summary>
        public static void ValidateSourceBeforeUpdate(InstrumentMemento instrumentMemento)
        {
            if (instrumentMemento.MonitorMode.CurrentValue == MonitorMode.Update &&
                instrumentMemento.DebugStatus.CurrentValue == DebugStatus.Inactive)
            {
                var activeChannels = instrumentMemento.Channels.OfType<SourceAndSampleChannel>().Where(channel => channel.OperatingMode.CurrentValue != OperatingMode.Idle);
                foreach (var channel in activeChannels)
                {
                    if (!channel.IsSourceInUse)
                    {
                        channel.OperatingMode.CurrentValue = OperatingMode.Idle;
                    }
                }
            }
        }

        /// <summary>
        /// Enabled is derived purely from the operating mode, so an Idle channel becomes disabled
        /// and its driver session, named by the channel's Source value, is aborted and closed;
        /// enabled channels get no driver call here.
        /// </summary>
        public static void UpdateChannelStatus(IChannelCollection channelCollection, IDriverOperations driverOperations)
        {
            var sourceSampleChannels = channelCollection.Channels.OfType<SourceAndSampleChannel>();
            foreach (var channel in sourceSampleChannels)
            {
                channel.Enabled.CurrentValue = channel.OperatingMode.CurrentValue != OperatingMode.Idle;
                var logicalName = channel.Source.CurrentValue;
                if (!channel.Enabled.CurrentValue)
                {
                    driverOperations.AbortAndCloseSession(logicalName);
                }
            }
        }

        /// <summary>
        /// The memento argument is ignored; the interval belongs to the active strategy, so it
        /// changes when Start or a configuration update switches modes.
        /// </summary>
        public double GetPollInterval(InstrumentMemento instrumentMemento)
        {
            return _activeSmuModeStrategy.PollIntervalInMilliseconds;
        }

        public override void QueryConfiguration(InstrumentMemento instrumentMemento)
        {
            // Nothing is read back from the driver until the configuration has been validated.
            if (!Validated)
            {
                return;
            }

            // The using block disposes the batched setter once the strategy has finished its
            // query, including when the query throws.
            using (var attributeSetter = new BatchedAttributeSetter(instrumentMemento))
            {
                _activeSmuModeStrategy.QueryConfiguration(instrumentMemento, DriverOperations, attributeSetter);
            }
        }

        /// <summary>
        /// Axis and history work and the final strategy update each run under a lock on the
        /// memento, but the per-attribute driver configure and query in between run outside the
        /// lock.
        /// </summary>
        public override void UpdateImmediateAttributes(InstrumentMemento instrumentMemento, IEnumerable<IAttribute> changedImmediateDriverAttributes)
        {
            lock (instrumentMemento)
            {
                UpdateChannelHistorySizeIfChartLengthChanged(instrumentMemento, changedImmediateDriverAttributes);
                UpdateChartingAxisConfigurations(instrumentMemento);
                UpdateSweepAxisConfigurations(instrumentMemento);
            }

            // In Measure mode, changed on-the-fly attributes are not pushed to the driver and the
            // strategy is not told about them.
            if (instrumentMemento.MonitorMode.CurrentValue == MonitorMode.Measure)
            {
                return;
            }

            foreach (var changedAttribute in changedImmediateDriverAttributes)
            {
                // Only attributes that belong to an on-the-fly container whose owning channel is
                // enabled reach the driver; others are skipped silently.
                if (instrumentMemento.TryGetContainerForOnTheFlyAttribute(changedAttribute, out var container) &&
                    container.OwningChannel.Enabled.CurrentValue)
                {
                    // Query follows configure so the memento is read back from the driver after
                    // the write.
                    container.ConfigureDriverAttributes(DriverOperations, instrumentMemento);
                    container.QueryDriverAttributes(DriverOperations, instrumentMemento);
                    if (changedAttribute is IDoubleAttribute doubleAttribute)
                    {
                        // Double attributes recompute their interval from the value they now hold.
                        doubleAttribute.UpdateIntervalBasedOnCurrentValue();
                    }
                }
            }

            lock (instrumentMemento)
            {
                _activeSmuModeStrategy.UpdateImmediateAttributes(instrumentMemento, changedImmediateDriverAttributes);
            }
        }

        public void Execute(InstrumentMemento instrumentMemento)
        {
            // What Execute does depends on the strategy chosen by the last mode selection.
            _activeSmuModeStrategy.Execute(instrumentMemento, DriverOperations);
        }

        public void Cancel()
        {
            // Cancel goes straight to the driver and bypasses the active strategy.
            DriverOperations.Abort();
        }

        public override void Start(InstrumentMemento instrumentMemento)
        {
            // Any hardware SMU channel marked NotPresent aborts the start before the strategy,
            // run/stop content or driver are touched.
            foreach (var channel in instrumentMemento.HardwareSmuChannels)
            {
                if (channel.DevicePresence == DevicePresence.NotPresent)
                {
                    throw new MissingDeviceException();
                }
            }

            // The strategy is chosen first so its StopContent can be shown, then the driver
            // starts, and only then does the strategy run its own start logic.
            _activeSmuModeStrategy = _strategyForSmuMode[instrumentMemento.SmuMode.CurrentValue];
            instrumentMemento.RunStopContent.CurrentValue = _activeSmuModeStrategy.StopContent;
            DriverOperations.Start();
            _activeSmuModeStrategy.OnStart(instrumentMemento, DriverOperations);
        }

        public override void Stop(InstrumentMemento instrumentMemento)
        {
            // Reverses Start: content goes back to Run, the driver stops, then the strategy cleans
            // up; the active strategy is kept afterwards.
            instrumentMemento.RunStopContent.CurrentValue = RunStopContent.Run;
            DriverOperations.Stop();
            _activeSmuModeStrategy.OnStop(instrumentMemento, DriverOperations);
        }

        public override bool ShouldClearConfiguration(IUpdateInformation updateInformation)
        {
            return DefaultShouldClearConfiguration(updateInformation);
        }
        
        public void StopAllOutputs(IInstrumentMemento instrumentMemento)
        {
            _activeSmuModeStrategy.StopAllOutputs(instrumentMemento, DriverOperations);
        }

        protected override void ChangeInstrumentMonitorMode(InstrumentMemento instrumentMemento, IUpdateInformation updateInformation)
        {
            instrumentMemento.DebugConfiguration.UpdateInstrumentDebugState(
                instrumentMemento.MonitorMode.CurrentValue,
                instrumentMemento.DebugStatus.CurrentValue);
            //Note: setting value internally because UI requested SourceAndSample
            instrumentMemento.SmuMode.CurrentValue = SmuMode.SourceAndSample;
            //Note: Needs to happen before active smu mode strategy(see above) is changed to detect chart length change in AxisSpecs
            UpdateChannelHistorySizeIfChartLengthChanged(instrumentMemento, updateInformation.ChangedDriverAttributes);
            // Clears history only when the update visits the started state or lists SmuMode among
            // the changed driver attributes.
            ClearChannelHistoryOnVisitingStartStateOrSmuModeChange(instrumentMemento, updateInformation);

            // Coercion may change SmuMode, so it runs before the driver and strategy lookup read
            // the mode.
            CoerceAndUpdateAttributes(instrumentMemento);
            //Note: setting value this early as later changed driver attruibutes might depend on this
            DriverOperations.SetActiveSmuMode(instrumentMemento.SmuMode.CurrentValue);
            // Swapping the strategy here means the calls below act on the SourceAndSample
            // strategy, unless coercion changed the mode.
            _activeSmuModeStrategy = _strategyForSmuMode[instrumentMemento.SmuMode.CurrentValue];
            if (instrumentMemento.MonitorMode.CurrentValue == MonitorMode.Measure)
            {
                // Only in Measure mode does the strategy adjust update behaviour before the
                // monitor mode change is applied.
                _activeSmuModeStrategy.ModifyUpdateBehaviorForAttributes(instrumentMemento);
            }
            _activeSmuModeStrategy.ChangeMonitorMode(instrumentMemento, DriverOperations);

            //Note: OutputGenerationStatus currentValue should be reset
            instrumentMemento.OutputGenerationStatus.CurrentValue = OutputGenerationStatus.Unknown;
        }

        /// <summary>
        /// Coerces first, resets statistics and measurements when relevant attributes changed,
        /// manages history, then selects the strategy for the resulting SmuMode and lets it
        /// configure the driver.
        /// </summary>
        protected override void UpdateInstrumentConfiguration(InstrumentMemento instrumentMemento, IUpdateInformation updateInformation,
                                                          SessionType preferredSessionType)
        {
            CoerceAndUpdateAttributes(instrumentMemento);

            _attributesCausingResetOfInstrumentStatistics.Add(instrumentMemento.SmuMode);
            // Intersect ignores duplicates in the list, so repeated additions of SmuMode do not
            // change the outcome.
            if (updateInformation.ChangedDriverAttributes.Intersect(_attributesCausingResetOfInstrumentStatistics).Any())
            {
                ResetInstrumentStatistics(instrumentMemento);
            }

            // For example, a change to PowerLineFrequency alone resets measurements on every
            // hardware SMU channel without resetting statistics.
            if (updateInformation.ChangedDriverAttributes.Intersect(CollectAttributesCausingMeasurementReset(instrumentMemento)).Any())
            {
                ResetInstrumentMeasurements(instrumentMemento);
            }

            UpdateChannelHistorySizeIfChartLengthChanged(instrumentMemento, updateInformation.ChangedDriverAttributes);
            // Worked cases: outside a started-state visit, RetainGraphData is forced false and
            // history is cleared only if SmuMode changed; on a started-state visit, history is
            // cleared unless RetainGraphData is true.
            if (!updateInformation.IsVisitingStartedState)
            {
                instrumentMemento.RetainGraphData.CurrentValue = false;
            }
            if (!instrumentMemento.RetainGraphData.CurrentValue)
            {
                ClearChannelHistoryOnVisitingStartStateOrSmuModeChange(instrumentMemento, updateInformation);
            }
            // The driver learns the mode before the strategy configures it, so mode-dependent
            // driver attributes see the new mode.
            DriverOperations.SetActiveSmuMode(instrumentMemento.SmuMode.CurrentValue);
            _activeSmuModeStrategy = _strategyForSmuMode[instrumentMemento.SmuMode.CurrentValue];

            _activeSmuModeStrategy.UpdateConfiguration(instrumentMemento, DriverOperations, updateInformation, preferredSessionType);
            // On a started-state visit, measurements are reset after the strategy has configured
            // the driver.
            if (updateInformation.IsVisitingStartedState)
            {
                foreach (var channel in instrumentMemento.HardwareSmuChannels)
                {
                    channel.ResetMeasurements();
                }
            }
        }

        protected override void PreUpdateInstrumentConfiguration(InstrumentMemento instrumentMemento, IUpdateInformation updateInformation)
        {
            // Axes are brought up to date before the main configuration update runs.
            UpdateChartingAxisConfigurations(instrumentMemento);
            UpdateSweepAxisConfigurations(instrumentMemento);
        }
        
        protected override ValidationResult DebugControlSupported(InstrumentMemento instrumentMemento)
        {
            // Checks apply only when the monitor mode counts as a control mode for the current
            // debug status; otherwise debug control is allowed.
            if (instrumentMemento.MonitorMode.CurrentValue.IsControlMode(instrumentMemento.DebugStatus.CurrentValue))
            {
                // Materialised once because the list is walked twice, by the merged-channel check
                // and by the sequencing loop.
                var sourceAndSampleChannels = instrumentMemento.Channels.OfType<SourceAndSampleChannel>().ToList();
                var activeChannels = sourceAndSampleChannels.Where(channel => !channel.OperatingMode.CurrentValue.IsIdle());
                // Any non-idle channel whose source reports merged channels rules out debug
                // control.
                if (activeChannels.Any(channel =>
                    DriverOperations.QueryMergedChannels(channel.Source.CurrentValue) != MergedChannels.None))
                {
                    return new ValidationResult(Strings.DebugControlModeNotSupportedForMergedChannelsExceptionMessage);
                }
                
                // Returns Success at the first non-idle channel that is not sequencing, has no
                // step delta time range, or has step delta time disabled; the sequencing message
                // is returned only when none of these early returns is reached.
                foreach (var activeChannel in sourceAndSampleChannels)
                {
                    if (activeChannel.OperatingMode.CurrentValue.IsIdle())
                    {
                        continue;
                    }
                    
                    if (DriverOperations.QuerySourceMode(activeChannel.Source.CurrentValue) != SourceMode.Sequence)
                    {
                        return ValidationResult.Success;
                    }

                    // A channel that is not an IDuplicatingChannel passes a null SourceIdInfo
                    // through the null-conditional access.
                    if (activeChannel.DeviceCapabilities.SequenceStepDeltaTimeRange((activeChannel as IDuplicatingChannel)?.SourceIdInfo) == null)
                    {
                        return ValidationResult.Success;
                    }

                    if (!DriverOperations.QuerySequenceStepDeltaTimeEnabled(activeChannel.Source.CurrentValue))
                    {
                        return ValidationResult.Success;
                    }
                }
                return new ValidationResult(Strings.DebugControlModeNotSupportedForSequencingExceptionMessage);
            }

            return ValidationResult.Success;
        }

        protected override void ResetInstrumentStatistics(InstrumentMemento instrumentMemento)
        {
            foreach (var channel in instrumentMemento.Channels.OfType<SourceAndSampleChannel>())
            {
                channel.ResetStatistics();
            }
        }

        protected override ISessionOperations CreateSessionOperations(IDriverFactory driverFactory, NationalInstruments.InstrumentFramework.IDriverOperations driverOperation)
        {
            // The as cast yields null when the driver utility does not implement
            // ISessionOperations.
            return driverFactory.DriverUtility as ISessionOperations;
        }

        private void InitializeSmuModeStrategy()
        {
            // One synchronization instance is shared by the SourceAndSample and
            // WaveformAcquisition strategies; the sweep strategies get none.
            var hardwareSynchronizationOperations = new HardwareSynchronizationOperations(DriverUtility.TerminalsInformation);
            _strategyForSmuMode[SmuMode.SourceAndSample] = new SourceAndSampleModeStrategy(hardwareSynchronizationOperations);
            _strategyForSmuMode[SmuMode.SingleChannelSweep] = new SingleChannelSweepModeStrategy();
            _strategyForSmuMode[SmuMode.TwoChannelSweep] = new TwoChannelSweepModeStrategy();
            _strategyForSmuMode[SmuMode.WaveformAcquisition] = new WaveformAcquisitionModeStrategy(hardwareSynchronizationOperations);
        }

        private void ResetInstrumentMeasurements(InstrumentMemento instrumentMemento)
        {
            foreach (var channel in instrumentMemento.HardwareSmuChannels)
            {
                channel.ResetMeasurements();
            }
        }

        private IEnumerable<IAttribute> CollectAttributesCausingMeasurementReset(InstrumentMemento memento)
        {
            // A new list is built on each call from the memento passed in, so it reflects that
            // memento's current attribute instances.
            return new List<IAttribute>()
            {
                memento.EnableOverranging,
                memento.PowerLineFrequency,
                memento.SmuMode
            };
        }

        private void UpdateChartingAxisConfigurations(InstrumentMemento instrumentMemento)
        {
            // A time axis is added only when none exists among the memento's attribute sources.
            if (!instrumentMemento.AttributeSources.OfType<TimeAxisConfiguration>().Any())
            {
                instrumentMemento.AxisConfigurationManager.AddAxisConfiguration(new TimeAxisSpecification("SourceAndSampleChannel"));
            }

            var sourceAndSampleChannels = instrumentMemento.Channels.OfType<SourceAndSampleChannel>();
            // Distinct labels across all active measurements; for example, two channels both
            // measuring the same type with the same units yield one axis.
            var allCurrentMeasurementTypesWithUnits = sourceAndSampleChannels.SelectMany(c => c.ActiveMeasurements.Select(m => m.BaseMeasurementTypeWithUnits)).Distinct();
            var existingLabels = instrumentMemento.ChartingAxisConfigurations.Select(x => x.Label.CurrentValue);
            // existingLabels is lazy, so each check re-reads the current charting axes, including
            // axes added earlier in this loop.
            foreach (var measurementTypeWithUnit in allCurrentMeasurementTypesWithUnits.Where(measurementTypeWithUnit => !existingLabels.Contains(measurementTypeWithUnit)))
            {
                // The first active measurement carrying the label supplies the axis units,
                // prefixes and default scale.
                var measurementConfiguration = sourceAndSampleChannels.SelectMany(c => c.ActiveMeasurements).First(m => m.BaseMeasurementTypeWithUnits == measurementTypeWithUnit);
                var label = measurementConfiguration.BaseMeasurementTypeWithUnits;
                var units = measurementConfiguration.Units;
                var supportedEntryPrefixesOnInstrument = measurementConfiguration.UnitInformation.SupportedEntryPrefixes;
                // The new index is one above the highest existing index: existing indices 1 and 3
                // give 4, and no existing axes give 1.
                var specification = new DoubleAxisSpecification((instrumentMemento.ChartingAxisConfigurations.Any()
                                                                    ? (int)instrumentMemento.ChartingAxisConfigurations.Select(x => x.ConfigurationIndex.CurrentValue).Max()
                                                                    : 0) + 1,
                                                                label,
                                                                "SourceAndSampleChannel" + label,
                                                                units,
                                                                supportedEntryPrefixesOnInstrument,
                                                                Constants.ChartingModeRangeAdjuster,
                                                                Orientation.Vertical,
                                                                measurementConfiguration.DefaultScale);
                instrumentMemento.AxisConfigurationManager.AddAxisConfiguration(specification);
            }

            // Only double axes whose label no longer matches any active measurement are removed,
            // so the time axis is never removed here.
            foreach (var axisConfiguration in instrumentMemento.ChartingAxisConfigurations.OfType<DoubleAxisConfiguration>()
                                                               .Where(axisConfiguration => !allCurrentMeasurementTypesWithUnits.Contains(axisConfiguration.Label.CurrentValue)))
            {
                instrumentMemento.AxisConfigurationManager.RemoveAxisConfiguration(axisConfiguration);
            }
        }

        private void UpdateSweepAxisConfigurations(InstrumentMemento instrumentMemento)
        {
            var sweepChannels = instrumentMemento.Channels.OfType<SweepChannel>();
            // With no sweep channels, sweep axes are left unchanged.
            if (sweepChannels.Any())
            {
                instrumentMemento.AddSmuSweepAxesIfNeeded();
                // Only the first sweep channel's instrument mode decides whether the LCR sweep
                // axes are updated.
                var sweepChannel = sweepChannels.First();
                if (sweepChannel.SweepInstrumentMode.CurrentValue == SweepInstrumentMode.LcrMeter)
                {
                    instrumentMemento.UpdateLcrSweepAxes(sweepChannel.LcrMeasurements);
                }
            }
        }

        private void UpdateChannelHistorySizeIfChartLengthChanged(InstrumentMemento instrumentMemento, IEnumerable<IAttribute> changedDriverAttributes)
        {
            // Returns null when no time axis exists, in which case history sizes are left
            // unchanged.
            IDoubleAttribute GetChartLengthAttributeForSourceAndSampleAxisOrDefault(InstrumentMemento memento)
            {
                return memento.ChartingAxisConfigurations
                              .OfType<TimeAxisConfiguration>()
                              .FirstOrDefault()
                              ?.ChartLengthInSeconds;
            }

            var chartLengthAttribute = GetChartLengthAttributeForSourceAndSampleAxisOrDefault(instrumentMemento);
            // Acts only when the chart length attribute itself is among the changed attributes;
            // for example, changing it to 10 passes 10 to every SourceAndSample channel.
            if (chartLengthAttribute != null && changedDriverAttributes.Contains(chartLengthAttribute))
            {
                foreach (var channel in instrumentMemento.Channels.OfType<SourceAndSampleChannel>())
                {
                    channel.UpdateChannelHistorySize(chartLengthAttribute.CurrentValue);
                }
            }
        }

        private void ClearChannelHistoryOnVisitingStartStateOrSmuModeChange(InstrumentMemento instrumentMemento, IUpdateInformation updateInformation)
        {
            // Uses Contains on the changed list, so any listed change to SmuMode clears history,
            // whatever the new value is.
            if (updateInformation.IsVisitingStartedState ||
                updateInformation.ChangedDriverAttributes.Contains(instrumentMemento.SmuMode))
            {
                foreach (var channel in instrumentMemento.Channels.OfType<SourceAndSampleChannel>())
                {
                    channel.ClearChannelHistory();
                }
            }
        }
        
        private void CoerceAndUpdateAttributes(InstrumentMemento instrumentMemento)
        {
            // The debug state is read once and then passed to every channel's coercion.
            InstrumentDebugState instrumentDebugState = instrumentMemento.DebugConfiguration.InstrumentDebugState.CurrentValue;
            // The SmuMode is coerced first so each channel coerces against the possibly adjusted
            // mode.
            bool coercedAttributesDetected = instrumentMemento.UpdateAndTryCoerceSmuModeIfNeeded(DriverOperations);
            foreach (var channel in instrumentMemento.HardwareChannels)
            {
                // The non-short-circuiting |= makes sure every hardware channel is updated even
                // after one reports a coercion.
                coercedAttributesDetected |=
                    channel.UpdateAndTryCoerceAttributesIfNeeded(instrumentDebugState, instrumentMemento.SmuMode.CurrentValue);
            }

            if (coercedAttributesDetected)
            {
                // A single warning is raised no matter how many channels or the mode were coerced.
                var notification = NotificationFactory.AnnounceFromWarning(
                    string.Empty,
                    Strings.WarningDueToDevicesInSystemOrDriverVersionMismatchWithSavedConfiguration,
                    NotificationCollection,
                    NotificationIdentifier.CoercionMessageDueToMissingOrSubstitutedDevicesInSystemArePresent);
                NotificationCollection.Add(notification);
            }
        }
    }
}

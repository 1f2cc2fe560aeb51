using System.Collections.Generic;
using System.Linq;
using NationalInstruments.InstrumentFramework.Converters;
using NationalInstruments.InstrumentFramework.Resources;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Mode strategy for source-and-sample channels. It sets up sessions, hardware synchronization
    /// and fetch settings, and reads every channel on each poll cycle.
    /// </summary>
    internal sealed class SourceAndSampleModeStrategy : ISmuModeStrategy
    {
        private readonly HardwareSynchronizationOperations _hardwareSynchronizationOperations;

        public SourceAndSampleModeStrategy(HardwareSynchronizationOperations hardwareSynchronizationOperations)
        {
            _hardwareSynchronizationOperations = hardwareSynchronizationOperations;
        }

        public double PollIntervalInMilliseconds
        {
            get { return Constants.PollIntervalForSourceAndSampleMode; }
        }

        public RunStopContent StopContent
        {
            get { return RunStopContent.Pause; }
        }

        public UpdateBehavior StopAllOutputsUpdateBehavior
        {
            get { return UpdateBehavior.UpdateImmediately; }
        }

        // Change Monitor Mode regardless of UI or Debugger Active
        public void ChangeMonitorMode(IInstrumentMemento instrumentMemento, IDriverOperations driverOperations)
        {
            UpdateTransientResponseModeAttribute(instrumentMemento);
            UpdateSourceDelayAttribute(instrumentMemento);
            UpdateFetchType(instrumentMemento, driverOperations); // Device capabilities are required to check this

            MonitorMode monitorMode = instrumentMemento.MonitorMode.CurrentValue;
            DebugStatus debugStatus = instrumentMemento.DebugStatus.CurrentValue;

            // Monitor mode and waiting-for-sessions both drop any hardware synchronization: every
            // qualifying channel is forced to an immediate auto trigger, and the start order is
            // cleared.
            if (monitorMode.IsMonitorMode(debugStatus) || monitorMode.IsWaitingForSessions(debugStatus))
            {
                // force the trigger mode of all channels to Auto
                var monitorModeQualifyingChannels = instrumentMemento.GetQualifyingChannelsForActiveSmuMode();
                foreach (var channel in monitorModeQualifyingChannels)
                {
                    channel.TriggerConfiguration.Mode.CurrentValue = TriggerMode.Auto;
                    channel.TriggerConfiguration.StartTriggerSource.CurrentValue = "Immediate";
                }

                // An empty start order means no channel is started as part of a synchronized
                // sequence.
                driverOperations.SetHardwareStartOrder(Enumerable.Empty<string>());
                ((InstrumentMemento)instrumentMemento).HardwareSynchronizationInformation.ResetHardwareSynchronizationInformation();
            }

            // If the user switches to control mode, controller might be stale so we must be safe and reconfigure.
            if (monitorMode.IsControlMode(debugStatus))
            {
                // Only control mode rebuilds synchronization here; monitor modes rely on the reset
                // done above.
                _hardwareSynchronizationOperations.Configure((InstrumentMemento)instrumentMemento, driverOperations);
            }

            // Need to call this after configuring HW sync, since the channel behavior depends on whether it is the Anchor.
            foreach (var channel in instrumentMemento.GetQualifyingChannelsForActiveSmuMode())
            {
                channel.ChangeMonitorMode(instrumentMemento, driverOperations);
            }
        }

        public void UpdateConfiguration(
            IInstrumentMemento instrumentMemento,
            IDriverOperations driverOperations,
            IUpdateInformation updateInformation,
            SessionType preferredSessionType)
        {
            // if channel elements cannot be configured yet, throw a descriptive exception here
            var channels = instrumentMemento.Channels.OfType<SourceAndSampleChannel>();
            // If there are no source-and-sample channels, configuration stops here, before any
            // session is created or validated.
            if (!channels.Any())
            {
                throw new InstrumentFrameworkException(Strings.NoActiveChannels);
            }

            var instrumentMementoImpl = (InstrumentMemento)instrumentMemento;

            // Log warning for quantity limit
            InstrumentOperations.ValidateSourceBeforeUpdate(instrumentMementoImpl);

            // Certain VPS attributes should always update since changing them at run-time has implications in the instrument,
            // and the change won't be reflected in the driver layer since the driver caches these attributes.
            ModifyUpdateBehaviorForAttributes(instrumentMementoImpl);

            // Update channel status before setting the session type
            InstrumentOperations.UpdateChannelStatus(instrumentMemento, driverOperations);

            // Existing sessions are validated after the channel status update and before new
            // sessions are created, so that a stale session is not reused.
            driverOperations.ValidateExistingSessions();
            // Deferred query: it is enumerated by the session-creation branch below, so the
            // Enabled values it reads are the ones current at that point.
            var channelSourceIds = instrumentMementoImpl.Channels.OfType<SourceAndSampleChannel>()
                .Where(channel => channel.Enabled.CurrentValue)
                .Select(channel => channel.SourceIdInfo);

            // The pin map channel grouping is snapshotted before the legacy-session decision,
            // which reads it.
            instrumentMementoImpl.SnapshotPinMapChannelGroupConfiguration();
            // If not UI mode, then we are in direct debugger mode, we need to create a session for each channel
            // In UI mode also we need to create a session for each channel when the pinmap is present
            if (!instrumentMementoImpl.ShouldCreateLegacySessions())
            {
                // One call covers all enabled channels, so the driver can group them into shared
                // sessions.
                driverOperations.CreateSessionForChannels(channelSourceIds, preferredSessionType);
            }
            else
            {
                foreach (var sourceId in channelSourceIds)
                {
                    // Legacy path: one session per enabled channel.
                    driverOperations.CreateSessionForChannel(sourceId, preferredSessionType);
                }
            }

            foreach (var channel in channels)
            {
                // Channels are configured only after their sessions exist.
                channel.Configure(driverOperations, updateInformation, preferredSessionType);
            }

            // Synchronization is configured after the channels, so it sees their final trigger and
            // source settings.
            _hardwareSynchronizationOperations.Configure(instrumentMementoImpl, driverOperations);

            // Fetch type is recomputed after configuration, because device capabilities and
            // enabled channels may have changed.
            UpdateFetchType(instrumentMemento, driverOperations); // Device capabilities are required to check this

            // Update output generation status
            OutputGenerationStatusUtility.UpdateStatusInUpdateState(
                (InstrumentMemento)instrumentMemento,
                updateInformation);

            foreach (var channel in channels)
            {
                // End-of-update hooks run last, once synchronization and output status are
                // settled.
                channel.ActiveOperatingModeStrategy.EndUpdateConfiguration(driverOperations);
            }
        }

        public void QueryConfiguration(
            IInstrumentMemento instrumentMemento,
            IDriverOperations driverOperations,
            BatchedAttributeSetter attributeSetter)
        {
            foreach (var channel in instrumentMemento.Channels.OfType<SourceAndSampleChannel>())
            {
                channel.QueryConfiguration(driverOperations, attributeSetter);
            }
        }

        public void Execute(IInstrumentMemento instrumentMemento, IDriverOperations driverOperations)
        {
            var instrumentMementoImpl = (InstrumentMemento)instrumentMemento;

            // If debugging init (that is, creating sessions but not running any channels), don't fetch or start
            bool isInDebuggingInit = instrumentMementoImpl.FetchType.CurrentValue == FetchType.MonitorModeCachedMeasure;
            // Debugging init: configuration is queried from the driver instead of being pushed,
            // but Read still runs below.
            if (isInDebuggingInit)
            {
                using (var attributeSetter = new BatchedAttributeSetter(instrumentMemento))
                {
                    // When there is no Pinmap, there is a problem when simultaneously sourcing and measurement is performed on the same physical Session
                    // QueryConfiguration performs additional driver calls on the physical Session and fails to complete
                    // The real fix is to make the driver assembly thread safe
                    // Workaround is to not perform the RTSM and config checks while states and commands are being read
                    List<SourceAndSampleChannel> channels = instrumentMemento.Channels.OfType<SourceAndSampleChannel>()
                        .Where(ch => ch.SupportedInActiveSmuMode.CurrentValue)
                        .ToList();

                    if (instrumentMemento.PinMapService.FileIsValid)
                    {
                        // With a valid pin map, only channels mapped to the currently selected
                        // site are queried.
                        channels.RemoveWhere(ch => !ch.PinSiteConfiguration.MappedToCurrentlySelectedSite);
                    }

                    foreach (var channel in channels)
                    {
                        channel.QueryConfiguration(driverOperations, attributeSetter);
                    }
                }
            }

            Read(instrumentMemento, driverOperations);

            // Cleared on every cycle; StopAllOutputs sets it again so that graphs keep their data
            // after a stop.
            instrumentMementoImpl.RetainGraphData.CurrentValue = false;
        }

        public void OnStart(IInstrumentMemento instrumentMemento, IDriverOperations driverOperations)
        {
            // If we are sourcing, then update the output generation status because instrument has generated its first output. If we are purely measuring
            // set the output generation status based on settling and measurement completion.
            if (instrumentMemento.MonitorMode.CurrentValue == MonitorMode.MonitorModeSourceAndSample)
            {
                // Only source-and-sample monitor mode marks output as started; other modes leave
                // the status to the execute cycle.
                OutputGenerationStatusUtility.UpdateStatusInStartedState((InstrumentMemento)instrumentMemento);
            }
        }

        public void OnStop(IInstrumentMemento instrumentMemento, IDriverOperations driverOperations)
        {
            OutputGenerationStatusUtility.UpdateStatusInStoppedState((InstrumentMemento)instrumentMemento);
        }

        /// <summary>
        /// This mode never asks the run loop to stop by itself.
        /// </summary>
        public bool ShouldStop()
        {
            return false;
        }

        public void StopAllOutputs(IInstrumentMemento instrumentMemento, IDriverOperations driverOperations)
        {
            // Outputs stop in the synchronization start order, not in channel-collection order.
            foreach (var channel in _hardwareSynchronizationOperations.ChannelsStartOrder)
            {
                // Set output enabled and update IOut attribute by calling the method here because otherwise,
                // if the OE attribute is changed in the driver, the OE change events are not observed by VPS.
                // Hence the DM is not updated and changed attributes don't get updated during deselect if the update
                // behavior is Update Deselect.
                channel.OutputEnabled.CurrentValue = false;

                // List-mode channels push their configuration so that the disabled output reaches
                // the driver before the output is stopped.
                if (channel.OperatingMode.CurrentValue.IsListMode())
                {
                    channel.ActiveOperatingModeStrategy.UpdateConfiguration(driverOperations, updateInformation: null);
                }

                driverOperations.StopOutput(channel.SourceIdInfo, channel.OperatingMode.CurrentValue);
            }

            var instrumentMementoImpl = (InstrumentMemento)instrumentMemento;
            instrumentMementoImpl.RetainGraphData.CurrentValue = true;
            instrumentMementoImpl.OutputGenerationStatus.CurrentValue = OutputGenerationStatus.NotGenerating;
        }

        public void UpdateImmediateAttributes(IInstrumentMemento instrumentMemento, IEnumerable<IAttribute> changedImmediateDriverAttributes)
        {
            foreach (var channel in ((InstrumentMemento)instrumentMemento).Channels.OfType<SourceAndSampleChannel>())
            {
                channel.CheckAndUpdateAsymmetricLimitsAttributes(changedImmediateDriverAttributes);
            }
        }

        /// <summary>
        /// Power line frequency, overranging and synchronized transient-response attributes are
        /// always applied immediately, for every channel.
        /// </summary>
        public void ModifyUpdateBehaviorForAttributes(InstrumentMemento instrumentMemento)
        {
            instrumentMemento.PowerLineFrequency.ModifyUpdateBehavior(UpdateBehavior.UpdateImmediately);
            instrumentMemento.EnableOverranging.ModifyUpdateBehavior(UpdateBehavior.UpdateImmediately);

            foreach (var channel in instrumentMemento.Channels.OfType<SourceAndSampleChannel>())
            {
                foreach (var attribute in channel.TransientResponseConfiguration.CollectSynchronizedAttributes())
                {
                    attribute.ModifyUpdateBehavior(UpdateBehavior.UpdateImmediately);
                }
            }
        }

        private void Read(IInstrumentMemento instrumentMemento, IDriverOperations driverOperations)
        {
            bool measurementStatus = false;

            // Every channel is read; the result is true if at least one channel produced a
            // completed measurement.
            foreach (var channel in ((InstrumentMemento)instrumentMemento).Channels.OfType<SourceAndSampleChannel>())
            {
                // Acquire measurement is false, if we cannot read a channel. Each OR condition is evaluated only if the
                // previous conditions are false. Hence, channels that don't meet requirements for TryRead won't be read.
                // (This is an OR because if any channel has a valid measurement, we have to update the measurement status).
                measurementStatus |= TryReadChannelAndUpdateMeasurementFormatting(instrumentMemento, driverOperations, channel);
            }

            // The execute-cycle status update is limited to source-and-sample monitor mode.
            if (instrumentMemento.MonitorMode.CurrentValue == MonitorMode.MonitorModeSourceAndSample)
            {
                OutputGenerationStatusUtility.UpdateStatusInExecuteCycle((InstrumentMemento)instrumentMemento, measurementStatus);
            }
        }

        /// <summary>
        /// Try reading the channel and update the measurement values in the channel value attributes and that in the channel datastructure.
        /// </summary>
        /// <param name="instrumentMemento">Instrument memento of instrument</param>
        /// <param name="driverOperations">Driver operations for instrument of the specified output type</param>
        /// <param name="channel">Channel to be read</param>
        /// <returns>True if valid measurement available for read else false</returns>
        private bool TryReadChannelAndUpdateMeasurementFormatting(IInstrumentMemento instrumentMemento, IDriverOperations driverOperations, SourceAndSampleChannel channel)
        {
            // Check if the device channel matches the filter given by the operator
            if (!channel.MatchesUserFilter)
            {
                // Filtered-out channels still receive NaN values, so that stale readings and
                // statistics do not linger.
                bool isReadbackValueObsolete = false; // The NaN dummy below counts as current; the channel has not been read (in fact, the hw has not been touched).

                IMeasurement smuMeasurement;
                if (channel.OperatingMode.CurrentValue.IsLcrMode())
                {
                    // Dummy measurement with NaN values
                    smuMeasurement = new LcrMeasurement(
                        double.NaN,
                        double.NaN,
                        double.NaN,
                        ComplexDouble.Zero,
                        ComplexDouble.Zero,
                        ComplexDouble.Zero,
                        double.NaN,
                        double.NaN,
                        ComplexDouble.Zero,
                        double.NaN,
                        double.NaN,
                        double.NaN,
                        double.NaN,
                        double.NaN,
                        double.NaN,
                        double.NaN,
                        double.NaN,
                        double.NaN,
                        double.NaN,
                        false,
                        false,
                        PrecisionDateTime.Now);
                }
                else
                {
                    smuMeasurement = new SmuMeasurement(double.NaN, double.NaN, PrecisionDateTime.Now, false); // Dummy measurement with NaN currents and voltages
                }

                // The memento is locked so that the measurement, statistics and formatting of a
                // channel are updated together.
                lock (instrumentMemento)
                {
                    channel.UpdateChannelMeasurementValues(smuMeasurement, isReadbackValueObsolete);

                    // We need this call to update statistics even in this case so that statistics computation stops
                    // even if the measurement data is filtered out based on the "filter" selected by the user.
                    channel.UpdateStatistics(driverOperations);

                    // This will not update any thing since the dummy measurement is NaN and the NaN formatting is
                    // setup at the start of update configuration, but this is being done for safety.
                    channel.UpdateMeasurementAttributesFormatting();
                }

                // No need to go further since we don't want to enable the channel either. Hence return false.
                return false;
            }

            // Check if we need to Acquire new measurements
            // This will enable the channels if they have a session

            if (!CheckAndUpdateIfChannelIsEnabled(instrumentMemento, driverOperations, channel))
            {
                // Return false as the channel is not enabled.
                return false;
            }

            // The operating mode is queried from the driver, not taken from the channel attribute,
            // so that the read matches the hardware state.
            var operatingMode = driverOperations.QueryOperatingMode(channel.Source.CurrentValue);

            return TryReadChannelAndUpdateMeasurements(instrumentMemento, driverOperations, operatingMode, channel);
        }

        private bool CheckAndUpdateIfChannelIsEnabled(IInstrumentMemento instrumentMemento, IDriverOperations driverOperations, SourceAndSampleChannel channel)
        {
            // To handle debugger activity and channel disable, query the sessions of each channel and update the Enabled attribute
            if (driverOperations.IsSessionAvailable(channel.Source.CurrentValue))
            {
                // Enabled follows session availability on each poll, so a session closed by a
                // debugger disables the channel.
                lock (instrumentMemento)
                {
                    channel.Enabled.CurrentValue = true;
                }

                // Return true because the channel is enabled.
                return true;
            }

            lock (instrumentMemento)
            {
                channel.Enabled.CurrentValue = false;
                // A channel without a session is also shown as Idle.
                channel.OperatingMode.CurrentValue = OperatingMode.Idle;
            }

            // Return false because the channel is not enabled.
            return false;
        }

        private void UpdateFetchType(IInstrumentMemento instrumentMemento, IDriverOperations driverOperations)
        {
            var debugStatus = instrumentMemento.DebugStatus.CurrentValue;

            // Monitor mode overrides settings to cached measure i.e. only read from init was performed
            if (instrumentMemento.MonitorMode.CurrentValue == MonitorMode.MonitorModeDebuggerCache)
            {
                ((InstrumentMemento)instrumentMemento).FetchType.CurrentValue = FetchType.MonitorModeCachedMeasure;
            }
            else if (debugStatus == DebugStatus.Inactive)
            {
                // In the control mode, read command is send and then the fetch command is sent to fetch the actual measured values.
                ((InstrumentMemento)instrumentMemento).FetchType.CurrentValue = FetchType.DebugControllerModeFetch;
            }
            else
            {
                // Fetch is used only if every enabled channel supports it; the first channel that
                // does not support it switches all channels to Measure.
                var newFetchType = FetchType.Fetch;
                foreach (SourceAndSampleChannel channel in ((InstrumentMemento)instrumentMemento).EnabledChannels)
                {
                    if (channel.DeviceCapabilities.MeasurementCapabilitiesForSource(channel.SourceIdInfo)
                        .SupportsFetch)
                    {
                        continue;
                    }

                    newFetchType = FetchType.Measure;
                    break;
                }

                ((InstrumentMemento)instrumentMemento).FetchType.CurrentValue = newFetchType;
            }

            // Fetch settings are pushed to each enabled channel with the shared fetch type plus
            // that channel's mode and LCR range source.
            foreach (SourceAndSampleChannel channel in ((InstrumentMemento)instrumentMemento).EnabledChannels)
            {
                var mode = channel.OperatingMode.CurrentValue;
                var srcIdInfo = channel.SourceIdInfo;
                var newFetchType = ((InstrumentMemento)instrumentMemento).FetchType.CurrentValue;
                var lcrImpedanceRangeSource = channel.LcrConfiguration.LcrImpedanceRangeSource.CurrentValue;
                var fetchSettings = new FetchSettings(mode, newFetchType, lcrImpedanceRangeSource);
                driverOperations.ConfigureFetchSettings(srcIdInfo, fetchSettings);
            }
        }

        private void UpdateTransientResponseModeAttribute(IInstrumentMemento instrumentMemento)
        {
            foreach (var channel in instrumentMemento.Channels.OfType<SourceAndSampleChannel>())
            {
                channel.TransientResponseConfiguration.UpdateSupportedTransientResponseModes(
                    channel.DeviceCapabilities,
                    channel.SourceIdInfo);
            }
        }

        /// <summary>
        /// Update the visibility of the source delay attribute for all channels based on whether the instrument is
        /// configured in standalone mode or control mode.
        /// </summary>
        /// <param name="instrumentMemento">Instrument memento of the instrument</param>
        private void UpdateSourceDelayAttribute(IInstrumentMemento instrumentMemento)
        {
            bool isStandaloneMode = instrumentMemento.MonitorMode.CurrentValue.IsStandaloneMode(instrumentMemento.DebugStatus.CurrentValue);

            foreach (var channel in instrumentMemento.Channels.OfType<SourceAndSampleChannel>())
            {
                OperatingModeUtility.UpdateSourceDelayAttribute(channel, isStandaloneMode);
            }
        }

        private bool TryReadChannelAndUpdateMeasurements(IInstrumentMemento instrumentMemento, IDriverOperations driverOperations, OperatingMode operatingMode, SourceAndSampleChannel channel)
        {
            // A failed read leaves the channel values untouched and counts as no measurement.
            if (!driverOperations.Read(channel.Source.CurrentValue, operatingMode, out IMeasurement measurement, out bool isReadbackValueObsolete))
            {
                return false;
            }

            lock (instrumentMemento)
            {
                channel.UpdateChannelMeasurementValues(measurement, isReadbackValueObsolete);
                // For an obsolete readback, statistics and formatting are skipped, and the channel
                // does not count toward the measurement status.
                if (isReadbackValueObsolete)
                {
                    return false;
                }

                channel.UpdateStatistics(driverOperations);
                channel.UpdateMeasurementAttributesFormatting();
                return true;
            }
        }
    }
}

/*
 * Runs a source-measure instrument in waveform acquisition mode. UpdateConfiguration checks the
 * settings, creates driver sessions and configures channels and hardware synchronization. It then
 * recomputes the shared capture time, resets the time axis, and picks each channel's acquisition
 * type from the active plot sources. Execute fetches waveforms until every enabled channel reports
 * acquisition complete with generation still running. In Running mode it then stops the hardware,
 * reapplies transient response settings and restarts in the synchronized start order. In
 * WaitingOnSingle mode it sets a flag that ShouldStop reports and OnStart clears; a second counter
 * tracks cycles with no new measurement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.InstrumentFramework.Axis;
using NationalInstruments.InstrumentFramework.Controls;
using NationalInstruments.InstrumentFramework.Converters;
using NationalInstruments.InstrumentFramework.Vps.Resources;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Mode strategy whose restart and stop order comes from the shared hardware synchronization
    /// object rather than from channel collection order.
    /// </summary>
    internal sealed class WaveformAcquisitionModeStrategy : ISmuModeStrategy
    {
        #region members

        /// <summary>
        /// Number of Execute cycles in a row with no new measurement before the status becomes
        /// WaitingForTrigger; if Execute runs once per 40 ms poll interval, 25 cycles is about one
        /// second.
        /// </summary>
        private const int MaxCounterValueToDisplayGeneratingStatus = 25;
        /// <summary>
        /// Configured during UpdateConfiguration; its ChannelsStartOrder later sets the order for
        /// both the Execute restart and StopAllOutputs.
        /// </summary>
        private readonly HardwareSynchronizationOperations _hardwareSynchronizationOperations;
        /// <summary>
        /// Set only by Execute in WaitingOnSingle mode, cleared by OnStart, and returned by
        /// ShouldStop.
        /// </summary>
        private bool _singleFetchCompletedForAllChannels;
        /// <summary>
        /// Counts Execute cycles in a row without a new measurement; reset to 0 as soon as one
        /// arrives.
        /// </summary>
        private int _generationStatusCounter;

        #endregion

        #region construction

        public WaveformAcquisitionModeStrategy(HardwareSynchronizationOperations hardwareSynchronizationOperations)
        {
            _hardwareSynchronizationOperations = hardwareSynchronizationOperations;
        }

        #endregion

        #region isv method & properties

        public double PollIntervalInMilliseconds => 40.0;

        public RunStopContent StopContent => RunStopContent.Pause;

        public UpdateBehavior StopAllOutputsUpdateBehavior => UpdateBehavior.WriteWhileRunning;

        /// <summary>
        /// Each qualifying channel for the active mode switches its own monitor mode; the strategy
        /// adds no logic of its own.
        /// </summary>
        public void ChangeMonitorMode(IInstrumentMemento instrumentMemento, IDriverOperations driverOperations)
        {
            foreach (var channel in instrumentMemento.GetQualifyingChannelsForActiveSmuMode())
            {
                channel.ChangeMonitorMode(instrumentMemento, driverOperations);
            }
        }

        /// <summary>
        /// The steps run in a fixed order. Sessions come before channel configuration, channels
        /// before hardware synchronization, and capture time before per-channel acquisition setup,
        /// which uses the adjusted value.
        /// </summary>
        public void UpdateConfiguration(IInstrumentMemento instrumentMemento, IDriverOperations driverOperations,
            IUpdateInformation updateInformation, SessionType preferredSessionType)
        {
            var memento = (InstrumentMemento)instrumentMemento;
            // If any channel is in LCR operating mode, the whole update is skipped: no validation,
            // no sessions and no capture time changes.
            if (instrumentMemento.GetChannelsInOperatingMode(OperatingMode.LCR).Any())
            {
                return;
            }

            // Update behaviors are changed before validation, so later writes to these attributes
            // follow the new behavior.
            ModifyUpdateBehaviorForAttributes(memento);
            InstrumentOperations.ValidateSourceBeforeUpdate(memento);
            InstrumentOperations.UpdateChannelStatus(instrumentMemento, driverOperations);
            driverOperations.ValidateExistingSessions();

            // This is a deferred query, so the Enabled values are read at the moment sessions are
            // created below, not here.
            var sourceIdInformation = ((IChannelCollection)instrumentMemento).Channels
                .OfType<SourceAndSampleChannel>()
                .Where(channel => channel.Enabled.CurrentValue)
                .Select(channel => channel.SourceIdInfo);

            // The pin map channel group is snapshotted before any session is created.
            memento.SnapshotPinMapChannelGroupConfiguration();
            // The legacy path opens one session per enabled channel; otherwise one call creates a
            // session covering all of them.
            if (memento.ShouldCreateLegacySessions())
            {
                foreach (var id in sourceIdInformation)
                {
                    driverOperations.CreateSessionForChannel(id, preferredSessionType);
                }
            }
            else
            {
                driverOperations.CreateSessionForChannels(sourceIdInformation, preferredSessionType);
            }

            // we set raw outputs before setup axis in case; waveform mode would overwrite waveform axis.
            foreach (var channel in memento.GetQualifyingChannelsForActiveSmuMode().ToList())
            {
                channel.Configure(driverOperations, updateInformation, preferredSessionType);
            }

            // Hardware synchronization is configured only after every channel has its own
            // settings.
            _hardwareSynchronizationOperations.Configure(memento, driverOperations);

            // The value is saved before adjustment so that ResetTimeAxisRange can tell when the
            // automatic adjustment changed it, even if the user did not edit it.
            double originalCaptureTime = memento.WaveformSettings.WaveformAcquisitionCaptureTime.CurrentValue;
            AdjustCaptureTimeAttribute(memento, updateInformation, driverOperations);
            ResetTimeAxisRange(originalCaptureTime, memento, updateInformation);
            // Plot source attributes must be current before AdjustWaveformAcquisitionSettings
            // reads ActiveWaveformPlotSources.
            memento.WaveformSettings.UpdateWaveformPlotSourceAttributes(memento);
            AdjustWaveformAcquisitionSettings(memento);
            memento.WaveformSettings.UpdateCursors();

            // Per-channel acquisition setup runs after each channel's acquisition type and the
            // shared capture time are settled.
            foreach (var channel in memento.EnabledChannels)
            {
                channel.WaveformAcquisitionConfiguration.Configure(memento, driverOperations);
            }

            OutputGenerationStatusUtility.UpdateStatusInUpdateState(memento, updateInformation);
            // The aperture check throws only after sessions, channels and capture time above have
            // already been configured.
            if (memento.EnabledChannels.Any(channel => channel.CalculateApertureTimeInSeconds() > Constants.MaxApertureTimeInWaveformAcquisitionInSeconds))
            {
                throw new InstrumentFrameworkException(
                    string.Format(
                        Strings.CaptureTimeException,
                        Constants.MaxApertureTimeInWaveformAcquisitionInSeconds)
                    );
            }

            WaveformPreviewUtility.UpdateWaveformPreviewConfiguration(memento);

            // Every SourceAndSampleChannel ends its update here, whether enabled or not.
            foreach (var channel in ((IChannelCollection)instrumentMemento).Channels.OfType<SourceAndSampleChannel>())
            {
                channel.ActiveOperatingModeStrategy.EndUpdateConfiguration(driverOperations);
            }

            UpdateChannelLimitReachedWarning(memento);
        }

        /// <summary>
        /// Skips LCR in the same way as UpdateConfiguration; otherwise each qualifying channel
        /// reads back its settings into the batched setter.
        /// </summary>
        public void QueryConfiguration(IInstrumentMemento instrumentMemento, IDriverOperations driverOperations, BatchedAttributeSetter attributeSetter)
        {
            var memento = (InstrumentMemento)instrumentMemento;
            if (instrumentMemento.GetChannelsInOperatingMode(OperatingMode.LCR).Any())
            {
                return;
            }
            
            foreach (var channel in memento.GetQualifyingChannelsForActiveSmuMode().ToList())
            {
                channel.QueryConfiguration(driverOperations, attributeSetter);
            }

            memento.WaveformSettings.Cursors.OnChannelsQueried();
        }

        /// <summary>
        /// With no enabled channels, All returns true, so Execute goes straight to the stop and
        /// restart path.
        /// </summary>
        public void Execute(IInstrumentMemento instrumentMemento, IDriverOperations driverOperations)
        {
            var memento = (InstrumentMemento)instrumentMemento;
            var enabledChannels = memento.EnabledChannels.ToList();
            var newMeasurementsFetchedForOutputEnabledChannels = false;
            // Fetching continues while at least one enabled channel has not reached the state
            // where acquisition is done but generation is still running.
            if (!enabledChannels.All(o =>
                    o.WaveformAcquisitionConfiguration.AcquisitionCompletedButGenerationStillInProgress))
            {
                foreach (var channel in enabledChannels)
                {
                    // A channel is skipped only when it has finished fetching and is also waiting
                    // on generation; any other channel fetches again.
                    if (!channel.WaveformAcquisitionConfiguration.WaveformFetchCompleted.CurrentValue ||
                        !channel.WaveformAcquisitionConfiguration
                            .AcquisitionCompletedButGenerationStillInProgress)
                    {
                        var newMeasurementFetchedForOutputEnabledChannel = channel.WaveformAcquisitionConfiguration
                            .Execute(memento,
                                driverOperations);
                        // The OR makes one channel with a new measurement enough to reset the
                        // no-measurement counter.
                        newMeasurementsFetchedForOutputEnabledChannels |=
                            newMeasurementFetchedForOutputEnabledChannel;
                    }
                }

                // Returns after fetching, so the restart logic below runs only in a later cycle,
                // once all channels are waiting.
                UpdateOutputGenerationStatus(memento,
                    newMeasurementsFetchedForOutputEnabledChannels);
                memento.WaveformSettings.Cursors.OnNewFetchCompleted();
                return;
            }

            // this is if there are generation remaining in channels
            if (instrumentMemento.MonitorMode.CurrentValue.IsStandaloneMode(instrumentMemento.DebugStatus
                    .CurrentValue))
            {
                // Standalone mode blocks on each channel in turn until its generation finishes,
                // before any restart.
                foreach (var channel in enabledChannels)
                {
                    channel.WaveformAcquisitionConfiguration.WaitForGenerationToComplete(driverOperations);
                }
            }

            // Only Running mode restarts. WaitingOnSingle just marks the single run as done, and
            // any other run mode does nothing.
            if (memento.RunMode.CurrentValue == RunMode.Running)
            {
                driverOperations.Stop();
                // The batched setter applies queried transient parameters when it is disposed at
                // the end of the using block, before the hardware start order is set.
                using (var updateState = new BatchedAttributeSetter(instrumentMemento))
                {
                    foreach (var channel in memento.GetChannelsInNonIdleMode())
                    {
                        // Channels with no session for their source keep their waiting flag set,
                        // so the next cycle again treats them as waiting.
                        if (driverOperations.IsSessionAvailable(channel.Source.CurrentValue))
                        {
                            // make sure that transient response attributes are updated before waveform data has been written to be used for composite waveform generation
                            channel.TransientResponseConfiguration.Configure(channel, driverOperations, updateInformation: null);
                            channel.TransientResponseConfiguration.QueryCustomParameters(channel, driverOperations,
                                channel.TransientResponseConfiguration.TransientResponseMode.CurrentValue, updateState);

                            // Clearing the flag makes the next Execute cycle fetch from this
                            // channel again.
                            channel.WaveformAcquisitionConfiguration.AcquisitionCompletedButGenerationStillInProgress = false;
                        }
                    }
                }

                // The hardware start order follows the synchronization order, not the order of
                // enabled channels.
                driverOperations.SetHardwareStartOrder(_hardwareSynchronizationOperations
                    .ChannelsStartOrder.Select(channel => channel.Source.CurrentValue));

                driverOperations.Start();
                // Passing false counts the restart cycle as having no new measurement.
                UpdateOutputGenerationStatus(memento,
                    false);
            }
            else if (memento.RunMode.CurrentValue == RunMode.WaitingOnSingle)
            {
                _singleFetchCompletedForAllChannels = true;
            }
        }

        public void OnStart(IInstrumentMemento instrumentMemento, IDriverOperations driverOperations)
        {
            _singleFetchCompletedForAllChannels = false;
            // The started status is updated only when monitor mode is exactly Standalone.
            if (instrumentMemento.MonitorMode.CurrentValue == MonitorMode.Standalone)
            {
                OutputGenerationStatusUtility.UpdateStatusInStartedState((InstrumentMemento)instrumentMemento);
            }
        }

        public void OnStop(IInstrumentMemento instrumentMemento, IDriverOperations driverOperations)
        {
            OutputGenerationStatusUtility.UpdateStatusInStoppedState((InstrumentMemento)instrumentMemento);
        }

        public bool ShouldStop()
        {
            return _singleFetchCompletedForAllChannels;
        }

        /// <summary>
        /// Channels are handled in synchronized start order. OutputEnabled is cleared before
        /// list-mode channels are reconfigured, so their reconfiguration sees the disabled output
        /// before the driver stops it.
        /// </summary>
        public void StopAllOutputs(IInstrumentMemento instrumentMemento, IDriverOperations driverOperations)
        {
            foreach (var channel in _hardwareSynchronizationOperations.ChannelsStartOrder)
            {
                channel.OutputEnabled.CurrentValue = false;
                if (channel.OperatingMode.CurrentValue.IsListMode())
                {
                    channel.ActiveOperatingModeStrategy.UpdateConfiguration(driverOperations, updateInformation: null);
                }

                driverOperations.StopOutput(channel.SourceIdInfo, channel.OperatingMode.CurrentValue);
            }

            ((InstrumentMemento)instrumentMemento).OutputGenerationStatus.CurrentValue = OutputGenerationStatus.NotGenerating;
        }

        /// <summary>
        /// Cursors are refreshed once. Then each enabled channel checks its asymmetric limits and
        /// preview against the changed immediate attributes.
        /// </summary>
        public void UpdateImmediateAttributes(IInstrumentMemento instrumentMemento, IEnumerable<IAttribute> changedImmediateDriverAttributes)
        {
            var memento = (InstrumentMemento)instrumentMemento;
            memento.WaveformSettings.UpdateCursors();
            foreach (var channel in memento.EnabledChannels)
            {
                channel.CheckAndUpdateAsymmetricLimitsAttributes(changedImmediateDriverAttributes);
                channel.UpdateWaveformPreviewForImmediateAttributeChanges(memento, changedImmediateDriverAttributes);
            }
        }

        #endregion

        #region helpers

        /// <summary>
        /// Power line frequency and overranging may be written while running. Transient response
        /// attributes that are synchronized across channels are only committed, not written at
        /// once.
        /// </summary>
        public void ModifyUpdateBehaviorForAttributes(InstrumentMemento instrumentMemento)
        {
            instrumentMemento.PowerLineFrequency.ModifyUpdateBehavior(UpdateBehavior.WriteWhileRunning);
            instrumentMemento.EnableOverranging.ModifyUpdateBehavior(UpdateBehavior.WriteWhileRunning);
            foreach (var channel in instrumentMemento.GetQualifyingChannelsForActiveSmuMode())
            {
                foreach (var attribute in channel.TransientResponseConfiguration.CollectSynchronizedAttributes())
                {
                    attribute.ModifyUpdateBehavior(UpdateBehavior.CommitValue);
                }
            }
        }

        /// <summary>
        /// In Auto mode with only DC channels, times of 0.05 and 0.08 give max(0.1, 0.08) = 0.1,
        /// plus 0.002, so 0.102. With a list or pulsing channel the 0.1 floor does not apply,
        /// giving 0.082. In Manual mode a current value of 0.5 stays 0.5, because the channel
        /// maximum is smaller, and nothing is added.
        /// </summary>
        private void AdjustCaptureTimeAttribute(InstrumentMemento instrumentMemento, IUpdateInformation updateInformation, IDriverOperations driverOperations)
        {
            var captureTime = instrumentMemento.WaveformSettings.WaveformAcquisitionCaptureTime;
            var captureTimeMode = instrumentMemento.WaveformSettings.CaptureTimeMode;
            // The interval is recomputed only when the user changed the capture time in this
            // update.
            if (updateInformation.ChangedDriverAttributes.Contains(captureTime))
            {
                captureTime.UpdateIntervalBasedOnCurrentValue();
            }

            // The attribute can be edited only in Manual mode; in any other mode it is read-only.
            if (captureTimeMode.CurrentValue == CaptureTimeMode.Manual)
            {
                captureTime.UpdateReadWriteAccess();
            }
            else
            {
                captureTime.MarkReadOnly();
            }

            var enabledChannels = instrumentMemento.EnabledChannels.ToList();
            // Max over an empty sequence throws, so with no enabled channels the value is left
            // unchanged.
            if (!enabledChannels.Any())
            {
                return;
            }

            captureTime.CurrentValue = enabledChannels.Any(ch => ch.OperatingMode.CurrentValue.IsListMode() || ch.OperatingMode.CurrentValue.IsPulsingMode()) ?
                CaptureTimeForAtleastOneNonDcChannels(enabledChannels, captureTime, captureTimeMode.CurrentValue) : CaptureTimeForAllDcChannels(enabledChannels, captureTime, captureTimeMode.CurrentValue);
            // The 0.002 is added to a value computed fresh from the channels on each update, so it
            // does not build up across updates.
            if (captureTimeMode.CurrentValue == CaptureTimeMode.Auto)
            {
                captureTime.CurrentValue += 0.002;
            }

        }

        /// <summary>
        /// The status is set to WaitingForTrigger only at the moment the counter equals 25. Further
        /// empty cycles change nothing until a new measurement resets the counter.
        /// </summary>
        private void UpdateOutputGenerationStatus(InstrumentMemento memento,
            bool atleastOneMeasurementFetchedOutputEnabledChannel)
        {
            if (!atleastOneMeasurementFetchedOutputEnabledChannel)
            {
                _generationStatusCounter++;
            }
            else
            {
                OutputGenerationStatusUtility.UpdateStatusInExecuteCycle(memento, true);
                _generationStatusCounter = 0;
            }

            if (_generationStatusCounter == MaxCounterValueToDisplayGeneratingStatus)
            {
                memento.OutputGenerationStatus.CurrentValue = OutputGenerationStatus.WaitingForTrigger;
            }
        }

        /// <summary>
        /// The range is reset to [0, capture time] on the first axis configuration, and only if
        /// that configuration is a DoubleAxisConfiguration.
        /// </summary>
        private void ResetTimeAxisRange(double captureTimeBeforeAdjusting,
            InstrumentMemento instrumentMemento, IUpdateInformation updateInformation)
        {
            var captureTimeChanged = false;
            var captureTime = instrumentMemento.WaveformSettings.WaveformAcquisitionCaptureTime;
            if (updateInformation.ChangedDriverAttributes.Contains(captureTime))
            {
                captureTimeChanged = true;
            }
            else
            {
                // A tolerance comparison keeps small floating-point differences from resetting the
                // axis.
                captureTimeChanged = !EqualityUtility.EqualWithinTolerance(captureTime.CurrentValue,
                    captureTimeBeforeAdjusting);
            }

            var axisConfiguration =
                instrumentMemento.WaveformAcquisitionAxisConfigurations.FirstOrDefault() as
                    DoubleAxisConfiguration;
            if (captureTimeChanged && axisConfiguration != null)
            {
                axisConfiguration.Minimum.CurrentValue = 0.0;
                axisConfiguration.Maximum.CurrentValue =
                    instrumentMemento.WaveformSettings.WaveformAcquisitionCaptureTime
                        .CurrentValue;
            }
        }

        /// <summary>
        /// Auto mode sets a floor of 0.1 seconds. Manual mode never goes below the user's value,
        /// for example max(0.5, 0.08) = 0.5.
        /// </summary>
        private double CaptureTimeForAllDcChannels(IEnumerable<SourceAndSampleChannel> enabledChannels,
            IDoubleAttribute captureTimeAttribute, CaptureTimeMode captureTimeMode)
        {
            if (captureTimeMode.Equals(CaptureTimeMode.Auto))
            {
                return Math.Max(0.1, enabledChannels.Max(ch => ch.GetWaveformAcquisitionCaptureTime()));
            }

            return Math.Max(captureTimeAttribute.CurrentValue, enabledChannels.Max(ch => ch.GetWaveformAcquisitionCaptureTime()));
        }

        /// <summary>
        /// Same as the DC case, but without the 0.1-second floor in Auto mode.
        /// </summary>
        private double CaptureTimeForAtleastOneNonDcChannels(IEnumerable<SourceAndSampleChannel> enabledChannels,
            IDoubleAttribute captureTimeAttribute, CaptureTimeMode captureTimeMode)
        {
            if (captureTimeMode.Equals(CaptureTimeMode.Auto))
            {
                return enabledChannels.Max(ch => ch.GetWaveformAcquisitionCaptureTime());
            }
            return Math.Max(captureTimeAttribute.CurrentValue, enabledChannels.Max(ch => ch.GetWaveformAcquisitionCaptureTime()));
        }

        private void AdjustWaveformAcquisitionSettings(InstrumentMemento memento)
        {
            // set all channel to w/m based on the waveform selections
            var enabledChannels = memento.EnabledChannels.ToList();
            // A global SinglePoint setting forces every enabled channel to SinglePoint and ignores
            // the plot sources.
            if (memento.WaveformSettings.WaveformAcquisitionType.CurrentValue == WaveformAcquisitionType.SinglePoint)
            {
                foreach (var channel in enabledChannels)
                {
                    channel.WaveformAcquisitionConfiguration.WaveformAcquisitionType.CurrentValue =
                        WaveformAcquisitionType.SinglePoint;
                }

                return;
            }

            var waveformModeChannels = new List<SourceAndSampleChannel>();
            foreach (var plotSource in memento.WaveformSettings.ActiveWaveformPlotSources)
            {
                // Each active plot source must name exactly one enabled channel; otherwise Single
                // throws InvalidOperationException.
                var channel = enabledChannels.Single(ch => ch.Name.CurrentValue == plotSource.CurrentValue);
                channel.WaveformAcquisitionConfiguration.WaveformAcquisitionType.CurrentValue =
                    WaveformAcquisitionType.HardwareTimedMultiPoint;
                waveformModeChannels.Add(channel);
            }

            // Enabled channels that are not plot sources get SinglePoint.
            var singleModeChannels = enabledChannels.Except(waveformModeChannels);
            foreach (var channel in singleModeChannels)
            {
                channel.WaveformAcquisitionConfiguration.WaveformAcquisitionType.CurrentValue =
                    WaveformAcquisitionType.SinglePoint;
            }
        }

        private void UpdateChannelLimitReachedWarning(InstrumentMemento memento)
        {
            // The warning is added when enabled channels exceed ChannelLimit and removed by its
            // identifier otherwise, so it follows the current count on every update.
            if (memento.EnabledChannels.Count() > memento.WaveformSettings.ChannelLimit)
            {
                var warningText = string.Format(global::NationalInstruments.InstrumentFramework.Resources.Strings.ChannelLimitReachedWarningMessage,
                    Constants.ChannelLimitForLargeCaptureTime, Constants.CaptureTimeThresholdInSeconds,
                    Constants.ChannelLimitForSmallCaptureTime);
                var notification = NotificationFactory.AnnounceFromWarning(string.Empty, warningText,
                    memento.NotificationCollection, (NotificationIdentifier)WarningCode.ChannelLimitReachedWarning);
                memento.NotificationCollection.Add(notification);
            }
            else
            {
                memento.NotificationCollection.Remove((NotificationIdentifier)WarningCode
                    .ChannelLimitReachedWarning);
            }
        }
        #endregion
    }
}

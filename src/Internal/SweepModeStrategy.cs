/*
 * Base sweep-mode strategy. Subclasses supply configuration, query and execution, plus the
 * channels to stop. The base class keeps per-run fetch state: the points-fetched counter, the
 * completion flag and an LCR impedance-range cache index. OnStart clears plot data and resets that
 * state; OnStop sets FetchCompleted, which ShouldStop then reports. During a run,
 * FetchBacklogAndReadSweep sends each read to an LCR or SMU path, which updates the channel while
 * holding a lock on the memento and reports the driver's backlog. UpdateAxisConfigurations sets
 * the voltage and current axis orientation and labels, but only on a start or an SmuMode change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using NationalInstruments.InstrumentFramework.Axis;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal abstract class SweepModeStrategy : ISmuModeStrategy
    {
        /// <summary>
        /// Subclasses push memento settings to the driver here; UpdateSweepConfiguration and
        /// UpdateAxisConfigurations are the shared helpers available to them.
        /// </summary>
        public abstract void UpdateConfiguration(
            IInstrumentMemento instrumentMemento,
            IDriverOperations driverOperations,
            IUpdateInformation updateInformation,
            SessionType preferredSessionType);

        public abstract void QueryConfiguration(
            IInstrumentMemento instrumentMemento,
            IDriverOperations driverOperations,
            BatchedAttributeSetter attributeSetter);

        public abstract void Execute(IInstrumentMemento instrumentMemento, IDriverOperations driverOperations);

        /// <summary>
        /// OnStart clears graph data only for the SweepChannel instances in this set, while
        /// StopAllOutputs stops every channel in it.
        /// </summary>
        protected abstract IEnumerable<Channel> GetChannelsToStop(IInstrumentMemento instrumentMemento);

        /// <summary>
        /// Sets the same initial state that OnStart restores at the beginning of every run.
        /// </summary>
        protected SweepModeStrategy()
        {
            TotalMeasurementsPointsFetched = 0;
            FetchCompleted = false;

            // No cached impedance range is applied before the first read.
            _lcrImpedanceRangeCacheIndex = InitialLcrImpedanceRangeCacheIndex;
        }

        /// <summary>
        /// Public and settable. CheckEndOfSweep compares against it. A value of 0 makes both read
        /// paths clear the compliance flags. In LoadConfiguration LCR mode it indexes the cached
        /// sequence for the next step.
        /// </summary>
        public int TotalMeasurementsPointsFetched { get; set; }

        /// <summary>
        /// Cleared by OnStart, set by OnStop and returned by ShouldStop.
        /// </summary>
        public bool FetchCompleted { get; set; }

        public double PollIntervalInMilliseconds => InitialPollIntervalInMilliseconds;

        public RunStopContent StopContent => RunStopContent.Stop;

        public UpdateBehavior StopAllOutputsUpdateBehavior => UpdateBehavior.CoerceOnSessionUpdate;

        /// <summary>
        /// Virtual so subclasses can add start work. Resetting the counter to 0 here makes the
        /// first read of the new run clear the compliance flags left from the previous run.
        /// </summary>
        public virtual void OnStart(IInstrumentMemento instrumentMemento, IDriverOperations driverOperations)
        {
            foreach (var sweepChannel in GetChannelsToStop(instrumentMemento).OfType<SweepChannel>())
            {
                sweepChannel.ClearGraphData();
            }

            TotalMeasurementsPointsFetched = 0;
            FetchCompleted = false;

            _lcrImpedanceRangeCacheIndex = InitialLcrImpedanceRangeCacheIndex;
        }

        public void OnStop(IInstrumentMemento instrumentMemento, IDriverOperations driverOperations)
        {
            // Stops no outputs; it only marks fetching complete so ShouldStop returns true.
            FetchCompleted = true;
        }

        public bool ShouldStop()
        {
            return FetchCompleted;
        }

        public void StopAllOutputs(IInstrumentMemento instrumentMemento, IDriverOperations driverOperations)
        {
            foreach (var channel in GetChannelsToStop(instrumentMemento))
            {
                // Each channel is stopped using its current operating mode.
                driverOperations.StopOutput(channel.SourceIdInfo, channel.OperatingMode.CurrentValue);
            }
        }

        /// <summary>
        /// Sweep mode takes no action on a monitor mode change.
        /// </summary>
        public void ChangeMonitorMode(IInstrumentMemento instrumentMemento, IDriverOperations driverOperations)
        {
        }

        public void UpdateImmediateAttributes(
            IInstrumentMemento instrumentMemento,
            IEnumerable<IAttribute> changedImmediateDriverAttributes)
        {
            // do nothing, this mode has no changeable immediate attributes
        }

        /// <summary>
        /// Whenever this strategy applies them, both attributes switch to coercing on session
        /// update.
        /// </summary>
        public void ModifyUpdateBehaviorForAttributes(InstrumentMemento instrumentMemento)
        {
            instrumentMemento.PowerLineFrequency.ModifyUpdateBehavior(UpdateBehavior.CoerceOnSessionUpdate);
            instrumentMemento.EnableOverranging.ModifyUpdateBehavior(UpdateBehavior.CoerceOnSessionUpdate);
        }

        protected void UpdateSweepConfiguration(
            SweepChannel sweepChannel,
            IDriverOperations driverOperations,
            IUpdateInformation updateInformation,
            SessionType preferredSessionType)
        {
            // Throws before Configure is reached if the channel is null.
            Verifier.VerifyArgumentIsNotNull(sweepChannel, nameof(sweepChannel));
            sweepChannel.Configure(driverOperations, updateInformation, preferredSessionType);
        }

        protected void FetchBacklogAndReadSweep(
            IInstrumentMemento instrumentMemento,
            SweepChannel channel,
            IDriverOperations driverOperations,
            out int fetchBacklog)
        {
            // LCR sweep modes use the per-measurement LCR path and every other mode uses the
            // voltage/current path; both assign fetchBacklog.
            if (channel.OperatingMode.CurrentValue.IsLcrSweepMode())
            {
                FetchBacklogAndReadLcrSweep(
                    instrumentMemento,
                    driverOperations,
                    channel,
                    out fetchBacklog);
                return;
            }

            FetchBacklogAndReadSmuSweep(
                instrumentMemento,
                driverOperations,
                channel,
                out fetchBacklog);
        }

        /// <summary>
        /// True once the fetched count reaches the target. For example, a target of 10 gives true
        /// at 10 points fetched and false at 9; a target of 0 or less is already at the end.
        /// </summary>
        protected bool CheckEndOfSweep(long totalMeasurementPointToFetch)
        {
            return totalMeasurementPointToFetch <= TotalMeasurementsPointsFetched;
        }

        /// <summary>
        /// Single throws unless exactly one SweepChannel is marked Inner; GetOuterChannel does the
        /// same for Outer.
        /// </summary>
        protected SweepChannel GetInnerChannel(IInstrumentMemento instrumentMemento)
        {
            return instrumentMemento.Channels.OfType<SweepChannel>()
                .Single(channel => channel.SweepChannelType.CurrentValue == SweepChannelType.Inner);
        }

        protected SweepChannel GetOuterChannel(IInstrumentMemento instrumentMemento)
        {
            return instrumentMemento.Channels.OfType<SweepChannel>()
                .Single(channel => channel.SweepChannelType.CurrentValue == SweepChannelType.Outer);
        }

        protected void UpdateAxisConfigurations(
            InstrumentMemento instrumentMemento,
            IUpdateInformation updateInformation)
        {
            // Computed before the early return but used only for the label choice.
            var isTwoChannelSweep = instrumentMemento.SmuMode.CurrentValue == SmuMode.TwoChannelSweep;
            var hasSmuModeChanged = updateInformation.ChangedDriverAttributes.Contains(instrumentMemento.SmuMode);

            // Only update if a Start occurred or if Smu Mode has changed
            if (!hasSmuModeChanged && !updateInformation.IsVisitingStartedState)
            {
                return;
            }

            // FirstOrDefault is used here, unlike in GetInnerChannel, so a memento without an
            // inner channel or matching axis configuration leaves the axes untouched instead of
            // throwing.
            var innerChannel =
                instrumentMemento.Channels.OfType<SweepChannel>()
                    .FirstOrDefault(channel => channel.SweepChannelType.CurrentValue == SweepChannelType.Inner);
            if (innerChannel is null)
            {
                return;
            }

            // Axis configurations are matched by the identifier that SweepChannel derives from the
            // axis label text.
            var voltageAxisConfiguration =
                instrumentMemento.SweepAxisConfigurations
                    .FirstOrDefault(axisConfiguration =>
                        axisConfiguration.Identifier.CurrentValue == SweepChannel.GetAxisIdentifier(Resources.Strings.VoltageAxisLabel));
            if (voltageAxisConfiguration is null)
            {
                return;
            }

            var amperageAxisConfiguration =
                instrumentMemento.SweepAxisConfigurations
                    .FirstOrDefault(axisConfiguration =>
                        axisConfiguration.Identifier.CurrentValue == SweepChannel.GetAxisIdentifier(Resources.Strings.CurrentAxisLabel));
            if (amperageAxisConfiguration is null)
            {
                return;
            }

            // Each call returns early when the voltage axis already matches, so unchanged settings
            // raise no property change.
            UpdateAxisOrientations(innerChannel, voltageAxisConfiguration, amperageAxisConfiguration);
            UpdateAxisLabels(voltageAxisConfiguration, amperageAxisConfiguration, isTwoChannelSweep);
        }

        private void FetchBacklogAndReadSmuSweep(
            IInstrumentMemento instrumentMemento,
            IDriverOperations driverOperations,
            SweepChannel channel,
            out int fetchBacklog)
        {
            // When the read returns false, nothing on the channel changes; fetchBacklog still
            // carries whatever the driver assigned.
            if (driverOperations.ReadSweepPoints(
                        channel.Source.CurrentValue,
                        out var voltages,
                        out var currents,
                        out var compliance,
                        out fetchBacklog))
            {
                // All channel writes for this batch happen under the memento's lock, the same
                // object the LCR path locks.
                lock (instrumentMemento)
                {
                    // If the primary axis is voltage
                    if (channel.OperatingMode.CurrentValue == OperatingMode.ConstantVoltage)
                    {
                        // In constant voltage the voltages become the X values; otherwise currents
                        // do, so X always holds the mode's primary quantity.
                        channel.SmuSweepPointCollection.Append(voltages!, currents!);
                    }
                    else
                    {
                        channel.SmuSweepPointCollection.Append(currents!, voltages!);
                    }

                    channel.SmuComplianceConfiguration.Compliance.AddRange(compliance);

                    // Readbacks take the last point of this batch, so a successful read must
                    // return at least one point; Last throws on an empty array.
                    channel.MeasurementReadbacks.GetReadback(MeasurementType.SmuVoltage).CurrentValue =
                        voltages!.Last();
                    channel.MeasurementReadbacks.GetReadback(MeasurementType.SmuCurrent).CurrentValue =
                        currents!.Last();

                    // Only the first batch of a run clears the flags; later batches only OR new
                    // compliance in.
                    if (TotalMeasurementsPointsFetched == 0)
                    {
                        channel.InAcCompliance.CurrentValue = false;
                        channel.InDcCompliance.CurrentValue = false;
                        channel.InCompliance.CurrentValue = false;
                    }

                    // Sticky for the run: once any point is in compliance it stays true. This path
                    // does not set the AC or DC flags beyond clearing them.
                    channel.InCompliance.CurrentValue |=
                        compliance.Any(inCompliance => inCompliance);
                    // Power is the product of the last voltage and current; for example, 2 V and
                    // 0.5 A give 1.
                    channel.PowerMeasurementValue.CurrentValue = voltages!.Last() * currents!.Last();

                    channel.UpdateMeasurementAttributesFormatting();
                }

            }
        }

        private void FetchBacklogAndReadLcrSweep(
            IInstrumentMemento instrumentMemento,
            IDriverOperations driverOperations,
            SweepChannel channel,
            out int fetchBacklog)
        {
            if (ReadLcrSweepData(channel, driverOperations, out var measurements, out fetchBacklog))
            {
                lock (instrumentMemento)
                {
                    if (TotalMeasurementsPointsFetched == 0)
                    {
                        channel.InAcCompliance.CurrentValue = false;
                        channel.InDcCompliance.CurrentValue = false;
                        channel.InCompliance.CurrentValue = false;
                    }

                    // The AC and DC flags are each sticky for the run, and InCompliance is
                    // recomputed as true if either has been set since the first batch.
                    channel.InAcCompliance.CurrentValue |= measurements.Any(measurement => measurement.AcInCompliance);
                    channel.InDcCompliance.CurrentValue |= measurements.Any(measurement => measurement.DcInCompliance);
                    channel.InCompliance.CurrentValue =
                        channel.InAcCompliance.CurrentValue || channel.InDcCompliance.CurrentValue;

                    channel.UpdateChannelMeasurementValues(measurements);
                    // The impedance range is updated from this batch before the readbacks take the
                    // last measurement.
                    UpdateLcrImpedanceRange(channel, measurements);
                    var lastMeasurement = measurements.Last();
                    channel.UpdateChannelReadbackValues(lastMeasurement);
                }
            }
        }

        private bool ReadLcrSweepData(
            SweepChannel channel,
            IDriverOperations driverOperations,
            out LcrMeasurement[] measurements,
            out int fetchBacklog)
        {
            bool isSuccessful;
            // In LoadConfiguration mode the driver is stepped one point at a time. The step value
            // is the cached sequence entry at the current fetched count; for example, after 3
            // points it configures entry 3. Otherwise the driver returns whatever points are
            // available.
            if (channel.LcrConfiguration.LcrImpedanceRangeSource.CurrentValue == LcrImpedanceRangeSource.LoadConfiguration)
            {
                var sequenceValue =
                    channel.LcrConfiguration.LcrSweepSequenceCache.CachedSequenceData;
                var value = sequenceValue.CurrentValue[TotalMeasurementsPointsFetched];
                var source = channel.Source.CurrentValue;
                driverOperations.ConfigureSweepStep(
                    source,
                    channel.OperatingMode.CurrentValue,
                    value);
                isSuccessful =
                    driverOperations.ReadLcrSweepMeasurement(
                        source,
                        out measurements,
                        out fetchBacklog);
            }
            else
            {
                isSuccessful =
                    driverOperations.ReadLcrSweepPoints(
                        channel.Source.CurrentValue,
                        out measurements,
                        out fetchBacklog);
            }

            return isSuccessful;
        }

        private void UpdateLcrImpedanceRange(SweepChannel channel, LcrMeasurement[] measurements)
        {
            // Starts from -1 and advances by the batch size. A first batch of 1 moves it to 0; a
            // following batch of 3 moves it to 3, the cache position of this batch's last
            // measurement.
            _lcrImpedanceRangeCacheIndex += measurements.Length;

            var lastMeasurement = measurements.Last();

            // A range reported by the measurement takes priority. Otherwise the cached range is
            // used, but only when the cache is non-empty and the index has moved off -1.
            if (lastMeasurement.ImpedanceRange.HasValue)
            {
                channel.LcrConfiguration.LcrImpedanceRange.CurrentValue = lastMeasurement.ImpedanceRange.Value;
            }
            else if (channel.LcrConfiguration.LcrSweepSequenceCache.CachedLcrImpedanceRanges.CurrentValue
                     .Length != 0 && _lcrImpedanceRangeCacheIndex != InitialLcrImpedanceRangeCacheIndex)
            {
                channel.LcrConfiguration.LcrImpedanceRange.CurrentValue =
                    channel.LcrConfiguration.LcrSweepSequenceCache.CachedLcrImpedanceRanges.
                    CurrentValue[_lcrImpedanceRangeCacheIndex];
            }
        }

        private static void UpdateAxisOrientations(
            Channel innerChannel,
            AxisConfiguration voltageAxisConfiguration,
            AxisConfiguration amperageAxisConfiguration)
        {
            // Only constant voltage and constant current change orientation; any other mode leaves
            // the axes as they are.
            if (innerChannel.OperatingMode.CurrentValue != OperatingMode.ConstantVoltage
                && innerChannel.OperatingMode.CurrentValue != OperatingMode.ConstantCurrent)
            {
                return;
            }

            // Constant voltage puts voltage horizontal and current vertical; constant current
            // swaps them.
            var primaryAxisOrientation = innerChannel.OperatingMode.CurrentValue == OperatingMode.ConstantVoltage
                ? Orientation.Horizontal
                : Orientation.Vertical;
            var secondaryAxisOrientation = innerChannel.OperatingMode.CurrentValue == OperatingMode.ConstantCurrent
                ? Orientation.Horizontal
                : Orientation.Vertical;

            // Avoid triggering property changed unnecessarily, prevents automatic zoom reset
            if (voltageAxisConfiguration.Orientation.CurrentValue == primaryAxisOrientation)
            {
                return;
            }

            // Both axes are always written together, which is why checking the voltage axis alone
            // is enough as a guard.
            voltageAxisConfiguration.Orientation.CurrentValue = primaryAxisOrientation;
            amperageAxisConfiguration.Orientation.CurrentValue = secondaryAxisOrientation;
        }

        private static void UpdateAxisLabels(
            AxisConfiguration voltageAxisConfiguration,
            AxisConfiguration amperageAxisConfiguration,
            bool isTwoChannelSweep)
        {
            // A two-channel sweep uses the multi-channel labels on both axes; otherwise the plain
            // voltage and current labels are used.
            var amperageAxisLabel = isTwoChannelSweep
                ? Resources.Strings.MultiChannelSweepAmperageLabel
                : Resources.Strings.CurrentAxisLabel;
            var voltageAxisLabel = isTwoChannelSweep
                ? Resources.Strings.MultiChannelSweepVoltageLabel
                : Resources.Strings.VoltageAxisLabel;

            // Avoid triggering property changed unnecessarily, prevents automatic zoom reset
            if (voltageAxisConfiguration.Label.CurrentValue.Equals(voltageAxisLabel))
            {
                return;
            }

            amperageAxisConfiguration.Label.CurrentValue = amperageAxisLabel;
            voltageAxisConfiguration.Label.CurrentValue = voltageAxisLabel;
        }

        private const double InitialPollIntervalInMilliseconds = Constants.PollIntervalForSweepMode;
        /// <summary>
        /// -1 means no LCR measurement has been indexed yet, and UpdateLcrImpedanceRange skips the
        /// cache while it holds this value.
        /// </summary>
        private const int InitialLcrImpedanceRangeCacheIndex = -1;
        /// <summary>
        /// Reset to -1 by the constructor and by OnStart, so each run indexes the cached ranges
        /// from the start.
        /// </summary>
        private int _lcrImpedanceRangeCacheIndex;
    }
}

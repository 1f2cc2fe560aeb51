using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// VPS Sweep Single Channel.
    /// </summary>
    internal sealed class SingleChannelSweepModeStrategy : SweepModeStrategy
    {
        /// <summary>
        /// Called before the instrument starts a new task, but after checking if enough channels are available.
        /// </summary>
        /// <param name="instrumentMemento">The instrument memento.</param>
        /// <param name="driverOperations">The driver operations.</param>
        public override void OnStart(IInstrumentMemento instrumentMemento, IDriverOperations driverOperations)
        {
            // Base start logic runs first; enabled LCR measurements are then captured for the
            // single inner channel.
            base.OnStart(instrumentMemento, driverOperations);

            SweepChannel channel = GetInnerChannel(instrumentMemento);

            channel.SnapshotEnabledLcrMeasurementsOnStart();
        }

        /// <summary>
        /// Updates the configuration on the hardware to match the configuration specified by the user.
        /// </summary>
        /// <param name="instrumentMemento">The instrument memento.</param>
        /// <param name="driverOperations">The driver operations.</param>
        /// <param name="updateInformation">A collection of included attributes Ids and batched attributes.</param>
        /// <param name="preferredSessionType">The preferred session type.</param>
        public override void UpdateConfiguration(IInstrumentMemento instrumentMemento, IDriverOperations driverOperations, IUpdateInformation updateInformation, SessionType preferredSessionType)
        {
            SweepChannel sweepChannel = GetInnerChannel(instrumentMemento);
            InstrumentMemento instrumentMementoImpl = (InstrumentMemento)instrumentMemento;

            // Sessions are validated before update behavior and source identification change, and
            // before any new session is created.
            driverOperations.ValidateExistingSessions();
            ModifyUpdateBehaviorForAttributes(instrumentMementoImpl);

            // Source identification is refreshed before the session is created, since SourceIdInfo
            // is passed to the session calls below.
            sweepChannel.UpdateSourceIdentificationInformation(false);
            instrumentMementoImpl.SnapshotPinMapChannelGroupConfiguration();

            if (instrumentMementoImpl.ShouldCreateLegacySessions())
            {
                driverOperations.CreateSessionForChannel(sweepChannel.SourceIdInfo, preferredSessionType);
            }
            else
            {
                driverOperations.CreateSessionForChannels(new SourceIdentificationInformation[] { sweepChannel.SourceIdInfo }, preferredSessionType);
            }

            UpdateSweepConfiguration(sweepChannel, driverOperations, updateInformation, preferredSessionType);
            UpdateAxisConfigurations(instrumentMementoImpl, updateInformation);

            // Set only after the sweep and axis configuration complete; an exception above leaves
            // it unchanged.
            sweepChannel.CompletedUpdatingCurrentSource = true;
        }

        /// <summary>
        /// Queries the configuration from the hardware.
        /// </summary>
        /// <param name="instrumentMemento">The instrument memento.</param>
        /// <param name="driverOperations">The driver operations.</param>
        /// <param name="attributeSetter">The attribute setter.</param>
        public override void QueryConfiguration(IInstrumentMemento instrumentMemento, IDriverOperations driverOperations, BatchedAttributeSetter attributeSetter)
        {
            SweepChannel innerChannelMemento = GetInnerChannel(instrumentMemento);

            innerChannelMemento.QueryConfiguration(driverOperations, attributeSetter);
        }

        /// <summary>
        /// Executes the instrument task and reads the element stream.
        /// </summary>
        /// <param name="instrumentMemento">The instrument memento.</param>
        /// <param name="driverOperations">The driver operations.</param>
        public override void Execute(IInstrumentMemento instrumentMemento, IDriverOperations driverOperations)
        {
            SweepChannel channel = GetInnerChannel(instrumentMemento);
            // Throws if there is no inner channel, before the point count is read.
            Verifier.VerifyValueIsNotNull(channel, "innerChannel");

            // the following code handles the case where all the values have been fetched, and the sweep configuration changes without restarting the 
            // sweep. This currently ocurrs in the following scenario: output enabled off -> change start/stop value -> output enabled on
            // the sweep voltage measurement continues to fetch off of the old sweep configuration.

            long numberOfSweepPoints = channel.NumberOfSweepPoints.CurrentValue;
            // The point count is read before fetching, so the end-of-sweep check uses the
            // configuration in force at the time of the fetch.
            FetchBacklogAndReadSweep(instrumentMemento, channel, driverOperations, out int fetchedCount);

            TotalMeasurementsPointsFetched += fetchedCount;
            FetchCompleted = CheckEndOfSweep(numberOfSweepPoints);

            // Resetting the running total lets the next sweep count from zero.
            if (FetchCompleted)
            {
                TotalMeasurementsPointsFetched = 0;
            }
        }

        /// <summary>
        /// Called by <see cref="BaseInstrument.StopCore"/>.
        /// </summary>
        /// <param name="instrumentMemento">The instrument memento.</param>
        /// <returns>The channels to stop.</returns>
        protected override IEnumerable<Channel> GetChannelsToStop(IInstrumentMemento instrumentMemento)
        {
            // A single-channel sweep stops only its inner channel.
            return new Channel[] { GetInnerChannel(instrumentMemento) };
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
	/// <summary>
	/// The strategy used in execution of 2-channel sweeps
	/// </summary>
	internal sealed class TwoChannelSweepModeStrategy : SweepModeStrategy
	{
		#region SweepModeStrategy Overrides

		/// <summary>
		/// Updates the configuration for this sweep mode.
		/// </summary>
		/// <param name="instrumentMemento">The memento instance that will be configured.</param>
		/// <param name="driverOperations">The driver operations interface used to configure the driver.</param>
		/// <param name="updateInformation">The update information about invocation of update as part of commit to hardware.</param>
		/// <param name="preferredSessionType">The preferred session type.</param>
		public override void UpdateConfiguration(IInstrumentMemento instrumentMemento, IDriverOperations driverOperations, IUpdateInformation updateInformation, SessionType preferredSessionType)
		{
			// The outer channel and the inner channel are fetched in the same way by every
			// override, so all of them act on the same pair.
			var outerChannel = GetOuterChannel(instrumentMemento);
			var innerChannel = GetInnerChannel(instrumentMemento);

			driverOperations.ValidateExistingSessions();

			var instrumentMementoPrivate = (InstrumentMemento)instrumentMemento;
			ModifyUpdateBehaviorForAttributes(instrumentMementoPrivate);

			// Source identification has to be refreshed before SourceIdInfo is read below to
			// create sessions.
			innerChannel.UpdateSourceIdentificationInformation(true);
			outerChannel.UpdateSourceIdentificationInformation(true);

			instrumentMementoPrivate.SnapshotPinMapChannelGroupConfiguration();
			
			if (instrumentMementoPrivate.ShouldCreateLegacySessions())
			{
				driverOperations.CreateSessionForChannel(innerChannel.SourceIdInfo, preferredSessionType);
				driverOperations.CreateSessionForChannel(outerChannel.SourceIdInfo, preferredSessionType);
			}
			else
			{
				// The inner channel is listed first. That order is kept when the two channels are
				// on different devices.
				IEnumerable<SourceIdentificationInformation> sourceIdentificationInformation =
					new[]
					{
						innerChannel.SourceIdInfo,
						outerChannel.SourceIdInfo
					};
				var outerChannelSource = outerChannel.SourceIdInfo.Source;
				var innerChannelSource = innerChannel.SourceIdInfo.Source;
				// When both channels are on the same device, the sessions are ordered by channel
				// number instead. Int32.Parse throws if a channel name is not numeric, so such
				// names fail here.
				if (outerChannelSource.GetDeviceNameFromChannelSource().Equals(innerChannelSource.GetDeviceNameFromChannelSource()))
				{
					sourceIdentificationInformation = sourceIdentificationInformation.OrderBy(x => Int32.Parse(x.Source.GetChannelNameFromChannelSource()));
				}
				driverOperations.CreateSessionForChannels(sourceIdentificationInformation, preferredSessionType);
			}

			// The inner channel is configured first. The outer channel is then prepared for the
			// sweep from its source name, and only after that is its own sweep configured.
			UpdateSweepConfiguration(innerChannel, driverOperations, updateInformation, preferredSessionType);
			driverOperations.ConfigureOuterChannelForSweep(outerChannel.Source.CurrentValue);
			UpdateSweepConfiguration(outerChannel, driverOperations, updateInformation, preferredSessionType);

			UpdateAxisConfigurations(instrumentMementoPrivate, updateInformation);

			// These flags are set only when every step above has finished. An exception earlier
			// leaves them unset.
			innerChannel.CompletedUpdatingCurrentSource = true;
			outerChannel.CompletedUpdatingCurrentSource = true;
		}

		/// <summary>
		/// Gets the states of the channel triggers in the proper sequence.
		/// </summary>
		/// <param name="instrumentMemento">The memento to get the sweep states from.</param>
		/// <param name="driverOperations">The driver operations to get the states.</param>
		/// <param name="attributeSetter">For batch queries, the setter used to configure the states in the instrument.</param>
		public override void QueryConfiguration(IInstrumentMemento instrumentMemento, IDriverOperations driverOperations, BatchedAttributeSetter attributeSetter)
		{
			var outerChannel = GetOuterChannel(instrumentMemento);
			var innerChannel = GetInnerChannel(instrumentMemento);

			outerChannel.QueryConfiguration(driverOperations, attributeSetter);
			innerChannel.QueryConfiguration(driverOperations, attributeSetter);
		}

		/// <summary>
		/// Executes the instrument.
		/// </summary>
		/// <param name="instrumentMemento">The memento that will be used to execute.</param>
		/// <param name="driverOperations">The driver operations interface that will be used to execute.</param>
		public override void Execute(IInstrumentMemento instrumentMemento, IDriverOperations driverOperations)
		{
			var outerChannel = GetOuterChannel(instrumentMemento);
			var innerChannel = GetInnerChannel(instrumentMemento);

            // The point counts are read under a lock on the memento, so both values come from a
            // single consistent state.
            long totalNumberOfSweepPoints;
            lock (instrumentMemento)
            {
                // Each outer point produces a full inner sweep plus one outer reading. Example: 10
                // inner points and 5 outer points give 10*5+5 = 55.
                totalNumberOfSweepPoints = innerChannel.NumberOfSweepPoints.CurrentValue * outerChannel.NumberOfSweepPoints.CurrentValue + outerChannel.NumberOfSweepPoints.CurrentValue;
            }

			int innerChannelMeasurementsPointsFetched;
			int outerChannelMeasurementsPointsFetched;
			FetchBacklogAndReadSweep(instrumentMemento, outerChannel, driverOperations, out outerChannelMeasurementsPointsFetched);
			FetchBacklogAndReadSweep(instrumentMemento, innerChannel, driverOperations, out innerChannelMeasurementsPointsFetched);

			// The fetched count builds up over repeated Execute calls and is reset to zero once
			// the end of the sweep is reached, ready for the next sweep.
			TotalMeasurementsPointsFetched += innerChannelMeasurementsPointsFetched + outerChannelMeasurementsPointsFetched;

			FetchCompleted = CheckEndOfSweep(totalNumberOfSweepPoints);
			if (FetchCompleted)
			{
				TotalMeasurementsPointsFetched = 0;
			}
		}

		#endregion

		/// <summary>
		/// Return the list of channels to aggregate native triggers over when constructing a stop mask
		/// </summary>
		/// <param name="instrumentMemento">The memento to query channels requiring transition to idle.</param>
		/// <returns>The outer and inner sweep channels.</returns>
		protected override IEnumerable<Channel> GetChannelsToStop(IInstrumentMemento instrumentMemento)
		{
			return new[] { GetOuterChannel(instrumentMemento), GetInnerChannel(instrumentMemento) };
		}
	}
}

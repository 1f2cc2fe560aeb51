using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
	/// <summary>
	/// Unsynchronized channels may not start together but will be started at the same time using commit changes. Initiate 
	/// will configure the DC Power instrument to treat all channels that are Auto as compatible for hardware synchronization
	/// and it will be configured to use Immediate start trigger so that those iChannels start at the same time.
	/// The order in which the hardware channels are started is Sequenced, Manual and then Auto.
	/// </summary>
	internal sealed class UnsynchronizedHardwareStartTriggersConfigurationStrategy : IHardwareStartTriggersConfigurationStrategy
	{
		/// <summary>
		/// Gets the ChannelsStartOrder property value.
		/// </summary>
		public IEnumerable<SourceAndSampleChannel> ChannelsStartOrder
		{
			get;
			private set;
		}

		/// <summary>
		/// Configures hardware start trigger on each channel and the order that they will be started to achieve unsynchronized hardware triggers cluster.
		/// </summary>
		/// <param name="memento">The memento containing the channel information.</param>
		/// <param name="driverOperations">The driver operations interface used to configure the driver.</param>
		public void Configure(InstrumentMemento memento, IDriverOperations driverOperations)
		{
			// Compatible channels in Auto mode are switched to an Immediate start trigger, so they
			// start together.
			var channelsCompatibleAndInAutoMode = memento.GetChannelsCompatibleForHardwareStartSynchronization().Where(channel => channel.TriggerConfiguration.Mode.CurrentValue == TriggerMode.Auto).ToList();
			foreach (var channel in channelsCompatibleAndInAutoMode)
			{
				channel.TriggerConfiguration.StartTriggerSource.CurrentValue = "Immediate";
			}

			var channelsCompatibleAndInManualMode = memento.GetChannelsCompatibleForHardwareStartSynchronization().Where(channel => channel.TriggerConfiguration.Mode.CurrentValue == TriggerMode.Manual).ToList();
			// Every non-idle channel that is neither compatible Auto nor compatible Manual counts
			// as sequenced. This includes incompatible channels in Auto or Manual mode.
			var channelsInSequencedMode = memento.GetChannelsInNonIdleMode().Except(channelsCompatibleAndInAutoMode).Except(channelsCompatibleAndInManualMode);
			// The start order is sequenced, then manual, then auto. ChannelsStartOrder is a
			// deferred query, so it is evaluated again against the memento's channels each time it
			// is read.
			ChannelsStartOrder = channelsInSequencedMode.Concat(channelsCompatibleAndInManualMode.Concat(channelsCompatibleAndInAutoMode));

			var channelsOrder = ChannelsStartOrder.Select(channel => channel.Source.CurrentValue).ToList();
			driverOperations.SetHardwareStartOrder(channelsOrder);
			// In this strategy no channels are reported as auto-synchronized, so the count and the
			// list are cleared.
			memento.HardwareSynchronizationInformation.NumberOfChannelsAutoSynchronized.CurrentValue = 0;
			memento.HardwareSynchronizationInformation.AutoSynchronizedChannels.CurrentValue = string.Empty;
		}
	}
}

/*
 * Sets up hardware start triggers so that the compatible channels outside DC mode start together.
 * One of them becomes the master, and every other one becomes a slave whose start trigger source
 * is the master's start trigger terminal. Compatible DC channels are not tied to the master:
 * auto-triggered ones start immediately, and manually triggered ones are added to the master list.
 * Configure then records the count and names of the synchronized channels on the memento and sets
 * the driver start order. The master and slave lists are instance state that is cleared at the
 * start of each Configure call.
 */
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal sealed class SynchronizedHardwareStartTriggersConfigurationStrategy : IHardwareStartTriggersConfigurationStrategy
    {
        /// <summary>
        /// The value is a deferred LINQ chain over the live master and slave lists, so enumerating
        /// it after a later Configure call reflects the lists as they are then.
        /// </summary>
        public IEnumerable<SourceAndSampleChannel> ChannelsStartOrder { get; private set; }

        public void Configure(InstrumentMemento memento, IDriverOperations driverOperations)
        {
            // Clearing the lists first stops channels from an earlier call from carrying over.
            _masterChannels.Clear();
            _slaveChannels.Clear();

            ConfigureChannelsInSynchedMode(memento, driverOperations);

            // The count and the name string are taken before the unsynchronized step, so the
            // manually triggered DC channels added later are not included.
            memento.HardwareSynchronizationInformation.NumberOfChannelsAutoSynchronized.CurrentValue = _masterChannels.Count + _slaveChannels.Count;
            memento.HardwareSynchronizationInformation.AutoSynchronizedChannels.CurrentValue = BuildAutoSynchronizedChannelsString();

            ConfigureChannelsInUnsynchedMode(memento, driverOperations);

            // These are the non-idle channels that are neither slaves nor masters.
            IEnumerable<SourceAndSampleChannel> nonIdleChannels =
                memento
                .GetChannelsInNonIdleMode()
                .Except(_slaveChannels)
                .Except(_masterChannels);

            // Start order is the remaining non-idle channels, then the slaves, then the masters,
            // so every slave comes before every master.
            ChannelsStartOrder = nonIdleChannels.Concat(_slaveChannels.Concat(_masterChannels));

            var orderedListOfDeviceChannels =
                ChannelsStartOrder
                .Select(channel => channel.Source.CurrentValue).ToList();

            driverOperations.SetHardwareStartOrder(orderedListOfDeviceChannels);
        }

        private static SourceAndSampleChannel GetMasterChannel(IEnumerable<SourceAndSampleChannel> channels)
        {
            // With an empty list, First throws InvalidOperationException, so Configure fails when
            // no non-DC channel qualifies.
            var vpsChannels = channels.ToList();

            // If there *isn't* at least one manual-triggered channel,
            // just pick a master channel and make the master software-triggered
            var channelsManualTriggeredChannels = vpsChannels.Where(channel => channel.TriggerConfiguration.Mode.CurrentValue == TriggerMode.Manual).ToList();

            if (channelsManualTriggeredChannels.Count > 0)
            {
                // When there are several manual channels, only the first becomes master; the
                // others are made slaves by the caller.
                return channelsManualTriggeredChannels.First();
            }
            else
            {
                var masterChannel = vpsChannels.First();

                // Setting the start trigger source to "Immediate" lets the fallback master start
                // without a manual trigger.
                masterChannel.TriggerConfiguration.StartTriggerSource.CurrentValue = "Immediate";
                return masterChannel;
            }
        }

        private void ConfigureChannelsInSynchedMode(InstrumentMemento memento, IDriverOperations driverOperations)
        {
            var vpsChannels = memento.GetChannelsOperatingInNonDcModeCompatibleForHardwareStartSynchronization().ToList();

            var masterChannel = GetMasterChannel(vpsChannels);

            _masterChannels.Add(masterChannel);

            // The terminal name is built from the master's source identity and its current
            // operating mode.
            var masterChannelStartTriggerTerminal = driverOperations.CreateStartTriggerTerminalName(
                masterChannel.SourceIdInfo, 
                masterChannel.OperatingMode.CurrentValue);

            // Except removes the master and also collapses any duplicate channels.
            _slaveChannels.AddRange(vpsChannels.Except(new List<SourceAndSampleChannel>() { masterChannel }));

            foreach (var slaveChannel in _slaveChannels)
            {
                // Each slave is tied to the master, overwriting whatever start trigger source it
                // held before.
                slaveChannel.TriggerConfiguration.StartTriggerSource.CurrentValue = masterChannelStartTriggerTerminal;
            }
        }

        private void ConfigureChannelsInUnsynchedMode(InstrumentMemento memento, IDriverOperations driverOperations)
        {
            // Auto-triggered DC channels are set to start immediately instead of waiting on a
            // master.
            foreach (var vpsChannel in memento.GetChannelsOperatingInDcModeCompatibleForHardwareStartSynchronization().Where(channel => channel.TriggerConfiguration.Mode.CurrentValue == TriggerMode.Auto))
            {
                vpsChannel.TriggerConfiguration.StartTriggerSource.CurrentValue = "Immediate";
            }

            var manuallyTriggeredDcChannels = memento.GetChannelsOperatingInDcModeCompatibleForHardwareStartSynchronization()
                    .Where(channel => channel.TriggerConfiguration.Mode.CurrentValue == TriggerMode.Manual);

            // Manually triggered DC channels join the master list, so they are placed last in the
            // start order.
            _masterChannels.AddRange(manuallyTriggeredDcChannels);
        }

        private string BuildAutoSynchronizedChannelsString()
        {
            IEnumerable<SourceAndSampleChannel> joinedMasterAndSlaveChannels = _masterChannels.Concat(_slaveChannels);
            // Names are joined with masters first, then slaves.
            return string.Join(Constants.DelimiterForSynchronizedChannelsToolTip, joinedMasterAndSlaveChannels.Select(channel => channel.Name.CurrentValue));
        }

        private readonly IList<SourceAndSampleChannel> _masterChannels = new List<SourceAndSampleChannel>();
        private readonly IList<SourceAndSampleChannel> _slaveChannels = new List<SourceAndSampleChannel>();
    }
}

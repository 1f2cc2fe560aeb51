/*
 * Decides how the instrument's source-and-sample channels start relative to each other and writes
 * that setup to the driver. Configure first gives each compatible channel the terminals it may
 * export or import, then picks a synchronized or unsynchronized start-trigger strategy, applies
 * it, and writes each enabled channel's trigger configuration. Next it updates the memento's
 * hardware synchronization information, and outside control mode it repairs invalid automatic
 * trigger routes along the way. Last, it sets how each channel's level, limit and output
 * attributes are updated. The chosen strategy is kept and supplies the channel start order
 * afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.InstrumentFramework.Converters;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Provides operations and information on the order the channels start in when hardware synchronized.
    /// </summary>
    internal sealed class HardwareSynchronizationOperations
    {
        private readonly ITerminalsInformation _terminalsInformation;
        private IHardwareStartTriggersConfigurationStrategy _activeHardwareStartTriggersConfigurationStrategy;

        /// <summary>
        /// Initializes a new instance of the <see cref="HardwareSynchronizationOperations"/> class.
        /// </summary>
        /// <param name="terminalsInformation">An object which provides current terminal information. <see cref="ITerminalsInformation"/></param>
        public HardwareSynchronizationOperations(ITerminalsInformation terminalsInformation)
        {
            _terminalsInformation = terminalsInformation;
        }

        /// <summary>
        /// Gets the <see cref="SourceAndSampleChannel"/>s sorted in the order in which they will start.
        /// </summary>
        public IEnumerable<SourceAndSampleChannel> ChannelsStartOrder
        {
            // Configure must have run first, since the strategy is chosen there and the field
            // stays null until then.
            get { return _activeHardwareStartTriggersConfigurationStrategy.ChannelsStartOrder; }
        }

        /// <summary>
        /// Sets all attributes in <see cref="InstrumentMemento"/> and configures the current owner's driver for trigger synchronization.
        /// </summary>
        /// <param name="instrumentMemento">A collection of attributes for the instrument.<see cref="InstrumentMemento"/></param>
        /// <param name="driverOperations">An object which directly communicates with the driver.<see cref="IDriverOperations"/></param>
        public void Configure(InstrumentMemento instrumentMemento, IDriverOperations driverOperations)
        {
            // Enabled channels are captured once, and this same list is used for the driver writes
            // and the update behaviors below.
            var enabledChannels = instrumentMemento.EnabledChannels.ToList();
            
            var availableTerminals = _terminalsInformation.GetAvailableTerminals();
            var compatibleChannels = instrumentMemento.GetChannelsCompatibleForHardwareStartSynchronization().ToList();
            // Exporting terminals belong to the distinct devices that host compatible channels;
            // every other available terminal is treated as importing.
            var exportingTerminals = _terminalsInformation.GetTerminalsForDevices(compatibleChannels.Select(channel => channel.Source.CurrentValue.GetDeviceNameFromChannelSource()).Distinct());
            
            var importingTerminals = availableTerminals.Except(exportingTerminals).ToList();

            foreach (var channel in compatibleChannels)
            {
                channel.TriggerConfiguration.UpdateAttributes(exportingTerminals, importingTerminals);
            }

            // The strategy is chosen after the terminal lists are applied, and it is applied
            // before the per-channel trigger configurations are written to the driver.
            _activeHardwareStartTriggersConfigurationStrategy = GetActiveHardwareStartTriggersConfigurationStrategy(instrumentMemento, driverOperations);

            _activeHardwareStartTriggersConfigurationStrategy.Configure(instrumentMemento, driverOperations);

            foreach (var channel in enabledChannels)
            {
                channel.TriggerConfiguration.Configure(driverOperations);
            }

            UpdateInstrumentSynchronizedStatusFromDriver(instrumentMemento, driverOperations);
            UpdateAttributeBehaviorForChannels(enabledChannels);
        }

        /// <summary>
        /// The synchronized strategy needs all of these: at most one compatible non-DC channel in
        /// Manual trigger mode, an enabled channel count other than one, not every enabled channel
        /// in DC mode, non-DC channels within a single chassis, and debug not enabled. Example:
        /// three enabled channels, two of them non-DC and manually triggered, give a count of two,
        /// so the strategy is unsynchronized. With no enabled channels All() returns true, which
        /// also selects unsynchronized.
        /// </summary>
        private static IHardwareStartTriggersConfigurationStrategy GetActiveHardwareStartTriggersConfigurationStrategy(InstrumentMemento memento, IDriverOperations driverOperations)
        {
            var channelsOperatingInNonDcMode = memento.GetChannelsOperatingInNonDcModeCompatibleForHardwareStartSynchronization();
            var manualTriggerChannelCount = channelsOperatingInNonDcMode
                .Count(channel => channel.TriggerConfiguration.Mode.CurrentValue == TriggerMode.Manual);
            var hasNonDcModeChannelsInMultipleChassis = HasNonDcModeChannelsInMultipleChassis(memento, driverOperations);

            if (manualTriggerChannelCount <= 1 && memento.EnabledChannels.Count() != 1 && !memento.EnabledChannels.All(channel => channel.OperatingMode.CurrentValue.IsDcMode())
                && !hasNonDcModeChannelsInMultipleChassis && memento.DebugStatus.CurrentValue != DebugStatus.Enabled)
                return new SynchronizedHardwareStartTriggersConfigurationStrategy();

            return new UnsynchronizedHardwareStartTriggersConfigurationStrategy();
        }

        private static void UpdateAttributeBehaviorForChannels(IEnumerable<SourceAndSampleChannel> channels)
        {
            foreach (var channel in channels)
            {
                var toUpdateBehavior = UpdateBehavior.PerformOnThread;
                // DC-mode channels that trigger automatically or start immediately get
                // UpdateOnInitialize; every other channel, including every non-DC one, gets
                // PerformOnThread.
                if (channel.OperatingMode.CurrentValue.IsDcMode() && (channel.TriggerConfiguration.Mode.CurrentValue == TriggerMode.Auto ||
                    channel.TriggerConfiguration.StartTriggerSource.CurrentValue == "Immediate"))
                {
                    toUpdateBehavior = UpdateBehavior.UpdateOnInitialize;
                }

                channel.AmperageLevel.ModifyUpdateBehavior(toUpdateBehavior);
                channel.AmperageLimit.ModifyUpdateBehavior(toUpdateBehavior);
                channel.VoltageLevel.ModifyUpdateBehavior(toUpdateBehavior);
                channel.VoltageLimit.ModifyUpdateBehavior(toUpdateBehavior);
                channel.OutputEnabled.ModifyUpdateBehavior(toUpdateBehavior);

                // The separate high and low limit attributes are adjusted only when the channel
                // supports compliance limit symmetry.
                if (channel.SupportsComplianceLimitSymmetry)
                {
                    channel.AmperageLimitHigh.ModifyUpdateBehavior(toUpdateBehavior);
                    channel.AmperageLimitLow.ModifyUpdateBehavior(toUpdateBehavior);
                    channel.VoltageLimitHigh.ModifyUpdateBehavior(toUpdateBehavior);
                    channel.VoltageLimitLow.ModifyUpdateBehavior(toUpdateBehavior);
                }
            }
        }
        
        /// <summary>
        /// Each disqualifying check clears all three synchronization values and returns: control
        /// mode, a repaired trigger route, non-DC channels spread over several chassis, or several
        /// manual channels that all start immediately. Otherwise the instrument counts as
        /// auto-synchronized when its manual non-DC channels share at most one start trigger
        /// source, and the case of zero such channels counts too.
        /// </summary>
        private static void UpdateInstrumentSynchronizedStatusFromDriver(InstrumentMemento memento, IDriverOperations driverOperations)
        {
            // In control mode the information is cleared and the checks below are skipped.
            if (memento.MonitorMode.CurrentValue.IsControlMode(memento.DebugStatus.CurrentValue))
            {
                memento.HardwareSynchronizationInformation.ResetHardwareSynchronizationInformation();
                return;
            }

            if (TryResetAnyInvalidTriggerConfiguration(memento, driverOperations))
            {
                memento.HardwareSynchronizationInformation.ResetHardwareSynchronizationInformation();
                return;
            }

            if (HasNonDcModeChannelsInMultipleChassis(memento, driverOperations))
            {
                memento.HardwareSynchronizationInformation.ResetHardwareSynchronizationInformation();
                return;
            }

            var manualTriggerChannels = memento.GetChannelsOperatingInNonDcModeCompatibleForHardwareStartSynchronization()
                .Where(channel => channel.TriggerConfiguration.Mode.CurrentValue == TriggerMode.Manual)
                .ToList();

            // Example: two manual channels both set to Immediate are reset here, even though they
            // would form a single group below.
            if (manualTriggerChannels.Count > 1 && manualTriggerChannels.All(channel => channel.TriggerConfiguration.StartTriggerSource.CurrentValue == "Immediate"))
            {
                memento.HardwareSynchronizationInformation.ResetHardwareSynchronizationInformation();
                return;
            }

            var groupedChannels = manualTriggerChannels
                .GroupBy(channel => channel.TriggerConfiguration.StartTriggerSource.CurrentValue);

            // Example: sources X and X form one group and set the flag to true, while X and Y form
            // two groups, which the next step resets. Only the flag is written here; when it is
            // true, the channel count and channel list are left as they were.
            memento.HardwareSynchronizationInformation.IsInstrumentAutoSynchronized.CurrentValue = groupedChannels.Count() <= 1;


            if (!memento.HardwareSynchronizationInformation.IsInstrumentAutoSynchronized.CurrentValue)
            {
                memento.HardwareSynchronizationInformation.ResetHardwareSynchronizationInformation();
            }
        }

        private static bool HasNonDcModeChannelsInMultipleChassis(InstrumentMemento memento, IDriverOperations driverOperations)
        {
            // Groups every non-DC channel, not only the compatible ones, by the chassis or parent
            // name the device manager reports; having no such channels gives zero groups and
            // false.
            var groupedChannelBySyncMasterCapableChassis = memento.GetChannelsOperatingInNonDcMode()
                            .GroupBy(channel => driverOperations.DeviceManager.GetDeviceInformation(channel.DeviceIdInfo).ChassisOrParentName);
            return groupedChannelBySyncMasterCapableChassis.Count() > 1;
        }

        /// <summary>
        /// Checks the route of each enabled auto-trigger channel through the driver, and each
        /// invalid one is switched to an Immediate start and written to the driver again. The loop
        /// keeps going past the first invalid route, and the method returns true if it found any.
        /// </summary>
        private static bool TryResetAnyInvalidTriggerConfiguration(InstrumentMemento memento, IDriverOperations driverOperations)
        {
            bool hasInvalidTriggerSource = false;
            foreach (var channel in memento.EnabledChannels.Where(ch => ch.TriggerConfiguration.Mode.CurrentValue == TriggerMode.Auto))
            {
                var isValid = driverOperations.IsTriggerRouteValid(channel.Source.CurrentValue);
                if (!isValid)
                {
                    channel.TriggerConfiguration.StartTriggerSource.CurrentValue = "Immediate";
                    channel.TriggerConfiguration.Configure(driverOperations);
                }
                hasInvalidTriggerSource |= !isValid;
            }
            return hasInvalidTriggerSource;

        }
    }
}

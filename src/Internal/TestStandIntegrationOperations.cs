/*
 * Builds the session list that the TestStand export shows for this instrument, from the driver's
 * active sessions and the memento's channels. In the two sweep modes, entries come from the inner
 * sweep channel, plus the outer one in the two-channel case. Each sweep entry is marked not
 * exportable and carries the sweep-mode error. In other modes, each active session gets one entry
 * for the enabled source-and-sample channels it contains. Such an entry can be exported only if
 * the caller allowed export and the exclusion check passes. Two overrides give the base class the
 * pin-mapped channel filter and the session attribute list.
 */
using NationalInstruments.InstrumentFramework.Resources;
using NationalInstruments.InstrumentFramework.TestStandIntegration;
using Strings = NationalInstruments.InstrumentFramework.Vps.Resources.Strings;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.FeatureToggles;
using static NationalInstruments.InstrumentFramework.Converters.MonitorModeExtensions;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Fills in the instrument-specific parts that the base TestStand integration calls; all state
    /// is read through Memento and DriverOperations.
    /// </summary>
    internal sealed class TestStandIntegrationOperations : BaseTestStandIntegrationOperations<InstrumentMemento, IDriverOperations>
    {
        public TestStandIntegrationOperations(InstrumentMemento memento, IDriverOperations driverOperations)
            : base(memento, driverOperations)
        {
        }

        /// <summary>
        /// The incoming canExport and exportErrorMessage are used only outside sweep mode; every
        /// sweep entry gets false and the sweep-mode error instead.
        /// </summary>
        protected override IEnumerable<ITestStandSessionExportInformation> OnCollectTestStandSessionExportInformation(bool canExport, string exportErrorMessage)
        {
            var sessionsForTestStandExport = new List<ITestStandSessionExportInformation>();
            const string sessionName = "NI-DCPower";

            // Collected once; each branch below searches it by checking whether a session's
            // channel list contains a given source.
            var allActiveSessions = DriverOperations.TestStandDriverOperations.CollectActiveSessionInformation();
            if (Memento.SmuMode.CurrentValue.IsSweepMode())
            {
                var testStandError = Strings.TestStandExportErrorForSweepMode;

                // Single throws unless exactly one sweep channel is typed Inner, so sweep mode
                // depends on that invariant; the outer channel lookup below has the same
                // requirement.
                var firstSweepChannelSource = Channels.OfType<SweepChannel>().Single(channel => channel.SweepChannelType.CurrentValue == SweepChannelType.Inner).Source.CurrentValue;
                var firstSweepChannelDevice = DeviceManager.GetDeviceInformation(firstSweepChannelSource.GetDeviceNameFromChannelSource());

                if (Memento.SmuMode.CurrentValue == SmuMode.SingleChannelSweep)
                {
                    // First throws if no active session contains the inner sweep channel. The
                    // entry lists only the channel name because a single device is involved.
                    var activeSessionForFirstSourceChannel = allActiveSessions.First(s => s.Channels.Contains(firstSweepChannelSource));
                    sessionsForTestStandExport.Add(new TestStandSessionExportInformation(
                        new[] { firstSweepChannelDevice },
                        false, testStandError, sessionName, new[] { firstSweepChannelSource },
                        firstSweepChannelSource.GetChannelNameFromChannelSource(), activeSessionForFirstSourceChannel.ResourceName));
                }
                else
                {
                    var secondSweepChannelSource = Channels.OfType<SweepChannel>().Single(channel => channel.SweepChannelType.CurrentValue == SweepChannelType.Outer).Source.CurrentValue;
                    var secondSweepChannelDevice = DeviceManager.GetDeviceInformation(secondSweepChannelSource.GetDeviceNameFromChannelSource());

                    // Only a session holding both sweep channels gives one combined entry. Its
                    // channel text is the two full source strings joined by a comma, keeping
                    // device names because two devices may be involved.
                    var activeSessions = allActiveSessions.Where(s => s.Channels.Contains(firstSweepChannelSource) && s.Channels.Contains(secondSweepChannelSource));
                    if (activeSessions.Any())
                    {
                        var activeSessionForSourceChannels = activeSessions.First();
                        sessionsForTestStandExport.Add(new TestStandSessionExportInformation(
                            new[] { firstSweepChannelDevice, secondSweepChannelDevice },
                            false, testStandError, sessionName, new[] { firstSweepChannelSource, secondSweepChannelSource },
                            string.Join(",", firstSweepChannelSource, secondSweepChannelSource), activeSessionForSourceChannels.ResourceName));
                    }
                    else
                    {
                        // With no shared session, each channel gets its own entry, built without a
                        // resource name.
                        sessionsForTestStandExport.Add(new TestStandSessionExportInformation(
                            firstSweepChannelDevice, false, testStandError, sessionName, firstSweepChannelSource,
                            firstSweepChannelSource.GetChannelNameFromChannelSource()));
                        sessionsForTestStandExport.Add(new TestStandSessionExportInformation(
                            secondSweepChannelDevice, false, testStandError, sessionName, secondSweepChannelSource,
                            secondSweepChannelSource.GetChannelNameFromChannelSource()));
                    }
                }
            }
            else
            {
                // The exclusion check runs only while export is still allowed, so a refusal and
                // message passed in by the caller are not overwritten.
                if (canExport)
                {
                    (canExport, exportErrorMessage) = CheckForSourceAndSampleChannelExportExclusion();
                }

                // This is a deferred query, so it is evaluated again for each session in the loop
                // below.
                var sourceAndSampleChannels = from c in Channels.OfType<SourceAndSampleChannel>() where c.Enabled.CurrentValue select c.Source.CurrentValue;

                foreach (var sessionInfo in allActiveSessions)
                {
                    // A session with no enabled source-and-sample channels still adds an entry,
                    // with empty device and channel lists and an empty channel string.
                    var channelsForSession = sourceAndSampleChannels.Where(s => sessionInfo.Channels.Contains(s)).ToList();
                    var devicesForSession = channelsForSession.Select(s => s.GetDeviceNameFromChannelSource()).Distinct().Select(dn => DeviceManager.GetDeviceInformation(dn)).ToList();
                    // If the session spans more than one device, full source strings are kept so
                    // channels stay distinguishable. With one device or none, only channel names
                    // are joined.
                    var channelsFormatedForSession = devicesForSession.Count > 1 ? string.Join(",", channelsForSession) : string.Join(",", channelsForSession.Select(c => c.GetChannelNameFromChannelSource()));
                    sessionsForTestStandExport.Add(new TestStandSessionExportInformation(devicesForSession, canExport, exportErrorMessage, sessionName, channelsForSession, channelsFormatedForSession, sessionInfo.ResourceName)); ;
                }
            }

            return sessionsForTestStandExport;
        }

        /// <summary>
        /// Drops channels whose operating mode, read as an output cutoff, equals Disconnect. Cast
        /// throws if the base returns any IChannel that is not a Channel.
        /// </summary>
        protected override IEnumerable<IChannel> PinMappedChannelsForExport => base.PinMappedChannelsForExport.Cast<Channel>().Where(channel => (OutputCutoff)channel.OperatingMode.CurrentValue != OutputCutoff.Disconnect);

        /// <summary>
        /// Returns the first reason to refuse export, in a fixed order: control monitor mode; then,
        /// only when pin-centric export is toggled on and the pin map file is valid: a pin map
        /// without channel groups, forced legacy sessions, any merged channel, any advanced
        /// sequence. Otherwise it returns (true, empty string).
        /// </summary>
        private (bool, string) CheckForSourceAndSampleChannelExportExclusion()
        {
            var sourceAndSampleChannels = Channels.OfType<SourceAndSampleChannel>();

            if (Memento.MonitorMode.CurrentValue.IsControlMode(Memento.DebugStatus.CurrentValue))
            {
                return (false, InstrumentFramework.Resources.Strings.TestStandExportErrorForDebugControlMode);
            }
            else if (IFConvertersFeatureToggles.IsPinCentricTestStandExportEnabled && Memento.PinMapService.FileIsValid)
            {
                if (Memento.PinMapServiceIsValidAndContainsNoChannelGroups())
                {
                    return (false, Strings.TestStandExportErrorForLegacyPinMap);
                }
                else if (Memento.ShouldForceLegacySessions())
                {
                    return (false, Strings.TestStandExportErrorForLegacySessions);
                }
                else if (sourceAndSampleChannels.Any(ch => ch.MergedChannels.CurrentValue != MergedChannels.None))
                {
                    return (false, Strings.TestStandExportErrorForMergedChannels);
                }
                else if (sourceAndSampleChannels.Any(ch => ch.UsesAdvancedSequences))
                {
                    return (false, Strings.TestStandExportErrorForAdvancedSequences);
                }
            }

            return (true, string.Empty);
        }

        protected override IEnumerable<IAttributeDisplayInformation> CollectSessionAttributesForTestStandExport()
        {
            // The mode, power line frequency and overranging are always listed, each as its
            // current value string with a display label.
            var sessionAttributes = new List<IAttributeDisplayInformation>
            {
                AttributeDisplayInformationFactory.CreateAttributeDisplayInformation(Memento.SmuMode.CurrentValueAsString, Strings.Mode),
                AttributeDisplayInformationFactory.CreateAttributeDisplayInformation(Memento.PowerLineFrequency.CurrentValueAsString, Strings.PowerLineFrequency),
                AttributeDisplayInformationFactory.CreateAttributeDisplayInformation(Memento.EnableOverranging.CurrentValueAsString, Strings.Overranging)
            };
            // In waveform acquisition mode the waveform setting attributes follow the three
            // attributes above.
            if (Memento.SmuMode.CurrentValue == SmuMode.WaveformAcquisition)
            {
                sessionAttributes.AddRange(Memento.WaveformSettings.CollectMementoAttributesForTestStandExport());
            }

            return sessionAttributes;
        }

        private IEnumerable<IChannel> Channels => Memento.Channels;
    }
}

using System;
using System.Collections.Generic;
using NationalInstruments.InstrumentFramework.Converters;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// The part of the instrument state that the mode and operating-mode strategies, the channels and
    /// the on-the-fly attribute containers work with. It is implemented by <see cref="InstrumentMemento"/>.
    /// </summary>
    public interface IInstrumentMemento : IChannelCollection
    {
        /// <summary>
        /// Gets all channels of the instrument: source-and-sample, sweep and waveform preview channels.
        /// </summary>
        IEnumerable<IChannel> Channels { get; }

        /// <summary>
        /// Gets the attribute that tells whether the panel drives the hardware or only watches a session
        /// owned by a running test program.
        /// </summary>
        IEnumAttribute<MonitorMode> MonitorMode { get; }

        /// <summary>
        /// Gets the attribute that tells the state of the debug session the instrument takes part in.
        /// </summary>
        IEnumAttribute<DebugStatus> DebugStatus { get; }

        /// <summary>
        /// Gets the pin map service of the instrument.
        /// </summary>
        IPinMapService PinMapService { get; }

        /// <summary>
        /// Suspends the watching of state changes until the returned object is disposed, so that
        /// attribute changes made in between do not ask for another hardware update.
        /// </summary>
        /// <returns>An object that resumes the watching when disposed.</returns>
        IDisposable GuardStateChangeWatcher();

        /// <summary>
        /// Gets the source-and-sample channels that take part in the active SMU mode.
        /// </summary>
        /// <returns>The source-and-sample channels supported in the active SMU mode.</returns>
        internal IEnumerable<SourceAndSampleChannel> GetQualifyingChannelsForActiveSmuMode();

        /// <summary>
        /// Gets the source-and-sample channels that are in the given operating mode.
        /// </summary>
        /// <param name="operatingMode">The operating mode to look for.</param>
        /// <returns>The source-and-sample channels in <paramref name="operatingMode"/>.</returns>
        internal IEnumerable<SourceAndSampleChannel> GetChannelsInOperatingMode(OperatingMode operatingMode);
    }
}

// Stands in for the SMU and its driver: the host framework's side of the simulated driver (start/stop, sessions for the sequencer session export).
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.InstrumentFramework;
using NationalInstruments.InstrumentFramework.Vps;

namespace SimulatedSmu
{
    public sealed partial class SimulatedSmuDriverOperations : ITestStandDriverOperations
    {
        public IDeviceManager DeviceManager { get; }

        public ITestStandDriverOperations TestStandDriverOperations => this;

        /// <summary>Starts generation on every open session in the hardware start order: sequences and pulses run from now, sweeps are fetched from their first step.</summary>
        public void Start()
        {
            var now = DateTime.Now;
            foreach (var state in _sources.Values.Where(state => state.HasSession).OrderBy(state => _hardwareStartOrder.IndexOf(state.Name)))
            {
                state.GenerationStart = now;
                state.SweepPointsFetched = 0;
            }
        }

        public void Stop()
        {
            foreach (var state in _sources.Values)
            {
                state.GenerationStart = null;
            }
        }

        public void Abort()
        {
            Stop();
        }

        public void CloseHardwareSessions()
        {
            foreach (var state in _sources.Values.Where(state => state.HasSession))
            {
                AbortAndCloseSession(state.Name);
            }
        }

        /// <summary>Routes a hardware event of the source to a terminal; an empty terminal leaves it unrouted.</summary>
        public void ConfigureEventDestinationTerminal(string sourceName, Event hardwareEvent, string destinationTerminal)
        {
            State(sourceName).Set($"{nameof(ConfigureEventDestinationTerminal)}.{hardwareEvent}", destinationTerminal ?? string.Empty);
        }

        public IEnumerable<ITestStandSessionInformation> CollectActiveSessionInformation()
        {
            return _sources.Values
                .Where(state => state.HasSession)
                .GroupBy(state => state.SessionResourceName)
                .Select(session => new SimulatedSmuSessionInformation(session.Key, session.Select(state => state.Name).ToList()))
                .ToList();
        }

        private sealed class SimulatedSmuSessionInformation : ITestStandSessionInformation
        {
            public SimulatedSmuSessionInformation(string resourceName, IEnumerable<string> channels)
            {
                ResourceName = resourceName;
                Channels = channels;
            }

            public string ResourceName { get; }

            public IEnumerable<string> Channels { get; }
        }
    }
}

// Stands in for the SMU and its driver: what the simulated driver keeps per source (one channel of the device).
using System;
using System.Collections.Generic;
using System.Numerics;
using NationalInstruments.InstrumentFramework;
using NationalInstruments.InstrumentFramework.Vps;

namespace SimulatedSmu
{
    /// <summary>One step list of the simulated SMU: DC list or sweep steps (Mode null means "the configured operating mode").</summary>
    internal sealed record SimulatedSmuSequence(
        OperatingMode? Mode,
        double[] Levels,
        double[] DeltaTimes,
        bool DeltaTimeEnabled,
        SequenceBeginBehavior BeginBehavior,
        SequenceEndBehavior EndBehavior,
        bool? OutputEnabled);

    internal sealed class SimulatedSmuSourceState
    {
        private readonly Dictionary<string, object> _settings = new Dictionary<string, object>();

        public SimulatedSmuSourceState(string name, IDeviceInformation device, SimulatedSmuDeviceCapabilities deviceCapabilities)
        {
            Name = name;
            Device = device;
            DeviceCapabilities = deviceCapabilities;
            Capabilities = deviceCapabilities.CapabilitiesForSource(name);
        }

        public string Name { get; }

        public IDeviceInformation Device { get; }

        public SimulatedSmuDeviceCapabilities DeviceCapabilities { get; }

        public SimulatedSmuSourceCapabilities Capabilities { get; }

        // Session.
        public bool HasSession { get; set; }

        public bool InMultiChannelSession { get; set; }

        /// <summary>The resource name of the session the source is in: the source, or all sources of a multi-channel session.</summary>
        public string SessionResourceName { get; set; }

        public SessionType SessionType { get; set; }

        // Generation: when the output started (null = not generating) and what was fetched since.
        public DateTime? GenerationStart { get; set; }

        public int SweepPointsFetched { get; set; }

        public double LastVoltage { get; set; }

        public double LastAmperage { get; set; }

        // LCR compensation: measured fixture data per frequency and when each procedure last ran.
        public SortedDictionary<double, Complex> OpenData { get; } = new SortedDictionary<double, Complex>();

        public SortedDictionary<double, Complex> ShortData { get; } = new SortedDictionary<double, Complex>();

        public SortedDictionary<double, (Complex Reference, Complex Measured)> LoadData { get; } = new SortedDictionary<double, (Complex, Complex)>();

        public SortedDictionary<double, Complex> OpenCustomData { get; } = new SortedDictionary<double, Complex>();

        public SortedDictionary<double, Complex> ShortCustomData { get; } = new SortedDictionary<double, Complex>();

        public Dictionary<CableCompensationProcedureType, DateTime> CompensationLastPerformed { get; } = new Dictionary<CableCompensationProcedureType, DateTime>();

        /// <summary>Reads a stored setting; a setting never stored reads as the type's default.</summary>
        public T Get<T>(string key)
        {
            return _settings.TryGetValue(key, out var value) ? (T)value : default(T);
        }

        public void Set<T>(string key, T value)
        {
            _settings[key] = value;
        }
    }
}

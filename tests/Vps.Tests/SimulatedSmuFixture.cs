using System.Collections.Generic;
using System.Reflection;
using NationalInstruments.InstrumentFramework.Vps.Internal;
using SimulatedSmu;

namespace NationalInstruments.InstrumentFramework.Vps.Tests
{
    /// <summary>
    /// Builds the simulated SMU as the start does, plus the bare host channel and interface stand-ins
    /// that the plug-in's WPF-free parts are handed.
    /// </summary>
    internal static class SimulatedSmuFixture
    {
        public const string Source = "SMU1/0";

        public static DeviceManager CreateDeviceManager()
        {
            return new DeviceManager(new[] { new SimulatedSmuDevice("SMU1", 4) });
        }

        public static IDriverOperations CreateDriverOperations()
        {
            return (IDriverOperations)new SimulatedSmuDriverFactory().CreateDriverOperations(CreateDeviceManager());
        }

        public static ISourceCapabilities SourceCapabilities(IDeviceCapabilities deviceCapabilities, string source = Source)
        {
            return (ISourceCapabilities)deviceCapabilities.CapabilitiesForSource(new SourceIdentificationInformation(source, SimulatedSmuDevice.SimulatedProductIdentifier, "localhost"));
        }

        /// <summary>A host channel with nothing but its source, as the on-the-fly containers read it.</summary>
        public static IChannel CreateChannel(string source = Source)
        {
            return new SourceOnlyChannel(source);
        }

        /// <summary>
        /// A memento with no channels for the parts that only lock it or guard its state watcher (an
        /// interface with internal members, which <see cref="Stand{T}"/> cannot implement).
        /// </summary>
        public static IInstrumentMemento CreateMemento()
        {
            return new EmptyMemento();
        }

        /// <summary>Implements a host or plug-in interface; members named in <paramref name="members"/> return the given value, the rest their default.</summary>
        public static T Stand<T>(params (string Name, object Value)[] members)
        {
            object proxy = DispatchProxy.Create<T, Standing>();
            foreach (var (name, value) in members)
            {
                ((Standing)proxy).Members[name] = value;
            }
            return (T)proxy;
        }

        private sealed class SourceOnlyChannel : BaseChannel
        {
            public SourceOnlyChannel(string source)
                : base(new ChannelConstructorParameters(new ChannelSpecification(source, string.Empty, SimulatedSmuDevice.SimulatedProductIdentifier, DevicePresence.Active), null, null))
            {
            }
        }

        private sealed class EmptyMemento : IInstrumentMemento, System.IDisposable
        {
            public IEnumerable<IChannel> Channels { get; } = new List<IChannel>();

            public IEnumAttribute<Converters.MonitorMode> MonitorMode => null;

            public IEnumAttribute<DebugStatus> DebugStatus => null;

            public IPinMapService PinMapService => null;

            public System.IDisposable GuardStateChangeWatcher() => this;

            public void Dispose()
            {
            }

            IEnumerable<Vps.Internal.SourceAndSampleChannel> IInstrumentMemento.GetQualifyingChannelsForActiveSmuMode() => new List<Vps.Internal.SourceAndSampleChannel>();

            IEnumerable<Vps.Internal.SourceAndSampleChannel> IInstrumentMemento.GetChannelsInOperatingMode(OperatingMode operatingMode) => new List<Vps.Internal.SourceAndSampleChannel>();
        }

        public class Standing : DispatchProxy
        {
            public Dictionary<string, object> Members { get; } = new Dictionary<string, object>();

            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                string name = targetMethod.Name.StartsWith("get_") ? targetMethod.Name.Substring(4) : targetMethod.Name;
                if (Members.TryGetValue(name, out object value))
                {
                    return value;
                }
                return targetMethod.ReturnType.IsValueType && targetMethod.ReturnType != typeof(void) ? System.Activator.CreateInstance(targetMethod.ReturnType) : null;
            }
        }
    }
}

// Stands in for the SMU and its driver: the simulated SMU as the host's device manager lists it.
using NationalInstruments.InstrumentFramework;

namespace SimulatedSmu
{
    /// <summary>A simulated SMU named like "SMU1" whose channels are "SMU1/0", "SMU1/1", ...</summary>
    public sealed class SimulatedSmuDevice : IDeviceInformation
    {
        /// <summary>The product identifier the simulated SMU reports.</summary>
        public const ulong SimulatedProductIdentifier = 4242;

        public SimulatedSmuDevice(string name, int channelCount)
        {
            Name = name;
            DeviceCapabilities = new SimulatedSmuDeviceCapabilities(name, channelCount);
            DeviceIdentificationInformation = new DeviceIdentificationInformation(name, ProductIdentifier, Server);
        }

        public string Name { get; }

        public ulong ProductIdentifier => SimulatedProductIdentifier;

        public string Server => "localhost";

        public DevicePresence DevicePresence { get; set; } = DevicePresence.Active;

        /// <summary>The stand-in takes the place of a physical SMU, so it reports itself as one.</summary>
        public bool IsSimulated => false;

        public string ChassisOrParentName => "Chassis1";

        public DeviceIdentificationInformation DeviceIdentificationInformation { get; }

        public IDeviceCapabilities DeviceCapabilities { get; }
    }
}

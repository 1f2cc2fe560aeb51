// Stand-in for the host application's device manager: the devices that device discovery found, as a plain list.
using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.InstrumentFramework
{
    public class DeviceManager : IDeviceManager
    {
        private readonly List<IDeviceInformation> _devices;

        public DeviceManager(IEnumerable<IDeviceInformation> devices)
        {
            _devices = devices.ToList();
        }

        public IEnumerable<string> Sources => _devices.SelectMany(device => device.DeviceCapabilities.Sources);

        public IEnumerable<IDeviceInformation> PreferredDevices => _devices.Where(device => device.DevicePresence == DevicePresence.Active);

        public IEnumerable<DeviceIdentificationInformation> DeviceIdentificationInformations => _devices.Select(device => device.DeviceIdentificationInformation);

        public IDeviceInformation GetDeviceInformation(DeviceIdentificationInformation deviceIdentificationInformation)
        {
            return _devices.FirstOrDefault(device => device.DeviceIdentificationInformation.Equals(deviceIdentificationInformation))
                ?? _devices.FirstOrDefault(device => device.Name == deviceIdentificationInformation?.Name);
        }

        public IDeviceInformation GetDeviceInformation(string deviceName)
        {
            return _devices.FirstOrDefault(device => device.Name == deviceName);
        }

        public IDeviceInformation GetDeviceInformation(Func<IDeviceInformation, bool> predicate, DeviceType deviceType)
        {
            return _devices.FirstOrDefault(predicate);
        }

        public IDeviceCapabilities GetDeviceCapabilitiesForSource(string sourceName)
        {
            return _devices.Select(device => device.DeviceCapabilities).FirstOrDefault(capabilities => capabilities.Sources.Contains(sourceName));
        }

        public IDeviceCapabilities GetDeviceCapabilitiesForSource(SourceIdentificationInformation sourceIdentificationInformation)
        {
            return GetDeviceCapabilitiesForSource(sourceIdentificationInformation.Source);
        }
    }
}

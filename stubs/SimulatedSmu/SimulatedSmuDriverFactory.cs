// Stands in for the SMU and its driver: the driver factory the host asks for the simulated SMU's driver and its helpers.
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.InstrumentFramework;

namespace SimulatedSmu
{
    /// <summary>Hands out the simulated driver for the devices of a device manager, with its name validator and exception translator.</summary>
    public sealed class SimulatedSmuDriverFactory : IDriverFactory
    {
        private readonly SimulatedSmuDriverUtility _driverUtility = new SimulatedSmuDriverUtility();

        public IDriverUtility DriverUtility => _driverUtility;

        public NationalInstruments.InstrumentFramework.IDriverOperations CreateDriverOperations(IDeviceManager deviceManager)
        {
            _driverUtility.DeviceManager = deviceManager;
            return new SimulatedSmuDriverOperations(deviceManager);
        }

        public INameValidator CreateNameValidator()
        {
            return new SimulatedSmuNameValidator();
        }

        public IExceptionTranslator CreateDriverExceptionTranslator()
        {
            return new SimulatedSmuExceptionTranslator();
        }
    }

    /// <summary>The session helpers of the driver; knows which trigger terminals the simulated devices offer.</summary>
    public sealed class SimulatedSmuDriverUtility : IDriverUtility, ISessionOperations, ITerminalsInformation
    {
        public IDeviceManager DeviceManager { get; set; }

        public ITerminalsInformation TerminalsInformation => this;

        /// <summary>The start triggers of every channel plus the chassis trigger lines.</summary>
        public IReadOnlyCollection<string> GetAvailableTerminals()
        {
            var devices = Devices().ToList();
            return devices.SelectMany(StartTriggerTerminals)
                .Concat(devices.SelectMany(device => device.EventDestinationTerminals(null)).Distinct())
                .ToList();
        }

        /// <summary>The start triggers the channels of the given devices export.</summary>
        public IReadOnlyCollection<string> GetTerminalsForDevices(IEnumerable<string> deviceNames)
        {
            var names = deviceNames.ToList();
            return Devices().Where(device => names.Contains(device.DeviceName)).SelectMany(StartTriggerTerminals).ToList();
        }

        private static IEnumerable<string> StartTriggerTerminals(SimulatedSmuDeviceCapabilities device)
        {
            return device.Sources.Select(source => $"/{device.DeviceName}/Engine{source.Substring(source.LastIndexOf('/') + 1)}/StartTrigger");
        }

        private IEnumerable<SimulatedSmuDeviceCapabilities> Devices()
        {
            return DeviceManager == null
                ? Enumerable.Empty<SimulatedSmuDeviceCapabilities>()
                : DeviceManager.DeviceIdentificationInformations
                    .Select(deviceIdInfo => DeviceManager.GetDeviceInformation(deviceIdInfo).DeviceCapabilities)
                    .OfType<SimulatedSmuDeviceCapabilities>();
        }
    }

    /// <summary>The simulated driver's name validator, which the driver factory hands out.</summary>
    public sealed class SimulatedSmuNameValidator : INameValidator
    {
    }

    /// <summary>Turns the simulated driver's errors into messages that name their origin; other exceptions pass unchanged.</summary>
    public sealed class SimulatedSmuExceptionTranslator : IExceptionTranslator
    {
        public Exception Translate(Exception exception)
        {
            return exception is SimulatedSmuException
                ? new InvalidOperationException($"Simulated SMU: {exception.Message}", exception)
                : exception;
        }
    }
}

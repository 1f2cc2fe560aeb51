// Stand-in for the host application's instrument framework: driver operations, driver factory, device manager, device information and capabilities.
using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.InstrumentFramework
{
    public enum DevicePresence
    {
        Active,
        Available,
        NotPresent
    }

    public enum DeviceType
    {
        Sourcemeter
    }

    public enum SessionType
    {
        Default
    }

    public sealed class SourceIdentificationInformation : IEquatable<SourceIdentificationInformation>
    {
        public SourceIdentificationInformation(string source, ulong productIdentifier, string server)
        {
            Source = source;
            ProductIdentifier = productIdentifier;
            Server = server;
        }

        public string Source { get; }

        public ulong ProductIdentifier { get; }

        public string Server { get; }

        public bool Equals(SourceIdentificationInformation other)
        {
            return other != null && other.Source == Source && other.ProductIdentifier == ProductIdentifier && other.Server == Server;
        }

        public override bool Equals(object obj) => Equals(obj as SourceIdentificationInformation);

        public override int GetHashCode() => (Source ?? string.Empty).GetHashCode() ^ ProductIdentifier.GetHashCode();

        public override string ToString() => Source;
    }

    public sealed class DeviceIdentificationInformation : IEquatable<DeviceIdentificationInformation>
    {
        public DeviceIdentificationInformation(string name, ulong productIdentifier, string server)
        {
            Name = name;
            ProductIdentifier = productIdentifier;
            Server = server;
        }

        public string Name { get; }

        public ulong ProductIdentifier { get; }

        public string Server { get; }

        public bool Equals(DeviceIdentificationInformation other)
        {
            return other != null && other.Name == Name && other.ProductIdentifier == ProductIdentifier && other.Server == Server;
        }

        public override bool Equals(object obj) => Equals(obj as DeviceIdentificationInformation);

        public override int GetHashCode() => (Name ?? string.Empty).GetHashCode() ^ ProductIdentifier.GetHashCode();

        public override string ToString() => Name;
    }

    public interface ISourceCapabilities
    {
        IEnumerable<IRange> VoltageLevelRanges { get; }

        IEnumerable<IRange> AmperageLevelRanges { get; }

        bool IsSourceInUse { get; }
    }

    public interface IDeviceCapabilities
    {
        IEnumerable<string> Sources { get; }

        ISourceCapabilities CapabilitiesForSource(SourceIdentificationInformation sourceIdentificationInformation);
    }

    public interface IDeviceInformation
    {
        string Name { get; }

        ulong ProductIdentifier { get; }

        string Server { get; }

        DevicePresence DevicePresence { get; }

        bool IsSimulated { get; }

        string ChassisOrParentName { get; }

        DeviceIdentificationInformation DeviceIdentificationInformation { get; }

        IDeviceCapabilities DeviceCapabilities { get; }
    }

    public interface IDeviceManager
    {
        IEnumerable<string> Sources { get; }

        IEnumerable<IDeviceInformation> PreferredDevices { get; }

        IEnumerable<DeviceIdentificationInformation> DeviceIdentificationInformations { get; }

        IDeviceInformation GetDeviceInformation(DeviceIdentificationInformation deviceIdentificationInformation);

        IDeviceInformation GetDeviceInformation(string deviceName);

        IDeviceInformation GetDeviceInformation(Func<IDeviceInformation, bool> predicate, DeviceType deviceType);

        IDeviceCapabilities GetDeviceCapabilitiesForSource(string sourceName);

        IDeviceCapabilities GetDeviceCapabilitiesForSource(SourceIdentificationInformation sourceIdentificationInformation);
    }

    public interface ITestStandSessionInformation
    {
        string ResourceName { get; }

        IEnumerable<string> Channels { get; }
    }

    public interface ITestStandDriverOperations
    {
        IEnumerable<ITestStandSessionInformation> CollectActiveSessionInformation();
    }

    public interface IDriverOperations
    {
        IDeviceManager DeviceManager { get; }

        ITestStandDriverOperations TestStandDriverOperations { get; }

        void Start();

        void Stop();

        void Abort();

        void CloseHardwareSessions();
    }

    public interface ITerminalsInformation
    {
        IReadOnlyCollection<string> GetAvailableTerminals();

        IReadOnlyCollection<string> GetTerminalsForDevices(IEnumerable<string> deviceNames);
    }

    public interface IDriverUtility
    {
        ITerminalsInformation TerminalsInformation { get; }
    }

    public interface ISessionOperations
    {
    }

    public interface INameValidator
    {
    }

    public interface IExceptionTranslator
    {
        Exception Translate(Exception exception);
    }

    public interface IDriverFactory
    {
        IDriverUtility DriverUtility { get; }

        IDriverOperations CreateDriverOperations(IDeviceManager deviceManager);

        INameValidator CreateNameValidator();

        IExceptionTranslator CreateDriverExceptionTranslator();
    }

    public interface ISynchronizationOperations<TEvent>
    {
        void ConfigureEventDestinationTerminal(string sourceName, TEvent hardwareEvent, string destinationTerminal);
    }

    public abstract class BaseCompositeDeviceCapabilities<TDeviceCapabilities> : IDeviceCapabilities, Debug.IRemoteDebugAttributeAccessor
        where TDeviceCapabilities : class, IDeviceCapabilities
    {
        protected BaseCompositeDeviceCapabilities(IDeviceManager deviceManager)
        {
            DeviceManager = deviceManager;
        }

        public IDeviceManager DeviceManager { get; }

        public IEnumerable<string> Sources => DeviceManager.Sources;

        public ISourceCapabilities CapabilitiesForSource(SourceIdentificationInformation sourceIdentificationInformation)
        {
            return DeviceManager.GetDeviceCapabilitiesForSource(sourceIdentificationInformation).CapabilitiesForSource(sourceIdentificationInformation);
        }
    }
}

namespace NationalInstruments.InstrumentFramework.Debug
{
    public interface IDriverOperations
    {
    }

    public interface IRemoteDebugAttributeAccessor
    {
    }
}

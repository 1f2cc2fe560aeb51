// Stand-in for the host application's instrument framework: sequencer session export operations and the configuration lexicon (JSON exchange of attribute values).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace NationalInstruments.InstrumentFramework
{
    public interface IAttributeDisplayInformation
    {
    }

    public sealed class AttributeDisplayInformation : IAttributeDisplayInformation
    {
        public AttributeDisplayInformation(string value, string name, string source)
        {
            Value = value;
            Name = name;
            Source = source;
        }

        public string Value { get; }

        public string Name { get; }

        public string Source { get; }
    }

    public static class AttributeDisplayInformationFactory
    {
        public static IAttributeDisplayInformation CreateAttributeDisplayInformation(string value, string name)
        {
            return new AttributeDisplayInformation(value, name, string.Empty);
        }

        public static IAttributeDisplayInformation CreateChannelAttributeDisplayInformation(string value, string name, string source)
        {
            return new AttributeDisplayInformation(value, name, source);
        }
    }

    public interface IConfigurationLexicon
    {
        string ActiveFunction { get; }

        void ExchangeConfiguration<T>(JContainer container, string key, IAttribute<T> attribute, bool export);

        void ExchangeConfiguration(JContainer container, string key, IConfigurationExchange configurationExchange, bool export);
    }

    public interface IConfigurationExchange
    {
        void ExchangeConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export);
    }

    public abstract class BaseConfigurationLexicon : IConfigurationLexicon
    {
        public abstract string InstrumentCategory { get; }

        public string ActiveFunction => "Active Function";

        public virtual string GetFunction(JContainer container)
        {
            return container[ActiveFunction]?.ToString() ?? string.Empty;
        }

        public void ExchangeConfiguration<T>(JContainer container, string key, IAttribute<T> attribute, bool export)
        {
            if (export)
            {
                container[key] = attribute.CurrentValue == null ? JValue.CreateNull() : JToken.FromObject(attribute.CurrentValue);
            }
            else if (container[key] is JToken token && token.Type != JTokenType.Null)
            {
                attribute.CurrentValue = token.ToObject<T>();
            }
        }

        public void ExchangeConfiguration(JContainer container, string key, IConfigurationExchange configurationExchange, bool export)
        {
            if (export)
            {
                var child = new JObject();
                configurationExchange.ExchangeConfiguration(this, child, true);
                container[key] = child;
            }
            else if (container[key] is JContainer child)
            {
                configurationExchange.ExchangeConfiguration(this, child, false);
            }
        }
    }
}

namespace NationalInstruments.InstrumentFramework.TestStandIntegration
{
    public interface ITestStandIntegrationOperations
    {
        IEnumerable<ITestStandSessionExportInformation> CollectTestStandSessionExportInformation(bool canExport, string exportErrorMessage);

        IEnumerable<IAttributeDisplayInformation> CollectSessionAttributesForTestStandExport();
    }

    public interface ITestStandSessionExportInformation
    {
    }

    public sealed class TestStandSessionExportInformation : ITestStandSessionExportInformation
    {
        public TestStandSessionExportInformation(IEnumerable<IDeviceInformation> devices, bool canExport, string exportErrorMessage, string sessionName, IEnumerable<string> channels, string channelList, string resourceName)
        {
            Devices = devices.ToList();
            CanExport = canExport;
            ExportErrorMessage = exportErrorMessage;
            SessionName = sessionName;
            Channels = channels.ToList();
            ChannelList = channelList;
            ResourceName = resourceName;
        }

        public TestStandSessionExportInformation(IDeviceInformation device, bool canExport, string exportErrorMessage, string sessionName, string channel, string channelList)
            : this(new[] { device }, canExport, exportErrorMessage, sessionName, new[] { channel }, channelList, string.Empty)
        {
        }

        public IEnumerable<IDeviceInformation> Devices { get; }

        public bool CanExport { get; }

        public string ExportErrorMessage { get; }

        public string SessionName { get; }

        public IEnumerable<string> Channels { get; }

        public string ChannelList { get; }

        public string ResourceName { get; }
    }

    public abstract class BaseTestStandIntegrationOperations<TMemento, TDriverOperations> : ITestStandIntegrationOperations
        where TMemento : BaseInstrumentMemento
        where TDriverOperations : class, IDriverOperations
    {
        protected BaseTestStandIntegrationOperations(TMemento memento, TDriverOperations driverOperations)
        {
            Memento = memento;
            DriverOperations = driverOperations;
        }

        protected TMemento Memento { get; }

        protected TDriverOperations DriverOperations { get; }

        protected IDeviceManager DeviceManager => Memento.DeviceManager;

        protected virtual IEnumerable<IChannel> PinMappedChannelsForExport =>
            Memento.Channels.Where(channel => !string.IsNullOrEmpty(channel.PinSiteConfiguration.Pin.CurrentValue)).ToList();

        public IEnumerable<ITestStandSessionExportInformation> CollectTestStandSessionExportInformation(bool canExport, string exportErrorMessage)
        {
            return OnCollectTestStandSessionExportInformation(canExport, exportErrorMessage);
        }

        IEnumerable<IAttributeDisplayInformation> ITestStandIntegrationOperations.CollectSessionAttributesForTestStandExport()
        {
            return CollectSessionAttributesForTestStandExport();
        }

        protected abstract IEnumerable<ITestStandSessionExportInformation> OnCollectTestStandSessionExportInformation(bool canExport, string exportErrorMessage);

        protected virtual IEnumerable<IAttributeDisplayInformation> CollectSessionAttributesForTestStandExport()
        {
            return Enumerable.Empty<IAttributeDisplayInformation>();
        }
    }
}

/*
 * Contract that exposes an ordered sequence of channels and configures the driver from an
 * instrument memento.
 */
using System.Collections.Generic;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal interface IHardwareStartTriggersConfigurationStrategy
    {
        IEnumerable<SourceAndSampleChannel> ChannelsStartOrder { get; }
        void Configure(InstrumentMemento memento, IDriverOperations driverOperations);
    }
}

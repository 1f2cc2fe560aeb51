/*
 * Public contract for an object tied to one owning channel that writes its driver attributes and
 * reads them back, each time through driver operations and an instrument memento.
 */
using NationalInstruments.InstrumentFramework;
using NationalInstruments.InstrumentFramework.Vps.Internal;


namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    public interface IOnTheFlyDriverAttributeContainer
    {
        IChannel OwningChannel { get; }

        void ConfigureDriverAttributes(IDriverOperations driverOperations, IInstrumentMemento instrumentMemento);
        void QueryDriverAttributes(IDriverOperations driverOperations, IInstrumentMemento instrumentMemento);
    }
}

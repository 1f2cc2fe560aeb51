/*
 * Trigger settings contract on top of configuration exchange, holding the mode and start trigger
 * source attributes. It copies itself for another channel, refreshes its attributes from terminal
 * lists, configures and queries the driver, and builds labeled tier-two attributes.
 */
using System.Collections.Generic;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal interface ITriggerConfiguration : IConfigurationExchange
    {
        IEnumAttribute<TriggerMode> Mode { get; }
        IEnumAttribute<string> StartTriggerSource { get; }

        bool SupportsHardwareStartSynchronization { get; }

        ITriggerConfiguration Duplicate(Channel channel);

        void UpdateAttributes(IReadOnlyCollection<string> selectedTerminals, IReadOnlyCollection<string> otherTerminals);

        void Configure(IDriverOperations driverOperations);

        void Query(IDriverOperations driverOperations, BatchedAttributeSetter batchedAttributeSetter, IInstrumentMemento memento);

        IEnumerable<IAttribute> CollectSynchronizedAttributes();

        void BuildTierTwoViewModelAttributes(ITierTwoViewModelAttributeBuilder builder, string label);
    }
}

using System.Collections.Generic;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Provides information on whether the instrument is auto synchronized and which channels are synchronized.
    /// </summary>
    internal sealed class HardwareSynchronizationInformation
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HardwareSynchronizationInformation"/> class.
        /// </summary>
        public HardwareSynchronizationInformation()
        {
            // All three are read-only and refreshed on initialize. Their defaults (false, 0 and
            // empty) are the same values that ResetHardwareSynchronizationInformation restores.
            IsInstrumentAutoSynchronized = AttributeFactory.CreateBooleanAttribute(AttributeAccessBehavior.AlwaysReadOnly, UpdateBehavior.UpdateOnInitialize, new HelpSource("Vps.IsInstrumentAutoSynchronized"), false);
            // The count range is 0 to 0x7fffffff, the largest Int32.
            NumberOfChannelsAutoSynchronized = AttributeFactory.CreateIntegerAttribute(AttributeAccessBehavior.AlwaysReadOnly, UpdateBehavior.UpdateOnInitialize, new HelpSource("Vps.NumberOfChannelsAutoSynchronized"), UnitsFactory.CreateIntegerUnits(NationalInstruments.Units.Dimensionless), 0, 0x7fffffff, 0);
            AutoSynchronizedChannels = AttributeFactory.CreateStringAttribute(AttributeAccessBehavior.AlwaysReadOnly, UpdateBehavior.UpdateOnInitialize, new HelpSource("Vps.AutoSynchronizedChannels"), "");
        }

        /// <summary>
        /// Gets the IsInstrumentSynchronized attribute.
        /// </summary>
        public IBooleanAttribute IsInstrumentAutoSynchronized { get; }

        /// <summary>
        /// Gets the NumberOfChannelsAutoSynchronized attribute.
        /// </summary>
        public IIntegerAttribute NumberOfChannelsAutoSynchronized { get; }

        /// <summary>
        /// Gets the AutoSynchronizedChannels attribute.
        /// </summary>
        public IStringAttribute AutoSynchronizedChannels { get; }

        /// <summary>
        /// Retrieves a collection of all synchronized attributes.
        /// </summary>
        /// <returns>A collection of synchronized attributes.</returns>
        public IEnumerable<IAttribute> CollectSynchronizedAttributes()
        {
            // A new list is built on every call, so callers cannot change the stored set.
            return new List<IAttribute>()
            {
                IsInstrumentAutoSynchronized,
                NumberOfChannelsAutoSynchronized,
                AutoSynchronizedChannels
            };
        }

        /// <summary>
        /// Resets <see cref="IsInstrumentAutoSynchronized"/>, <see cref="NumberOfChannelsAutoSynchronized"/>,
        /// and <see cref="AutoSynchronizedChannels"/> to their default values.
        /// </summary>
        public void ResetHardwareSynchronizationInformation()
        {
            // Clears the flag, the channel count and the channel list together so they never
            // disagree.
            IsInstrumentAutoSynchronized.CurrentValue = false;
            NumberOfChannelsAutoSynchronized.CurrentValue = 0;
            AutoSynchronizedChannels.CurrentValue = "";
        }
    }
}

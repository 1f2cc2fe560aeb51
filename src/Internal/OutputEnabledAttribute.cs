/*
 * Boolean attribute for a channel's output enable state, written to and read back from the
 * instrument by the driver layer and stored under the key OutputEnabled.
 */
using NationalInstruments.InstrumentFramework;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal sealed class OutputEnabledAttribute : BooleanAttribute, IDriverAttribute
    {
        private const string Name = "OutputEnabled";

        internal OutputEnabledAttribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, IHelpSource helpSource, bool value, string trueValueAsString, string falseValueAsString)
            : base(accessBehavior, updateBehavior, helpSource, value, trueValueAsString, falseValueAsString)
        {
        }

        /// <summary>
        /// Copy constructor; the source must be a BooleanAttribute or the cast throws
        /// InvalidCastException.
        /// </summary>
        internal OutputEnabledAttribute(IDriverAttribute that)
            : base((BooleanAttribute)that)
        {
        }

        public string Grouping => string.Empty;

        public string SerializationKey => Name;

        public string Tag => Name;

        /// <summary>
        /// Sends CurrentValue for the channel's source; the driver operations passed in must also
        /// implement the Vps IDriverOperations, or the cast throws.
        /// </summary>
        public void Configure(NationalInstruments.InstrumentFramework.IDriverOperations driverOperations, IChannelParameters channelParameters)
        {
            ((IDriverOperations)driverOperations).ConfigureOutputEnable(channelParameters.Source, CurrentValue);
        }

        public void Query(NationalInstruments.InstrumentFramework.IDriverOperations driverOperations, IChannelParameters channelParameters)
        {
            // Overwrites CurrentValue with the state read back from the instrument.
            CurrentValue = ((IDriverOperations)driverOperations).QueryOutputEnabled(channelParameters.Source);
        }

        /// <summary>
        /// Both Duplicate paths return a new copy made by the copy constructor.
        /// </summary>
        public override IBooleanAttribute Duplicate()
        {
            return new OutputEnabledAttribute(this);
        }

        IDriverAttribute IDriverAttribute.Duplicate()
        {
            return new OutputEnabledAttribute(this);
        }
    }
}

/*
 * Enum attribute for a channel's merged channels that is read from the driver and never written to
 * it. Query casts the framework's driver operations to this package's IDriverOperations and stores
 * the result of QueryMergedChannels for the channel's source, while Configure does nothing. Both
 * Duplicate paths copy through the constructor that takes an existing attribute.
 */
using System.Collections.Generic;
using NationalInstruments.InstrumentFramework.Vps.Resources;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Attribute describing the merged channels of a channel.
    /// </summary>
    internal sealed class MergedChannelsAttribute : EnumAttribute<MergedChannels>, IDriverAttribute
    {
        private const string Name = "MergedChannels";

        // Creates a new instance of the MergedChannels Enum Attribute
        internal MergedChannelsAttribute(
            AttributeAccessBehavior accessBehavior,
            UpdateBehavior updateBehavior,
            IHelpSource helpSource,
            IDictionary<MergedChannels, IEnumValueInformation> supportedEnumPairs,
            MergedChannels defaultValue)
            : base(
                accessBehavior,
                updateBehavior,
                helpSource,
                supportedEnumPairs,
                defaultValue)
        {
        }

        /// <summary>
        /// Casts the given attribute to EnumAttribute&lt;MergedChannels&gt;, so passing any other
        /// attribute type throws InvalidCastException.
        /// </summary>
        internal MergedChannelsAttribute(IDriverAttribute that)
            : base((EnumAttribute<MergedChannels>)that)
        {
        }

        #region IDriverAttribute implementation

        public string Grouping => string.Empty;
        public string SerializationKey => Name;
        public string Tag => Name;

        public void Configure(NationalInstruments.InstrumentFramework.IDriverOperations driverOperations, IChannelParameters channelParameters)
        {
            // This is a read-only channel property
        }

        public void Query(NationalInstruments.InstrumentFramework.IDriverOperations driverOperations, IChannelParameters channelParameters)
        {
            // Throws InvalidCastException if the driver operations object does not implement the
            // package-specific interface.
            CurrentValue = ((IDriverOperations)driverOperations).QueryMergedChannels(channelParameters.Source);
        }

        public override IEnumAttribute<MergedChannels> Duplicate()
        {
            return new MergedChannelsAttribute(this);
        }

        IDriverAttribute IDriverAttribute.Duplicate()
        {
            return new MergedChannelsAttribute(this);
        }

        #endregion
    }
}

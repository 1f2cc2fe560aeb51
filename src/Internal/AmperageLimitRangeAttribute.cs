/*
 * Wraps the amperage limit range as an enum attribute over doubles, with the supported values
 * taken from the dictionary given to the constructor. Query reads the range for the channel's
 * source into CurrentValue. Configure is empty, so the driver's limit range is only ever read
 * here, never written.
 */
using System.Collections.Generic;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Models the application's amperage limit range.
    /// </summary>
    internal sealed class AmperageLimitRangeAttribute : EnumAttribute<double>, IDriverAttribute
    {
        private const string Name = "AmperageLimitRange";

        internal AmperageLimitRangeAttribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, IHelpSource helpSource, IDictionary<double, IEnumValueInformation> supportedEnumPairs, double defaultValue)
            : base(accessBehavior, updateBehavior, helpSource, supportedEnumPairs, defaultValue)
        { }

        /// <summary>
        /// Copy constructor used by both Duplicate overloads; the argument must be an
        /// EnumAttribute&lt;double&gt; or the cast throws.
        /// </summary>
        internal AmperageLimitRangeAttribute(IDriverAttribute that)
            : base((EnumAttribute<double>)that) { }

        public string Grouping => string.Empty;

        public string SerializationKey => Name;

        public string Tag => Name;

        public void Configure(NationalInstruments.InstrumentFramework.IDriverOperations driverOperations, IChannelParameters channelParameters)
        { }

        public void Query(NationalInstruments.InstrumentFramework.IDriverOperations driverOperations, IChannelParameters channelParameters)
        {
            ((IDriverOperations)driverOperations).QueryAmperageLimitRange(channelParameters.Source, out double amperageLimitRange);
            base.CurrentValue = amperageLimitRange;
        }

        public override IEnumAttribute<double> Duplicate() => new AmperageLimitRangeAttribute(this);

        IDriverAttribute IDriverAttribute.Duplicate() => new AmperageLimitRangeAttribute(this);
    }
}

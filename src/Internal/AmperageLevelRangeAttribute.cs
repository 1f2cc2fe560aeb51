/*
 * Wraps the amperage level range as an enum attribute over doubles, with the supported values
 * taken from the dictionary given to the constructor. Only Query touches the driver, reading the
 * range for the channel's source into CurrentValue. Configure does nothing, so this attribute
 * never writes a range to the driver.
 */
using System.Collections.Generic;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Models the application's amperage level range.
    /// </summary>
    internal sealed class AmperageLevelRangeAttribute : EnumAttribute<double>, IDriverAttribute
    {
        private const string Name = "AmperageLevelRange";

        internal AmperageLevelRangeAttribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, IHelpSource helpSource, IDictionary<double, IEnumValueInformation> supportedEnumPairs, double defaultValue)
            : base(accessBehavior, updateBehavior, helpSource, supportedEnumPairs, defaultValue) { }

        /// <summary>
        /// Copy constructor used by both Duplicate overloads; the argument must be an
        /// EnumAttribute&lt;double&gt; or the cast throws.
        /// </summary>
        internal AmperageLevelRangeAttribute(IDriverAttribute that)
            : base((EnumAttribute<double>)that) { }

        public string Grouping => string.Empty;

        public string SerializationKey => Name;

        public string Tag => Name;

        public void Configure(NationalInstruments.InstrumentFramework.IDriverOperations driverOperations, IChannelParameters channelParameters)
        { }

        /// <summary>
        /// Casts to this package's IDriverOperations and overwrites CurrentValue with whatever
        /// range the driver reports.
        /// </summary>
        public void Query(NationalInstruments.InstrumentFramework.IDriverOperations driverOperations, IChannelParameters channelParameters)
        {
            ((IDriverOperations)driverOperations).QueryAmperageLevelRange(channelParameters.Source, out double amperageLevelRange);
            base.CurrentValue = amperageLevelRange;
        }

        public override IEnumAttribute<double> Duplicate() => new AmperageLevelRangeAttribute(this);

        IDriverAttribute IDriverAttribute.Duplicate() => new AmperageLevelRangeAttribute(this);
    }
}

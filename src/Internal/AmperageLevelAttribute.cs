/*
 * Wraps the amperage level as a coercible double attribute that the driver can configure and query
 * for the channel named by the channel parameters' source. Configure writes CurrentValue to the
 * driver, and Query reads the driver's value back into CurrentValue. Both Duplicate overloads copy
 * through the constructor that takes an IDriverAttribute.
 */
namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Models the application's amperage level.
    /// </summary>
    internal sealed class AmperageLevelAttribute : DoubleCoercibleAttribute, IDriverAttribute
    {
        /// <summary>
        /// Serves as both the serialization key and the tag.
        /// </summary>
        private const string Name = "AmperageLevel";

        internal AmperageLevelAttribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, HelpSource helpSource, double minimum, double maximum, double value, double interval, DoubleValueFormatter valueFormatter)
            : base(accessBehavior, updateBehavior, helpSource, minimum, maximum, value, interval, valueFormatter) { }

        /// <summary>
        /// Copy constructor; the argument must be a DoubleCoercibleAttribute or the cast throws.
        /// </summary>
        internal AmperageLevelAttribute(IDriverAttribute that)
            : base((DoubleCoercibleAttribute)that) { }

        public string Grouping => string.Empty;

        public string SerializationKey => Name;

        public string Tag => Name;

        /// <summary>
        /// The driver operations argument is cast to this package's IDriverOperations, and a
        /// different implementation throws InvalidCastException.
        /// </summary>
        public void Configure(NationalInstruments.InstrumentFramework.IDriverOperations driverOperations, IChannelParameters channelParameters)
        {
            ((IDriverOperations)driverOperations).ConfigureAmperageLevel(channelParameters.Source, base.CurrentValue);
        }

        public void Query(NationalInstruments.InstrumentFramework.IDriverOperations driverOperations, IChannelParameters channelParameters)
        {
            ((IDriverOperations)driverOperations).QueryAmperageLevel(channelParameters.Source, out var amperageLevel);
            base.CurrentValue = amperageLevel;
        }

        public override IDoubleAttribute Duplicate() => new AmperageLevelAttribute(this);

        IDriverAttribute IDriverAttribute.Duplicate() => new AmperageLevelAttribute(this);
    }
}

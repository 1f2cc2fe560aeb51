/*
 * Wraps the high amperage limit as a coercible double attribute. Configure writes its CurrentValue
 * to the driver for the channel's source, and Query reads it back.
 */
namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Models the application's amperage limit high.
    /// </summary>
    internal sealed class AmperageLimitHighAttribute : DoubleCoercibleAttribute, IDriverAttribute
    {
        private const string Name = "AmperageLimitHigh";

        /// <summary>
        /// Minimum, maximum, starting value, interval and formatter go straight to the base
        /// coercible attribute.
        /// </summary>
        internal AmperageLimitHighAttribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, HelpSource helpSource, double minimum, double maximum, double value, double interval, DoubleValueFormatter valueFormatter)
            : base(accessBehavior, updateBehavior, helpSource, minimum, maximum, value, interval, valueFormatter) { }

        internal AmperageLimitHighAttribute(IDriverAttribute that)
            : base((DoubleCoercibleAttribute)that) { }

        public string Grouping => string.Empty;

        public string SerializationKey => Name;

        public string Tag => Name;

        /// <summary>
        /// channelParameters defaults to null, but both methods read its Source, so a null argument
        /// throws NullReferenceException; callers must pass it.
        /// </summary>
        public void Configure(NationalInstruments.InstrumentFramework.IDriverOperations driverOperations, IChannelParameters channelParameters = null)
        {
            ((IDriverOperations)driverOperations).ConfigureAmperageLimitHigh(channelParameters.Source, base.CurrentValue);
        }

        /// <summary>
        /// Casts to this package's IDriverOperations and stores the driver's reported high limit in
        /// CurrentValue.
        /// </summary>
        public void Query(NationalInstruments.InstrumentFramework.IDriverOperations driverOperations, IChannelParameters channelParameters = null)
        {
            ((IDriverOperations)driverOperations).QueryAmperageLimitHigh(channelParameters.Source, out double amperageLimitHigh);
            base.CurrentValue = amperageLimitHigh;
        }

        public override IDoubleAttribute Duplicate() => new AmperageLimitHighAttribute(this);

        IDriverAttribute IDriverAttribute.Duplicate() => new AmperageLimitHighAttribute(this);
    }
}

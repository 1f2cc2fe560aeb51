/*
 * Wraps the low amperage limit as a coercible double attribute. Configure writes its CurrentValue
 * to the driver for the channel's source, and Query reads it back.
 */
namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Models the application's amperage limit low.
    /// </summary>
    internal sealed class AmperageLimitLowAttribute : DoubleCoercibleAttribute, IDriverAttribute
    {
        private const string Name = "AmperageLimitLow";

        /// <summary>
        /// Minimum, maximum, starting value, interval and formatter go straight to the base
        /// coercible attribute.
        /// </summary>
        internal AmperageLimitLowAttribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, HelpSource helpSource, double minimum, double maximum, double value, double interval, DoubleValueFormatter valueFormatter)
            : base(accessBehavior, updateBehavior, helpSource, minimum, maximum, value, interval, valueFormatter) { }

        internal AmperageLimitLowAttribute(IDriverAttribute that)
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
            ((IDriverOperations)driverOperations).ConfigureAmperageLimitLow(channelParameters.Source, base.CurrentValue);
        }

        /// <summary>
        /// Casts to this package's IDriverOperations and stores the driver's reported low limit in
        /// CurrentValue.
        /// </summary>
        public void Query(NationalInstruments.InstrumentFramework.IDriverOperations driverOperations, IChannelParameters channelParameters = null)
        {
            ((IDriverOperations)driverOperations).QueryAmperageLimitLow(channelParameters.Source, out double amperageLimitLow);
            base.CurrentValue = amperageLimitLow;
        }

        public override IDoubleAttribute Duplicate() => new AmperageLimitLowAttribute(this);

        IDriverAttribute IDriverAttribute.Duplicate() => new AmperageLimitLowAttribute(this);
    }
}

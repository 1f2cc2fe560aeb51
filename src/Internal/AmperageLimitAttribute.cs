/*
 * Wraps the amperage limit as a coercible double attribute that is written to and read from the
 * driver for the channel's source. Unlike the level attribute, it carries an optional CoerceValue
 * callback. Configure runs that callback on the attribute before the write, so the value sent to
 * the driver is the coerced one.
 */
namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Models the application's amperage limit.
    /// </summary>
    internal sealed class AmperageLimitAttribute : DoubleCoercibleAttribute, IDriverAttribute
    {
        private const string Name = "AmperageLimit";

        internal AmperageLimitAttribute(AttributeAccessBehavior accessBehavior, UpdateBehavior updateBehavior, HelpSource helpSource, double minimum, double maximum, double value, double interval, DoubleValueFormatter valueFormatter)
            : base(accessBehavior, updateBehavior, helpSource, minimum, maximum, value, interval, valueFormatter) { }

        internal AmperageLimitAttribute(IDriverAttribute that)
            : base((DoubleCoercibleAttribute)that) { }

        public string Grouping => string.Empty;

        public string SerializationKey => Name;

        public string Tag => Name;

        /// <summary>
        /// Settable hook; when it is null, Configure sends CurrentValue unchanged.
        /// </summary>
        public System.Action<IDoubleAttribute> CoerceValue { get; set; }

        public void Configure(NationalInstruments.InstrumentFramework.IDriverOperations driverOperations, IChannelParameters channelParameters)
        {
            // The callback receives this attribute and may change CurrentValue before it is read
            // on the next line.
            CoerceValue?.Invoke(this);

            // Driver Configure called even if HW Coerce not set
            ((IDriverOperations)driverOperations).ConfigureAmperageLimit(channelParameters.Source, base.CurrentValue);
        }

        /// <summary>
        /// Overwrites CurrentValue with the driver's limit without running CoerceValue.
        /// </summary>
        public void Query(NationalInstruments.InstrumentFramework.IDriverOperations driverOperations, IChannelParameters channelParameters)
        {
            ((IDriverOperations)driverOperations).QueryAmperageLimit(channelParameters.Source, out double amperageLimit);
            base.CurrentValue = amperageLimit;
        }

        public override IDoubleAttribute Duplicate() => new AmperageLimitAttribute(this);

        IDriverAttribute IDriverAttribute.Duplicate() => new AmperageLimitAttribute(this);
    }
}

using System;
using NationalInstruments.InstrumentFramework.Vps.Resources;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// The driver attribute class for 'VoltageLimit'.
    /// </summary>
    internal sealed class VoltageLimitAttribute : DoubleCoercibleAttribute, IDriverAttribute
    {
        private const string Name = "VoltageLimit";

        /// <summary>
        /// Initializes a new instance of the VoltageLimit attribute
        /// </summary>
        internal VoltageLimitAttribute(
            AttributeAccessBehavior accessBehavior,
            UpdateBehavior updateBehavior,
            HelpSource helpSource,
            double minimum,
            double maximum,
            double value,
            double interval,
            DoubleValueFormatter valueFormatter) :
            base(accessBehavior, updateBehavior, helpSource, minimum, maximum, value, interval, valueFormatter)
        {
        }

        /// <summary>
        /// Copy constructor used by Duplicate. An attribute that is not a DoubleCoercibleAttribute
        /// is passed to the base as null. The CoerceValue delegate is not set by this constructor.
        /// </summary>
        internal VoltageLimitAttribute(IDriverAttribute that) :
            base(that as DoubleCoercibleAttribute)
        {
        }

        #region ------ Properties ------

        /// <summary>Gets the grouping tag for the run-time attribute. </summary>
        public string Grouping { get { return string.Empty; } }

        /// <summary>
        /// Gets the key to uniquely identify the attribute during serialization/deserialization.
        /// </summary>
        public string SerializationKey { get { return Name; } }

        /// <summary>
        /// Gets the string to describe the attribute.
        /// </summary>
        public string Tag { get { return Name; } }

        /// <summary>
        /// Gets or sets the Action&lt;IDoubleAttribute&gt; that will be used to CoerceValue.
        /// </summary>
        public Action<IDoubleAttribute> CoerceValue { get; set; }

        #endregion
        #region ------ Methods ------

        /// <summary>
        /// Coercion runs before the write, so the value sent to the driver is the one after the
        /// callback has adjusted it. When no callback is assigned, the value is written unchanged.
        /// </summary>
        public void Configure(NationalInstruments.InstrumentFramework.IDriverOperations driverOperations, IChannelParameters channelParameters)
        {
            // Update VoltageLimit if it falls outside set VoltageLimit range.
            CoerceValue?.Invoke(this);

            ((IDriverOperations)driverOperations).ConfigureVoltageLimit(channelParameters.Source, this.CurrentValue);
        }

        public void Query(NationalInstruments.InstrumentFramework.IDriverOperations driverOperations, IChannelParameters channelParameters)
        {
            // Query does not run CoerceValue, so the value read from the driver is stored exactly
            // as reported.
            ((IDriverOperations)driverOperations).QueryVoltageLimit(channelParameters.Source, out var currentValue);
            this.CurrentValue = currentValue;
        }

        /// <summary>
        /// Both Duplicate overloads return a new VoltageLimitAttribute built by the copy
        /// constructor.
        /// </summary>
        public override IDoubleAttribute Duplicate()
        {
            return new VoltageLimitAttribute(this);
        }

        IDriverAttribute IDriverAttribute.Duplicate()
        {
            return new VoltageLimitAttribute(this);
        }
        #endregion
    }
}

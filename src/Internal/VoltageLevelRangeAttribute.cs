/*
 * Holds a channel's voltage level range as a double picked from a dictionary of supported values.
 * Query asks the driver for the range of the channel's source and stores it in CurrentValue.
 * Configure sends nothing, so the value only flows from the driver into the attribute. Both
 * Duplicate overloads build their copy through the constructor that takes another attribute.
 */
using System.Collections.Generic;
using Resources = NationalInstruments.InstrumentFramework.Vps.Resources;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal sealed class VoltageLevelRangeAttribute : EnumAttribute<double>, IDriverAttribute
    {
        /// <summary>
        /// Returned as both SerializationKey and Tag, so renaming it changes the key under which
        /// saved configurations store this attribute.
        /// </summary>
        private const string Name = "VoltageLevelRange";

        /// <summary>
        /// Initializes a new instance of the VoltageLevelRange attribute
        /// </summary>
        internal VoltageLevelRangeAttribute(
            AttributeAccessBehavior accessBehavior,
            UpdateBehavior updateBehavior,
            IHelpSource helpSource,
            IDictionary<double, IEnumValueInformation> supportedEnumPairs,
            double defaultValue) :
            base(accessBehavior, updateBehavior, helpSource, supportedEnumPairs, defaultValue)
        {
        }

        /// <summary>
        /// Copy constructor behind both Duplicate overloads; the argument is cast with as to
        /// EnumAttribute&lt;double&gt; before it reaches the base.
        /// </summary>
        internal VoltageLevelRangeAttribute(IDriverAttribute that) :
            base(that as EnumAttribute<double>)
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

        #endregion
        #region ------ Methods ------

        public void Configure(NationalInstruments.InstrumentFramework.IDriverOperations driverOperations, IChannelParameters channelParameters)
        {
        }

        /// <summary>
        /// The cast to the Vps IDriverOperations throws InvalidCastException if the framework
        /// interface passed in is some other implementation.
        /// </summary>
        public void Query(NationalInstruments.InstrumentFramework.IDriverOperations driverOperations, IChannelParameters channelParameters)
        {
            ((IDriverOperations)driverOperations).QueryVoltageLevelRange(channelParameters.Source, out var currentvalue);
            this.CurrentValue = currentvalue;
        }

        public override IEnumAttribute<double> Duplicate()
        {
            return new VoltageLevelRangeAttribute(this);
        }

        IDriverAttribute IDriverAttribute.Duplicate()
        {
            return new VoltageLevelRangeAttribute(this);
        }
        #endregion
    }
}

using NationalInstruments.InstrumentFramework.Vps.Resources;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
	/// <summary>
	/// The driver attribute class for 'Voltage Level'.
	/// </summary>
	internal sealed class VoltageLevelAttribute : DoubleCoercibleAttribute, IDriverAttribute
	{
		private const string Name = "VoltageLevel";

		/// <summary>
		/// Initializes a new instance of the Voltage Level attribute
		/// </summary>
		internal VoltageLevelAttribute(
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
		/// is passed to the base as null.
		/// </summary>
		internal VoltageLevelAttribute(IDriverAttribute that) :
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

		#endregion
		#region ------ Methods ------

		public void Configure(NationalInstruments.InstrumentFramework.IDriverOperations driverOperations, IChannelParameters channelParameters)
		{
			// Writes the current value to the hardware for this channel's source. No coercion is
			// applied here, unlike VoltageLimitAttribute.
			((IDriverOperations)driverOperations).ConfigureVoltageLevel(channelParameters.Source, this.CurrentValue);
		}

		public void Query(NationalInstruments.InstrumentFramework.IDriverOperations driverOperations, IChannelParameters channelParameters)
		{
			// Reading from the hardware overwrites the current value with the driver's value.
			((IDriverOperations)driverOperations).QueryVoltageLevel(channelParameters.Source, out var currentValue);
			this.CurrentValue = currentValue;
		}

		/// <summary>
		/// Both Duplicate overloads return a new VoltageLevelAttribute built by the copy
		/// constructor, so the copy keeps this type.
		/// </summary>
		public override IDoubleAttribute Duplicate()
		{
			return new VoltageLevelAttribute(this);
		}

		IDriverAttribute IDriverAttribute.Duplicate()
		{
			return new VoltageLevelAttribute(this);
		}
		#endregion
	}
}

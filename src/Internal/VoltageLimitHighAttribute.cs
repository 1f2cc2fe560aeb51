using NationalInstruments.InstrumentFramework.Vps.Resources;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
	/// <summary>
	/// The driver attribute class for 'VoltageLimitHigh'.
	/// </summary>
	internal sealed class VoltageLimitHighAttribute : DoubleCoercibleAttribute, IDriverAttribute
	{
		private const string Name = "VoltageLimitHigh";

		/// <summary>
		/// Initializes a new instance of the VoltageLimitHigh attribute
		/// </summary>
		internal VoltageLimitHighAttribute(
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
		internal VoltageLimitHighAttribute(IDriverAttribute that) :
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

		/// <summary>
		/// The channel parameters default to null, but Source is read from them without a check, so
		/// a caller has to supply them.
		/// </summary>
		public void Configure(NationalInstruments.InstrumentFramework.IDriverOperations driverOperations, IChannelParameters channelParameters = null)
		{
			((IDriverOperations)driverOperations).ConfigureVoltageLimitHigh(channelParameters.Source, this.CurrentValue);
		}

		public void Query(NationalInstruments.InstrumentFramework.IDriverOperations driverOperations, IChannelParameters channelParameters = null)
		{
			// Query replaces the current value with the high limit the driver reports.
			((IDriverOperations)driverOperations).QueryVoltageLimitHigh(channelParameters.Source, out var currentValue);
			this.CurrentValue = currentValue;
		}

		/// <summary>
		/// Both Duplicate overloads return a new VoltageLimitHighAttribute built by the copy
		/// constructor.
		/// </summary>
		public override IDoubleAttribute Duplicate()
		{
			return new VoltageLimitHighAttribute(this);
		}

		IDriverAttribute IDriverAttribute.Duplicate()
		{
			return new VoltageLimitHighAttribute(this);
		}
		#endregion
	}
}

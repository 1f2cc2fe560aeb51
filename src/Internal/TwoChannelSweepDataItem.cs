using System.Text;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
	/// <summary>
	/// A type that implements the IDataItem interface to represent a 
	/// single record of captured data for a two channel sweep.
	/// </summary>
	internal sealed class TwoChannelSweepDataItem : IDataItem 
	{
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="TwoChannelSweepDataItem" /> class.
		/// </summary>
		/// <param name="innerChannelOperatingMode">The inner channel operating mode.</param>
		/// <param name="outerChannelOperatingMode">The outer channel operating mode.</param>
		public TwoChannelSweepDataItem(OperatingMode innerChannelOperatingMode, OperatingMode outerChannelOperatingMode)
		{
			InnerChannelOperatingMode = innerChannelOperatingMode;
			OuterChannelOperatingMode = outerChannelOperatingMode;
		}

		#endregion

		#region Exposed Methods (Summary: Getters/Setters for Outer Channel)

		/// <summary>
		/// The measured output voltage for the outer SMU channel.
		/// </summary>
		public string OuterChannelVoltageReadBackValue { get; set; }

		/// <summary>
		/// The measured output amperage for the outer SMU channel.
		/// </summary>
		public string OuterChannelAmperageReadBackValue { get; set; }

		/// <summary>
		/// Whether or not outer SMU channel is in Compilance.
		/// </summary>
		public bool OuterChannelInCompliance { get; set; }

		#endregion

		#region Exposed Methods (Summary: Getters/Setters for Inner Channel)

		/// <summary>
		/// The measured output voltage for the inner SMU channel.
		/// </summary>
		public double InnerChannelVoltageReadBackValue { get; set; }

		/// <summary>
		/// The measured output current for the inner SMU channel.
		/// </summary>
		public double InnerChannelAmperageReadBackValue { get; set; }

		/// <summary>
		/// Whether or not Inner SMU channel is in Compilance.
		/// </summary>
		public bool InnerChannelInCompliance { get; set; }

		#endregion

		#region Operating Modes

		/// <summary>
		/// <see cref="OperatingMode" /> for Inner Channel
		/// </summary>
		public OperatingMode InnerChannelOperatingMode { get; private set; }

		/// <summary>
		/// <see cref="OperatingMode" /> for Outer Channel
		/// </summary>
		public OperatingMode OuterChannelOperatingMode { get; private set; }

		#endregion

		#region IDataItem Interface

		/// <summary>
		/// A formatted string containing the all captured fields.
		/// </summary>
		public string FormattedRecord
		{
			get
			{
				StringBuilder record = new StringBuilder();

				// The outer channel's two value columns come first, and their order follows its
				// operating mode: the sourced quantity leads and the measured one follows. This
				// order has to match FormattedHeader.
				if (OuterChannelOperatingMode == OperatingMode.ConstantVoltage)
				{
					record.Append(OuterChannelVoltageReadBackValue);
					record.Append(System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator);
					record.Append(OuterChannelAmperageReadBackValue);
					record.Append(System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator);
				}
				else if (OuterChannelOperatingMode == OperatingMode.ConstantCurrent)
				{
					record.Append(OuterChannelAmperageReadBackValue);
					record.Append(System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator);
					record.Append(OuterChannelVoltageReadBackValue);
					record.Append(System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator);
				}

				// Any mode other than constant voltage or constant current writes no value
				// columns, so only the compliance column is written for that channel.
				record.Append(OuterChannelInCompliance);
				record.Append(System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator);

				if (InnerChannelOperatingMode == OperatingMode.ConstantVoltage)
				{
					// Inner values are doubles, so they are formatted with the current culture,
					// while the outer values are strings and are appended as given.
					record.Append(InnerChannelVoltageReadBackValue);
					record.Append(System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator);
					record.Append(InnerChannelAmperageReadBackValue);
					record.Append(System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator);
				}
				else if (InnerChannelOperatingMode == OperatingMode.ConstantCurrent)
				{
					record.Append(InnerChannelAmperageReadBackValue);
					record.Append(System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator);
					record.Append(InnerChannelVoltageReadBackValue);
					record.Append(System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator);
				}

				record.Append(InnerChannelInCompliance);
				// A record ends with a separator, but FormattedHeader does not. A row therefore
				// has one more field, and it is empty, than the header has columns.
				record.Append(System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator);
				return record.ToString();
			}
		}

		/// <summary>
		/// A formatted string representing the column names of the 
		/// captured data.
		/// </summary>
		public string FormattedHeader
		{
			get
			{
				StringBuilder header = new StringBuilder();

				// The column order here must match FormattedRecord branch for branch, so the names
				// sit above the right values.
				if (OuterChannelOperatingMode == OperatingMode.ConstantVoltage)
				{
					header.Append(Resources.Strings.CaptureDataOuterChannelVoltage);
					header.Append(System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator);
					header.Append(Resources.Strings.CaptureDataOuterChannelCurrent);
					header.Append(System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator);
				}
				else if (OuterChannelOperatingMode == OperatingMode.ConstantCurrent)
				{
					header.Append(Resources.Strings.CaptureDataOuterChannelCurrent);
					header.Append(System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator);
					header.Append(Resources.Strings.CaptureDataOuterChannelVoltage);
					header.Append(System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator);
				}

				header.Append(Resources.Strings.CaptureDataOuterChannelComplianceStatus);
				header.Append(System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator);

				if (InnerChannelOperatingMode == OperatingMode.ConstantVoltage)
				{
					header.Append(Resources.Strings.CaptureDataInnerChannelVoltage);
					header.Append(System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator);
					header.Append(Resources.Strings.CaptureDataInnerChannelCurrent);
					header.Append(System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator);
				}
				else if (InnerChannelOperatingMode == OperatingMode.ConstantCurrent)
				{
					header.Append(Resources.Strings.CaptureDataInnerChannelCurrent);
					header.Append(System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator);
					header.Append(Resources.Strings.CaptureDataInnerChannelVoltage);
					header.Append(System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator);
				}

				header.Append(Resources.Strings.CaptureDataInnerChannelComplianceStatus);
				// No separator follows the last column name.
				return header.ToString();
			}
		}

		/// <summary>
		/// A formatted string representing the pre header of the captured data.
		/// </summary>
		public static string GetFormattedPreHeader(string channelName, string source)
		{
			// Each label is written right before its value with nothing in between. Any spacing or
			// colon has to come from the resource string.
			StringBuilder preHeader = new StringBuilder();

			preHeader.Append(Resources.Strings.CaptureDataChannelName);
			preHeader.Append(channelName);
			preHeader.Append(System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator);
			preHeader.Append(Resources.Strings.CaptureDataChannelSource);
			preHeader.Append(source);
			preHeader.Append(System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator);

			return preHeader.ToString();
		}

		#endregion
	}
}

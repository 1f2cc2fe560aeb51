using NationalInstruments.InstrumentFramework.Controls;
using System;
using System.Globalization;
using System.Text;
using TimeFormat = NationalInstruments.InstrumentFramework.Controls.TimeFormat;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal sealed class SourceAndSampleDataItem : IDataItem
    {
        /// <summary>
        /// Separates the date from the time when the date-and-time format is chosen.
        /// </summary>
        private const char SpaceConstant = ' ';

        /// <summary>
        /// Gets the formatted empty record.
        /// </summary>
        /// <value>The formatted empty record.</value>
        public static string EmptyRecord
        {
            get
            {
                // Three list separators give four empty fields, the same field count as
                // FormattedRecord and FormattedHeader.
                var stringBuilder = new StringBuilder();

                stringBuilder.Append(CultureInfo.CurrentCulture.TextInfo.ListSeparator);
                stringBuilder.Append(CultureInfo.CurrentCulture.TextInfo.ListSeparator);
                stringBuilder.Append(CultureInfo.CurrentCulture.TextInfo.ListSeparator);

                return stringBuilder.ToString();
            }
        }

        /// <summary>
        /// Gets or sets the time stamp.
        /// </summary>
        /// <value>The time stamp.</value>
        public PrecisionDateTime TimeStamp { get; set; }

        /// <summary>
        /// Gets or sets the voltage read back value.
        /// </summary>
        /// <value>The voltage read back value.</value>
        public double VoltageReadBackValue { get; set; }

        /// <summary>
        /// Gets or sets the amperage read back value.
        /// </summary>
        /// <value>The amperage read back value.</value>
        public double AmperageReadBackValue { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is in compliance.
        /// </summary>
        /// <value>
        ///   <c>true</c> if in compliance; otherwise, <c>false</c>.
        /// </value>
        public bool InCompliance { get; set; }

        /// <summary>
        /// Gets or sets the time format.
        /// </summary>
        /// <value>The time format.</value>
        public TimeFormat TimeFormat { get; set; }

        /// <summary>
        /// Gets the formatted record.
        /// </summary>
        /// <value>The formatted record.</value>
        public string FormattedRecord
        {
            get
            {
                var stringBuilder = new StringBuilder();

                // Add Date and Time or just Time depending on the selected time format.
                if (TimeFormat == TimeFormat.DateAndTime)
                {
                    stringBuilder.Append(TimeStamp.ToShortDateString());
                    stringBuilder.Append(SpaceConstant);
                }

                var longTimePattern = CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern;
                // Gives seconds with milliseconds, for example "ss.fff" when the decimal separator
                // is a period.
                var longTimePatternWithMilliseconds = string.Format("ss{0}fff", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                // Forces 24-hour hours and removes the AM/PM designator; "hh" becomes "HHHH",
                // which .NET formats like "HH". For example "h:mm:ss tt" becomes "HH:mm:ss.fff ".
                stringBuilder.Append(TimeStamp.ToString(longTimePattern.Replace("ss", longTimePatternWithMilliseconds)
                                                                .Replace("h", "HH").Replace("t", string.Empty)));
                stringBuilder.Append(CultureInfo.CurrentCulture.TextInfo.ListSeparator);
                // Numbers and the boolean are written with the current culture, so readers must
                // parse them with the same culture's separators.
                stringBuilder.Append(VoltageReadBackValue);
                stringBuilder.Append(CultureInfo.CurrentCulture.TextInfo.ListSeparator);
                stringBuilder.Append(AmperageReadBackValue);
                stringBuilder.Append(CultureInfo.CurrentCulture.TextInfo.ListSeparator);
                stringBuilder.Append(InCompliance);

                return stringBuilder.ToString();
            }
        }

        /// <summary>
        /// Gets the formatted header.
        /// </summary>
        /// <value>The formatted header.</value>
        public string FormattedHeader
        {
            get
            {
                var stringBuilder = new StringBuilder();

                stringBuilder.Append(Vps.Resources.Strings.CaptureDataTimestamp);
                stringBuilder.Append(CultureInfo.CurrentCulture.TextInfo.ListSeparator);
                stringBuilder.Append(Vps.Resources.Strings.CaptureDataVoltage);
                stringBuilder.Append(CultureInfo.CurrentCulture.TextInfo.ListSeparator);
                stringBuilder.Append(Vps.Resources.Strings.CaptureDataCurrent);
                stringBuilder.Append(CultureInfo.CurrentCulture.TextInfo.ListSeparator);
                stringBuilder.Append(Vps.Resources.Strings.CaptureDataInCompliance);

                return stringBuilder.ToString();
            }
        }

        /// <summary>
        /// Gets the formatted pre header.
        /// </summary>
        /// <param name="channelName">Name of the channel.</param>
        /// <param name="source">The source channels info.</param>
        /// <returns>Returns the formatted header</returns>
        public static string GetFormattedPreHeader(string channelName, string source)
        {
            var stringBuilder = new StringBuilder();

            stringBuilder.Append(Vps.Resources.Strings.CaptureDataChannelName);
            stringBuilder.Append(channelName);
            stringBuilder.Append(CultureInfo.CurrentCulture.TextInfo.ListSeparator);
            stringBuilder.Append(Vps.Resources.Strings.CaptureDataChannelSource);
            stringBuilder.Append(source);
            stringBuilder.Append(CultureInfo.CurrentCulture.TextInfo.ListSeparator);
            // Two trailing separators pad the pre-header to four fields, the same count as the
            // data rows.
            stringBuilder.Append(CultureInfo.CurrentCulture.TextInfo.ListSeparator);

            return stringBuilder.ToString();
        }
    }
}

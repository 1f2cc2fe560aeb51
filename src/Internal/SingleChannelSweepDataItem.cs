/*
 * Holds one sweep sample (voltage, current, compliance flag, step number) and turns it into
 * delimited text rows for data capture. Numbers use invariant culture, while the delimiter is the
 * current culture's list separator. Column order follows the operating mode, with the sourced
 * quantity first. StepNumber is stored but never written.
 */
using System.Reflection.Metadata;
using System.Text;
using NationalInstruments.InstrumentFramework.Vps.Resources;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal sealed class SingleChannelSweepDataItem : IDataItem
    {
        public SingleChannelSweepDataItem(OperatingMode operatingMode)
        {
            OperatingMode = operatingMode;
        }

        public double VoltageReadBackValue { get; set; }

        public double AmperageReadBackValue { get; set; }

        public bool InCompliance { get; set; }

        public long StepNumber { get; set; }

        public OperatingMode OperatingMode { get; private set; }

        public string FormattedRecord
        {
            get
            {
                var record = new StringBuilder();
                // Constant voltage writes voltage then current, and constant current writes
                // current then voltage. Any other mode writes only the compliance flag. Each
                // field, the last one included, is followed by a separator, e.g. "1.5,0.002,True,"
                // for constant voltage with a comma separator.
                if (OperatingMode == OperatingMode.ConstantVoltage)
                {
                    record.Append(VoltageReadBackValue.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    record.Append(System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator);
                    record.Append(AmperageReadBackValue.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    record.Append(System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator);
                }
                else if (OperatingMode == OperatingMode.ConstantCurrent)
                {
                    record.Append(AmperageReadBackValue.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    record.Append(System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator);
                    record.Append(VoltageReadBackValue.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    record.Append(System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator);
                }

                // A bool appends as "True" or "False".
                record.Append(InCompliance);
                record.Append(System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator);
                return record.ToString();
            }
        }

        /// <summary>
        /// Unlike the record, there is no trailing separator. In modes other than CV and CC, the
        /// header starts with a separator before the compliance label.
        /// </summary>
        public string FormattedHeader
        {
            get
            {
                var header = new StringBuilder();
                if (OperatingMode == OperatingMode.ConstantVoltage)
                {
                    header.Append(Strings.CaptureDataVoltage);
                    header.Append(System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator);
                    header.Append(Strings.CaptureDataCurrent);
                }
                else if (OperatingMode == OperatingMode.ConstantCurrent)
                {
                    header.Append(Strings.CaptureDataCurrent);
                    header.Append(System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator);
                    header.Append(Strings.CaptureDataVoltage);
                }

                header.Append(System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator);
                header.Append(Strings.CaptureDataInCompliance);

                return header.ToString();
            }
        }

        /// <summary>
        /// Each label is appended directly before its value with nothing added between them, and
        /// each value is followed by a separator.
        /// </summary>
        public static string GetFormattedPreHeader(string channelName, string source)
        {
            var preHeader = new StringBuilder();
            preHeader.Append(Strings.CaptureDataChannelName);
            preHeader.Append(channelName);
            preHeader.Append(System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator);
            preHeader.Append(Strings.CaptureDataChannelSource);
            preHeader.Append(source);
            preHeader.Append(System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator);
            return preHeader.ToString();
        }
    }
}

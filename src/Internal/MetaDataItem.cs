/*
 * Data item that holds a configuration string and has no header. FormattedRecord joins a localized
 * metadata label and the configuration with the current culture's list separator, giving
 * label,configuration when that separator is a comma.
 */
using System.Globalization;
using System.Text;
using NationalInstruments.InstrumentFramework.Vps.Resources;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal sealed class MetadataItem : IDataItem
    {
        public MetadataItem(string configuration)
        {
            Configuration = configuration;
        }

        public string Configuration { get; private set; }

        public string FormattedRecord
        {
            get
            {
                var sb = new StringBuilder();

                sb.Append(Strings.CaptureDataMetaData);
                sb.Append(CultureInfo.CurrentCulture.TextInfo.ListSeparator);
                sb.Append(Configuration);

                return sb.ToString();
            }
        }

        public string FormattedHeader => string.Empty;
    }
}

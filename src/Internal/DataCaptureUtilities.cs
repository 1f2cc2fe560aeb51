using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Adds the instrument configuration to a data capture, so that the captured readings can be
    /// traced back to the settings they were taken with.
    /// </summary>
    internal static class DataCaptureUtilities
    {
        /// <summary>
        /// Adds one metadata record holding the instrument configuration, in the same form the
        /// configuration is saved in.
        /// </summary>
        /// <param name="instrument">The instrument whose configuration is captured.</param>
        /// <param name="dataItems">The list the record is added to.</param>
        public static void CollectInstrumentConfigurationData(Instrument instrument, IList<DataCapture.IDataItem> dataItems)
        {
            var container = new JObject();
            instrument.Memento.ExchangeConfiguration(new ConfigurationLexicon(), container, true);
            dataItems.Add(new MetadataItem(container.ToString(Formatting.None)));
        }
    }
}

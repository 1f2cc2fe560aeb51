/*
 * An immutable holder for a measurement's long name, short name, help identifier and lexicon key,
 * each set once through the constructor.
 */
namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Being a struct, a default instance has all four properties null.
    /// </summary>
    internal struct MeasurementIdentificationInformation
    {
        public MeasurementIdentificationInformation(
            string longName,
            string shortName,
            string helpIdentifier,
            string lexiconKey)
        {
            LongName = longName;
            ShortName = shortName;
            HelpIdentifier = helpIdentifier;
            LexiconKey = lexiconKey;
        }

        public string LongName { get; }

        public string ShortName { get; }

        public string HelpIdentifier { get; }

        public string LexiconKey { get; }
    }
}

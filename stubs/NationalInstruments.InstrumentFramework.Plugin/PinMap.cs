// Stand-in for the host application's pin map model (instruments and connections of a pin map file).
using System.Collections.Generic;

namespace NationalInstruments.Semiconductor.Specifications
{
    public interface IInstrument
    {
        string Name { get; }

        string InstrumentType { get; }
    }

    public class NIDCPowerInstrument : IInstrument
    {
        public NIDCPowerInstrument(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public string InstrumentType => "NIDCPowerInstrument";

        public IDictionary<string, List<string>> ChannelGroups { get; } = new Dictionary<string, List<string>>();
    }

    public interface IConnection
    {
        IInstrument Instrument { get; }

        string Channel { get; }
    }
}

namespace NationalInstruments.InstrumentFramework
{
    public interface IPinMapService
    {
        bool FileIsValid { get; }

        IEnumerable<NationalInstruments.Semiconductor.Specifications.IInstrument> Instruments { get; }
    }

    public sealed class PinMapService : IPinMapService
    {
        public bool FileIsValid { get; set; }

        public IEnumerable<NationalInstruments.Semiconductor.Specifications.IInstrument> Instruments { get; set; } = new List<NationalInstruments.Semiconductor.Specifications.IInstrument>();
    }
}

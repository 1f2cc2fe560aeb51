// Stand-in for the host application's instrument framework: duplicating (per-site) channels and the missing-device error of a start.
using System;

namespace NationalInstruments.InstrumentFramework
{
    public class MissingDeviceException : Exception
    {
        public MissingDeviceException()
            : base("A device of the instrument is not present.")
        {
        }
    }
}

namespace NationalInstruments.InstrumentFramework.Semiconductor
{
    public interface IDuplicatingChannel
    {
        SourceIdentificationInformation SourceIdInfo { get; }
    }
}

// Stand-in for the host application's instrument framework: the exception whose message the host shows to the operator when an instrument operation fails.
using System;

namespace NationalInstruments.InstrumentFramework
{
    public class InstrumentFrameworkException : Exception
    {
        public InstrumentFrameworkException(string message)
            : base(message)
        {
        }
    }
}

using System.Collections.Generic;
using NationalInstruments.InstrumentFramework;
using NationalInstruments.InstrumentFramework.Vps.Internal;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    // The implementer of this interface should know how and where to collect all measurement information.
    // In the constructor, the implementer should subscribe to the appropriate events and gather the data to the interface directly without exposing the underlying implementation.
    internal interface IMeasurementStrategy
    {
        /// <summary>
        /// The flag tells the implementer whether the readback value in the measurement is out of
        /// date.
        /// </summary>
        void UpdateReadbackValues(IMeasurement measurement, bool isReadbackValueObsolete);

        void UpdateMeasurementValues(IMeasurement measurement, bool isReadbackValueObsolete);

        /// <summary>
        /// Resizes the measurement storage to newSize entries.
        /// </summary>
        void UpdateMeasurementSizes(int newSize);

        void UpdateStatistics(IDriverOperations driverOperations);

        /// <summary>
        /// Lets callers reject a sample whose time stamp does not move forward in time.
        /// </summary>
        bool IsTimeStampMonotonic(PrecisionDateTime timeStamp);

        void ClearMeasurements();

        /// <summary>
        /// Only the measurements that are enabled are listed here.
        /// </summary>
        IEnumerable<SourceAndSampleMeasurementConfiguration> EnabledMeasurements { get; }

        IEnumerable<ComplianceConfiguration> ComplianceConfigurations { get; }

        void ResetStatistics();
    }
}


/*
 * Extends the operating-mode strategy with a range enum attribute chosen for each measurement
 * type.
 */
namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal interface ISmuOperatingModeStrategy : IOperatingModeStrategy
    {
        IEnumAttribute<double> GetRangeAttribute(MeasurementType measurementType);
    }
}

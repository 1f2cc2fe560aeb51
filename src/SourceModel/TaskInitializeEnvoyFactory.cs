using NationalInstruments.InstrumentFramework.Document.SourceModel;
using NationalInstruments.SourceModel.Envoys;

namespace NationalInstruments.InstrumentFramework.Vps.SourceModel
{
    /// <summary>
    /// Initialization factory for VPS Task envoys.
    /// </summary>
    [ExportEnvoyServiceFactory(typeof(IInitializeEnvoy))]
    [BindsToModelDefinitionType("NationalInstruments.InstrumentFramework.Vps")]
    public sealed class TaskInitializeEnvoyFactory : BaseTaskInitializeEnvoyFactory
    {
    }
}

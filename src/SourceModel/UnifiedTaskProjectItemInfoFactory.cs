using NationalInstruments.InstrumentFramework.Document.SourceModel;
using NationalInstruments.ProjectExplorer;
using NationalInstruments.SourceModel.Envoys;

namespace NationalInstruments.InstrumentFramework.Vps.SourceModel
{
    /// <summary>
    /// The project item info factory for VPS Task envoys.
    /// </summary>
    [ExportEnvoyServiceFactory(typeof(IProjectItemInfo))]
    [ProvidedInterface(typeof(IProjectItemProvideContextMenuItems))]
    [BindsToModelDefinitionType(UnifiedTaskDocumentType.ModelIdentifier)]
    public sealed class UnifiedTaskProjectItemInfoFactory : BaseUnifiedTaskProjectItemInfoFactory
    {
    }
}

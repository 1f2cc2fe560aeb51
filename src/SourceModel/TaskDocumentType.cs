using NationalInstruments.Core;
using NationalInstruments.InstrumentFramework.Document.SourceModel;
using NationalInstruments.ProjectExplorer;
using NationalInstruments.Shell;
using NationalInstruments.SourceModel.Envoys;

namespace NationalInstruments.InstrumentFramework.Vps.SourceModel
{
    /// <summary>
    /// Exports metadata about the VPS Task document type.
    /// </summary>
    [ExportDocumentType(typeof(Resources.Strings),
        "NationalInstruments.InstrumentFramework.Vps",
        smallImageUri: "pack://application:,,,/NationalInstruments.InstrumentFramework.Vps.Plugin;component/resources/images/smu_16x16.png",
        largeImageUri: "pack://application:,,,/NationalInstruments.InstrumentFramework.Vps.Plugin;component/resources/images/smu_32x32.png",
        documentTypeCategory: "",
        isModelDefinitionAccessRequired: false,
        userAddable: UserAddableState.Never,
        isFileBackedByDefault: false,
        sortWeight: 0.142,
        supportsTreeListLabel: true,
        projectItemTreeListSmallImageUri: "pack://application:,,,/NationalInstruments.InstrumentFramework.Vps.Plugin;component/resources/images/smu_16x16.png",
        projectItemTreeListLargeImageUri: "pack://application:,,,/NationalInstruments.InstrumentFramework.Vps.Plugin;component/resources/images/smu_32x32.png")]
    public sealed class TaskDocumentType : BaseNonFileBackedTaskDocumentType
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TaskDocumentType"/> class.
        /// </summary>
        public TaskDocumentType()
        {
        }
    }
}

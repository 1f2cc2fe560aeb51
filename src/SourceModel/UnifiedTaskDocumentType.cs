using System.Diagnostics.CodeAnalysis;

using NationalInstruments.Core;
using NationalInstruments.InstrumentFramework.Document.SourceModel;
using NationalInstruments.SourceModel.Envoys;
using NationalInstruments.Shell;

namespace NationalInstruments.InstrumentFramework.Vps.SourceModel
{
    /// <summary>
    /// The document type for VPS Task document .
    /// </summary>
    [ExportDocumentAndFileType(
        ModelIdentifier,
        typeof(Resources.Strings),
        NameResourceKey,
        typeof(Resources.Strings),
        FileNameResourceKey,
        typeof(Document.Resources.Strings),
        "FileExtensionName",
        "Vps",
        ".sfp",
        nameResourceIsModelDefinitionAccessRequired: false,
        newFileTemplatePathFormatter: "{1}",
        documentTypeSortWeight: 0.142,
        documentTypeCategory: "",
        isModelDefinitionAccessRequired: false,
        userAddable: UserAddableState.Never,
        treeDrillDownCommandLineFormatter: "openDocument {0}",
        smallImageUri: SmallImageUri,
        largeImageUri: LargeImageUri,
        documentTypeCategoryResourceId: "",
        isFileBackedByDefault: true,
        supportsTreeListLabel: true,
        projectItemTreeListSmallImageUri: SmallImageUri,
        projectItemTreeListLargeImageUri: LargeImageUri)]
    [SuppressMessage("Usage", "CA1001 : Types that own disposable fields should be disposable", Justification = "This class does not own disposable objects.")]
    [SuppressMessage("Performance", "CA1812:Avoid uninstantiated internal classes", Justification = "This class is dynamically instantiated.")]
    [SuppressMessage("Maintainability", "CA1506:Avoid excessive class coupling", Justification = "Inherited from the base class")]
    public sealed class UnifiedTaskDocumentType : BaseUnifiedTaskDocumentType
    {
        /// <summary>
        /// The unique model identifier.
        /// </summary>
        public const string ModelIdentifier = "NationalInstruments.InstrumentFramework.Vps.SourceModel.UnifiedTaskDocumentType";

        // Resource key for the user-visible portion of the name for documents of this type from the plugin's resources.  This is also used for both
        // project tree items and project tree categories of this type.
        private const string NameResourceKey = "Vps";

        // Resource key for the default file name for documents of this type from the plugin's resources.  This is similar to the name, but without
        // the document number.
        private const string FileNameResourceKey = "VpsDefaultFileName";

        // The URI identifying the images for File > New Document
        private const string SmallImageUri = "pack://application:,,,/NationalInstruments.InstrumentFramework.Vps.Plugin;component/resources/images/smu_16x16.png";
        /// <summary>
        /// The same small and large URIs also serve as the project tree images in the export
        /// attribute. Moving or renaming the png files breaks both places.
        /// </summary>
        private const string LargeImageUri = "pack://application:,,,/NationalInstruments.InstrumentFramework.Vps.Plugin;component/resources/images/smu_32x32.png";

        /// <inheritdoc/>
        protected override string DefaultSoftFrontPanel { get; } = "NationalInstruments.InstrumentFramework.Vps";

        /// <summary>
        /// Initializes a new instance of the <see cref="UnifiedTaskDocumentType"/> class.
        /// </summary>
        public UnifiedTaskDocumentType()
        {
        }
    }
}

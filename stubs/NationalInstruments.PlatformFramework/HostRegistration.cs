// Stand-in for the host application's registration of plug-in parts: document-type and envoy-service-factory exports (MEF), their binding metadata, and the envoy, project-item and soft-front-panel contracts they name.
using System;
using System.ComponentModel.Composition;

namespace NationalInstruments.Shell
{
    public enum UserAddableState
    {
        Never
    }

    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ExportDocumentTypeAttribute : ExportAttribute
    {
        public ExportDocumentTypeAttribute(
            Type nameResourceType,
            string modelIdentifier,
            string smallImageUri,
            string largeImageUri,
            string documentTypeCategory,
            bool isModelDefinitionAccessRequired,
            UserAddableState userAddable,
            bool isFileBackedByDefault,
            double sortWeight,
            bool supportsTreeListLabel,
            string projectItemTreeListSmallImageUri,
            string projectItemTreeListLargeImageUri)
            : base(typeof(ExportDocumentTypeAttribute).FullName, typeof(object))
        {
            NameResourceType = nameResourceType;
            ModelIdentifier = modelIdentifier;
            SmallImageUri = smallImageUri;
            LargeImageUri = largeImageUri;
            DocumentTypeCategory = documentTypeCategory;
            IsModelDefinitionAccessRequired = isModelDefinitionAccessRequired;
            UserAddable = userAddable;
            IsFileBackedByDefault = isFileBackedByDefault;
            SortWeight = sortWeight;
            SupportsTreeListLabel = supportsTreeListLabel;
            ProjectItemTreeListSmallImageUri = projectItemTreeListSmallImageUri;
            ProjectItemTreeListLargeImageUri = projectItemTreeListLargeImageUri;
        }

        public Type NameResourceType { get; }

        public string ModelIdentifier { get; }

        public string SmallImageUri { get; }

        public string LargeImageUri { get; }

        public string DocumentTypeCategory { get; }

        public bool IsModelDefinitionAccessRequired { get; }

        public UserAddableState UserAddable { get; }

        public bool IsFileBackedByDefault { get; }

        public double SortWeight { get; }

        public bool SupportsTreeListLabel { get; }

        public string ProjectItemTreeListSmallImageUri { get; }

        public string ProjectItemTreeListLargeImageUri { get; }
    }

    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ExportDocumentAndFileTypeAttribute : ExportAttribute
    {
        public ExportDocumentAndFileTypeAttribute(
            string modelIdentifier,
            Type nameResourceType,
            string nameResourceKey,
            Type fileNameResourceType,
            string fileNameResourceKey,
            Type fileExtensionNameResourceType,
            string fileExtensionNameResourceKey,
            string fileTypeName,
            string fileExtension,
            bool nameResourceIsModelDefinitionAccessRequired,
            string newFileTemplatePathFormatter,
            double documentTypeSortWeight,
            string documentTypeCategory,
            bool isModelDefinitionAccessRequired,
            UserAddableState userAddable,
            string treeDrillDownCommandLineFormatter,
            string smallImageUri,
            string largeImageUri,
            string documentTypeCategoryResourceId,
            bool isFileBackedByDefault,
            bool supportsTreeListLabel,
            string projectItemTreeListSmallImageUri,
            string projectItemTreeListLargeImageUri)
            : base(typeof(ExportDocumentAndFileTypeAttribute).FullName, typeof(object))
        {
            ModelIdentifier = modelIdentifier;
            NameResourceType = nameResourceType;
            NameResourceKey = nameResourceKey;
            FileNameResourceType = fileNameResourceType;
            FileNameResourceKey = fileNameResourceKey;
            FileExtensionNameResourceType = fileExtensionNameResourceType;
            FileExtensionNameResourceKey = fileExtensionNameResourceKey;
            FileTypeName = fileTypeName;
            FileExtension = fileExtension;
            NameResourceIsModelDefinitionAccessRequired = nameResourceIsModelDefinitionAccessRequired;
            NewFileTemplatePathFormatter = newFileTemplatePathFormatter;
            DocumentTypeSortWeight = documentTypeSortWeight;
            DocumentTypeCategory = documentTypeCategory;
            IsModelDefinitionAccessRequired = isModelDefinitionAccessRequired;
            UserAddable = userAddable;
            TreeDrillDownCommandLineFormatter = treeDrillDownCommandLineFormatter;
            SmallImageUri = smallImageUri;
            LargeImageUri = largeImageUri;
            DocumentTypeCategoryResourceId = documentTypeCategoryResourceId;
            IsFileBackedByDefault = isFileBackedByDefault;
            SupportsTreeListLabel = supportsTreeListLabel;
            ProjectItemTreeListSmallImageUri = projectItemTreeListSmallImageUri;
            ProjectItemTreeListLargeImageUri = projectItemTreeListLargeImageUri;
        }

        public string ModelIdentifier { get; }

        public Type NameResourceType { get; }

        public string NameResourceKey { get; }

        public Type FileNameResourceType { get; }

        public string FileNameResourceKey { get; }

        public Type FileExtensionNameResourceType { get; }

        public string FileExtensionNameResourceKey { get; }

        public string FileTypeName { get; }

        public string FileExtension { get; }

        public bool NameResourceIsModelDefinitionAccessRequired { get; }

        public string NewFileTemplatePathFormatter { get; }

        public double DocumentTypeSortWeight { get; }

        public string DocumentTypeCategory { get; }

        public bool IsModelDefinitionAccessRequired { get; }

        public UserAddableState UserAddable { get; }

        public string TreeDrillDownCommandLineFormatter { get; }

        public string SmallImageUri { get; }

        public string LargeImageUri { get; }

        public string DocumentTypeCategoryResourceId { get; }

        public bool IsFileBackedByDefault { get; }

        public bool SupportsTreeListLabel { get; }

        public string ProjectItemTreeListSmallImageUri { get; }

        public string ProjectItemTreeListLargeImageUri { get; }
    }
}

namespace NationalInstruments.SourceModel.Envoys
{
    public interface IInitializeEnvoy
    {
    }

    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ExportEnvoyServiceFactoryAttribute : ExportAttribute
    {
        public ExportEnvoyServiceFactoryAttribute(Type serviceType)
            : base(typeof(ExportEnvoyServiceFactoryAttribute).FullName, typeof(object))
        {
            ServiceType = serviceType;
        }

        public Type ServiceType { get; }
    }

    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class BindsToModelDefinitionTypeAttribute : Attribute
    {
        public BindsToModelDefinitionTypeAttribute(string modelDefinitionType)
        {
            ModelDefinitionType = modelDefinitionType;
        }

        public string ModelDefinitionType { get; }
    }

    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ProvidedInterfaceAttribute : Attribute
    {
        public ProvidedInterfaceAttribute(Type providedInterface)
        {
            ProvidedInterface = providedInterface;
        }

        public Type ProvidedInterface { get; }
    }
}

namespace NationalInstruments.ProjectExplorer
{
    public interface IProjectItemInfo
    {
    }

    public interface IProjectItemProvideContextMenuItems
    {
    }
}

namespace NationalInstruments.SoftFrontPanel.Design
{
    public interface ISoftFrontPanel
    {
    }
}

// Stand-in for the host application's document and soft-front-panel registration: the task document-type, envoy-factory and soft-front-panel bases that plug-in parts derive from, and the host document string resources (plain readable values).
using NationalInstruments.SoftFrontPanel.Design;

namespace NationalInstruments.InstrumentFramework.Document.SourceModel
{
    public abstract class BaseNonFileBackedTaskDocumentType
    {
    }

    public abstract class BaseUnifiedTaskDocumentType
    {
        protected abstract string DefaultSoftFrontPanel { get; }
    }

    public abstract class BaseTaskInitializeEnvoyFactory
    {
    }

    public abstract class BaseUnifiedTaskInitializeEnvoyFactory
    {
    }

    public abstract class BaseUnifiedTaskProjectItemInfoFactory
    {
    }

    public abstract class BaseSoftFrontPanel : ISoftFrontPanel
    {
        protected BaseSoftFrontPanel(string unlocalizedInstrumentName)
        {
            UnlocalizedInstrumentName = unlocalizedInstrumentName;
        }

        public string UnlocalizedInstrumentName { get; }
    }
}

namespace NationalInstruments.InstrumentFramework.Document.Resources
{
    public static class Strings
    {
        public static string ExportData => "Export Data";

        public static string FileExtensionName => "Soft front panel";
    }
}

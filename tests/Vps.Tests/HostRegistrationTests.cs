/*
 * Loads the plug-in assembly into a MEF composition container the way a host would and checks what
 * it exports before any instrument exists. That covers one instrument factory with a localized
 * name and description, the soft front panel and document type bound to the instrument, the images
 * the exports name, and the feature toggles. Resource strings are read by reflection on the
 * generated resource classes, and image paths are checked against the assembly's compiled
 * resources.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Reflection;
using System.Resources;
using NationalInstruments.FeatureToggles;
using NationalInstruments.InstrumentFramework.Plugins;
using NationalInstruments.InstrumentFramework.Document.SourceModel;
using NationalInstruments.InstrumentFramework.Vps.SourceModel;
using NationalInstruments.Restricted.FeatureToggles;
using NationalInstruments.Shell;
using NationalInstruments.SoftFrontPanel.Design;
using NationalInstruments.SourceModel.Envoys;
using Xunit;

namespace NationalInstruments.InstrumentFramework.Vps.Tests
{
    /// <summary>
    /// J1–J3: what the host finds in the plug-in assembly before any instrument exists: the instrument
    /// factory and document types by their MEF exports, the resources they name, and the feature toggles.
    /// </summary>
    public class HostRegistrationTests
    {
        private static readonly Assembly Plugin = typeof(InstrumentFactory).Assembly;

        private static CompositionContainer CreateHostContainer()
        {
            // The host scans every type of the plug-in assembly; the WPF view types cannot load here,
            // and a host skips types that do not load.
            Type[] types;
            try
            {
                // GetTypes throws ReflectionTypeLoadException when any type fails to load. Its
                // Types array keeps the loaded types and holds null in place of the rest, so the
                // nulls are filtered out before cataloguing.
                types = Plugin.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types.Where(type => type != null).ToArray();
            }
            return new CompositionContainer(new TypeCatalog(types));
        }

        private static string ResourceString(Type resourceType, string key)
        {
            // Generated resource classes expose their strings as static properties that may be
            // internal, hence NonPublic. An unknown key gives a null property, and the GetValue
            // call then throws.
            return (string)resourceType.GetProperty(key, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        [Fact]
        public void TheHostFindsOneInstrumentFactoryWithItsLocalizedName()
        {
            // Single fails the test when the assembly exports no factory or more than one. The
            // metadata keys are the attribute's property names.
            var export = CreateHostContainer().GetExports<IInstrumentFactory, IDictionary<string, object>>().Single();

            Assert.IsType<InstrumentFactory>(export.Value);
            Assert.Equal(InstrumentFactory.UnlocalizedInstrumentName, export.Metadata[nameof(ExportInstrumentFactoryAttribute.UnlocalizedInstrumentName)]);
            var nameResourceType = (Type)export.Metadata[nameof(ExportInstrumentFactoryAttribute.NameResourceType)];
            Assert.False(string.IsNullOrEmpty(ResourceString(nameResourceType, (string)export.Metadata[nameof(ExportInstrumentFactoryAttribute.NameResourceKey)])));
            Assert.False(string.IsNullOrEmpty(ResourceString(nameResourceType, (string)export.Metadata[nameof(ExportInstrumentFactoryAttribute.DescriptionResourceKey)])));
        }

        [Fact]
        public void TheSoftFrontPanelDocumentTypeAndEnvoysBindToTheInstrument()
        {
            var container = CreateHostContainer();
            var softFrontPanel = (BaseSoftFrontPanel)container.GetExportedValue<ISoftFrontPanel>();
            var documentType = typeof(UnifiedTaskDocumentType).GetCustomAttribute<ExportDocumentAndFileTypeAttribute>();

            Assert.Equal(InstrumentFactory.UnlocalizedInstrumentName, softFrontPanel.UnlocalizedInstrumentName);
            Assert.Equal(".sfp", documentType.FileExtension);
            Assert.Equal(UnifiedTaskDocumentType.ModelIdentifier, documentType.ModelIdentifier);
            Assert.False(string.IsNullOrEmpty(ResourceString(documentType.NameResourceType, documentType.NameResourceKey)));
            Assert.False(string.IsNullOrEmpty(ResourceString(documentType.FileNameResourceType, documentType.FileNameResourceKey)));
            // DefaultSoftFrontPanel is a non-public instance property, so it is read by reflection
            // on a new document type and must name the instrument.
            var defaultSoftFrontPanel = typeof(UnifiedTaskDocumentType).GetProperty("DefaultSoftFrontPanel", BindingFlags.Instance | BindingFlags.NonPublic);
            Assert.Equal(InstrumentFactory.UnlocalizedInstrumentName, defaultSoftFrontPanel.GetValue(new UnifiedTaskDocumentType()));

            Assert.Equal(UnifiedTaskDocumentType.ModelIdentifier, typeof(UnifiedTaskInitializeEnvoyFactory).GetCustomAttribute<BindsToModelDefinitionTypeAttribute>().ModelDefinitionType);
            Assert.Equal(UnifiedTaskDocumentType.ModelIdentifier, typeof(UnifiedTaskProjectItemInfoFactory).GetCustomAttribute<BindsToModelDefinitionTypeAttribute>().ModelDefinitionType);
            Assert.Equal(InstrumentFactory.UnlocalizedInstrumentName, typeof(TaskInitializeEnvoyFactory).GetCustomAttribute<BindsToModelDefinitionTypeAttribute>().ModelDefinitionType);
            var contracts = new[] { typeof(ExportDocumentTypeAttribute), typeof(ExportDocumentAndFileTypeAttribute), typeof(ExportEnvoyServiceFactoryAttribute) }.Select(type => type.FullName);
            // Exactly five exports across all catalogued parts must carry the document type,
            // document-and-file type or envoy service factory contracts.
            Assert.Equal(5, container.Catalog.Parts.SelectMany(part => part.ExportDefinitions).Count(export => contracts.Contains(export.ContractName)));
        }

        [Fact]
        public void EveryImageTheExportsNameShipsWithThePlugin()
        {
            var factory = typeof(InstrumentFactory).GetCustomAttribute<ExportInstrumentFactoryAttribute>();
            var task = typeof(TaskDocumentType).GetCustomAttribute<ExportDocumentTypeAttribute>();
            var unified = typeof(UnifiedTaskDocumentType).GetCustomAttribute<ExportDocumentAndFileTypeAttribute>();
            // Each pack URI must begin with the assembly name followed by ;component/, and the
            // rest of the URI is the resource path inside the assembly.
            string packPrefix = "pack://application:,,,/" + Plugin.GetName().Name + ";component/";
            var packUris = new[]
            {
                task.SmallImageUri, task.LargeImageUri, task.ProjectItemTreeListSmallImageUri, task.ProjectItemTreeListLargeImageUri,
                unified.SmallImageUri, unified.LargeImageUri, unified.ProjectItemTreeListSmallImageUri, unified.ProjectItemTreeListLargeImageUri
            };
            Assert.All(packUris, uri => Assert.StartsWith(packPrefix, uri));
            // Paths are lower-cased because keys in the compiled .g.resources stream are stored in
            // lower case.
            var named = packUris.Select(uri => uri.Substring(packPrefix.Length)).Append(factory.SmallImagePath).Append(factory.NineGridImagePath).Select(path => path.ToLowerInvariant());

            // Compiled component resources live in the manifest stream named after the assembly
            // plus .g.resources; without that stream the reader cannot be built.
            using var resources = new ResourceReader(Plugin.GetManifestResourceStream(Plugin.GetName().Name + ".g.resources"));
            var shipped = resources.Cast<DictionaryEntry>().Select(entry => (string)entry.Key).ToHashSet();
            Assert.All(named, path => Assert.Contains(path, shipped));
        }

        [Fact]
        public void TheExposedTogglesAreTheOnesThePluginReads()
        {
            var exposed = typeof(IFVpsFeatureToggles).GetCustomAttributes<ExposeFeatureToggleAttribute>().Select(toggle => toggle.Key).OrderBy(key => key);
            // Exactly the two keys the plug-in reads must be exposed, compared in sorted order so
            // attribute order does not matter.
            Assert.Equal(new[] { IFVpsFeatureToggles.DCPower238Features, IFVpsFeatureToggles.HeatWave11Features }.OrderBy(key => key), exposed);
            Assert.NotNull(typeof(IFVpsFeatureToggles).GetCustomAttribute<ExportFeatureTogglesAttribute>());

            // Enabling one key in the shared toggle cache must turn on only its own flag. The
            // finally removes the key again so later tests see the cache as before, even if an
            // assert fails.
            FeatureToggleValueCache.EnabledKeys.Add(IFVpsFeatureToggles.HeatWave11Features);
            try
            {
                Assert.True(IFVpsFeatureToggles.IsHeatWave11FeaturesEnabled);
                Assert.False(IFVpsFeatureToggles.AreDCPower238FeaturesEnabled);
            }
            finally
            {
                FeatureToggleValueCache.EnabledKeys.Remove(IFVpsFeatureToggles.HeatWave11Features);
            }
        }
    }
}

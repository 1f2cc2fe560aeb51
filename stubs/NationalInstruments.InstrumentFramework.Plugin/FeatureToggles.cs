// Stand-in for the host application's feature toggle framework: toggle declarations and cached toggle values (all toggles off unless the host enables their keys).
using System;
using System.Collections.Generic;

namespace NationalInstruments.FeatureToggles
{
    public enum CodeReadiness
    {
        Incomplete,
        SemiVerified
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ExportFeatureTogglesAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class ExposeFeatureToggleAttribute : Attribute
    {
        public ExposeFeatureToggleAttribute(string category, string description, string key, CodeReadiness codeReadiness = CodeReadiness.Incomplete)
        {
            Category = category;
            Description = description;
            Key = key;
            CodeReadiness = codeReadiness;
        }

        public string Category { get; }

        public string Description { get; }

        public string Key { get; }

        public CodeReadiness CodeReadiness { get; }
    }

    public sealed class FeatureToggleValueCache
    {
        private readonly string _key;
        private bool? _isEnabled;

        public FeatureToggleValueCache(string key)
        {
            _key = key;
        }

        public static ISet<string> EnabledKeys { get; } = new HashSet<string>();

        public bool IsEnabled => (_isEnabled ?? (_isEnabled = EnabledKeys.Contains(_key))).Value;
    }

    public abstract class FeatureTogglesProvider<T>
    {
        protected static FeatureToggleValueCache CreateFeatureToggleValueCache(string key)
        {
            return new FeatureToggleValueCache(key);
        }
    }

    public static class IFConvertersFeatureToggles
    {
        public const string ForceDemoMode = "InstrumentFramework.Converters.FeatureToggle.ForceDemoMode";

        public const string PinCentricTestStandExport = "InstrumentFramework.Converters.FeatureToggle.PinCentricTestStandExport";

        public static bool IsForceDemoModeEnabled => FeatureToggleValueCache.EnabledKeys.Contains(ForceDemoMode);

        public static bool IsPinCentricTestStandExportEnabled => FeatureToggleValueCache.EnabledKeys.Contains(PinCentricTestStandExport);
    }
}

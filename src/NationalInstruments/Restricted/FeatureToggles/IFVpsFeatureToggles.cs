using NationalInstruments.Core;
using NationalInstruments.FeatureToggles;

namespace NationalInstruments.Restricted.FeatureToggles
{
    /// <summary>
    /// The attributes repeat the category, description and key strings of the private constants
    /// below; the two copies must be changed together or the exposed toggle and the cached value
    /// will disagree.
    /// </summary>
    [ExportFeatureToggles]
    [ExposeFeatureToggle(
        "SMU/Power Supply",
        "Enable features requiring DC-Power 23.8",
        "InstrumentFramework.Vps.FeatureToggle.DCPower238Features",
        CodeReadiness.SemiVerified)]
    [ExposeFeatureToggle(
        "SMU/Power Supply",
        "Enable HeatWave 1.1 features",
        "InstrumentFramework.Vps.FeatureToggle.HeatWave11Features")]

    public class IFVpsFeatureToggles : FeatureTogglesProvider<IFVpsFeatureToggles>
    {
        /// <summary>
        /// Every toggle key is this prefix followed by the member name, so renaming a property
        /// constant also changes the key that is looked up.
        /// </summary>
        private const string FeaturePrefix = "InstrumentFramework.Vps.FeatureToggle.";
        private const string VpsCategory = "SMU/Power Supply";

        #region HeatWave1.1 feature toggles...

        /// <summary>
        /// The public-facing constant for accessing the HeatWave 1.1 feature toggle value.
        /// </summary>
        public const string HeatWave11Features = FeaturePrefix + nameof(HeatWave11Features);
        /// <summary>
        /// The cache is created once at type initialization from the full key, so the key constant
        /// must be declared above this field; static field initializers run in textual order.
        /// </summary>
        private static readonly FeatureToggleValueCache _heatWave11FeaturesCache = CreateFeatureToggleValueCache(HeatWave11Features);

        /// <summary>
        /// The description of the HeatWave 1.1 feature toggle.
        /// </summary>
        private const string HeatWave11FeaturesDescription = "Enable HeatWave 1.1 features";

        /// <summary>
        /// A public bool property allowing for access to the HeatWave 1.1 feature toggle value.
        /// </summary>
        public static bool IsHeatWave11FeaturesEnabled => _heatWave11FeaturesCache.IsEnabled;

        #endregion HeatWave1.1 feature toggles

        #region DC-Power 23.8 feature toggles...

        /// <summary>
        /// The public-facing constant for accessing the DC-Power 23.8 feature toggle value.
        /// </summary>
        public const string DCPower238Features = FeaturePrefix + nameof(DCPower238Features);
        /// <summary>
        /// The same ordering rule applies here: the key constant must be initialized before this
        /// cache reads it.
        /// </summary>
        private static readonly FeatureToggleValueCache _dcPower238FeaturesCache = CreateFeatureToggleValueCache(DCPower238Features);

        /// <summary>
        /// The description of the DC-Power 23.8 feature toggle.
        /// </summary>
        private const string DCPower238FeaturesDescription = "Enable features requiring DC-Power 23.8";

        /// <summary>
        /// A public bool property allowing for access to the DC-Power 23.8 feature toggle value.
        /// </summary>
        public static bool AreDCPower238FeaturesEnabled => _dcPower238FeaturesCache.IsEnabled;

        #endregion DC-Power 23.8 feature toggles
    }
}

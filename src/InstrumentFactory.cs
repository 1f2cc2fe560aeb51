using NationalInstruments.InstrumentFramework.Controls;
using NationalInstruments.InstrumentFramework.Plugins;
using NationalInstruments.InstrumentFramework.Vps.Internal;
using NationalInstruments.InstrumentFramework.Vps.Resources;
using System.ComponentModel.Composition;

namespace NationalInstruments.InstrumentFramework.Vps
{
    /// <summary>
    /// The factory component that MAX uses to create VPS instances.
    /// </summary>
    [ExportInstrumentFactory(
        InstrumentFactory.UnlocalizedInstrumentName,
        typeof(Strings),
        nameof(Strings.Vps),
        nameof(Strings.VpsDescription),
        "AnalogOutput",
        typeof(NineGridImages),
        "resources/images/smu_16x16.png",
        "resources/ninegridimages/vps_255x100.xml",
        false,
        true,
        InstrumentFactory.RelativeImportance,
        PanelPresentation.NiForm,
        ExpansionSupportType.Supported,
        true,
        true)]
    public sealed class InstrumentFactory : IInstrumentFactory
    {
        /// <summary>
        /// The un-localized instrument name.
        /// </summary>
        /// <remarks>
        /// The un-localized instrument name is for internal use only. It should not be
        /// presented to users.
        /// </remarks>
        public const string UnlocalizedInstrumentName = "NationalInstruments.InstrumentFramework.Vps";

        /// <summary>
        /// Instrument's relative importance in the instrument drop-down list.
        /// </summary>
        public const double RelativeImportance = 1.42E-1;

        /// <summary>
        /// Creates an instance of <see cref="IInstrument"/>.
        /// </summary>
        /// <param name="parameters">Parameters for configuring the instrument at create-time.</param>
        public IInstrument CreateInstrument(InstrumentConstructorParameters parameters)
        {
            // A new instrument is built on every call; the factory keeps no state and shares no
            // instance between callers.
            return new Instrument(parameters);
        }
    }
}

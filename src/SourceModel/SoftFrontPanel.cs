using System.ComponentModel.Composition;

using NationalInstruments.InstrumentFramework.Document.SourceModel;
using NationalInstruments.SoftFrontPanel.Design;

namespace NationalInstruments.InstrumentFramework.Vps.SourceModel
{
    /// <summary>
    /// Soft Front Panel provides a way to interact with VPS in Interactive Mode.
    /// </summary>
    [Export(typeof(ISoftFrontPanel))]
    public sealed class SoftFrontPanel : BaseSoftFrontPanel
    {
        /// <summary>
        /// Initializes an instance of <see cref="SoftFrontPanel"/>.
        /// </summary>
        public SoftFrontPanel()
            : base("NationalInstruments.InstrumentFramework.Vps")
        {
        }
    }
}

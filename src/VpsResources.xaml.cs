using System.Windows;

namespace NationalInstruments.InstrumentFramework.Vps
{
    /// <summary>
    /// The the resource dictionary for VpsResources.xaml.
    /// </summary>
    public partial class VpsResources : ResourceDictionary
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VpsResources"/> class.
        /// </summary>
        public VpsResources()
        {
            // Loads the markup in VpsResources.xaml: the styles and templates the code looks up by key.
            InitializeComponent();
        }

        /// <summary>
        /// Gets the singleton Vps resource dictionary.
        /// </summary>
        public static VpsResources Instance { get; } = new VpsResources();
    }
}

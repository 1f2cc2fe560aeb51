using System.Windows.Controls;

namespace NationalInstruments.InstrumentFramework.Vps.Internal;

/// <summary>
/// Interaction logic for CustomHeaderView.xaml.
/// </summary>
internal partial class CustomHeaderView : UserControl
{
    /// <summary>
    /// Initializes a new instance of the <see cref="CustomHeaderView" /> class.
    /// </summary>
    /// <param name="instrumentSettingsViewModel">The vps instrument settings view model.</param>
    public CustomHeaderView(
        CustomHeaderViewModel instrumentSettingsViewModel)
    {
        InitializeComponent();
        // The view binds against the header view model, so every binding in the XAML resolves
        // against the properties it exposes.
        DataContext = instrumentSettingsViewModel;
    }
}

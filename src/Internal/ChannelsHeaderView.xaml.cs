namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Interaction logic for ChannelsHeaderView.xaml.
    /// </summary>
    internal sealed partial class ChannelsHeaderView
    {
        /// <summary>
        /// Initialize a new instance of the <see cref="ChannelsHeaderView"/> class.
        /// </summary>
        /// <param name="channelsHeaderViewModel">
        /// The <see cref="ChannelsHeaderViewModel"/>
        /// that holds all the properties and methods to control this view.
        /// </param>
        public ChannelsHeaderView(ChannelsHeaderViewModel channelsHeaderViewModel)
        {
            InitializeComponent();
            // Bindings in the XAML resolve against this view model, so it must be the data context
            // before any header control reads a property.
            DataContext = channelsHeaderViewModel;
        }
    }
}

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Represents the view model for the ChannelsHeaderView.
    /// </summary>
    internal sealed class ChannelsHeaderViewModel : BaseViewModel
    {
        private readonly IEnumAttribute<SmuMode> _smuMode;

        /// <summary>
        /// Initializes a new instance of the <see cref="ChannelsHeaderViewModel"/> class.
        /// </summary>
        /// <param name="instrumentViewModel">instrument view model.</param>
        /// <param name="smuMode">Enum attribute of type SmuMode.</param>
        /// <param name="channelsViewOptions">The channels view options.</param>
        public ChannelsHeaderViewModel(IInstrumentViewModel instrumentViewModel, IEnumAttribute<SmuMode> smuMode, ChannelsViewOptions channelsViewOptions)
        {
            _smuMode = smuMode;
            // Casts to the concrete instrument view models fail at construction if a different
            // IInstrumentViewModel implementation is passed in.
            GlobalChannelsStatusViewModel = new GlobalChannelsStatusViewModel((InstrumentViewModel)instrumentViewModel);
            ChannelsViewOptionsViewModel = new ChannelsViewOptionsViewModel(instrumentViewModel, channelsViewOptions);
            HardwareSynchronizationViewModel = new HardwareSynchronizationViewModel((InstrumentViewModel)instrumentViewModel);
            PinSelectionHeaderViewModel = new PinSelectionHeaderViewModel((InstrumentViewModel)instrumentViewModel);
            // Registration happens last so the action list sees the already assigned mode
            // attribute and child view models.
            RegisterAttributeActionLists(instrumentViewModel);
        }

        /// <summary>
        /// Gets the global channels status view model.
        /// </summary>
        public GlobalChannelsStatusViewModel GlobalChannelsStatusViewModel { get; }

        /// <summary>
        /// Gets the view options view model.
        /// </summary>
        public ChannelsViewOptionsViewModel ChannelsViewOptionsViewModel { get; }

        /// <summary>
        /// Gets the hardware synchronization view model.
        /// </summary>
        public HardwareSynchronizationViewModel HardwareSynchronizationViewModel { get; }

        /// <summary>
        /// Gets the pin selection header view model.
        /// </summary>
        public PinSelectionHeaderViewModel PinSelectionHeaderViewModel { get; }

        /// <summary>
        /// Gets a value indicating whether [channel show view options].
        /// </summary>
        public bool ShowViewOptions => !_smuMode.CurrentValue.IsSweepMode();

        /// <summary>
        /// Gets a value indicating whether header displays pin selection controls.
        /// </summary>
        public bool SupportsPinSelection => !_smuMode.CurrentValue.IsSweepMode();

        /// <summary>
        /// A change of the SMU mode raises property changed for both ShowViewOptions and
        /// SupportsPinSelection, because each is computed from that mode on every read.
        /// </summary>
        private void RegisterAttributeActionLists(IInstrumentViewModel instrumentViewModel)
        {
            var channelsHeaderViewModelAttributeActionList = AttributeActionListFactory.CreateViewModelAttributeActionList(NotifyPropertyChanged);
            channelsHeaderViewModelAttributeActionList.AddMany(
                _smuMode,
                PropertyName.Of(() => ShowViewOptions),
                PropertyName.Of(() => SupportsPinSelection));
            instrumentViewModel.AddAttributeActionList(channelsHeaderViewModelAttributeActionList);
        }
    }
}

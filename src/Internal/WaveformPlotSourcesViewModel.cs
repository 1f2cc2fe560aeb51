namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// View model for one waveform plot slot: a drop-down that picks the channel whose waveform is
    /// plotted in the slot. The choices are the channel names that the waveform settings keep in
    /// the slot's attribute.
    /// </summary>
    internal sealed class WaveformPlotSourcesViewModel : BaseViewModel
    {
        private readonly IInstrumentViewModel _instrumentViewModel;

        public WaveformPlotSourcesViewModel(InstrumentViewModel instrumentViewModel, IEnumAttribute<string> waveformPlotSourceAttribute)
        {
            _instrumentViewModel = instrumentViewModel;
            PlotSourceViewModelAttribute = waveformPlotSourceAttribute.CreateEnumViewModelAttribute(
                instrumentViewModel.Instrument,
                null,
                string.Empty,
                EnumControlType.ComboBox);
            RegisterAttributeActionLists();
        }

        /// <summary>
        /// The drop-down for the slot; writing it selects the channel plotted in the slot.
        /// </summary>
        public IEnumViewModelAttribute PlotSourceViewModelAttribute { get; }

        private void RegisterAttributeActionLists()
        {
            // The view model attribute brings its own action lists, which keep the drop-down's
            // value and choices in step with the slot attribute.
            foreach (IViewModelAttributeActionList attributeActionList in PlotSourceViewModelAttribute.CreateViewModelAttributeActionLists())
            {
                _instrumentViewModel.AddAttributeActionList(attributeActionList);
            }
        }
    }
}

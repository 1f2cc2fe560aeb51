/*
 * Exposes the waveform capture time and its auto/manual mode to the view. The constructor caches
 * the instrument's waveform settings and wraps the capture time attribute in a double view model
 * attribute. It then registers action lists with the instrument view model, so changes to either
 * attribute are reported to the view. Mode writes are sent to the instrument as update actions,
 * not assigned directly.
 */
using System.Collections.Generic;
using System.Linq.Expressions;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// View model for the settings that allow changing the capture time attribute.
    /// </summary>
    internal sealed class CaptureTimeViewModel : BaseViewModel
    {
        private readonly IInstrumentViewModel _instrumentViewModel;
        private readonly WaveformSettings _waveformSettings;

        public CaptureTimeViewModel(InstrumentViewModel instrumentViewModel)
        {
            _instrumentViewModel = instrumentViewModel;
            _waveformSettings = instrumentViewModel.InstrumentMemento.WaveformSettings;
            CaptureTimeViewModelAttribute = _waveformSettings.WaveformAcquisitionCaptureTime.CreateDoubleViewModelAttribute(
                instrumentViewModel.Instrument);
            RegisterAttributeActionLists();
        }

        public IDoubleViewModelAttribute CaptureTimeViewModelAttribute { get; }

        public bool IsAutoCaptureTimeChecked
        {
            // Reads the live mode, so the check box follows changes made elsewhere once the mode
            // action list raises its notification.
            get => _waveformSettings.CaptureTimeMode.CurrentValue == CaptureTimeMode.Auto;
            set
            {
                // Checked maps to Auto and unchecked to Manual; the assignment is wrapped in an
                // action that validates and persists the value when the session is committed.
                var captureTimeUpdateAction = new UpdateAction(
                    () => _waveformSettings.CaptureTimeMode.CurrentValue = value ? CaptureTimeMode.Auto : CaptureTimeMode.Manual,
                    UpdateBehavior.ValidatePersistValueWhenSessionIsCommitted);
                // The getter only changes once the instrument runs this action.
                _instrumentViewModel.Instrument.UpdateHardwareWithAction(captureTimeUpdateAction);
            }
        }

        private void RegisterAttributeActionLists()
        {
            // Pairs CaptureTimeMode with IsAutoCaptureTimeChecked, so a mode change calls
            // NotifyPropertyChanged for that property.
            var captureTimeModeAttributeActionList = AttributeActionListFactory.CreateViewModelAttributeActionList(NotifyPropertyChanged);
            captureTimeModeAttributeActionList.Add(
                _waveformSettings.CaptureTimeMode,
                () => IsAutoCaptureTimeChecked);
            var attributeActionLists = new List<IViewModelAttributeActionList>
            {
                captureTimeModeAttributeActionList
            };
            // The capture time attribute supplies its own action lists, which are registered
            // together with the mode list in the loop below.
            attributeActionLists.AddRange(CaptureTimeViewModelAttribute.CreateViewModelAttributeActionLists());

            foreach (var attributeActionList in attributeActionLists)
            {
                _instrumentViewModel.AddAttributeActionList(attributeActionList);
            }
        }
    }
}

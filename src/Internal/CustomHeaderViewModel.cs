/*
 * Exposes an instrument's power-line frequency, overranging and multichannel-session settings to
 * the header view as bindable attributes, plus a command that saves a chosen power-line frequency
 * as the default. The constructor builds each attribute from the matching setting in the
 * instrument memento and binds it to the instrument. The command handler writes to the memento's
 * DefaultPowerLineFrequency only when its parameter parses as a PowerLineFrequency name.
 */
using System;
using NationalInstruments;
using NationalInstruments.Core;
using NationalInstruments.Semiconductor;


namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal sealed class CustomHeaderViewModel
        : BaseInstrumentHeaderViewModel
    {
        public CustomHeaderViewModel(
            InstrumentViewModel instrumentViewModel)
            : base(instrumentViewModel)
        {
            PowerLineFrequency = instrumentViewModel.InstrumentMemento.PowerLineFrequency.CreateEnumViewModelAttribute(instrumentViewModel.Instrument);
            SetDefaultPowerLineFrequency = new RelayCommand(SetDefaultPowerLineFrequencyHandler);
            EnableOverranging = instrumentViewModel.InstrumentMemento.EnableOverranging.CreateBooleanViewModelAttribute(instrumentViewModel.Instrument);
            EnableMultichannelSession = instrumentViewModel.InstrumentMemento.EnableMultichannelSession.CreateBooleanViewModelAttribute(instrumentViewModel.Instrument);
        }

        public System.Windows.Input.ICommand SetDefaultPowerLineFrequency { get; }

        public IEnumViewModelAttribute PowerLineFrequency { get; }

        public IBooleanViewModelAttribute EnableOverranging { get; }

        public IBooleanViewModelAttribute EnableMultichannelSession { get; }

        /// <summary>
        /// The command parameter must be a string: any other type makes the cast throw. Input that
        /// does not parse leaves the saved default unchanged.
        /// </summary>
        private void SetDefaultPowerLineFrequencyHandler(object powerLineFrequencySelected)
        {
            var result = Enum.TryParse((string)powerLineFrequencySelected, out PowerLineFrequency powerLineFrequency);
            if (result)
                InstrumentMemento.DefaultPowerLineFrequency = powerLineFrequency;
        }
    }
}

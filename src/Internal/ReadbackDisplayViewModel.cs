/*
 * Exposes a channel's voltage, current and power readings, plus voltage and current compliance
 * flags, for the readback display, and can copy the readings to the clipboard. The constructor
 * wraps the channel's readbacks as read-only view-model attributes. It gathers their change
 * subscriptions together with one list that watches operating mode, compliance, readback staleness
 * and run state, and registers them all with the instrument view model. The owner calls
 * UnregisterAttributeNotificationLists to detach them. The compliance flags are recomputed from
 * the channel on a forced update, or while the instrument is paused or stopped.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows;
using NationalInstruments.InstrumentFramework.Controls.Menu;
using NationalInstruments.InstrumentFramework.Vps.Resources;
using DocumentStrings = NationalInstruments.InstrumentFramework.Document.Resources.Strings;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal sealed class ReadbackDisplayViewModel : BaseViewModel
    {
        private readonly Channel _channel;
        private readonly InstrumentViewModel _instrumentViewModel;
        /// <summary>
        /// True when the view model is shown in tier one, where power is visible only on request;
        /// fixed at construction.
        /// </summary>
        private readonly bool _isTierOne;

        private bool _voltageCompliance;
        private bool _amperageCompliance;
        private bool _showPowerCalculationInTierOne;

        private readonly IList<IViewModelAttributeActionList> _viewModelAttributeActionLists = new List<IViewModelAttributeActionList>();

        public ReadbackDisplayViewModel(Channel channel, InstrumentViewModel instrumentViewModel, bool isTierOne)
        {
            _channel = channel;
            _instrumentViewModel = instrumentViewModel;
            _isTierOne = isTierOne;

            VoltageReadbackValue = channel.MeasurementReadbacks.GetReadback(MeasurementType.SmuVoltage).
                CreateReadOnlyDoubleViewModelAttribute(instrumentViewModel.Instrument);

            AmperageReadbackValue = channel.MeasurementReadbacks.GetReadback(MeasurementType.SmuCurrent).
                CreateReadOnlyDoubleViewModelAttribute(instrumentViewModel.Instrument);

            PowerMeasurementValue = channel.PowerMeasurementValue.
                CreateReadOnlyDoubleViewModelAttribute(instrumentViewModel.Instrument);

            // The order matters. The readback attributes above must exist before their
            // subscription lists are gathered, registration needs the gathered lists, and the
            // forced compliance update sets both flags whatever the run state.
            InitializeViewModelAttributeActionLists();
            RegisterAttributeNotificationLists();
            UpdateInCompliance(forceUpdateCompliance: true);
        }

        public IDoubleViewModelAttribute AmperageReadbackValue { get; }
        public IDoubleViewModelAttribute VoltageReadbackValue { get; }
        public IDoubleViewModelAttribute PowerMeasurementValue { get; }

        public RelayCommand CopyReadbackDataCommand
        {
            // Each read returns a new command instance.
            get { return new RelayCommand(executeParam => CopyReadbackValueToClipboard()); }
        }

        public bool VoltageCompliance
        {
            get { return _voltageCompliance; }
            private set
            {
                if (_voltageCompliance != value)
                {
                    _voltageCompliance = value;
                    NotifyPropertyChanged(nameof(VoltageCompliance));
                }
            }
        }

        public bool AmperageCompliance
        {
            get { return _amperageCompliance; }
            private set
            {
                if (_amperageCompliance != value)
                {
                    _amperageCompliance = value;
                    NotifyPropertyChanged(nameof(AmperageCompliance));
                }
            }
        }

        public bool ShowPowerCalculationInTierOne
        {
            get { return _showPowerCalculationInTierOne; }
            set
            {
                if (_showPowerCalculationInTierOne != value)
                {
                    _showPowerCalculationInTierOne = value;
                    NotifyPropertyChanged(nameof(ShowPowerCalculationInTierOne));
                    NotifyPropertyChanged(nameof(PowerMeasurementVisible));
                }
            }
        }

        /// <summary>
        /// Tier two always shows power. Tier one shows it only when ShowPowerCalculationInTierOne
        /// is set, which is why that setter also raises this property's change.
        /// </summary>
        public bool PowerMeasurementVisible
        {
            get { return !_isTierOne || ShowPowerCalculationInTierOne; }
        }

        public bool IsReadbackValueObsolete
        {
            get { return _channel.IsReadbackValueObsolete.CurrentValue; }
        }

        public void UnregisterAttributeNotificationLists()
        {
            // Removes each list registered in the constructor from the instrument view model; the
            // local list itself is kept, not cleared.
            foreach (var viewModelAttributeActionList in _viewModelAttributeActionLists)
            {
                _instrumentViewModel.RemoveAttributeActionList(viewModelAttributeActionList);
            }
        }

        public IEnumerable<IMenuItem> GetContextMenuForReadbackView()
        {
            var sourceAndSampleMenuBuilder = new MenuBuilder();
            // Adds an export-data group holding the copy command, then merges it into the
            // instrument's own context menu items.
            using (sourceAndSampleMenuBuilder.AddMenuGroup(MenuItemFactory.CreateMenuItem(DocumentStrings.ExportData, 0.32)))
            {
                sourceAndSampleMenuBuilder.AddMenu(MenuItemFactory.CreateMenuItem(CopyReadbackDataCommand, Strings.CopyReadbackData, 0.12, null));
            }

            return MenuBuilder.MergeMenuLists(_instrumentViewModel.ContextMenuProvider.GetContextMenuItems(), sourceAndSampleMenuBuilder.MenuItems);
        }

        private void InitializeViewModelAttributeActionLists()
        {
            _viewModelAttributeActionLists.AddRange(AmperageReadbackValue.CreateViewModelAttributeActionLists());
            _viewModelAttributeActionLists.AddRange(VoltageReadbackValue.CreateViewModelAttributeActionLists());
            _viewModelAttributeActionLists.AddRange(PowerMeasurementValue.CreateViewModelAttributeActionLists());

            // Attaches callbacks to the operating mode, compliance, readback-staleness and
            // run-state attributes. Changes to compliance or run state force a compliance refresh;
            // a mode change alone does not.
            var attributeActionList = AttributeActionListFactory.CreateViewModelAttributeActionList(NotifyPropertyChanged);

            // This update is unforced, so a mode switch while running keeps the old flags until
            // compliance or run state next changes.
            attributeActionList.Add(_channel.OperatingMode, () => UpdateInCompliance());
            attributeActionList.Add(_channel.InCompliance, () => UpdateInCompliance(forceUpdateCompliance: true));
            attributeActionList.Add(_channel.IsReadbackValueObsolete, () => IsReadbackValueObsolete);
            attributeActionList.Add(_instrumentViewModel.InstrumentMemento.RunStopContent, () => UpdateInCompliance(forceUpdateCompliance: true));

            _viewModelAttributeActionLists.Add(attributeActionList);
        }

        private void RegisterAttributeNotificationLists()
        {
            foreach (var viewModelAttributeActionList in _viewModelAttributeActionLists)
            {
                _instrumentViewModel.AddAttributeActionList(viewModelAttributeActionList);
            }
        }

        /// <summary>
        /// The flags change only when the instrument is paused or stopped, or when the update is
        /// forced. Example: while running, an operating-mode change alone leaves both flags as they
        /// were. A later InCompliance change forces the update, and with InCompliance false both
        /// flags become false whatever the mode.
        /// </summary>
        private void UpdateInCompliance(bool forceUpdateCompliance = false)
        {
            var runStopContent = _instrumentViewModel.InstrumentMemento.RunStopContent.CurrentValue;
            if ((runStopContent == RunStopContent.Pause || runStopContent == RunStopContent.Stop) || forceUpdateCompliance)
            {
                var operatingMode = _channel.OperatingMode.CurrentValue;
                VoltageCompliance = _channel.InCompliance.CurrentValue && operatingMode.IsAnyVoltageMode();
                AmperageCompliance = _channel.InCompliance.CurrentValue && operatingMode.IsAnyAmperageMode();
            }
        }

        private void CopyReadbackValueToClipboard()
        {
            // Produces two lines, voltage then current, each written as a label, a spaced colon
            // and the formatted value with units; power is not copied.
            string readbackData =
                $"{Strings.Voltage} : {VoltageReadbackValue.FormattedValueWithUnits}" +
                $" \n{Strings.Current} : {AmperageReadbackValue.FormattedValueWithUnits}";
            Clipboard.Clear();
            Clipboard.SetText(readbackData);
        }
    }
}

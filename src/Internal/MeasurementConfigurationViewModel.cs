/*
 * Wraps one measurement configuration for the view, exposing its names, help identifier and
 * warning flag, plus a visibility flag that raises change notification. The Enabled and Value
 * view-model attributes are created on first access and bound to the instrument.
 * RegisterAttributeNotificationLists builds action lists for the warning, enabled and value
 * attributes and adds each one to the instrument view model. UnregisterAttributeNotificationLists
 * removes every list that earlier register calls added.
 */
using System.Collections.Generic;
using NationalInstruments.InstrumentFramework.Axis;
using NationalInstruments.InstrumentFramework.Converters;
using NationalInstruments.InstrumentFramework.Vps.Internal;
using NationalInstruments.InstrumentFramework.Vps.Resources;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal sealed class MeasurementConfigurationViewModel : BaseViewModel
    {
        private readonly IInstrumentViewModel _instrumentViewModel;
        private readonly BaseMeasurementConfiguration _measurement;
        private readonly IList<IViewModelAttributeActionList> _attributeActionLists;

        private IBooleanViewModelAttribute? _enabled;
        private IDoubleViewModelAttribute? _value;
        private bool _isVisible;

        public MeasurementConfigurationViewModel(IInstrumentViewModel instrumentViewModel, BaseMeasurementConfiguration measurement)
        {
            _instrumentViewModel = instrumentViewModel;
            _measurement = measurement;
            _attributeActionLists = new List<IViewModelAttributeActionList>();
            _isVisible = true;
        }

        public string Name => _measurement.Name;

        public string ShortName => _measurement.ShortName;

        public string NameWithShortName => _measurement.Name + " (" + _measurement.ShortName + ")";

        public string HelpIdentifier => _measurement.HelpIdentifier;

        /// <summary>
        /// Created once and cached. RegisterAttributeNotificationLists reads this property, which
        /// creates the attribute if it does not exist yet.
        /// </summary>
        public IBooleanViewModelAttribute Enabled => _enabled ??= _measurement.Enabled.CreateBooleanViewModelAttribute(_instrumentViewModel.Instrument);

        public IDoubleViewModelAttribute Value => _value ??= _measurement.Value.CreateReadOnlyDoubleViewModelAttribute(_instrumentViewModel.Instrument);

        /// <summary>
        /// Reads the attribute's current value on every access; no field caches it.
        /// </summary>
        public bool ShowWarning => _measurement.ShowWarning.CurrentValue;

        public bool IsVisible
        {
            get
            {
                return _isVisible;
            }
            set
            {
                // Notifies only on an actual change, so setting the same value twice raises a
                // single event.
                if (_isVisible != value)
                {
                    _isVisible = value;
                    NotifyPropertyChanged(nameof(IsVisible));
                }
            }
        }

        public void RegisterAttributeNotificationLists()
        {
            // This list forwards to NotifyPropertyChanged. It carries the ShowWarning entry and is
            // collected last, after the enabled and value lists.
            var viewModelAttributeActionList = AttributeActionListFactory.CreateViewModelAttributeActionList(NotifyPropertyChanged);
            _ = viewModelAttributeActionList.Add(_measurement.ShowWarning, () => ShowWarning);
            // Value uses the throttled list variant while Enabled uses the plain one. Each
            // register call appends a new set of lists and adds all collected lists to the
            // instrument view model.
            _attributeActionLists.AddRange(Enabled.CreateViewModelAttributeActionLists());
            _attributeActionLists.AddRange(Value.CreateThrottledViewModelAttributeActionLists());
            _attributeActionLists.Add(viewModelAttributeActionList);
            foreach (var attributeNotificationList in _attributeActionLists)
            {
                _instrumentViewModel.AddAttributeActionList(attributeNotificationList);
            }
        }

        /// <summary>
        /// The lists are cleared from the collection after removal, so a later register call starts
        /// with only the new lists.
        /// </summary>
        public void UnregisterAttributeNotificationLists()
        {
            foreach (var attributeNotificationList in _attributeActionLists)
            {
                _instrumentViewModel.RemoveAttributeActionList(attributeNotificationList);
            }
            _attributeActionLists.Clear();
        }
    }
}

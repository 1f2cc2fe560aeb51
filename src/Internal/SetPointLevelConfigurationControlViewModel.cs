/*
 * Wraps one set-point attribute and the three software-limit attributes (enable, low, high) as
 * view-model attributes tied to the instrument, and exposes them with two labels to the Tier One
 * and Tier Two controls. The constructor builds the attributes and then registers their attribute
 * action lists with the instrument view model. UnregisterAttributeActionLists removes the same
 * lists again, so it pairs with construction. The tooltip and the software-limit visibility are
 * computed on each read, and a dedicated action list raises their change notifications.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq.Expressions;
using NationalInstruments.InstrumentFramework.Converters;
using NationalInstruments.InstrumentFramework.Vps.Resources;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// The view model for the Setpoint Level configuration control.
    /// </summary>
    internal sealed class SetPointLevelConfigurationControlViewModel : BaseViewModel
    {
        #region Fields

        private readonly InstrumentViewModel _instrumentViewModel;
        private readonly IList<IViewModelAttributeActionList> _viewModelAttributeActionLists = new List<IViewModelAttributeActionList>();

        #endregion Fields

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="SetPointLevelConfigurationControlViewModel"/> class.
        /// </summary>
        /// <param name="softwareLimitAttributes">The software limit attributes.</param>
        /// <param name="setPointAttribute">The set point attribute.</param>
        /// <param name="setPointLabelForTierOne">The set point label for the Tier One control.</param>
        /// <param name="setPointLabelForTierTwo">The set point label for the Tier Two control.</param>
        /// <param name="instrumentViewModel">The instrument view model.</param>
        public SetPointLevelConfigurationControlViewModel(ISoftwareLimitAttributes softwareLimitAttributes, IDoubleAttribute setPointAttribute, string setPointLabelForTierOne, string setPointLabelForTierTwo, IInstrumentViewModel instrumentViewModel)
        {
            // The argument must be an InstrumentViewModel; any other IInstrumentViewModel
            // implementation makes this cast throw InvalidCastException.
            _instrumentViewModel = (InstrumentViewModel)instrumentViewModel;

            SetPointLevelViewModelAttribute =
                setPointAttribute.CreateDoubleViewModelAttribute(_instrumentViewModel.Instrument);

            IsSoftwareLimitEnabledViewModelAttribute = softwareLimitAttributes.SoftwareLimitsEnabled.CreateBooleanViewModelAttribute(_instrumentViewModel.Instrument);
            SoftwareLimitLowViewModelAttribute =
                softwareLimitAttributes.SoftwareLimitLow.CreateDoubleViewModelAttribute(_instrumentViewModel.Instrument);
            SoftwareLimitHighViewModelAttribute =
                softwareLimitAttributes.SoftwareLimitHigh.CreateDoubleViewModelAttribute(_instrumentViewModel.Instrument);
            TierOneLabel = setPointLabelForTierOne;
            TierTwoLabel = setPointLabelForTierTwo;

            // Must run after all four view-model attributes are assigned, because
            // RegisterAttributeActionLists reads each of them.
            RegisterAttributeActionLists();
        }

        #endregion Constructor

        #region Properties

        public IDoubleViewModelAttribute SetPointLevelViewModelAttribute { get; }

        public IBooleanViewModelAttribute IsSoftwareLimitEnabledViewModelAttribute { get; }

        public IDoubleViewModelAttribute SoftwareLimitLowViewModelAttribute { get; }

        public IDoubleViewModelAttribute SoftwareLimitHighViewModelAttribute { get; }

        public string TierOneLabel { get; }

        public string TierTwoLabel { get; }

        /// <summary>
        /// Rebuilt from the current low and high limits on every read, and refreshed through the
        /// entries added for both limit attributes in RegisterAttributeActionLists.
        /// </summary>
        public string ProtectionRangeTierOneToolTip { get => $"{Strings.SoftwareProtectionRange} = {SoftwareLimitLowViewModelAttribute.FormattedValueWithUnits} : {SoftwareLimitHighViewModelAttribute.FormattedValueWithUnits}"; }

        /// <summary>
        /// True when the monitor mode counts as control or standalone mode for the current debug
        /// status. Change notification is registered against MonitorMode only.
        /// </summary>
        public bool IsVisibleSotwareLimits
        {
            get
            {
                var monitorMode = _instrumentViewModel.InstrumentMemento.MonitorMode.CurrentValue;
                var debugStatus = _instrumentViewModel.InstrumentMemento.DebugStatus.CurrentValue;
                return monitorMode.IsControlMode(debugStatus) || monitorMode.IsStandaloneMode(debugStatus);
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Removes every list gathered in RegisterAttributeActionLists; the field keeps its entries
        /// after this call.
        /// </summary>
        public void UnregisterAttributeActionLists()
        {
            foreach (var viewModelAttributeActionList in _viewModelAttributeActionLists)
            {
                _instrumentViewModel.RemoveAttributeActionList(viewModelAttributeActionList);
            }
        }

        /// <summary>
        /// Collects the lists from each view-model attribute plus one list of its own, then hands
        /// them to the instrument view model in one pass, so the field holds exactly what
        /// UnregisterAttributeActionLists later removes.
        /// </summary>
        private void RegisterAttributeActionLists()
        {
            _viewModelAttributeActionLists.AddRange(SetPointLevelViewModelAttribute.CreateViewModelAttributeActionLists());

            _viewModelAttributeActionLists.AddRange(SoftwareLimitLowViewModelAttribute.CreateViewModelAttributeActionLists());
            _viewModelAttributeActionLists.AddRange(SoftwareLimitHighViewModelAttribute.CreateViewModelAttributeActionLists());
            _viewModelAttributeActionLists.AddRange(IsSoftwareLimitEnabledViewModelAttribute.CreateViewModelAttributeActionLists());

            // Each Add pairs a source attribute with a property expression, and
            // NotifyPropertyChanged is the callback this list receives for that property.
            var viewModelAttributeActionList = AttributeActionListFactory.CreateViewModelAttributeActionList(NotifyPropertyChanged);
            viewModelAttributeActionList.Add(_instrumentViewModel.InstrumentMemento.MonitorMode, (() => this.IsVisibleSotwareLimits));
            viewModelAttributeActionList.Add(SoftwareLimitLowViewModelAttribute, (() => this.ProtectionRangeTierOneToolTip));
            viewModelAttributeActionList.Add(SoftwareLimitHighViewModelAttribute, (() => this.ProtectionRangeTierOneToolTip));
            _viewModelAttributeActionLists.Add(viewModelAttributeActionList);

            // Registration happens only after the list is complete, so the instrument view model
            // never sees a partial set.
            foreach (var attributeActionList in _viewModelAttributeActionLists)
            {
                _instrumentViewModel.AddAttributeActionList(attributeActionList);
            }
        }

        #endregion Methods
    }
}

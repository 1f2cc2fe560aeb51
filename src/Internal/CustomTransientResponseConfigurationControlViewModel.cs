/*
 * Wraps a double attribute as a view-model attribute for a numeric entry box that allows empty
 * input and has spin buttons, and carries the slider scale kind and label presenter that go with
 * it. The constructor creates the attribute and then registers its action lists with the
 * instrument view model. UnregisterAttributeNotificationLists removes those same lists, so an
 * owner that discards this view model should call it to detach from the instrument.
 */
using System.Collections;
using System.Collections.Generic;
using NationalInstruments;
using NationalInstruments.Controls;
using NationalInstruments.Controls.Primitives;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// View Model for the <see cref="CustomTransientResponseConfigurationControlView"/>.
    /// </summary>
    internal sealed class CustomTransientResponseConfigurationControlViewModel : BaseViewModel
    {
        private readonly IInstrumentViewModel _instrumentViewModel;
        /// <summary>
        /// Keeps the exact list instances added in the constructor, so the same ones can be passed
        /// to RemoveAttributeActionList later.
        /// </summary>
        private readonly IList<IViewModelAttributeActionList> _viewModelAttributeActionLists = new List<IViewModelAttributeActionList>();

        public CustomTransientResponseConfigurationControlViewModel(
            IDoubleAttribute doubleAttribute,
            string label,
            RangeScaleKind scaleKind,
            ValuePresenter sliderLabelPresenter,
            IInstrumentViewModel instrumentViewModel)
        {
            _instrumentViewModel = instrumentViewModel;
            CustomTransientResponseAttribute = doubleAttribute.CreateDoubleViewModelAttribute(
                _instrumentViewModel.Instrument,
                null,
                label,
                NumericTextBoxInteractionModes.EmptyAllowed |
                NumericTextBoxInteractionModes.TextBox |
                NumericTextBoxInteractionModes.SpinButtons);
            ScaleKind = scaleKind;
            SliderLabelPresenter = sliderLabelPresenter;

            // Must come after CustomTransientResponseAttribute is assigned, because registration
            // builds its lists from that attribute.
            RegisterAttributeNotificationList();
        }

        public IDoubleViewModelAttribute CustomTransientResponseAttribute { get; }
        public RangeScaleKind ScaleKind { get; }
        public ValuePresenter SliderLabelPresenter { get; }

        public void UnregisterAttributeNotificationLists()
        {
            // The stored lists are not cleared after removal, so each call removes the same
            // instances again.
            foreach (var actionList in _viewModelAttributeActionLists)
            {
                _instrumentViewModel.RemoveAttributeActionList(actionList);
            }
        }

        private void RegisterAttributeNotificationList()
        {
            _viewModelAttributeActionLists.AddRange(CustomTransientResponseAttribute.CreateViewModelAttributeActionLists());

            foreach (var actionList in _viewModelAttributeActionLists)
            {
                _instrumentViewModel.AddAttributeActionList(actionList);
            }
        }
    }
}

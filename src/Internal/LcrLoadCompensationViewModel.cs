/*
 * Extends the base LCR compensation view model for the load step with one extra attribute, the
 * load reference value type. The constructor registers an action list that raises a
 * property-change notification for CustomControl whenever that attribute changes, which lets the
 * dialog rebuild its custom control. Unregistering removes the base lists first and then this list
 * from the instrument view model.
 */
using NationalInstruments.InstrumentFramework.Vps.Internal;
using System.Collections.Generic;
using System.Windows;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal sealed class LcrLoadCompensationViewModel : LcrCompensationViewModel
    {
        private readonly IInstrumentViewModel _instrumentViewModel;
        private readonly IEnumAttribute<LcrReferenceValueType> _loadCompensationReferenceValueTypeAttribute;
        /// <summary>
        /// Set once in the constructor through RegisterLoadCompensationAttributeNotificationLists,
        /// so it is non-null whenever UnregisterAttributeNotificationLists runs.
        /// </summary>
        private IViewModelAttributeActionList? _attributeActionList;

        public LcrLoadCompensationViewModel(IInstrumentViewModel instrumentViewModel,
            Queue<LcrCompensationStep> compensationSteps, IStringViewModelAttribute compensationErrorAttribute,
            IEnumAttribute<LcrReferenceValueType> loadCompensationReferenceValueTypeAttribute,
            bool deviceIsSimulated)
            : base(instrumentViewModel, compensationSteps, compensationErrorAttribute, deviceIsSimulated)
        {
            _instrumentViewModel = instrumentViewModel;
            _loadCompensationReferenceValueTypeAttribute = loadCompensationReferenceValueTypeAttribute;
            // Registration happens here so the action list exists before any unregister call
            // dereferences it.
            RegisterLoadCompensationAttributeNotificationLists();
        }

        protected override void UnregisterAttributeNotificationLists()
        {
            base.UnregisterAttributeNotificationLists();
            // Removes the same list instance that was added in registration; the null-forgiving
            // operator relies on the constructor having created it.
            _instrumentViewModel.RemoveAttributeActionList(_attributeActionList!);
        }

        // Create attribute notification lists for use in updating the dialog
        private void RegisterLoadCompensationAttributeNotificationLists()
        {
            _attributeActionList =
                AttributeActionListFactory.
                    CreateViewModelAttributeActionList(NotifyPropertyChanged);
            // A change to the reference value type raises NotifyPropertyChanged for CustomControl,
            // the element the lambda returns.
            _attributeActionList.Add<FrameworkElement>(_loadCompensationReferenceValueTypeAttribute, () => CustomControl);
            _instrumentViewModel.AddAttributeActionList(_attributeActionList);
        }
    }
}

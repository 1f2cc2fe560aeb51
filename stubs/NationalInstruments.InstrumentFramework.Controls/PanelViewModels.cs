// Stand-in for the host application's instrument-panels view models: the display-container attributes, the tier-one indicator of a tier-two window and the pin selection header.
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.InstrumentFramework
{
    public class DisplayContainerViewModelAttributes : BaseViewModel
    {
        private readonly DisplayContainerAttributes _displayContainerAttributes;

        public DisplayContainerViewModelAttributes(IInstrumentViewModel instrumentViewModel, DisplayContainerAttributes displayContainerAttributes)
        {
            _displayContainerAttributes = displayContainerAttributes;
            IsContentCollapsed = displayContainerAttributes.IsContentCollapsed.CreateBooleanViewModelAttribute(instrumentViewModel.Instrument);
        }

        public IBooleanViewModelAttribute IsContentCollapsed { get; }

        public double GetMinimumHeight(double minimumContentHeight)
        {
            double headerHeight = (double)Controls.InstrumentPanelsResources.Instance["DisplaySectionHeaderHeight"];
            return _displayContainerAttributes.IsContentCollapsed.CurrentValue ? headerHeight : headerHeight + minimumContentHeight;
        }
    }

    public class TierOneIndicatorForTierTwoViewModel : BaseViewModel
    {
        private readonly IInstrumentViewModel _instrumentViewModel;
        private readonly IViewModelAttributeActionList _attributeActionList;

        public TierOneIndicatorForTierTwoViewModel(IInstrumentViewModel instrumentViewModel, IEnumerable<IAttribute> attributes)
        {
            _instrumentViewModel = instrumentViewModel;
            Attributes = attributes.ToList();
            _attributeActionList = AttributeActionListFactory.CreateViewModelAttributeActionList(NotifyPropertyChanged);
            foreach (var attribute in Attributes)
            {
                _attributeActionList.AddMany(attribute, nameof(Attributes));
            }

            _instrumentViewModel.AddAttributeActionList(_attributeActionList);
        }

        public IReadOnlyList<IAttribute> Attributes { get; }

        public void UnregisterAttributeNotificationLists()
        {
            _instrumentViewModel.RemoveAttributeActionList(_attributeActionList);
        }
    }

    public class PinSelectionHeaderViewModel : BaseViewModel
    {
        private readonly BaseInstrumentPanelsInstrumentViewModel _instrumentViewModel;

        public PinSelectionHeaderViewModel(BaseInstrumentPanelsInstrumentViewModel instrumentViewModel)
        {
            _instrumentViewModel = instrumentViewModel;
        }

        public string HiddenPinCountsText => _instrumentViewModel.HiddenPinCountsText;

        public void UpdateForPinAware()
        {
            NotifyPropertyChanged(nameof(HiddenPinCountsText));
        }
    }
}

/*
 * View model for a list of measurement rows plus a channel flag that marks readbacks as obsolete.
 * The constructor wraps each measurement configuration in its own row view model, sizes the list
 * area from the row count, and builds the flag's view model attribute and its action lists. Filter
 * toggles row visibility by text match. RegisterAttributeNotificationLists and
 * UnregisterAttributeNotificationLists attach and detach both the channel-level action lists and
 * each row's lists on the shared instrument view model, so they are meant to be called in pairs.
 */
using NationalInstruments.Core;
using NationalInstruments.InstrumentFramework.Controls;
using System;
using System.Collections.Generic;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Represents the collection of MeasurementConfigurations along with some other channel attributes that describe the Decade.
    /// </summary>
    internal sealed class MeasurementsConfigurationViewModel : BaseViewModel
    {
        private readonly IInstrumentViewModel _instrumentViewModel;
        /// <summary>
        /// Created once in the constructor, so registering and unregistering add and remove the
        /// very same list instances.
        /// </summary>
        private readonly IEnumerable<IViewModelAttributeActionList> _attributeActionLists;
        private double _measurementsHeight;
        private string _filter = string.Empty;

        public MeasurementsConfigurationViewModel(
            IInstrumentViewModel instrumentViewModel,
            IEnumerable<BaseMeasurementConfiguration> measurements,
            Channel channel)
        {
            var measurementConfigurationViewModels = new List<MeasurementConfigurationViewModel>();
            foreach (BaseMeasurementConfiguration baseMeasurementConfiguration in measurements)
            {
                measurementConfigurationViewModels.Add(
                    new MeasurementConfigurationViewModel(instrumentViewModel, baseMeasurementConfiguration));
            }

            MeasurementConfigurationViewModels = measurementConfigurationViewModels;

            // Each row takes the control height from resources plus the top and bottom margins of
            // DefaultControlMargin, which are 5 each. If ControlHeight were 24, a row would be 34
            // and ten measurements would give a height of 340. The resource must hold a boxed
            // double, or the cast throws InvalidCastException.
            double rowHeight = MeasurementsConfigurationView.DefaultControlMargin.Top +
                                 MeasurementsConfigurationView.DefaultControlMargin.Bottom +
                                 (double)InstrumentPanelsResources.Instance["ControlHeight"];
            MeasurementsHeight = rowHeight * MeasurementConfigurationViewModels.Count;

            _instrumentViewModel = instrumentViewModel;
            // Relies on _instrumentViewModel being assigned on the line above, since its
            // Instrument is passed when the view model attribute is created.
            IsReadbackValueObsolete = channel.IsReadbackValueObsolete
                .CreateReadOnlyBooleanViewModelAttribute(_instrumentViewModel.Instrument);
            _attributeActionLists = IsReadbackValueObsolete.CreateViewModelAttributeActionLists();
        }

        #region Public Members

        /// <summary>
        /// Gets the IBooleanViewModelAttribute that represents whether the measurement values are valid.
        /// </summary>
        public IBooleanViewModelAttribute IsReadbackValueObsolete { get; }

        /// <summary>
        /// Gets the MeasurementConfigurationViewModels.
        /// </summary>
        public IReadOnlyList<MeasurementConfigurationViewModel> MeasurementConfigurationViewModels
        {
            get;
        }

        /// <summary>
        /// Gets or sets the Filter.  Filter will control the visibility of measurements when filter is set.
        /// </summary>
        public string Filter
        {
            get
            {
                return _filter;
            }

            set
            {
                // Setting the same value again does nothing. Null and empty both show every row.
                // Any other text keeps a row visible only if NameWithShortName contains it,
                // ignoring case under the current culture; for example, "volt" matches a name
                // containing "Voltage".
                if (_filter != value)
                {
                    _filter = value;

                    if (string.IsNullOrEmpty(_filter))
                    {
                        // Show all items because the filter is empty.
                        foreach (MeasurementConfigurationViewModel viewModel in MeasurementConfigurationViewModels)
                        {
                            viewModel.IsVisible = true;
                        }
                    }
                    else
                    {
                        // Filter against only the visible measurements since we need only scroll through whats visible.
                        foreach (MeasurementConfigurationViewModel viewModel in MeasurementConfigurationViewModels)
                        {
                            viewModel.IsVisible = viewModel.NameWithShortName.Contains(
                                _filter,
                                StringComparison.CurrentCultureIgnoreCase);
                        }
                    }
                }
            }
        }

        public double MeasurementsHeight
        {
            get
            {
                return _measurementsHeight;
            }

            // Raises a change notification on every set, even when the value is unchanged,
            // including the first set from the constructor.
            set
            {
                _measurementsHeight = value;
                NotifyPropertyChanged(nameof(MeasurementsHeight));
            }
        }

        /// <summary>
        /// Adds the channel-level lists first, then asks each row to register its own. Pair every
        /// call with UnregisterAttributeNotificationLists.
        /// </summary>
        public void RegisterAttributeNotificationLists()
        {
            foreach (IViewModelAttributeActionList attributeActionList in _attributeActionLists)
            {
                _instrumentViewModel.AddAttributeActionList(attributeActionList);
            }

            foreach (MeasurementConfigurationViewModel measurementConfigurationViewModel in
                MeasurementConfigurationViewModels)
            {
                measurementConfigurationViewModel.RegisterAttributeNotificationLists();
            }
        }

        /// <summary>
        /// Mirrors the register method in the same order: it removes the channel-level lists first,
        /// then each row's lists.
        /// </summary>
        public void UnregisterAttributeNotificationLists()
        {
            foreach (IViewModelAttributeActionList attributeActionList in _attributeActionLists)
            {
                _instrumentViewModel.RemoveAttributeActionList(attributeActionList);
            }

            foreach (MeasurementConfigurationViewModel measurementConfigurationViewModel in
                MeasurementConfigurationViewModels)
            {
                measurementConfigurationViewModel.UnregisterAttributeNotificationLists();
            }
        }

        #endregion
    }
}

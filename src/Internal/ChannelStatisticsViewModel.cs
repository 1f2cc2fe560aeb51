/*
 * Keeps one statistics view model per measurement type of a source-and-sample channel and decides
 * which of them are shown. The constructor builds separate LCR and SMU dictionaries, merges them
 * into one lookup, and registers an action list that reports display changes and refreshes value
 * source ranges when the channel's operating mode changes. ActiveStatisticsViewModels reads the
 * merged lookup, while UpdateStatisticsValueSourceRange works only on the family that matches the
 * current mode. UnregisterAll is the counterpart of the registrations made during construction,
 * for this object and for each child view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static NationalInstruments.PropertyName;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Represents the channel statistics view for one source and sample channel.
    /// </summary>
    internal sealed class ChannelStatisticsViewModel
    {
        #region Data Members

        private readonly SourceAndSampleChannel _channel;
        private readonly IInstrumentViewModel _instrumentViewModel;
        /// <summary>
        /// Union of the LCR and SMU dictionaries, used for display filtering, for watching each
        /// statistic's Enabled attribute and for unregistering.
        /// </summary>
        private readonly IDictionary<MeasurementType, StatisticsViewModel> _statisticsViewModelForMeasurementType;
        /// <summary>
        /// The two family dictionaries stay separate from the merged lookup so a range update
        /// touches only the measurements of the current mode family.
        /// </summary>
        private readonly IDictionary<MeasurementType, StatisticsViewModel> _smuStatisticsViewModelForMeasurementType;
        private readonly IDictionary<MeasurementType, StatisticsViewModel> _lcrStatisticsViewModelForMeasurementType;
        /// <summary>
        /// Created in RegisterAttributeActionLists and kept so UnregisterAll can remove the same
        /// instance.
        /// </summary>
        private IViewModelAttributeActionList _attributeActionList;

        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="ChannelStatisticsViewModel"/> class.
        /// </summary>
        /// <param name="channel">The instance of Channel.</param>
        /// <param name="instrumentViewModel">The instrument view model.</param>
        /// <param name="displayedStatisticsChanged">
        /// The delegate to be invoked when the displayed statistics are changed.
        /// </param>
        public ChannelStatisticsViewModel(
            SourceAndSampleChannel channel,
            IInstrumentViewModel instrumentViewModel,
            Action displayedStatisticsChanged)
        {
            Verifier.VerifyArgumentIsNotNull(channel, nameof(channel));
            Verifier.VerifyArgumentIsNotNull(instrumentViewModel, nameof(instrumentViewModel));
            Verifier.VerifyArgumentIsNotNull(displayedStatisticsChanged, nameof(displayedStatisticsChanged));

            _instrumentViewModel = instrumentViewModel;
            _channel = channel;

            _lcrStatisticsViewModelForMeasurementType = new Dictionary<MeasurementType, StatisticsViewModel>();
            // Dictionary.Add throws if a measurement type appears twice in LcrMeasurements, so
            // each type must be unique within its family.
            foreach (var lcrMeasurement in channel.LcrMeasurements)
            {
                _lcrStatisticsViewModelForMeasurementType.Add(lcrMeasurement.MeasurementType, new StatisticsViewModel(instrumentViewModel, channel, lcrMeasurement.Statistics, lcrMeasurement.Name));
            }

            _smuStatisticsViewModelForMeasurementType = new Dictionary<MeasurementType, StatisticsViewModel>();
            foreach (SourceAndSampleMeasurementConfiguration smuMeasurement in channel.SmuMeasurements)
            {
                var measurementType = smuMeasurement.MeasurementType;
                _smuStatisticsViewModelForMeasurementType.Add(measurementType, new StatisticsViewModel(instrumentViewModel, channel, smuMeasurement.Statistics, smuMeasurement.Name));
            }

            // The merged lookup is filled from both family dictionaries, LCR entries first.
            _statisticsViewModelForMeasurementType = new Dictionary<MeasurementType, StatisticsViewModel>();
            _statisticsViewModelForMeasurementType.AddRange(_lcrStatisticsViewModelForMeasurementType);
            _statisticsViewModelForMeasurementType.AddRange(_smuStatisticsViewModelForMeasurementType);

            // Registration comes last because it walks the merged dictionary to watch every
            // statistics view model's Enabled attribute.
            RegisterAttributeActionLists(displayedStatisticsChanged);
        }

        #endregion

        #region Public Interface

        /// <summary>
        /// Gets the statistics view models for <see cref="_channel"/> active measurements.
        /// </summary>
        public IEnumerable<StatisticsViewModel> ActiveStatisticsViewModels
        {
            get
            {
                // An idle channel shows no statistics, whichever measurements are active or
                // enabled.
                if (OperatingModeExtensionMethods.IsIdle(_channel.OperatingMode.CurrentValue))
                {
                    return Enumerable.Empty<StatisticsViewModel>();
                }

                // The idle check runs when the property is read, but the filter below is deferred
                // and runs each time the result is enumerated. Example: with keys A and B and only
                // A active, one view model is yielded.
                var activeMeasurementTypes = _channel.ActiveMeasurements.Select(measurement => measurement.MeasurementType);
                return _statisticsViewModelForMeasurementType
                    .Where(kvp => activeMeasurementTypes.Contains(kvp.Key))
                    .Select(kvp => kvp.Value);
            }
        }

        /// <summary>
        /// Unregister this instance's attribute action list.
        /// </summary>
        public void UnregisterAll()
        {
            // Child view models registered their own lists, so they are unregistered here before
            // this object's list is removed.
            foreach (var statisticsViewModel in _statisticsViewModelForMeasurementType.Values)
            {
                statisticsViewModel.UnregisterAttributeActionLists();
            }

            _instrumentViewModel.RemoveAttributeActionList(_attributeActionList);
        }

        #endregion

        #region Private Methods

        private void RegisterAttributeActionLists(Action displayedStatisticsChanged)
        {
            _attributeActionList = AttributeActionListFactory.CreateViewModelAttributeActionList();
            _attributeActionList.Add(_channel.Enabled, displayedStatisticsChanged);
            // A mode change both refreshes the range providers and, through the next entry,
            // reports that the displayed set may have changed; the range entry is added first.
            _attributeActionList.Add(_channel.OperatingMode, UpdateStatisticsValueSourceRange);
            _attributeActionList.Add(_channel.OperatingMode, displayedStatisticsChanged);
            // Enabling or disabling any single statistic also reports a display change.
            foreach (var statisticsViewModel in _statisticsViewModelForMeasurementType.Values)
            {
                _attributeActionList.Add(statisticsViewModel.Enabled, displayedStatisticsChanged);
            }

            _instrumentViewModel.AddAttributeActionList(_attributeActionList);
        }

        private void UpdateStatisticsValueSourceRange()
        {
            // No range providers are built for an idle channel.
            if (OperatingModeExtensionMethods.IsIdle(_channel.OperatingMode.CurrentValue))
            {
                return;
            }

            // Only the LCR family is refreshed in LCR mode; every other non-idle mode refreshes
            // the SMU family, using range providers from the strategy active for the current mode.
            if (OperatingModeExtensionMethods.IsLcrMode(_channel.OperatingMode.CurrentValue))
            {
                foreach (var (measurementType, statisticsViewModel) in _lcrStatisticsViewModelForMeasurementType)
                {
                    statisticsViewModel.UpdateValueSourceRangeAttribute(_channel.ActiveOperatingModeStrategy.CreateRangeProvider(measurementType, _instrumentViewModel.Instrument));
                }
            }
            else
            {
                foreach (var (measurementType, statisticsViewModel) in _smuStatisticsViewModelForMeasurementType)
                {
                    statisticsViewModel.UpdateValueSourceRangeAttribute(_channel.ActiveOperatingModeStrategy.CreateRangeProvider(measurementType, _instrumentViewModel.Instrument));
                }
            }
        }

        #endregion
    }
}

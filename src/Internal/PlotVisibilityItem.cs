/*
 * View model for one channel's entry in the plot visibility list and for the plot it controls. The
 * constructor wraps the visibility attribute in a view-model attribute, builds a plot renderer
 * from the channel's color and thickness, and registers attribute action lists with the instrument
 * view model so that changes to PlotVisible update the plot's Visibility. Whether the entry is
 * shown at all is computed on each read of IsPlotItemVisible from the SMU mode, the channel type,
 * the user filter and the channel enable state. UnregisterAttributeActionLists removes what the
 * constructor registered.
 */
using System.Collections.Generic;
using System.Windows;
using NationalInstruments.Controls;
using NationalInstruments.Controls.Primitives;
using NationalInstruments.InstrumentFramework.Controls;
using NationalInstruments.InstrumentFramework.Converters;
using NationalInstruments;
using IPlotViewModel = NationalInstruments.InstrumentFramework.Controls.IPlotViewModel;
using PlotType = NationalInstruments.InstrumentFramework.Converters.PlotType;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal sealed class PlotVisibilityItem : BaseViewModel, IPlotVisibilityItemViewModel
    {
        private readonly BaseChannel _channel;
        private readonly IInstrumentViewModel _instrumentViewModel;
        /// <summary>
        /// Taken from the instrument memento once; its CurrentValue is read each time
        /// IsPlotItemVisible is evaluated.
        /// </summary>
        private readonly IEnumAttribute<SmuMode> _smuMode;
        private readonly GetItemDisplayString _getItemDisplayString;
        private bool _enabledInPlotVisibilityList = true;
        /// <summary>
        /// Lists added to the instrument view model by the constructor, kept so the same lists can
        /// be removed later.
        /// </summary>
        private readonly IList<IViewModelAttributeActionList> _attributeActionLists = new List<IViewModelAttributeActionList>();

        public delegate string GetItemDisplayString();

        public PlotVisibilityItem(BaseChannel channel, IBooleanAttribute visibilityAttribute, InstrumentViewModel instrumentViewModel, string groupID, string groupLabel, GetItemDisplayString getItemDisplayString, PlotType plotType)
        {
            _channel = channel;
            _instrumentViewModel = instrumentViewModel;
            // The memento must be an InstrumentMemento or the cast throws.
            _smuMode = ((InstrumentMemento)_instrumentViewModel.Instrument.Memento).SmuMode;
            _getItemDisplayString = getItemDisplayString;

            // PlotVisible has to exist before the plot view model and the action lists, since both
            // read its current value.
            PlotVisible = visibilityAttribute.CreateBooleanViewModelAttribute(instrumentViewModel.Instrument);
            PlotVisibilityGroupID = groupID;
            PlotVisibilityGroupLabel = groupLabel;
            PlotType = plotType;
            PlotViewModel = CreatePlotViewModel();

            RegisterAttributeActionLists();
        }

        /// <summary>
        /// Computed through the delegate on every read.
        /// </summary>
        public string Alias => _getItemDisplayString();

        public string Name => _channel.Name.CurrentValue;

        public IBooleanViewModelAttribute PlotVisible { get; }

        public string PlotColor => _channel.PlotColor.CurrentValue;

        public bool IsPlotItemVisible
        {
            get
            {
                // In WaveformAcquisition mode only source-and-sample channels set to
                // HardwareTimedMultiPoint qualify; other channel types pass this check.
                var matchesSmuMode = true;
                if (_smuMode.CurrentValue == SmuMode.WaveformAcquisition)
                {
                    if (_channel is SourceAndSampleChannel sourceAndSampleChannel)
                    {
                        matchesSmuMode = sourceAndSampleChannel.WaveformAcquisitionConfiguration.WaveformAcquisitionType.CurrentValue == WaveformAcquisitionType.HardwareTimedMultiPoint;
                    }
                }

                // For waveform preview channels, preview availability replaces any earlier mode
                // result.
                if (_channel is WaveformPreviewChannel waveformPreviewChannel)
                {
                    matchesSmuMode = waveformPreviewChannel.IsWaveformPreviewAvailable((InstrumentMemento)_instrumentViewModel.Instrument.Memento);
                }

                // && binds tighter than ?:, so the item is visible only when the mode check
                // passes, the channel matches the user filter or is a sweep channel, and the
                // channel is enabled.
                return matchesSmuMode && (_channel.MatchesUserFilter || _channel is SweepChannel) ? _channel.Enabled.CurrentValue : false;
            }
        }

        public string PlotVisibilityGroupID { get; }

        public string PlotVisibilityGroupLabel { get; }

        public bool EnabledInPlotVisibilityList
        {
            get { return _enabledInPlotVisibilityList; }

            set { SetBoundProperty(ref _enabledInPlotVisibilityList, value); }
        }

        public PlotType PlotType { get; }

        public IPlotViewModel PlotViewModel { get; }

        /// <summary>
        /// Removes each list the constructor registered; _attributeActionLists itself is not
        /// cleared.
        /// </summary>
        public void UnregisterAttributeActionLists()
        {
            foreach (var viewModelAttributeActionList in _attributeActionLists)
            {
                _instrumentViewModel.RemoveAttributeActionList(viewModelAttributeActionList);
            }
        }

        private void RegisterAttributeActionLists()
        {
            // Changes to PlotVisible run UpdatePlotVisibility, with NotifyPropertyChanged handed
            // to the list; the lists PlotVisible creates for itself are registered alongside.
            var plotVisibleActionList = AttributeActionListFactory.CreateViewModelAttributeActionList(NotifyPropertyChanged);
            plotVisibleActionList.Add(PlotVisible, UpdatePlotVisibility);
            _attributeActionLists.Add(plotVisibleActionList);
            _attributeActionLists.AddRange(PlotVisible.CreateViewModelAttributeActionLists());

            foreach (var viewModelAttributeActionList in _attributeActionLists)
            {
                _instrumentViewModel.AddAttributeActionList(viewModelAttributeActionList);
            }
        }

        private void UpdatePlotVisibility()
        {
            PlotViewModel.Visibility = PlotVisibilityTool.VisibilityForBooleanValue(PlotVisible.CurrentValue);
        }

        private IPlotViewModel CreatePlotViewModel()
        {
            // Initial plot visibility follows PlotVisible at construction; later changes arrive
            // through UpdatePlotVisibility.
            var visibility = PlotVisibilityTool.VisibilityForBooleanValue(PlotVisible.CurrentValue);
            return new PlotViewModel(PlotRendererUtilities.CreatePlotRenderer(_channel.PlotColor.CurrentValue, _channel.PlotThickness.CurrentValue, PlotType), visibility, null, null);
        }
    }
}

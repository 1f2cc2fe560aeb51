/*
 * Builds the settings-panel content for the list-current operating mode of an SMU channel from the
 * attributes of a ListCurrentStrategy. It lays out tier-one and tier-two rows of enum, boolean and
 * range items, plus a list-editing control. Both tiers share one lazily created
 * ListControlViewModel, and each tier gets its own ListControl, built the first time its
 * CustomVisualFactory runs. AddAttributeNotificationList makes changes to the list range, the
 * duration list or the SMU mode refresh the list rows. UnregisterAttributeNotificationLists passes
 * unregistration on to the list view model if one was built. The sequence begin and end behavior
 * items appear only when the monitor mode counts as standalone for the current debug status.
 */
using System.Collections.Generic;
using System.Windows;
using NationalInstruments.InstrumentFramework.Controls;
using NationalInstruments.InstrumentFramework.Converters;
using NationalInstruments.InstrumentFramework.Vps.Resources;
using NationalInstruments.Shell;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Its only state besides the injected strategy and memento is the two cached controls and
    /// their shared view model.
    /// </summary>
    internal sealed class ListCurrentViewModelStrategy : SmuOperatingModeViewModelStrategy
    {
        private readonly InstrumentMemento _instrumentMemento;
        private readonly ListCurrentStrategy _operatingModeStrategy;
        /// <summary>
        /// Cached per tier so that repeated factory calls return the same control instance; both
        /// controls wrap _listModeControlViewModel.
        /// </summary>
        private ListControl _listModeControlForTierOne;
        private ListControl _listModeControlForTierTwo;
        /// <summary>
        /// Stays null until a tier's control is first requested, which is why unregistering and
        /// refreshing use the null-conditional call.
        /// </summary>
        private ListControlViewModel _listModeControlViewModel;

        public ListCurrentViewModelStrategy(SmuOperatingModeViewModelStrategyConstructorParameters parameters, ListCurrentStrategy operatingModeStrategy, InstrumentMemento instrumentMemento)
            : base(parameters)
        {
            _operatingModeStrategy = operatingModeStrategy;
            _instrumentMemento = instrumentMemento;
        }

        /// <summary>
        /// Read through on every use rather than stored, so the tier-two build uses whichever
        /// symmetry strategy is active at that moment.
        /// </summary>
        private IComplianceLimitSymmetryStrategy ActiveComplianceLimitSymmetryStrategy => _operatingModeStrategy.ActiveComplianceLimitSymmetryStrategy;

        public override void BuildOperatingModeSpecificDefaultTierOneSettings(ISettingsPanelViewModelAttributeBuilder builder, InstrumentViewModel instrumentViewModel)
        {
            // Standalone status is computed once per build from the monitor mode and the debug
            // status.
            var isStandaloneMode = instrumentViewModel.InstrumentMemento.MonitorMode.CurrentValue.IsStandaloneMode(instrumentViewModel.InstrumentMemento.DebugStatus.CurrentValue);
            using (builder.AddRow(SettingsPanelCustomRowLayoutInformation.OutputRowLayoutInformation))
            {
                if (_operatingModeStrategy.SupportsStepDeltaTime && isStandaloneMode)
                {
                    builder.AddItem(_operatingModeStrategy.AmperageSequenceBeginBehavior.CreateEnumViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.SequenceBeginBehavior));
                }
                else
                {
                    // A null placeholder is added so that the output row always gets exactly three
                    // items, whichever branches are taken.
                    builder.AddItem((IViewModelAttribute)null);
                }

                if (isStandaloneMode)
                {
                    builder.AddItem(_operatingModeStrategy.AmperageSequenceEndBehavior.CreateEnumViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.SequenceEndBehavior));
                }
                else
                {
                    builder.AddItem((IViewModelAttribute)null);
                }

                // The output toggle is always added, even when both sequence-behavior slots hold
                // null placeholders.
                builder.AddItem(SourceAndSampleChannel.OutputEnabled.CreateBooleanViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.Output));
            }

            using (builder.AddRow())
            {
                // The factory defers the control; when it runs it first creates the shared view
                // model if neither tier has already done so.
                builder.AddCustomItem(new CustomVisualFactory(() => CreateListModeControlForTierOne(instrumentViewModel)));
            }
        }

        public override void BuildOperatingModeSpecificTierTwoSettings(TierTwoViewModelAttributeBuilder builder, InstrumentViewModel instrumentViewModel, ChannelViewModel channelViewModel)
        {
            var isStandaloneMode = instrumentViewModel.InstrumentMemento.MonitorMode.CurrentValue.IsStandaloneMode(instrumentViewModel.InstrumentMemento.DebugStatus.CurrentValue);

            if (_operatingModeStrategy.SupportsStepDeltaTime && isStandaloneMode)
            {
                builder.AddItem(_operatingModeStrategy.AmperageSequenceBeginBehavior.CreateEnumViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.SequenceBeginBehavior));
            }

            // The list control sits between the begin and end behavior items and takes its
            // automatic height.
            builder.AddCustomItem(new CustomVisualFactory(() => CreateListModeControlForTierTierTwo(instrumentViewModel)), GridLength.Auto);

            if (isStandaloneMode)
            {
                builder.AddItem(_operatingModeStrategy.AmperageSequenceEndBehavior.CreateEnumViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.SequenceEndBehavior));
            }

            builder.AddItem(_operatingModeStrategy.ListAmperageRangeBehavior.CreateEnumViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.SequenceRange));
            // The range attribute is built from the range behavior's value at build time and has
            // an empty label.
            builder.AddItem(OperatingModeUtility.CreateRangeViewModelAttributeBasedOnAutorangeValue(builder.AttributeUpdater, "", _operatingModeStrategy.ListAmperageRange, _operatingModeStrategy.ListAmperageRangeBehavior.CurrentValue));
            channelViewModel.AddSenseModeViewModelAttribute(builder);
            channelViewModel.AddOutputEnabledViewModelAttribute(builder, SourceAndSampleChannel.OutputEnabled);
            channelViewModel.AddCableTypeAttributeToSettingsPanel(builder);
            ActiveComplianceLimitSymmetryStrategy.BuildTierTwoSettings(builder, channelViewModel);

            // Slew-rate and conduction-voltage settings are appended only when the operating-mode
            // strategy reports support for them.
            if (_operatingModeStrategy.SupportsCurrentSlewRate)
            {
                BuildTierTwoCurrentSlewSettings(builder);
            }

            if (_operatingModeStrategy.SupportsConductionVoltage)
            {
                BuildTierTwoConductionVoltageSettings(builder);
            }
        }

        public override void AddAttributeNotificationList(IViewModelAttributeActionList attributeNotificationList)
        {
            // Each of these three changes refreshes the list rows; before any list view model
            // exists, the refresh does nothing.
            attributeNotificationList.Add(_operatingModeStrategy.ListAmperageRange, RefreshListItems);
            attributeNotificationList.Add(_operatingModeStrategy.DurationList, RefreshListItems);
            attributeNotificationList.Add(_instrumentMemento.SmuMode, RefreshListItems);
        }

        public override void UnregisterAttributeNotificationLists()
        {
            _listModeControlViewModel?.UnregisterAttributeNotificationLists();
        }

        private ListControl CreateListModeControlForTierOne(InstrumentViewModel instrumentViewModel)
        {
            CreateListModeControlViewModel(instrumentViewModel);
            // The false flag is the only difference from the tier-two control, which passes true.
            return _listModeControlForTierOne ?? (_listModeControlForTierOne = new ListControl(_listModeControlViewModel, false));
        }

        private ListControl CreateListModeControlForTierTierTwo(InstrumentViewModel instrumentViewModel)
        {
            CreateListModeControlViewModel(instrumentViewModel);
            return _listModeControlForTierTwo ?? (_listModeControlForTierTwo = new ListControl(_listModeControlViewModel, true));
        }

        /// <summary>
        /// Supplies two columns, amperages and durations, each with its default values, in that
        /// order.
        /// </summary>
        private IList<ListModeControlColumnParameters> GetListModeControlColumnParameters()
        {
            return new List<ListModeControlColumnParameters>()
            {
                new ListModeControlColumnParameters(_operatingModeStrategy.AmperageList, OperatingModeUtility.GetDefaultValuesForAmperageList()),
                new ListModeControlColumnParameters(_operatingModeStrategy.DurationList, OperatingModeUtility.GetDefaultValuesForDurationList()),
            };
        }

        private void CreateListModeControlViewModel(InstrumentViewModel instrumentViewModel)
        {
            if (_listModeControlViewModel is null)
            {
                // Step count is bounded by the advanced-sequence minimum and maximum constants;
                // file import and clipboard paste are delegated to the operating-mode strategy.
                _listModeControlViewModel = new ListControlViewModel(instrumentViewModel, maxListStepSize: Constants.MaximumNumberOfStepsInAdvancedSequence, minListStepSize: Constants.MinimumNumberOfStepsInAdvancedSequence, true, NationalInstruments.InstrumentFramework.Resources.Strings.Step, NationalInstruments.InstrumentFramework.Resources.Strings.StepCount, "ListModeControl.StepCount", GetListModeControlColumnParameters())
                {
                    ImportDataFromFileDelegate = _operatingModeStrategy.ImportDataFromFile,
                    PasteFromClipBoardDelegate = _operatingModeStrategy.PasteFromClipBoard,
                };
            }
        }

        private void RefreshListItems()
        {
            _listModeControlViewModel?.RefreshListItems();
        }
    }
}

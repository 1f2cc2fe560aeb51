/*
 * Supplies the settings-panel content for the list-voltage operating mode, in a short default
 * tier-one layout and a fuller tier-two layout, reading its attributes from a ListVoltageStrategy.
 * Both tiers embed a list control. The first tier to request one creates a single
 * ListControlViewModel that both tiers then share, while each tier caches its own ListControl.
 * Changes to the list voltage range, the duration list or the SMU mode go to RefreshListItems,
 * which reaches the shared view model only once it exists. Unregistering is forwarded to that same
 * view model.
 */
using System.Collections;
using System.Collections.Generic;
using NationalInstruments.InstrumentFramework.Axis;
using NationalInstruments.InstrumentFramework.Controls;
using NationalInstruments.InstrumentFramework.Converters;
using NationalInstruments.InstrumentFramework.Vps.Internal;
using NationalInstruments.InstrumentFramework.Vps.Resources;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal sealed class ListVoltageViewModelStrategy : SmuOperatingModeViewModelStrategy
    {
        /// <summary>
        /// Source of every list-voltage attribute shown here, and of the import and paste handlers
        /// handed to the list view model.
        /// </summary>
        private readonly ListVoltageStrategy _operatingModeStrategy;
        /// <summary>
        /// Used only for its SmuMode attribute, which is registered in
        /// AddAttributeNotificationList.
        /// </summary>
        private readonly InstrumentMemento _instrumentMemento;
        /// <summary>
        /// Created when either tier first asks for its list control and shared by both tiers; it
        /// stays null until then.
        /// </summary>
        private ListControlViewModel? _listModeControlViewModel;
        /// <summary>
        /// Cached per tier, together with the tier-two field below, so repeated visual creation
        /// returns the same control instance.
        /// </summary>
        private ListControl? _listModeControlForTierOne;
        private ListControl? _listModeControlForTierTwo;

        public ListVoltageViewModelStrategy(
            SmuOperatingModeViewModelStrategyConstructorParameters parameters,
            ListVoltageStrategy operatingModeStrategy,
            InstrumentMemento instrumentMemento) : base(parameters)
        {
            _operatingModeStrategy = operatingModeStrategy;
            _instrumentMemento = instrumentMemento;
        }

        /// <summary>
        /// Read through on every access, so whichever symmetry strategy is active when tier two is
        /// built adds the compliance settings.
        /// </summary>
        private IComplianceLimitSymmetryStrategy ActiveComplianceLimitSymmetryStrategy =>
            _operatingModeStrategy.ActiveComplianceLimitSymmetryStrategy;

        public override void BuildOperatingModeSpecificDefaultTierOneSettings(
            ISettingsPanelViewModelAttributeBuilder builder,
            InstrumentViewModel instrumentViewModel)
        {
            // Read once per call from the monitor mode and the debug status, so which items this
            // row receives depends on those values at build time.
            var inStandaloneMode =  instrumentViewModel.InstrumentMemento.MonitorMode.CurrentValue.IsStandaloneMode(instrumentViewModel.InstrumentMemento.DebugStatus.CurrentValue);

            using (builder.AddRow(SettingsPanelCustomRowLayoutInformation.OutputRowLayoutInformation))
            {
                // The begin-behavior combo box requires both step-delta-time support and
                // standalone mode.
                if (_operatingModeStrategy.SupportsStepDeltaTime && inStandaloneMode)
                {
                    builder.AddItem(_operatingModeStrategy.VoltageSequenceBeginBehavior.CreateEnumViewModelAttribute(
                        builder.AttributeUpdater,
                        builder.Parent,
                        Strings.SequenceBeginBehavior,
                        EnumControlType.ComboBox));
                }
                else
                {
                    // A null item fills the slot instead of skipping it, so this row always
                    // receives three items in the same order, with the output button last.
                    builder.AddItem(null);
                }

                // The end-behavior combo box requires only standalone mode, unlike the
                // begin-behavior one.
                if (inStandaloneMode)
                {
                    builder.AddItem(_operatingModeStrategy.VoltageSequenceEndBehavior.CreateEnumViewModelAttribute(
                    builder.AttributeUpdater,
                    builder.Parent,
                    Strings.SequenceEndBehavior,
                    EnumControlType.ComboBox));
                }
                else
                {
                    builder.AddItem(null);
                }

                builder.AddItem(SourceAndSampleChannel.OutputEnabled.CreateBooleanViewModelAttribute(
                    builder.AttributeUpdater,
                    builder.Parent,
                    Strings.Output,
                    BooleanControlType.Button));
            }

            using (builder.AddRow())
            {
                // The factory defers building the list control until the panel asks for it.
                // CreateListModeControlForTierOne then reuses the cached instance on later
                // requests.
                builder.AddCustomItem(
                    new CustomVisualFactory(() =>
                    {
                        return CreateListModeControlForTierOne(instrumentViewModel);
                    }));
            }
        }

        /// <summary>
        /// Unlike tier one, combo boxes that are not shown are skipped here rather than replaced by
        /// null items. The list control sits between the begin and end behavior items.
        /// </summary>
        public override void BuildOperatingModeSpecificTierTwoSettings(
            TierTwoViewModelAttributeBuilder builder,
            InstrumentViewModel instrumentViewModel,
            ChannelViewModel channelViewModel)
        {
            var inStandaloneMode = instrumentViewModel.InstrumentMemento.MonitorMode.CurrentValue.IsStandaloneMode(instrumentViewModel.InstrumentMemento.DebugStatus.CurrentValue);

            if (_operatingModeStrategy.SupportsStepDeltaTime && inStandaloneMode)
            {
                builder.AddItem(_operatingModeStrategy.VoltageSequenceBeginBehavior.CreateEnumViewModelAttribute(
                    builder.AttributeUpdater,
                    builder.Parent,
                    Strings.SequenceBeginBehavior,
                    EnumControlType.ComboBox));
            }

            builder.AddCustomItem(
               new CustomVisualFactory(() =>
               {
                   return CreateListModeControlForTierTierTwo(instrumentViewModel);
               }), System.Windows.GridLength.Auto);

            if (inStandaloneMode)
            {
                builder.AddItem(_operatingModeStrategy.VoltageSequenceEndBehavior.CreateEnumViewModelAttribute(
                    builder.AttributeUpdater,
                    builder.Parent,
                    Strings.SequenceEndBehavior,
                    EnumControlType.ComboBox));
            }

            builder.AddItem(_operatingModeStrategy.ListVoltageRangeBehavior.CreateEnumViewModelAttribute(
                builder.AttributeUpdater,
                builder.Parent,
                Strings.SequenceRange,
                EnumControlType.ComboBox));

            // The range attribute is chosen from the range behavior value current at build time,
            // and it is added with an empty label.
            builder.AddItem(
                OperatingModeUtility.CreateRangeViewModelAttributeBasedOnAutorangeValue(
                    builder.AttributeUpdater,
                    string.Empty,
                    _operatingModeStrategy.ListVoltageRange,
                    _operatingModeStrategy.ListVoltageRangeBehavior.CurrentValue));

            // Sense mode, output, cable type and compliance items follow the range items in this
            // order. Conduction voltage comes last, and only when the strategy supports it.
            channelViewModel.AddSenseModeViewModelAttribute(builder);
            channelViewModel.AddOutputEnabledViewModelAttribute(builder, SourceAndSampleChannel.OutputEnabled);
            channelViewModel.AddCableTypeAttributeToSettingsPanel(builder);
            ActiveComplianceLimitSymmetryStrategy.BuildTierTwoSettings(builder, channelViewModel);
            if (_operatingModeStrategy.SupportsConductionVoltage)
            {
                BuildTierTwoConductionVoltageSettings(builder);
            }
        }

        /// <summary>
        /// All three attributes trigger the same refresh. Before any list control has been built,
        /// RefreshListItems does nothing because the view model is still null.
        /// </summary>
        public override void AddAttributeNotificationList(IViewModelAttributeActionList attributeNotificationList)
        {
            attributeNotificationList.Add(_operatingModeStrategy.ListVoltageRange, RefreshListItems);
            attributeNotificationList.Add(_operatingModeStrategy.DurationList, RefreshListItems);
            attributeNotificationList.Add(_instrumentMemento.SmuMode, RefreshListItems);
        }

        public override void UnregisterAttributeNotificationLists()
        {
            // Only the list view model's own notification lists are released here. If no list
            // control was ever created, the null-conditional call does nothing.
            _listModeControlViewModel?.UnregisterAttributeNotificationLists();
        }

        private ListControl CreateListModeControlForTierOne(InstrumentViewModel instrumentViewModel)
        {
            CreateListModeControlViewModel(instrumentViewModel);
            // The view model is ensured first so the null-forgiving operator holds. ??= then
            // returns the cached tier-one control on every later call.
            return _listModeControlForTierOne ??= new ListControl(_listModeControlViewModel!, forTierTwo: false);
        }

        private ListControl CreateListModeControlForTierTierTwo(InstrumentViewModel instrumentViewModel)
        {
            CreateListModeControlViewModel(instrumentViewModel);
            // Same pattern as tier one with forTierTwo set, sharing the one view model with tier
            // one.
            return _listModeControlForTierTwo ??= new ListControl(_listModeControlViewModel!, forTierTwo: true);
        }

        private IList<ListModeControlColumnParameters> GetListModeControlColumnParameters()
        {
            // Columns follow this list's order: voltage values first, then durations, each with
            // its own default values.
            return new List<ListModeControlColumnParameters>()
                {
                    new ListModeControlColumnParameters(_operatingModeStrategy.VoltageList, OperatingModeUtility.GetDefaultValuesForVoltageList()),
                    new ListModeControlColumnParameters(_operatingModeStrategy.DurationList, OperatingModeUtility.GetDefaultValuesForDurationList()),
                };
        }

        private void CreateListModeControlViewModel(InstrumentViewModel instrumentViewModel)
        {
            // ??= lets the first caller from either tier create the only view model. Step count is
            // bounded by the advanced-sequence minimum and maximum constants. File import and
            // clipboard paste are delegated to the operating mode strategy.
            _listModeControlViewModel ??= new ListControlViewModel(
                instrumentViewModel,
                Constants.MaximumNumberOfStepsInAdvancedSequence,
                minListStepSize: Constants.MinimumNumberOfStepsInAdvancedSequence,
                isVPSModel: true,
                InstrumentFramework.Resources.Strings.Step,
                InstrumentFramework.Resources.Strings.StepCount,
                "ListModeControl.StepCount",
                GetListModeControlColumnParameters())
            {
                ImportDataFromFileDelegate = _operatingModeStrategy.ImportDataFromFile,
                PasteFromClipBoardDelegate = _operatingModeStrategy.PasteFromClipBoard
            };
        }

        /// <summary>
        /// Null-conditional, so notifications that arrive before any list control exists are
        /// ignored.
        /// </summary>
        private void RefreshListItems()
        {
            _listModeControlViewModel?.RefreshListItems();
        }
    }
}

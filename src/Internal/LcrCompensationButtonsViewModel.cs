using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using NationalInstruments.Controls.Shell;
using NationalInstruments.InstrumentFramework.Controls;
using NationalInstruments.Shell;
using Strings = NationalInstruments.InstrumentFramework.Vps.Resources.Strings;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// View model of a channel's cable compensation buttons: one popup button per compensation
    /// type (open, short, load, custom) that opens that type's tier-two popup, the buttons that
    /// start a compensation, and the compensation dialog they open.
    /// </summary>
    internal sealed class LcrCompensationButtonsViewModel : BaseViewModel
    {
        /// <summary>
        /// Upper bound on the entries of a compensation list, as for the list operating modes.
        /// </summary>
        private const int MaximumCompensationListLength = 10000;

        private readonly IInstrumentViewModel _instrumentViewModel;
        private readonly LcrCompensation _lcrCompensation;
        private readonly Dictionary<CableCompensationDialogType, ShellToggleButton> _compensationPopupButtonByCompensationType;
        private IViewModelAttributeActionList _attributeActionList;

        /// <summary>
        /// Initializes a new instance of the <see cref="LcrCompensationButtonsViewModel"/> class.
        /// </summary>
        /// <param name="instrumentViewModel">The instrument view model.</param>
        /// <param name="lcrCompensation">The compensation settings of the channel.</param>
        public LcrCompensationButtonsViewModel(IInstrumentViewModel instrumentViewModel, LcrCompensation lcrCompensation)
        {
            _instrumentViewModel = instrumentViewModel;
            _lcrCompensation = lcrCompensation;
            _compensationPopupButtonByCompensationType = new Dictionary<CableCompensationDialogType, ShellToggleButton>
            {
                { CableCompensationDialogType.Open, new ShellToggleButton { Content = Strings.OpenLcrCompensation } },
                { CableCompensationDialogType.Short, new ShellToggleButton { Content = Strings.ShortLcrCompensation } },
                { CableCompensationDialogType.Load, new ShellToggleButton { Content = Strings.LoadLcrCompensation } },
                { CableCompensationDialogType.Custom, new ShellToggleButton { Content = Strings.CustomCableCompensation } },
            };

            foreach (var compensationType in _compensationPopupButtonByCompensationType.Keys)
            {
                UpdatePopupButtonToolTip(compensationType);
            }
        }

        /// <summary>
        /// Gets the popup button of each compensation type. Each opens the tier-two popup of its
        /// type, and its tooltip tells whether that compensation is applied.
        /// </summary>
        public IReadOnlyDictionary<CableCompensationDialogType, ShellToggleButton> CompensationPopupButtonByCompensationType => _compensationPopupButtonByCompensationType;

        /// <summary>
        /// Shows the compensation dialog for the given steps and waits until it is closed.
        /// </summary>
        /// <param name="instrumentViewModel">The instrument view model.</param>
        /// <param name="lcrCompensation">The compensation settings of the channel.</param>
        /// <param name="compensationSteps">The steps the dialog runs, in order.</param>
        /// <param name="compensationErrorAttribute">The error of the last compensation; empty when it succeeded.</param>
        /// <param name="isSimulated"><see langword="true"/> if the device is simulated, which cannot perform a compensation.</param>
        /// <returns><see langword="true"/> if every step was performed and the last one succeeded.</returns>
        public static bool ShowCompensationPopUpWindow(InstrumentViewModel instrumentViewModel, LcrCompensation lcrCompensation, Queue<LcrCompensationStep> compensationSteps, IStringViewModelAttribute compensationErrorAttribute, bool isSimulated)
        {
            var compensationViewModel = CreateCompensationViewModel(instrumentViewModel, lcrCompensation, compensationSteps, compensationErrorAttribute, isSimulated);
            new ProcessDialog(compensationViewModel).ShowDialog();

            return compensationViewModel.ProcessDialogState == ProcessDialogState.NoMoreSteps
                && string.IsNullOrEmpty(compensationErrorAttribute.CurrentValue);
        }

        /// <summary>
        /// Creates the button that opens the compensation dialog for the given steps.
        /// </summary>
        /// <param name="compensationSteps">The steps the dialog runs, in order.</param>
        /// <param name="compensationErrorAttribute">The error of the last compensation; empty when it succeeded.</param>
        /// <param name="helpIdentifier">The help identifier of the button.</param>
        /// <param name="shouldBeFullWidth"><see langword="true"/> to stretch the button over its cell; otherwise it gets <paramref name="width"/>.</param>
        /// <param name="width">The width of the button when it is not full width.</param>
        /// <param name="deviceIsSimulated"><see langword="true"/> if the device is simulated.</param>
        /// <returns>The button.</returns>
        public FrameworkElement CreatePerformCableCompensationButton(Queue<LcrCompensationStep> compensationSteps, IStringViewModelAttribute compensationErrorAttribute, string helpIdentifier, bool shouldBeFullWidth, double width, bool deviceIsSimulated)
        {
            var button = new Button
            {
                Content = Strings.Compensation
            };
            if (shouldBeFullWidth)
            {
                button.HorizontalAlignment = HorizontalAlignment.Stretch;
            }
            else
            {
                button.Width = width;
            }

            button.SetHelpSourceId(helpIdentifier);

            // The dialog dequeues the steps it runs, so each click gets a copy of the queue and
            // the button can be used again.
            button.Click += (sender, e) => ShowCompensationPopUpWindow(
                (InstrumentViewModel)_instrumentViewModel,
                _lcrCompensation,
                new Queue<LcrCompensationStep>(compensationSteps),
                compensationErrorAttribute,
                deviceIsSimulated);
            return button;
        }

        /// <summary>
        /// Gets the creator of the custom control that the compensation dialog shows for a
        /// procedure: the frequency list for open and short, the reference value type and the
        /// frequency and reference value lists for load. The custom cable procedures have none.
        /// </summary>
        /// <param name="compensationType">The compensation procedure.</param>
        /// <returns>The creator of the custom control's view model attributes.</returns>
        public ViewModelAttributeListCreatorDelegate ViewModelAttributeListCreatorDelegateForCompensationType(CableCompensationProcedureType compensationType)
        {
            switch (compensationType)
            {
                case CableCompensationProcedureType.Open:
                    return () => CreateCompensationListViewModelAttributes(Strings.CompensationFrequency, _lcrCompensation.OpenCompensationFrequencyList);
                case CableCompensationProcedureType.Short:
                    return () => CreateCompensationListViewModelAttributes(Strings.CompensationFrequency, _lcrCompensation.ShortCompensationFrequencyList);
                case CableCompensationProcedureType.Load:
                    return CreateLoadCompensationViewModelAttributes;
                default:
                    return () => Enumerable.Empty<IViewModelAttribute>();
            }
        }

        /// <summary>
        /// Keeps the popup buttons' tooltips in step with the compensation enabled attributes.
        /// Pair with <see cref="UnregisterAttributeNotificationLists"/>.
        /// </summary>
        public void AddAttributeNotificationLists()
        {
            _attributeActionList = AttributeActionListFactory.CreateViewModelAttributeActionList(NotifyPropertyChanged);
            foreach (var compensationType in _compensationPopupButtonByCompensationType.Keys)
            {
                var dialogType = compensationType;
                _attributeActionList.Add(GetConfigureCompensationEnabledAttribute(dialogType), () => UpdatePopupButtonToolTip(dialogType));
            }

            _instrumentViewModel.AddAttributeActionList(_attributeActionList);
        }

        /// <summary>
        /// Removes the list added by <see cref="AddAttributeNotificationLists"/>.
        /// </summary>
        public void UnregisterAttributeNotificationLists()
        {
            if (_attributeActionList != null)
            {
                _instrumentViewModel.RemoveAttributeActionList(_attributeActionList);
                _attributeActionList = null;
            }
        }

        /// <summary>
        /// The load step gets a dialog model that redraws its custom control when the reference
        /// value type changes, since that changes the reference value columns.
        /// </summary>
        private static LcrCompensationViewModel CreateCompensationViewModel(IInstrumentViewModel instrumentViewModel, LcrCompensation lcrCompensation, Queue<LcrCompensationStep> compensationSteps, IStringViewModelAttribute compensationErrorAttribute, bool isSimulated)
        {
            if (compensationSteps.Peek().CompensationType == CableCompensationProcedureType.Load)
            {
                return new LcrLoadCompensationViewModel(instrumentViewModel, compensationSteps, compensationErrorAttribute, lcrCompensation.LoadCompensationReferenceValueType, isSimulated);
            }

            return new LcrCompensationViewModel(instrumentViewModel, compensationSteps, compensationErrorAttribute, isSimulated);
        }

        private IEnumerable<IViewModelAttribute> CreateLoadCompensationViewModelAttributes()
        {
            var builder = new TierTwoViewModelAttributeBuilder(_instrumentViewModel.Instrument);
            builder.AddItem(_lcrCompensation.LoadCompensationReferenceValueType.CreateEnumViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.IdealValue));

            // The reference columns follow the reference value type, as the load compensation
            // sends them to the device.
            var columns = new List<IDoubleArrayAttribute> { _lcrCompensation.LoadCompensationFrequencyList };
            switch (_lcrCompensation.LoadCompensationReferenceValueType.CurrentValue)
            {
                case LcrReferenceValueType.Impedance:
                    columns.Add(_lcrCompensation.LoadCompensationResistanceList);
                    columns.Add(_lcrCompensation.LoadCompensationReactanceList);
                    break;
                case LcrReferenceValueType.Capacitance:
                    columns.Add(_lcrCompensation.LoadCompensationCapacitanceList);
                    break;
                case LcrReferenceValueType.Inductance:
                    columns.Add(_lcrCompensation.LoadCompensationInductanceList);
                    break;
                case LcrReferenceValueType.Resistance:
                    columns.Add(_lcrCompensation.LoadCompensationResistanceList);
                    break;
            }

            AddCompensationListControl(builder, Strings.LoadCompensationSpot, Strings.LoadCompensationSpotCount, columns.ToArray());
            return builder.ViewModelAttributes;
        }

        private IEnumerable<IViewModelAttribute> CreateCompensationListViewModelAttributes(string stepLabel, IDoubleArrayAttribute frequencyList)
        {
            var builder = new TierTwoViewModelAttributeBuilder(_instrumentViewModel.Instrument);
            AddCompensationListControl(builder, stepLabel, NationalInstruments.InstrumentFramework.Resources.Strings.StepCount, frequencyList);
            return builder.ViewModelAttributes;
        }

        /// <summary>
        /// Adds a list control with one column per list attribute; a new row takes each column's
        /// current values as defaults.
        /// </summary>
        private void AddCompensationListControl(TierTwoViewModelAttributeBuilder builder, string stepLabel, string stepCountLabel, params IDoubleArrayAttribute[] columns)
        {
            var columnParameters = columns
                .Select(column => new ListModeControlColumnParameters(column, column.CurrentValue))
                .ToList();
            var listControlViewModel = new ListControlViewModel(
                (InstrumentViewModel)_instrumentViewModel,
                MaximumCompensationListLength,
                1,
                true,
                stepLabel,
                stepCountLabel,
                "ListModeControl.StepCount",
                columnParameters)
            {
                ImportDataFromFileDelegate = maximumListLength => LcrCompensationUtility.ImportDataFromFile(columns, maximumListLength),
                PasteFromClipBoardDelegate = maximumListLength => LcrCompensationUtility.PasteFromClipBoard(columns, maximumListLength)
            };
            builder.AddCustomItem(new CustomVisualFactory(() => new ListControl(listControlViewModel, forTierTwo: true)));
        }

        private IBooleanAttribute GetConfigureCompensationEnabledAttribute(CableCompensationDialogType compensationType)
        {
            switch (compensationType)
            {
                case CableCompensationDialogType.Open:
                    return _lcrCompensation.ConfigureOpenCableCompensationEnabled;
                case CableCompensationDialogType.Short:
                    return _lcrCompensation.ConfigureShortCableCompensationEnabled;
                case CableCompensationDialogType.Load:
                    return _lcrCompensation.ConfigureLoadCableCompensationEnabled;
                default:
                    return _lcrCompensation.ConfigureShortCustomCableCompensationEnabled;
            }
        }

        /// <summary>
        /// An enabled compensation says it is applied; otherwise the tooltip names the
        /// compensation.
        /// </summary>
        private void UpdatePopupButtonToolTip(CableCompensationDialogType compensationType)
        {
            var button = _compensationPopupButtonByCompensationType[compensationType];
            var isApplied = GetConfigureCompensationEnabledAttribute(compensationType).CurrentValue;
            switch (compensationType)
            {
                case CableCompensationDialogType.Open:
                    button.ToolTip = isApplied ? Strings.OpenLcrCompensationApplied : Strings.OpenLcrCompensation;
                    break;
                case CableCompensationDialogType.Short:
                    button.ToolTip = isApplied ? Strings.ShortLcrCompensationApplied : Strings.ShortLcrCompensation;
                    break;
                case CableCompensationDialogType.Load:
                    button.ToolTip = isApplied ? Strings.LoadLcrCompensationApplied : Strings.LoadLcrCompensation;
                    break;
                default:
                    button.ToolTip = isApplied ? Strings.CustomCableCompensationApplied : Strings.CustomCableCompensation;
                    break;
            }
        }
    }
}

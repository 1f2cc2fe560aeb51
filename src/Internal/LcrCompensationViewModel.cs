/*
 * Two pieces are here: a static helper that loads several equally long columns of doubles into
 * array attributes, from a CSV file or from clipboard text, and a view model that walks a dialog
 * through a queue of compensation steps. The view model registers notifications for every queued
 * step, then dequeues the first step and shows its texts. ProcessCommand starts a step by setting
 * its perform attribute to true, and the resulting notification runs
 * OnPerformCableCompensationChanged to show success or the shared error. NextStepCommand then
 * dequeues the next step, and closing removes the registered notifications before raising
 * RequestClose.
 */
using NationalInstruments.Controls;
using NationalInstruments.Core.IO;
using NationalInstruments.InstrumentFramework;
using NationalInstruments.InstrumentFramework.Controls;
using NationalInstruments.InstrumentFramework.Resources;
using NationalInstruments.InstrumentFramework.Vps.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using Strings = NationalInstruments.InstrumentFramework.Vps.Resources.Strings;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal static class LcrCompensationUtility
    {
        /// <summary>
        /// Returns without change when no file is chosen. Otherwise it parses the file once per
        /// attribute, taking column i for attribute i, each capped at maximumListLength. It assigns
        /// values only after every column has the same length, so nothing changes unless all
        /// columns do. For example, column lengths 5, 5 and 4 throw InvalidFileException and leave
        /// all three attributes as they were. An empty attribute array parses nothing and assigns
        /// nothing.
        /// </summary>
        public static void ImportDataFromFile(IDoubleArrayAttribute[] listColumnAttributes, int maximumListLength)
        {
            string filePath = ListDataUtility.BrowseFileForImportingListData();
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }

            IList<double[]> columnsData = new List<double[]>();
            // The file is read again for every column index.
            for (int i = 0; i < listColumnAttributes.Length; i++)
            {
                double[] columnData = ListDataUtility.ParseCsvFileData(filePath, i, maximumListLength);
                columnsData.Add(columnData);
            }

            // If there is an invalid column in the file (i.e the rows have uneven number of entries),
            // we ignore the file to prevent any attribute from changing its value.
            if (columnsData.Any(columnData => (columnData.Length != columnsData[0].Length)))
            {
                // The message names only the file, not its full path, and the format-error
                // description is appended to it.
                string loadErrorMessage = string.Format(InstrumentFramework.Resources.Strings.LoadFileErrorDescription, LongPath.GetFileName(filePath));
                throw new InvalidFileException(loadErrorMessage + InstrumentFramework.Resources.Strings.InvalidDataFormatErrorDescription);
            }

            // Reached only when all column lengths match, so the attributes are updated together.
            for (int i = 0; i < listColumnAttributes.Length; i++)
            {
                listColumnAttributes[i].CurrentValue = columnsData[i];
            }
        }

        /// <summary>
        /// Same all-or-nothing column rules as the file import, but it parses the clipboard text.
        /// Empty or missing clipboard text returns without touching any attribute.
        /// </summary>
        public static void PasteFromClipBoard(IDoubleArrayAttribute[] listColumnAttributes, int maximumListLength)
        {
            string stringToParse = Clipboard.GetText();
            if (string.IsNullOrEmpty(stringToParse))
            {
                return;
            }

            IList<double[]> columnsData = new List<double[]>();
            for (int i = 0; i < listColumnAttributes.Length; i++)
            {
                double[] columnData = ListDataUtility.ParseCsvClipBoardData(stringToParse, i, maximumListLength);
                columnsData.Add(columnData);
            }

            // If there is an invalid column in the clipboard data (i.e the rows have uneven number of entries),
            // we ignore the clipboard data to prevent any attribute from changing its value.
            if (columnsData.Any(columnData => (columnData.Length != columnsData[0].Length)))
            {
                // The clipboard has no file name, so only the generic paste error is reported.
                throw new InvalidFileException(Vps.Resources.Strings.PasteFromClipBoardErrorDescription);
            }

            for (int i = 0; i < listColumnAttributes.Length; i++)
            {
                listColumnAttributes[i].CurrentValue = columnsData[i];
            }
        }
    }

    /// <summary>
    /// The dialog state moves from Initial to CalibrationInProgress, then to Success or
    /// NoMoreSteps, and back to Initial for each further step.
    /// </summary>
    internal class LcrCompensationViewModel : BaseViewModel, IProcessDialogViewModel
    {
        private readonly IInstrumentViewModel _instrumentViewModel;
        /// <summary>
        /// Holds only the steps not yet shown. The current step has already been dequeued, so an
        /// empty queue means the current step is the last one.
        /// </summary>
        private readonly Queue<LcrCompensationStep> _compensationSteps;
        /// <summary>
        /// Shared by every step. An empty value after a step runs is read as success, and any other
        /// value is shown as the error.
        /// </summary>
        private readonly IStringViewModelAttribute _compensationErrorAttribute;

        private readonly Brush _processDialogDefaultBackgroundBrush = (Brush)InstrumentPanelsResources.Instance["ProcessDialogDefaultBackgroundBrush"];
        private readonly Brush _processDialogSuccessBackgroundBrush = (Brush)InstrumentPanelsResources.Instance["ProcessDialogSuccessBackgroundBrush"];
        private readonly Brush _processDialogErrorBackgroundBrush = (Brush)InstrumentPanelsResources.Instance["ProcessDialogErrorBackgroundBrush"];

        private readonly WaitingImageControl _waitingImage;
        private readonly Image _compensationImage;

        /// <summary>
        /// Added to the instrument view model at construction and removed again on close.
        /// </summary>
        private IViewModelAttributeActionList _attributeActionList;
        private ICompensationDialogResources _compensationDialogResources;

        private ProcessDialogState _processDialogState;
        private string _message = string.Empty;
        private string _header = string.Empty;
        private LcrCompensationStep _currentCompensationStep;
        private Brush _processStatusBackgroundBrush;
        private FrameworkElement _compensationStatusImage;
        private bool _showCustomControl;

        /// <summary>
        /// A step whose CompensationType is not a key here makes the dequeue code throw
        /// KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<CableCompensationProcedureType, ICompensationDialogResources> _dialogResourcesByCompensationType = new Dictionary<CableCompensationProcedureType, ICompensationDialogResources>
        {
            { CableCompensationProcedureType.Open, new OpenCompensationDialogResources() },
            { CableCompensationProcedureType.Short, new ShortCompensationDialogResources() },
            { CableCompensationProcedureType.Load, new LoadCompensationDialogResources() },
            { CableCompensationProcedureType.OpenCustom, new OpenCustomCableCompensationDialogResources() },
            { CableCompensationProcedureType.ShortCustom, new ShortCustomCableCompensationDialogResources() },
        };

        /// <summary>
        /// The queue must hold at least one step, because the constructor dequeues one and
        /// Queue.Dequeue throws InvalidOperationException on an empty queue.
        /// </summary>
        public LcrCompensationViewModel(IInstrumentViewModel instrumentViewModel, Queue<LcrCompensationStep> compensationSteps, IStringViewModelAttribute compensationErrorAttribute, bool deviceIsSimulated)
        {
            _instrumentViewModel = instrumentViewModel;
            _compensationSteps = compensationSteps;
            _compensationErrorAttribute = compensationErrorAttribute;
            _processStatusBackgroundBrush = _processDialogDefaultBackgroundBrush;

            double processDialogInProgressImageSize = (double)InstrumentPanelsResources.Instance["ProcessDialogInProgressImageSize"];
            _waitingImage = new WaitingImageControl()
            {
                Height = processDialogInProgressImageSize,
                Width = processDialogInProgressImageSize,
                SpinningImageState = SpinningImageState.Spinning,
                IsDarkBackground = true,
            };

            _compensationImage = new Image()
            {
                Stretch = Stretch.None,
                Source = Images.ProcessDialogInitial
            };
            _compensationStatusImage = _compensationImage;
            // Only starts the step. The success or failure display is set later, when the perform
            // attribute's change notification runs.
            ProcessCommand = new RelayCommand(delegate (object o)
            {
                ProcessDialogState = ProcessDialogState.CalibrationInProgress;
                ProcessStatusImage = _waitingImage;

                _currentCompensationStep.PerformCompensationAttribute.CurrentValue = true;
            }, delegate (object o)
            {
                // Never executable for a simulated device. Otherwise it is allowed only in the
                // Initial state, so a running step cannot be started again.
                return !deviceIsSimulated
                ? ProcessDialogState == ProcessDialogState.Initial
                : false;
            });

            if (deviceIsSimulated)
            {
                ProcessCommandHelpIdentifier = "Vps.NotSupportedWithSimulatedDevices";
            }
            // Has no can-execute check, so it must only run while steps remain in the queue.
            NextStepCommand = new RelayCommand(delegate (object o)
            {
                ProcessDialogState = ProcessDialogState.Initial;
                // The same Image instance shows the initial, success and failure pictures, so its
                // source is reset here before it is shown again.
                _compensationImage.Source = Images.ProcessDialogInitial;
                ProcessStatusImage = _compensationImage;
                ProcessStatusBackgroundBrush = _processDialogDefaultBackgroundBrush;

                _currentCompensationStep = _compensationSteps.Dequeue();
                _compensationDialogResources = _dialogResourcesByCompensationType[_currentCompensationStep.CompensationType];

                Title = _compensationDialogResources.Title;
                Header = _compensationDialogResources.Header;
                Message = _compensationDialogResources.InitialMessage;
            });

            CloseCommand = new RelayCommand(OnRequestClose);
            // Runs before the first Dequeue, so the first step's attributes are registered too,
            // along with every later step's.
            RegisterAttributeNotificationLists();

            //Render the first step in the queue
            _currentCompensationStep = _compensationSteps.Dequeue();
            _compensationDialogResources = _dialogResourcesByCompensationType[_currentCompensationStep.CompensationType];

            Title = _compensationDialogResources.Title;
            Header = _compensationDialogResources.Header;
            Message = _compensationDialogResources.InitialMessage;

            // Taken from the first step only, and the property is get-only, so later steps do not
            // change it. Empty URLs, as on the custom cable types, give null.
            OnlineManualUrl = string.IsNullOrEmpty(_compensationDialogResources.OnlineManualUrl) ? null : new Uri(_compensationDialogResources.OnlineManualUrl);

            ShowCustomControl = true;
        }

        public EventHandler RequestClose { get; set; }

        public ICommand ProcessCommand { get; }

        public ICommand NextStepCommand { get; }

        public ICommand CloseCommand { get; }

        public ProcessDialogState ProcessDialogState
        {
            get
            {
                return _processDialogState;
            }
            set
            {
                SetBoundProperty(ref _processDialogState, value, nameof(ProcessDialogState));
            }
        }

        public string Message
        {
            get
            {
                return _message;
            }
            set
            {
                SetBoundProperty(ref _message, value, nameof(Message));
            }
        }

        /// <summary>
        /// Plain auto-property with no change notification, unlike Header and Message.
        /// </summary>
        public string Title { get; set; }

        public string Header
        {
            get
            {
                return _header;
            }
            set
            {
                SetBoundProperty(ref _header, value, nameof(Header));
            }
        }

        public Uri OnlineManualUrl { get; }

        public FrameworkElement ProcessStatusImage
        {
            get
            {
                return _compensationStatusImage;
            }
            set
            {
                SetBoundProperty(ref _compensationStatusImage, value, nameof(ProcessStatusImage));
            }
        }

        /// <summary>
        /// Each read builds new content from the current step's attribute creator.
        /// </summary>
        public FrameworkElement CustomControl
        {
            get
            {
                return InstrumentPanelsViewContentConverter.CreateTierTwoControlContent(_currentCompensationStep.ViewModelAttributeCreatorForCustomControl());
            }
        }

        public bool ShowCustomControl
        {
            get
            {
                return _showCustomControl;
            }
            set
            {
                SetBoundProperty(ref _showCustomControl, value, nameof(ShowCustomControl));
            }
        }


        /// <summary>
        /// Freezable brushes are frozen before storing, which makes them immutable in WPF and
        /// usable from other threads.
        /// </summary>
        public Brush ProcessStatusBackgroundBrush
        {
            get
            {
                return _processStatusBackgroundBrush;
            }
            set
            {
                if (value.CanFreeze)
                {
                    value.Freeze();
                }
                SetBoundProperty(ref _processStatusBackgroundBrush, value, nameof(ProcessStatusBackgroundBrush));
            }
        }

        public string ProcessCommandHelpIdentifier { get; }

        /// <summary>
        /// Removes the action list added by RegisterAttributeNotificationLists. Derived classes may
        /// override it.
        /// </summary>
        protected virtual void UnregisterAttributeNotificationLists()
        {
            _instrumentViewModel.RemoveAttributeActionList(_attributeActionList);
        }

        private void RegisterAttributeNotificationLists()
        {
            // The list reports property changes through NotifyPropertyChanged.
            _attributeActionList = AttributeActionListFactory.CreateViewModelAttributeActionList(NotifyPropertyChanged);

            foreach (LcrCompensationStep compensationStep in _compensationSteps)
            {
                _attributeActionList.Add(compensationStep.PerformCompensationAttribute, OnPerformCableCompensationChanged);
                // Each lambda captures its own foreach variable, so it reads the matching step's
                // attribute. Any step's last-performed change overwrites Message, not only the
                // current step's.
                _attributeActionList.Add(compensationStep.CompensationLastPerformedAttribute, () => Message = compensationStep.CompensationLastPerformedAttribute.CurrentValue);
            }

            _instrumentViewModel.AddAttributeActionList(_attributeActionList);
        }

        /// <summary>
        /// The step has completed when this runs, so it reads the shared error attribute to choose
        /// the outcome. Success replaces the header with the finished text. An error replaces the
        /// message with the error text, which leaves the old header in place.
        /// </summary>
        private void OnPerformCableCompensationChanged()
        {
            Brush backgroundBrush;

            if (string.IsNullOrEmpty(_compensationErrorAttribute.CurrentValue))
            {
                Header = _compensationDialogResources.FinishedMessage;
                _compensationImage.Source = Images.ProcessDialogSuccess;
                backgroundBrush = _processDialogSuccessBackgroundBrush;
            }
            else
            {
                Message = _compensationErrorAttribute.CurrentValue;
                _compensationImage.Source = Images.ProcessDialogFailure;
                backgroundBrush = _processDialogErrorBackgroundBrush;
            }
            ShowCustomControl = false;
            ProcessStatusImage = _compensationImage;
            // For example, with three steps the queue holds 2 after construction, so finishing
            // step one gives Success. After the third step has been dequeued the queue is empty,
            // so finishing it gives NoMoreSteps.
            ProcessDialogState = _compensationSteps.Any() ? ProcessDialogState.Success : ProcessDialogState.NoMoreSteps;
            ProcessStatusBackgroundBrush = backgroundBrush;
        }

        /// <summary>
        /// Unregisters before raising the event, so no attribute notifications reach this view
        /// model after close.
        /// </summary>
        private void OnRequestClose(object obj)
        {
            UnregisterAttributeNotificationLists();
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Open, short and load share the instructions header and the completion text, and differ
        /// in title, instructions and manual URL.
        /// </summary>
        private class OpenCompensationDialogResources : ICompensationDialogResources
        {
            public string Title => Strings.OpenLcrCompensationWindowTitle;

            public string Header => Strings.LcrCompensationInstructionsHeader;

            public string InitialMessage => Strings.OpenLcrCompensationInstructions;

            public string FinishedMessage => Strings.CompensationComplete;

            public string OnlineManualUrl => Strings.OpenCompensationOnlineManualUrl;
        }

        private class ShortCompensationDialogResources : ICompensationDialogResources
        {
            public string Title => Strings.ShortLcrCompensationWindowTitle;

            public string Header => Strings.LcrCompensationInstructionsHeader;

            public string InitialMessage => Strings.ShortLcrCompensationInstructions;

            public string FinishedMessage => Strings.CompensationComplete;

            public string OnlineManualUrl => Strings.ShortCompensationOnlineManualUrl;
        }

        private class LoadCompensationDialogResources : ICompensationDialogResources
        {
            public string Title => Strings.LoadLcrCompensationWindowTitle;

            public string Header => Strings.LcrCompensationInstructionsHeader;

            public string InitialMessage => Strings.LoadLcrCompensationInstructions;

            public string FinishedMessage => Strings.CompensationComplete;

            public string OnlineManualUrl => Strings.LoadCompensationOnlineManualUrl;
        }

        /// <summary>
        /// The two custom cable types share a window title and have no online manual, which makes
        /// OnlineManualUrl null.
        /// </summary>
        private class OpenCustomCableCompensationDialogResources : ICompensationDialogResources
        {
            public string Title => Strings.CustomCableCompensationWindowTitle;

            public string Header => Strings.OpenCustomCableCompensationInstructionsHeader;

            public string InitialMessage => Strings.OpenCustomCableCompensationInstructions;

            /// <summary>
            /// The only type with its own completion text; all others use CompensationComplete.
            /// </summary>
            public string FinishedMessage => Strings.OpenCustomCableCompensationComplete;

            public string OnlineManualUrl => string.Empty;
        }

        private class ShortCustomCableCompensationDialogResources : ICompensationDialogResources
        {
            public string Title => Strings.CustomCableCompensationWindowTitle;

            public string Header => Strings.ShortCustomCableCompensationInstructionsHeader;

            public string InitialMessage => Strings.ShortCustomCableCompensationInstructions;

            public string FinishedMessage => Strings.CompensationComplete;

            public string OnlineManualUrl => string.Empty;
        }

        /// <summary>
        /// Gives one set of dialog texts per compensation type, looked up through
        /// _dialogResourcesByCompensationType.
        /// </summary>
        private interface ICompensationDialogResources
        {
            public string Title { get; }
            public string Header { get; }
            public string InitialMessage { get; }
            public string FinishedMessage { get; }
            public string OnlineManualUrl { get; }
        }

    }
}

/*
 * Exposes run, run-once and SMU mode selection to the acquisition control view, backed by the
 * instrument view model's memento. The constructor connects both run commands to the shared
 * CanExecuteRunCommand. It also registers an attribute action list so that changes to the SMU mode
 * attribute rebuild the mode choices and requery commands, and builds a shell choice command. A
 * selection flows through OnSelection into the SmuMode setter, which pushes the change to hardware
 * through an update action. Run commands are blocked while the instrument is in waveform
 * acquisition with any channel in LCR mode, and FinalizeViewModel removes the CanExecuteChanged
 * subscriptions made in the constructor.
 */
using NationalInstruments;
using NationalInstruments.Composition;
using NationalInstruments.Controls.Shell;
using NationalInstruments.Core;
using NationalInstruments.Shell;
using System;
using System.Linq;
using System.Windows.Input;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Provides access to the run/stop commands.
    /// </summary>
    internal sealed class AcquisitionControlViewModel : BaseRunButtonViewModel, IFinalizeViewModelObserver
    {
        /// <summary>
        /// Cast from the interface passed to the constructor, because the concrete type is needed
        /// for its memento, finalize observers and attribute action lists.
        /// </summary>
        private readonly InstrumentViewModel _instrumentViewModel;
        /// <summary>
        /// One instance that is reused for every read; its Chosen value is refreshed from SmuMode
        /// each time the property getter runs.
        /// </summary>
        private readonly ChoiceCommandParameter _smuModeChoiceCommandParameter;
        /// <summary>
        /// Lists registered with the instrument view model in RegisterAttributeActionLists; it
        /// holds exactly one list after construction.
        /// </summary>
        private readonly System.Collections.Generic.IList<IViewModelAttributeActionList> _viewModelAttributeActionLists;
        /// <summary>
        /// Backing field, seeded in the constructor from the memento's run/stop content string.
        /// </summary>
        private string _runStopContent;

        /// <summary>
        /// Contains the shell command that lets the user change the visible controls.
        /// </summary>
        public ICommandEx SmuModeChoiceCommand { get; }

        /// <summary>
        /// Returns a shell <see cref="ICommandParameter" /> that holds all data necessary to change SMU mode.
        /// </summary>
        public ChoiceCommandParameter SmuModeChoiceCommandParameter
        {
            get
            {
                // Syncing Chosen on every read keeps the shell's selection in step with the
                // instrument, even when the mode was changed elsewhere.
                _smuModeChoiceCommandParameter.Chosen = SmuMode;
                return _smuModeChoiceCommandParameter;
            }
        }

        /// <summary>
        /// Contains the run/stop command.
        /// </summary>
        public ICommand RunStopCommand { get; }

        /// <summary>
        /// Contains the run once command.
        /// </summary>
        public ICommand RunOnceCommand { get; }

        /// <summary>
        /// Gets or sets the text that is displayed on the run/stop button, which depends on the acquisition mode.
        /// </summary>
        public string RunStopContent
        {
            get
            {
                return _runStopContent;
            }
            set
            {
                _runStopContent = value;
                // Raises change notification so the bound button text refreshes.
                NotifyPropertyChanged("RunStopContent");
            }
        }

        /// <summary>
        /// Gets a value indicating whether the instrument is in waveform acquisition mode.
        /// </summary>
        public bool IsInWaveformAcquisition => _instrumentViewModel.InstrumentMemento.SmuMode.CurrentValue == SmuMode.WaveformAcquisition;

        /// <summary>
        /// Gets a value indicating whether the instrument is in waveform acquisition mode and any channel is in LCR mode.
        /// </summary>
        public bool IsInWaveformAcquisitionWithLcrChannels => InstrumentInWaveformModeAndAnyLcrChannels();

        /// <summary>
        /// Gets or sets the SMU mode.
        /// </summary>
        public SmuMode SmuMode
        {
            get
            {
                return _instrumentViewModel.InstrumentMemento.SmuMode.CurrentValue;
            }

            set
            {
                if (_instrumentViewModel.InstrumentMemento.SmuMode.CurrentValue != value)
                {
                    // The assignment to the memento is wrapped in an update action with
                    // UpdateAlways, so the instrument performs the change rather than the view
                    // model writing the memento directly. An unchanged value skips this entirely.
                    _instrumentViewModel.Instrument.UpdateHardwareWithAction(new UpdateAction(() => _instrumentViewModel.InstrumentMemento.SmuMode.CurrentValue = value, UpdateBehavior.UpdateAlways));
                }
            }
        }
        #region Constructors

        /// <summary>
        /// Order matters here: the commands must exist before their CanExecuteChanged handlers are
        /// attached, and the choice parameter must exist before UpdateSmuModeChoices fills it at
        /// the end.
        /// </summary>
        public AcquisitionControlViewModel(IInstrumentViewModel instrumentViewModel)
            : base(instrumentViewModel)
        {
            _smuModeChoiceCommandParameter = new ChoiceCommandParameter();
            _viewModelAttributeActionLists = new System.Collections.Generic.List<IViewModelAttributeActionList>();
            // Throws InvalidCastException if some other IInstrumentViewModel implementation is
            // passed in.
            _instrumentViewModel = (InstrumentViewModel)instrumentViewModel;
            // Registers for FinalizeViewModel so the event subscriptions made below can be removed
            // later.
            _instrumentViewModel.AddFinalizeObserver(this);
            RunStopCommand = new RelayCommand(RunStopCommandHandler, CanExecuteRunCommand);
            RunOnceCommand = new RelayCommand(RunOnceCommandHandler, CanExecuteRunCommand);
            _runStopContent = _instrumentViewModel.InstrumentMemento.RunStopContent.CurrentValueAsString;
            RunStopCommand.CanExecuteChanged += OnCanExecuteRunCommandChanged;
            RunOnceCommand.CanExecuteChanged += OnCanExecuteRunCommandChanged;
            // From here on, each change to the SMU mode attribute calls UpdateSmuModeChoices and
            // RequeryCommandsInWaveformMode.
            RegisterAttributeActionLists();
            ShellRelayCommand shellRelayCommand = new ShellRelayCommand(OnSelection);
            // The choice UI type and unique id identify the command to the shell, and the label
            // comes from the SMU mode attribute's help identifier.
            shellRelayCommand.UIType = "choice";
            shellRelayCommand.UniqueId = "SmuModeChoiceCommand";
            shellRelayCommand.LabelTitle = _instrumentViewModel.InstrumentMemento.SmuMode.HelpSource.Identifier;
            SmuModeChoiceCommand = shellRelayCommand;
            UpdateSmuModeChoices();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Only announces IsInWaveformAcquisition; the mode itself is always read from the memento
        /// on demand.
        /// </summary>
        public void ChangeSmuMode()
        {
            NotifyPropertyChanged("IsInWaveformAcquisition");
        }

        /// <summary>
        /// Only the two CanExecuteChanged handlers are detached here; the attribute action list
        /// registration is not touched.
        /// </summary>
        public void FinalizeViewModel()
        {
            RunStopCommand.CanExecuteChanged -= OnCanExecuteRunCommandChanged;
            RunOnceCommand.CanExecuteChanged -= OnCanExecuteRunCommandChanged;
        }

        /// <summary>
        /// Adds a waveform-with-LCR rule to the base check. For example, in WaveformAcquisition
        /// with one channel in LCR mode, both run commands are disabled even when the base check
        /// allows running.
        /// </summary>
        protected override bool CanExecuteRunCommand(object canExecuteParameter)
        {
            return base.CanExecuteRunCommand(canExecuteParameter) && !InstrumentInWaveformModeAndAnyLcrChannels();
        }

        /// <summary>
        /// Builds one choice per supported SMU mode whose value information is enabled, pairing
        /// each with an affordance string and a 32x32 image. Disabled modes are left out of the
        /// list, and any mode other than the four known ones falls back to the source-and-sample
        /// affordance and image.
        /// </summary>
        private void UpdateSmuModeChoices()
        {
            System.Collections.Generic.List<ChoiceCommandParameterChoice> list = new System.Collections.Generic.List<ChoiceCommandParameterChoice>();
            foreach (System.Collections.Generic.KeyValuePair<SmuMode, IEnumValueInformation> supportedEnumValueInformationPair in _instrumentViewModel.InstrumentMemento.SmuMode.SupportedEnumValueInformationPairs)
            {
                if (supportedEnumValueInformationPair.Value.Enabled)
                {
                    SmuMode key = supportedEnumValueInformationPair.Key;
                    string affordance;
                    PlatformImage image;
                    switch (key)
                    {
                        case SmuMode.SourceAndSample:
                            affordance = "Vps.SourceAndSampleMode";
                            image = Resources.Images.sourceAndSample_32x32;
                            break;
                        case SmuMode.SingleChannelSweep:
                            affordance = "Vps.OneChannelSweepMode";
                            image = Resources.Images.oneChSweep_32x32;
                            break;
                        case SmuMode.TwoChannelSweep:
                            affordance = "Vps.TwoChannelSweepMode";
                            image = Resources.Images.twoChSweep_32x32;
                            break;
                        case SmuMode.WaveformAcquisition:
                            affordance = "Vps.WaveformMode";
                            image = Resources.Images.waveform_32x32;
                            break;
                        default:
                            affordance = "Vps.SourceAndSampleMode";
                            image = Resources.Images.sourceAndSample_32x32;
                            break;
                    }
                    list.Add(new ChoiceCommandParameterChoice(key, image, affordance));
                }
            }
            // Reading SmuModeChoiceCommandParameter here also sets Chosen to the current mode
            // before Choices is replaced.
            SmuModeChoiceCommandParameter.Choices = list;
            // Assigning the current value back triggers no hardware update, because the setter
            // compares against the memento first.
            SmuMode = _instrumentViewModel.InstrumentMemento.SmuMode.CurrentValue;
        }

        /// <summary>
        /// Shell callback for a choice. Chosen is cast back to SmuMode and routed through the
        /// setter, so the change reaches hardware.
        /// </summary>
        private void OnSelection(ICommandParameter parameter, ICompositionHost host, DocumentEditSite site)
        {
            ChoiceCommandParameter choiceCommandParameter = (ChoiceCommandParameter)parameter;
            SmuMode = (SmuMode)choiceCommandParameter.Chosen;
        }

        /// <summary>
        /// Switches the instrument view model to continuous acquisition; the command argument is
        /// ignored.
        /// </summary>
        private void RunStopCommandHandler(object obj)
        {
            _instrumentViewModel.ChangeToContinuousAcquisitionMode();
        }

        /// <summary>
        /// Switches the instrument view model to single acquisition; the command argument is
        /// ignored.
        /// </summary>
        private void RunOnceCommandHandler(object obj)
        {
            _instrumentViewModel.ChangeToSingleAcquisitionMode();
        }

        private void RegisterAttributeActionLists()
        {
            // The list receives the base NotifyPropertyChanged as its notification callback.
            IViewModelAttributeActionList viewModelAttributeActionList = AttributeActionListFactory.CreateViewModelAttributeActionList(base.NotifyPropertyChanged);
            // Both actions are keyed to the same SMU mode attribute, so one mode change both
            // rebuilds the choices and checks whether commands need requerying.
            viewModelAttributeActionList.Add(_instrumentViewModel.InstrumentMemento.SmuMode, UpdateSmuModeChoices);
            viewModelAttributeActionList.Add(_instrumentViewModel.InstrumentMemento.SmuMode, RequeryCommandsInWaveformMode);
            _viewModelAttributeActionLists.Add(viewModelAttributeActionList);
            // Each collected list is registered with the instrument view model.
            foreach (IViewModelAttributeActionList attributeActionList in _viewModelAttributeActionLists)
            {
                _instrumentViewModel.AddAttributeActionList(attributeActionList);
            }
        }

        /// <summary>
        /// A missing view model, instrument or memento yields false rather than throwing. Only
        /// SourceAndSampleChannel entries are checked for the LCR operating mode, so other channel
        /// types never block running.
        /// </summary>
        private bool InstrumentInWaveformModeAndAnyLcrChannels()
        {
            // Reached through the base class's instrument view model; the cast throws if the
            // memento is non-null but of another type.
            InstrumentMemento instrumentMemento = (InstrumentMemento)base.InstrumentViewModel?.Instrument?.Memento;
            if (instrumentMemento == null)
            {
                return false;
            }
            SmuMode currentValue = instrumentMemento.SmuMode.CurrentValue;
            bool anyChannelInLcrMode = instrumentMemento.Channels.OfType<SourceAndSampleChannel>().Any((SourceAndSampleChannel channel) => channel.OperatingMode.CurrentValue == OperatingMode.LCR);
            return currentValue == SmuMode.WaveformAcquisition && anyChannelInLcrMode;
        }

        /// <summary>
        /// Any change in run-command availability re-announces the waveform-with-LCR property, so
        /// views bound to it refresh.
        /// </summary>
        private void OnCanExecuteRunCommandChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged("IsInWaveformAcquisitionWithLcrChannels");
        }

        /// <summary>
        /// Outside waveform acquisition no requery is forced. In that mode, WPF is asked to
        /// re-evaluate CanExecute for all commands, which picks up the LCR rule.
        /// </summary>
        private void RequeryCommandsInWaveformMode()
        {
            if (_instrumentViewModel.InstrumentMemento.SmuMode.CurrentValue == SmuMode.WaveformAcquisition)
            {
                CommandManager.InvalidateRequerySuggested();
            }
        }
        #endregion
    }
}

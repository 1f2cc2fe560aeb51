/*
 * Presents one channel's transient response settings as a preset mode choice plus six
 * custom-parameter child view models, covering gain bandwidth, compensation frequency and
 * pole-zero ratio for voltage and for current. Reading the mode goes straight to the channel's
 * attribute, while writing it builds an update action and hands it to the instrument's hardware
 * update path. The constructor registers an action list with the instrument view model, so a
 * change of the mode attribute raises a property change for PresetModeChoiceCommandParameter.
 * UnregisterAttributeNotificationLists removes that list and the children's lists and is the
 * counterpart to construction.
 */
using System.Collections.Generic;
using System.Windows.Media;
using NationalInstruments.Composition;
using NationalInstruments.Controls;
using NationalInstruments.Controls.Primitives;
using NationalInstruments.Controls.Shell;
using NationalInstruments.Core;
using NationalInstruments.Shell;
using NationalInstruments.InstrumentFramework.Vps.Resources;
using Newtonsoft.Json;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal sealed class TransientResponseConfigurationViewModel : BaseViewModel
    {
        private readonly IInstrumentViewModel _instrumentViewModel;
        private readonly Channel _channel;
        /// <summary>
        /// Holds the action lists this view model added to the instrument view model, so that
        /// unregistering removes exactly those and no others.
        /// </summary>
        private readonly IList<IViewModelAttributeActionList> _viewModelAttributeActionLists = new List<IViewModelAttributeActionList>();

        public TransientResponseConfigurationViewModel(Channel channel, IInstrumentViewModel instrumentViewModel)
        {
            _instrumentViewModel = instrumentViewModel;
            _channel = channel;

            // Evaluated once at construction; the title and OnSelection both read this stored flag
            // rather than asking the attribute again.
            this.SupportsCustomTransientResponseMode = this.SupportsTransientResponseMode(TransientResponseMode.Custom);

            // Frequency-like values use a base-10 logarithmic slider with SI-formatted labels to
            // at most one decimal ("0.#"), while the two pole-zero ratios use a linear slider with
            // up to three decimals ("0.###").
            this.VoltageGainBandWidthViewModel = this.CreateCustomTransientResponseConfigurationControlViewModel(
                channel.TransientResponseConfiguration.VoltageGainBandwidth, 
                Strings.GainBandWidth,
                RangeScaleKind.LogarithmBase10,
                new SystemInternationalFormatter() { Format = SIFormatString });

            this.VoltageCompensationFrequencyViewModel = this.CreateCustomTransientResponseConfigurationControlViewModel(
                channel.TransientResponseConfiguration.VoltageCompensationFrequency, 
                Strings.CompensationFrequency,
                RangeScaleKind.LogarithmBase10,
                new SystemInternationalFormatter() { Format = SIFormatString });

            this.VoltagePoleZeroRatioViewModel = this.CreateCustomTransientResponseConfigurationControlViewModel(
                channel.TransientResponseConfiguration.VoltagePoleZeroRatio, 
                Strings.PoleZeroRatio,
                RangeScaleKind.Linear,
                new GeneralValueFormatter() { Format = GeneralFomratString });

            this.AmperageGainBandWidthViewModel = this.CreateCustomTransientResponseConfigurationControlViewModel(
                channel.TransientResponseConfiguration.AmperageGainBandwidth, 
                Strings.GainBandWidth,
                RangeScaleKind.LogarithmBase10,
                new SystemInternationalFormatter() { Format = SIFormatString });

            this.AmperageCompensationFrequencyViewModel = this.CreateCustomTransientResponseConfigurationControlViewModel(
                channel.TransientResponseConfiguration.AmperageCompensationFrequency, 
                Strings.CompensationFrequency,
                RangeScaleKind.LogarithmBase10,
                new SystemInternationalFormatter() { Format = SIFormatString });

            this.AmperagePoleZeroRatioViewModel = this.CreateCustomTransientResponseConfigurationControlViewModel(
                channel.TransientResponseConfiguration.AmperagePoleZeroRatio, 
                Strings.PoleZeroRatio,
                RangeScaleKind.Linear,
                new GeneralValueFormatter() { Format = GeneralFomratString });

            // Runs after _channel is assigned, because the registered notification reads the mode
            // through the channel's attribute.
            this.RegisterAttributeNotificationList();

            // UniqueId joins the channel name, the instrument's SMU mode string and a fixed
            // suffix, so each channel and SMU mode pairing gets its own command identity.
            this.PresetModeChoiceCommand = new ShellRelayCommand(this.OnSelection)
            {
                UIType = "choice",
                UniqueId = channel.Name.CurrentValue + ((InstrumentMemento)_instrumentViewModel.Instrument.Memento).SmuMode.CurrentValueAsString + "PresetModeChoiceCommand",
                LabelTitle = channel.TransientResponseConfiguration.TransientResponseMode.HelpSource.Identifier
            };

            // Choices are fixed here from the supported set; Custom is never offered as a choice,
            // and a null selection stands for it instead.
            this._presetModeChoiceCommandParameter.Choices = this.GetChoices();
        }

        public bool SupportsCustomTransientResponseMode { get; }

        public string TitleSourceAdaptOrTransientResponse
        {
            get
            {
                if (this.SupportsCustomTransientResponseMode)
                {
                    return Strings.SourceAdapt;
                }

                return Strings.TransientResponseMode;
            }
        }

        public CustomTransientResponseConfigurationControlViewModel VoltageGainBandWidthViewModel { get; }
        public CustomTransientResponseConfigurationControlViewModel VoltageCompensationFrequencyViewModel { get; }
        public CustomTransientResponseConfigurationControlViewModel VoltagePoleZeroRatioViewModel { get; }
        public CustomTransientResponseConfigurationControlViewModel AmperageGainBandWidthViewModel { get; }
        public CustomTransientResponseConfigurationControlViewModel AmperageCompensationFrequencyViewModel { get; }
        public CustomTransientResponseConfigurationControlViewModel AmperagePoleZeroRatioViewModel { get; }

        private const string SIFormatString = "0.#";
        private const string GeneralFomratString = "0.###";
        /// <summary>
        /// A null Chosen value clears the selection in the choice control, which is how Custom mode
        /// is shown.
        /// </summary>
        private const object NoSelection = null;

        private readonly ChoiceCommandParameter _presetModeChoiceCommandParameter = new ChoiceCommandParameter();

        public ICommandEx PresetModeChoiceCommand { get; }

        /// <summary>
        /// Each read rewrites Chosen on the single shared parameter object, so whoever binds to it
        /// sees the current hardware mode; Custom maps to no selection because it is not among the
        /// choices.
        /// </summary>
        public ChoiceCommandParameter PresetModeChoiceCommandParameter
        {
            get
            {
                if (this.CurrentTransientResponseMode == TransientResponseMode.Custom)
                {
                    _presetModeChoiceCommandParameter.Chosen = NoSelection;
                }
                else
                {
                    _presetModeChoiceCommandParameter.Chosen = this.CurrentTransientResponseMode;
                }
                return _presetModeChoiceCommandParameter;
            }
        }

        /// <summary>
        /// The setter never writes the attribute itself and skips equal values, so no redundant
        /// hardware update is sent; the getter reports whatever the attribute holds after the
        /// action is handled.
        /// </summary>
        public TransientResponseMode CurrentTransientResponseMode
        {
            get
            {
                return _channel.TransientResponseConfiguration.TransientResponseMode.CurrentValue;
            }
            set
            {
                if (_channel.TransientResponseConfiguration.TransientResponseMode.CurrentValue != value)
                {
                    var action = _channel.TransientResponseConfiguration.TransientResponseMode.CreateUpdateAction(value);
                    _instrumentViewModel.Instrument.UpdateHardwareWithAction(action);
                }
            }
        }

        /// <summary>
        /// Children are released first, then each list this view model registered is removed from
        /// the instrument view model.
        /// </summary>
        public void UnregisterAttributeNotificationLists()
        {
            this.VoltageGainBandWidthViewModel.UnregisterAttributeNotificationLists();
            this.VoltageCompensationFrequencyViewModel.UnregisterAttributeNotificationLists();
            this.VoltagePoleZeroRatioViewModel.UnregisterAttributeNotificationLists();
            this.AmperageGainBandWidthViewModel.UnregisterAttributeNotificationLists();
            this.AmperageCompensationFrequencyViewModel.UnregisterAttributeNotificationLists();
            this.AmperagePoleZeroRatioViewModel.UnregisterAttributeNotificationLists();

            foreach (var viewModelAttributeActionList in _viewModelAttributeActionLists)
            {
                _instrumentViewModel.RemoveAttributeActionList(viewModelAttributeActionList);
            }
        }

        /// <summary>
        /// Order is Slow, Normal, Fast, each added only if the channel's attribute lists it; a
        /// channel supporting none of them yields an empty list.
        /// </summary>
        private IEnumerable<ChoiceCommandParameterChoice> GetChoices()
        {
            var choices = new List<ChoiceCommandParameterChoice>();
            if (this.SupportsTransientResponseMode(TransientResponseMode.Slow))
            {
                choices.Add(new ChoiceCommandParameterChoice(TransientResponseMode.Slow, (ImageSource)null, Strings.Slow));
            }

            if (this.SupportsTransientResponseMode(TransientResponseMode.Normal))
            {
                choices.Add(new ChoiceCommandParameterChoice(TransientResponseMode.Normal, (ImageSource)null, Strings.Normal));
            }

            if (this.SupportsTransientResponseMode(TransientResponseMode.Fast))
            {
                choices.Add(new ChoiceCommandParameterChoice(TransientResponseMode.Fast, (ImageSource)null, Strings.Fast));
            }
            return choices;
        }

        /// <summary>
        /// A mode counts as supported when it is a key in the attribute's supported value pairs,
        /// whatever its enabled state.
        /// </summary>
        private bool SupportsTransientResponseMode(TransientResponseMode transientResponseMode)
        {
            return _channel.TransientResponseConfiguration.TransientResponseMode.SupportedEnumValueInformationPairs.ContainsKey(transientResponseMode);
        }

        /// <summary>
        /// A chosen preset is applied directly; a null choice switches to Custom only when the
        /// channel supports it, and otherwise nothing changes.
        /// </summary>
        private void OnSelection(ICommandParameter parameter, ICompositionHost host, DocumentEditSite site)
        {
            var selectionParameter = (ChoiceCommandParameter)parameter;
            if (selectionParameter.Chosen != null)
            {
                this.CurrentTransientResponseMode = (TransientResponseMode)selectionParameter.Chosen;
            }
            else if (this.SupportsCustomTransientResponseMode)
            {
                this.CurrentTransientResponseMode = TransientResponseMode.Custom;
            }
        }

        private void RegisterAttributeNotificationList()
        {
            // Property changes from this list go through base.NotifyPropertyChanged, so the bound
            // view re-reads the named property.
            var viewModelAttributeActionList = AttributeActionListFactory.CreateViewModelAttributeActionList(base.NotifyPropertyChanged);

            // When the mode attribute changes, PresetModeChoiceCommandParameter is reported as
            // changed, which makes the view re-read it and resync Chosen.
            viewModelAttributeActionList.Add(_channel.TransientResponseConfiguration.TransientResponseMode, () => this.PresetModeChoiceCommandParameter);

            _viewModelAttributeActionLists.Add(viewModelAttributeActionList);

            // This method is only called from the constructor, so each stored list is added to the
            // instrument view model once.
            foreach (var actionList in _viewModelAttributeActionLists)
            {
                _instrumentViewModel.AddAttributeActionList(actionList);
            }
        }

        private CustomTransientResponseConfigurationControlViewModel CreateCustomTransientResponseConfigurationControlViewModel(IDoubleAttribute doubleAttribute, string label, RangeScaleKind scaleKind, ValuePresenter sliderLabelPresenter)
        {
            // The shared instrument view model is passed down so each child can register and later
            // unregister its own notifications there.
            return new CustomTransientResponseConfigurationControlViewModel(doubleAttribute, label, scaleKind, sliderLabelPresenter, _instrumentViewModel);
        }
    }
}

/*
 * Builds the hardware synchronization popup for the instrument panel. It provides a toggle button
 * whose style and help target depend on how many channels are auto-synchronized, a tooltip listing
 * those channels' aliases, and the view model attributes shown inside the popup. The constructor
 * registers memento attribute watchers, so the button, its visibility and the tooltip follow
 * changes in SMU mode and synchronization state.
 * GetHardwareSynchronizationSettingsViewModelAttributes fills one builder with an optional italic
 * message, a heading and per-group trigger settings. It groups channels by pin-map site when the
 * pin map file is valid and by device otherwise.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Markup;
using NationalInstruments.Controls.Shell;
using NationalInstruments.InstrumentFramework.Controls;
using NationalInstruments.Shell;
using NationalInstruments.InstrumentFramework.Converters;
using Res = NationalInstruments.InstrumentFramework.Vps.Resources.Strings;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Represents the view model of the hardware synchronization settings.
    /// </summary>
    internal sealed class HardwareSynchronizationViewModel : BaseViewModel
    {
        /// <summary>
        /// Source of the memento, the pin map service and helper methods; the properties here read
        /// live values through it rather than caching them.
        /// </summary>
        private readonly InstrumentViewModel _instrumentViewModel;
        /// <summary>
        /// Null until HardwareSynchronizationSettingsButton is first read;
        /// RefreshHardwareSynchronizationSettingsButton does nothing while it is null.
        /// </summary>
        private ShellToggleButton _hardwareSynchronizationButton;

        /// <summary>
        /// Initializes a new instance of the <see cref="HardwareSynchronizationViewModel"/> class.
        /// </summary>
        public HardwareSynchronizationViewModel(InstrumentViewModel instrumentViewModel)
        {
            _instrumentViewModel = instrumentViewModel;
            // Registration happens once, at construction, so later memento changes reach this view
            // model without further calls.
            RegisterAttributeNotificationLists();
        }

        /// <summary>
        /// Gets the hardware synchronization setting popup button.
        /// </summary>
        public ShellToggleButton HardwareSynchronizationSettingsButton
        {
            get
            {
                // Creates the button on first access and returns the same instance afterwards, so
                // the refresh method restyles the button the view already holds.
                return _hardwareSynchronizationButton ??= CreateHardwareSynchronizationSettingsButton();
            }
        }

        /// <summary>
        /// Gets a value indicating whether the hardware synchronization settings button should be displayed.
        /// </summary>
        public bool ShouldDisplayHardwareSynchronizationSettingsButton
        {
            get
            {
                SmuMode smuMode = _instrumentViewModel.InstrumentMemento.SmuMode.CurrentValue;
                // Only these two SMU modes show the button; every other mode hides it.
                return smuMode == SmuMode.SourceAndSample || smuMode == SmuMode.WaveformAcquisition;
            }
        }

        /// <summary>
        /// Gets the tool tip message.
        /// </summary>
        public string ToolTipMessage
        {
            get
            {
                // Splitting on the constant's character array makes every character in it a
                // separator, and the Where drops the empty pieces produced by leading, trailing or
                // adjacent separators.
                var channelNames = _instrumentViewModel.InstrumentMemento.HardwareSynchronizationInformation.AutoSynchronizedChannels.CurrentValue.Split(
                        Constants.DelimiterForSynchronizedChannelsToolTip.ToCharArray())
                    .Where(name => 0 != string.Compare(name, string.Empty, System.StringComparison.Ordinal));

                var channelAliases = new List<string>();
                foreach (string channelName in channelNames)
                {
                    // Single requires exactly one channel with a matching name; a name with no
                    // match or with several matches throws instead of being skipped.
                    IChannel channel =
                        _instrumentViewModel.InstrumentMemento.Channels.Single(ch => ch.Name.CurrentValue == channelName);
                    channelAliases.Add(channel.Alias.CurrentValue);
                }

                // For example, if the list resolves to two channels with aliases X and Y, the
                // tooltip shows X and Y on separate lines; an empty list gives an empty string.
                return string.Join(System.Environment.NewLine, channelAliases);
            }
        }

        private Style HardwareSynchronizationSettingsButtonStyle
        {
            get
            {
                // More than one auto-synchronized channel selects the synchronized style; 0 or 1
                // selects the unsynchronized style.
                return _instrumentViewModel.InstrumentMemento.HardwareSynchronizationInformation.NumberOfChannelsAutoSynchronized
                    .CurrentValue > 1 ?
                    SettingsPanelCustomRowLayoutInformation.SynchronizedStartTriggersButtonStyle :
                    SettingsPanelCustomRowLayoutInformation.UnsynchronizedStartTriggersButtonStyle;
            }
        }


        private string HelpIdentifier
        {
            get
            {
                // Uses the same greater-than-one test as the button style, so style and help topic
                // always switch together.
                return _instrumentViewModel.InstrumentMemento.HardwareSynchronizationInformation.NumberOfChannelsAutoSynchronized
                    .CurrentValue > 1 ? "Vps.SynchronizedHardwareSettings" : "Vps.UnsynchronizedHardwareSettings";
            }
        }

        /// <summary>
        ///  Gets the hardware synchronization view model attributes.
        /// </summary>
        /// <returns>The collection of view model attributes</returns>
        public IEnumerable<IViewModelAttribute> GetHardwareSynchronizationSettingsViewModelAttributes()
        {
            // The one builder collects every item in order: the optional message, then the
            // heading, then the channel groups added by whichever helper runs below.
            var builder = new TierTwoViewModelAttributeBuilder((Instrument)_instrumentViewModel.Instrument);
            AddAutoSynchronizationMessageTextBlock(builder, _instrumentViewModel.InstrumentMemento);
            builder.AddHeading(Res.HardwareSynchronizationPopupHeading);

            // An invalid pin map file falls back to grouping by device; a valid one groups by
            // pin-map site.
            if (!_instrumentViewModel.PinMapService.FileIsValid)
            {
                return GetHardwareSynchronizationSettingsViewModelAttributesForPinAwareDisabled(builder);
            }

            return GetHardwareSynchronizationSettingsViewModelAttributesForPinAwareEnabled(builder);
        }

        private IEnumerable<IViewModelAttribute> GetHardwareSynchronizationSettingsViewModelAttributesForPinAwareEnabled(
            ITierTwoViewModelAttributeBuilder builder)
        {
            var instrumentMemento = _instrumentViewModel.InstrumentMemento;
            // Intersect keeps only filtered channels that are also in non-idle mode and removes
            // duplicates before the remaining channels are grouped by their site value.
            var pinGroupedChannels = _instrumentViewModel.GetFilteredChannelsForTierTwoForPinAware(instrumentMemento.GetChannelsInNonIdleMode())
                .Intersect(instrumentMemento.GetChannelsInNonIdleMode())
                .GroupBy(channel => channel.PinSiteConfiguration.Site.CurrentValue);

            foreach (var pinGroup in pinGroupedChannels)
            {
                // The heading comes from the group's first channel, since all channels in a group
                // share one site value.
                string pinSiteHeading = _instrumentViewModel.GetPinSiteHeadingString(pinGroup.First());
                // An empty heading is replaced with the unmapped-channels text only when the site
                // value is -32768; any other site with an empty heading keeps it empty.
                if (string.IsNullOrEmpty(pinSiteHeading) && pinGroup.First().PinSiteConfiguration.Site.CurrentValue == -32768L)
                {
                    pinSiteHeading = NationalInstruments.InstrumentFramework.Resources.Strings.UnmappedChannels;
                }

                // Disposing the returned scope closes the group, so trigger settings added inside
                // the using block belong to this heading.
                using (builder.AddGroup(pinSiteHeading))
                {
                    // The foreach casts each channel to SourceAndSampleChannel, so every channel
                    // in the group must be of that type or the loop throws.
                    foreach (SourceAndSampleChannel channel in pinGroup)
                    {
                        string pinName = channel.PinSiteConfiguration.Pin.CurrentValue;

                        // Channels without a pin name are labelled by their alias instead.
                        if (string.IsNullOrEmpty(pinName))
                        {
                            pinName = channel.Alias.CurrentValue;
                        }

                        channel.TriggerConfiguration.BuildTierTwoViewModelAttributes(builder, pinName);
                    }
                }
            }

            return builder.ViewModelAttributes;
        }

        private IEnumerable<IViewModelAttribute> GetHardwareSynchronizationSettingsViewModelAttributesForPinAwareDisabled(
            ITierTwoViewModelAttributeBuilder builder)
        {
            // Channels from the same device end up under one heading because they are grouped by
            // the device name taken from their source string.
            var deviceNameGroupedChannels = _instrumentViewModel.InstrumentMemento.GetChannelsInNonIdleMode()
                .GroupBy(channel => channel.Source.CurrentValue.GetDeviceNameFromChannelSource());

            foreach (var deviceGroup in deviceNameGroupedChannels)
            {
                string deviceDisplayString = BaseInstrumentPanelsInstrumentViewModel.BuildDeviceInformationDisplayString(deviceGroup.First().DeviceIdInfo, _instrumentViewModel.Instrument);

                using (builder.AddGroup(deviceDisplayString))
                {
                    foreach (var channel in deviceGroup)
                    {
                        // Without pin mapping, each channel's trigger settings are labelled by its
                        // alias.
                        channel.TriggerConfiguration.BuildTierTwoViewModelAttributes(builder, channel.Alias.CurrentValue);
                    }
                }
            }

            return builder.ViewModelAttributes;
        }

        private ShellToggleButton CreateHardwareSynchronizationSettingsButton()
        {
            // Style and help identifier are read from the current synchronization count at
            // creation; later changes reach the button only through
            // RefreshHardwareSynchronizationSettingsButton.
            var button = new ShellToggleButton
            {
                Style = this.HardwareSynchronizationSettingsButtonStyle
            };
            button.SetHelpSourceId(this.HelpIdentifier);
            return button;
        }

        private void RegisterAttributeNotificationLists()
        {
            // Changes collected in this list are reported through this view model's
            // NotifyPropertyChanged.
            IViewModelAttributeActionList attributeActionList = AttributeActionListFactory.CreateViewModelAttributeActionList(NotifyPropertyChanged);

            // SMU mode is tied to button visibility, the two synchronization values run the button
            // refresh, and the channel list is tied to the tooltip.
            attributeActionList.Add(_instrumentViewModel.InstrumentMemento.SmuMode, () => this.ShouldDisplayHardwareSynchronizationSettingsButton);
            attributeActionList.Add(_instrumentViewModel.InstrumentMemento.HardwareSynchronizationInformation.IsInstrumentAutoSynchronized, RefreshHardwareSynchronizationSettingsButton);
            attributeActionList.Add(_instrumentViewModel.InstrumentMemento.HardwareSynchronizationInformation.NumberOfChannelsAutoSynchronized, RefreshHardwareSynchronizationSettingsButton);
            attributeActionList.Add(_instrumentViewModel.InstrumentMemento.HardwareSynchronizationInformation.AutoSynchronizedChannels, () => this.ToolTipMessage);

            // Handing the list to the instrument view model is what puts these watchers into
            // effect.
            _instrumentViewModel.AddAttributeActionList(attributeActionList);
        }

        private void RefreshHardwareSynchronizationSettingsButton()
        {
            if (_hardwareSynchronizationButton != null)
            {
                // The checked state is read before the style changes so an open popup can be kept
                // open afterwards.
                bool? isChecked = _hardwareSynchronizationButton.IsChecked;

                _hardwareSynchronizationButton.Style = this.HardwareSynchronizationSettingsButtonStyle;

                if (isChecked != null && isChecked.Value)
                {
                    // SetCurrentValue sets IsChecked back to true without replacing any binding on
                    // that property.
                    this.HardwareSynchronizationSettingsButton.SetCurrentValue(ToggleButton.IsCheckedProperty, true);
                }

                _hardwareSynchronizationButton.SetHelpSourceId(this.HelpIdentifier);
            }
        }

        private void AddAutoSynchronizationMessageTextBlock(ITierTwoViewModelAttributeBuilder builder, InstrumentMemento instrumentMemento)
        {
            // The message is added only when more than one channel is auto-synchronized.
            if (_instrumentViewModel.InstrumentMemento.HardwareSynchronizationInformation.NumberOfChannelsAutoSynchronized.CurrentValue > 1)
            {
                // Example: 3 auto-synchronized channels out of 4 non-idle channels format the
                // message with 3 and 4.
                int numberOfChannelsInNonIdleMode = instrumentMemento.GetChannelsInNonIdleMode().Count();
                string message = string.Format(Res.AutoSynchronizationInformationMessage,
                    instrumentMemento.HardwareSynchronizationInformation.NumberOfChannelsAutoSynchronized.CurrentValue, numberOfChannelsInNonIdleMode);

                if (_instrumentViewModel.PinMapService.FileIsValid)
                {
                    // The pin-aware warning goes on its own line after the count message.
                    message += System.Environment.NewLine + Res.AutoSynchronizationInformationWarningMessageForPinAware;
                }

                // A path-only binding resolves against the TextBlock's DataContext, set to this
                // view model below, and OneWay keeps the tooltip following ToolTipMessage changes.
                var tooltipBinding = new Binding
                {
                    Path = new PropertyPath(nameof(this.ToolTipMessage)),
                    Mode = BindingMode.OneWay,
                };

                // The factory builds a new TextBlock each time it runs, but the message text is
                // captured once here, so only the tooltip stays live after the popup is built.
                var customVisualFactory = new CustomVisualFactory(() =>
                {
                    var text = new System.Windows.Controls.TextBlock
                    {
                        DataContext = this,
                        Text = message,
                        FontStyle = FontStyles.Italic
                    };
                    text.SetBinding(System.Windows.Controls.ToolTipService.ToolTipProperty, tooltipBinding);
                    return text;
                });
                builder.AddCustomItem(customVisualFactory);
            }
        }
    }
}

// Stand-in for the host application's UI framework: the instrument-panels view-model base (header, settings panel, tier-two windows, pin-aware channels), the run button and header view-model bases.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using NationalInstruments.Composition;
using NationalInstruments.InstrumentFramework.Plugins;

namespace NationalInstruments.InstrumentFramework
{
    public abstract class BaseInstrumentPanelsInstrumentViewModel : BaseInstrumentViewModel, IInstrumentPanelsInstrumentViewModel
    {
        protected BaseInstrumentPanelsInstrumentViewModel(IInstrument instrument, ICompositionHost host)
            : base(instrument, host)
        {
        }

        public PanelPresentation PanelPresentation { get; set; }

        public IPinMapService PinMapService => Instrument.PinMapService;

        public bool CanStartInstrument => Instrument.CanStart;

        public virtual IEnumerable<IChannel> ChannelsForHeaderSubtitle => Enumerable.Empty<IChannel>();

        public virtual bool SupportsPinSelection => false;

        public virtual IEnumerable<IChannel> PinAwareChannels => Enumerable.Empty<IChannel>();

        public IEnumerable<IChannel> HiddenMappedPinAwareChannels =>
            PinAwareChannels.Where(channel => !channel.PinSiteConfiguration.MappedToCurrentlySelectedSite);

        public string HiddenPinCountsText
        {
            get
            {
                var hiddenChannels = HiddenMappedPinAwareChannels.ToList();
                int idleCount = hiddenChannels.Count(IsPinAwareChannelIdle);
                return string.Format("{0} hidden pins ({1} idle)", hiddenChannels.Count, idleCount);
            }
        }

        public static string BuildDeviceInformationDisplayString(DeviceIdentificationInformation deviceIdentificationInformation, IInstrument instrument)
        {
            var deviceInformation = instrument.DeviceManager.GetDeviceInformation(deviceIdentificationInformation);
            return deviceInformation.Name;
        }

        public IEnumerable<T> GetFilteredChannelsForTierTwoForPinAware<T>(IEnumerable<T> channels)
            where T : IChannel
        {
            return channels.Where(channel => channel.PinSiteConfiguration.MappedToCurrentlySelectedSite);
        }

        public string GetPinSiteHeadingString(IChannel channel)
        {
            long site = channel.PinSiteConfiguration.Site.CurrentValue;
            return site < 0 ? string.Empty : "Site " + site;
        }

        public void AddDeviceHeadingToSettingsPanel(ISettingsPanelViewModelAttributeBuilder builder, IChannel channel, bool isFirstBlock, string specialBadgeText)
        {
            string heading = BuildDeviceInformationDisplayString(channel.DeviceIdInfo, Instrument);
            if (!string.IsNullOrEmpty(specialBadgeText))
            {
                heading += " " + specialBadgeText;
            }

            builder.AddHeading(heading);
        }

        public abstract FrameworkElement CreateHeaderPanelCustomSection();

        public abstract IEnumerable<IViewModelAttribute> CreateNonScrollableSettingsPanelViewModelAttributes();

        public abstract IEnumerable<IViewModelAttribute> CreateSettingsPanelViewModelAttributes();

        public abstract IReadOnlyDictionary<string, InstrumentPanelsTierTwoHostInformation> CollectTierTwoInformation();

        public virtual IEnumerable<InstrumentPanelsAuxiliaryTierTwoCommandSource> CollectAuxiliaryTierTwoCommandSources()
        {
            return Enumerable.Empty<InstrumentPanelsAuxiliaryTierTwoCommandSource>();
        }

        public virtual IEnumerable<IAttribute> GetAttributesCausingTierTwoClear()
        {
            return Enumerable.Empty<IAttribute>();
        }

        public virtual double GetLargePanelMinimumHeight()
        {
            return 0.0;
        }

        public virtual IEnumerable<IAttribute> GetAttributesCausingMinimumHeightChange()
        {
            return Enumerable.Empty<IAttribute>();
        }

        protected virtual IEnumerable<IAttribute> GetAttributesCausingLayoutChange()
        {
            return Enumerable.Empty<IAttribute>();
        }

        protected void CreateSettingsPanelViewModelAttributesForPinAware(ISettingsPanelViewModelAttributeBuilder builder)
        {
            bool showBlockSeparator = false;
            foreach (var channel in GetFilteredChannelsForTierTwoForPinAware(PinAwareChannels))
            {
                AddSettingsPanelViewModelAttributesForChannelForPinAware(builder, channel, showBlockSeparator);
                showBlockSeparator = true;
            }
        }

        protected void AddHiddenPinCountsTextBlock(ISettingsPanelViewModelAttributeBuilder builder)
        {
            builder.AddCustomRow(new Controls.CustomVisualFactory(() => new TextBlock { Text = HiddenPinCountsText }));
        }

        protected virtual void AddSettingsPanelViewModelAttributesForChannelForPinAware(ISettingsPanelViewModelAttributeBuilder builder, IChannel channel, bool showBlockSeparator)
        {
        }

        protected virtual void UpdateForPinAware()
        {
        }

        protected virtual bool IsPinAwareChannelIdle(IChannel channel)
        {
            return !channel.Enabled.CurrentValue;
        }
    }

    public abstract class BaseRunButtonViewModel : BaseViewModel
    {
        protected BaseRunButtonViewModel(IInstrumentViewModel instrumentViewModel)
        {
            InstrumentViewModel = instrumentViewModel;
        }

        protected IInstrumentViewModel InstrumentViewModel { get; }

        // The run command starts a stopped instrument and stops a running one, so it can run in either state.
        protected virtual bool CanExecuteRunCommand(object canExecuteParameter)
        {
            return true;
        }
    }

    public abstract class BaseInstrumentHeaderViewModel : BaseViewModel
    {
        protected BaseInstrumentHeaderViewModel(IInstrumentViewModel instrumentViewModel)
        {
            InstrumentViewModel = instrumentViewModel;
        }

        public IInstrumentViewModel InstrumentViewModel { get; }
    }
}

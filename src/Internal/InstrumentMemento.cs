using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Newtonsoft.Json.Linq;
using NationalInstruments.InstrumentFramework.Axis;
using NationalInstruments.InstrumentFramework.Converters;
using NationalInstruments.InstrumentFramework.Vps.Resources;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// The state of the Vps instrument: its channels, the SMU mode and run state, the instrument-wide
    /// measurement settings, the axis configurations of the three displays and the waveform settings.
    /// It creates a <see cref="SweepChannel"/> for every queued channel specification with the sweep
    /// function and a <see cref="SourceAndSampleChannel"/> for every other one, and one
    /// <see cref="WaveformPreviewChannel"/> per source-and-sample channel.
    /// </summary>
    internal sealed class InstrumentMemento : BaseInstrumentMemento, IInstrumentMemento, IAxisAttributeSourceObserver
    {
        /// <summary>
        /// Identifier prefix of the charting (source-and-sample) axes; the time axis carries it alone.
        /// </summary>
        private const string ChartingAxisIdentifierPrefix = "SourceAndSampleChannel";

        /// <summary>
        /// Identifier prefix of the sweep axes; <see cref="SweepChannel.GetAxisIdentifier"/> joins it to the label.
        /// </summary>
        private const string SweepAxisIdentifierPrefix = "SweepChannel";

        private const double MaximumDisplayContainerHeight = 600.0;

        /// <summary>
        /// The power line frequency that new instruments start with; set through
        /// <see cref="DefaultPowerLineFrequency"/>.
        /// </summary>
        private static PowerLineFrequency _defaultPowerLineFrequency = Vps.PowerLineFrequency.SixtyHertz;

        private readonly IDriverAttributeFactory _driverAttributeFactory;
        private readonly CompositeDeviceCapabilities _compositeDeviceCapabilities;
        private readonly List<AxisConfiguration> _attributeSources = new List<AxisConfiguration>();
        private readonly List<AxisConfiguration> _waveformAcquisitionAxisConfigurations;
        private readonly List<WaveformPreviewChannel> _waveformPreviewChannels = new List<WaveformPreviewChannel>();
        private readonly Dictionary<IAttribute, IOnTheFlyDriverAttributeContainer> _onTheFlyAttributeContainers =
            new Dictionary<IAttribute, IOnTheFlyDriverAttributeContainer>();

        /// <summary>
        /// Initializes a new instance of the <see cref="InstrumentMemento"/> class.
        /// </summary>
        /// <param name="deviceManager">The device manager of the instrument.</param>
        /// <param name="channelQueueManager">The queue the instrument adds its channel specifications to.</param>
        /// <param name="driverAttributeFactory">The host factory for driver attributes.</param>
        /// <param name="nameValidator">The validator for channel names.</param>
        /// <param name="axisConfigurationManager">The manager of the charting and sweep axis configurations.</param>
        /// <param name="notificationCollection">The notifications of the instrument.</param>
        /// <param name="owner">The instrument that owns this memento; the memento keeps no reference to it.</param>
        public InstrumentMemento(
            IDeviceManager deviceManager,
            IChannelQueueManager channelQueueManager,
            IDriverAttributeFactory driverAttributeFactory,
            INameValidator nameValidator,
            IAxisConfigurationManager axisConfigurationManager,
            IInstrumentNotificationCollection notificationCollection,
            Instrument owner)
            : base(deviceManager, channelQueueManager, driverAttributeFactory, nameValidator, notificationCollection)
        {
            _driverAttributeFactory = driverAttributeFactory;
            _compositeDeviceCapabilities = new CompositeDeviceCapabilities(deviceManager);
            AxisConfigurationManager = axisConfigurationManager;

            SmuMode = CreateSmuModeAttribute();
            RunMode = AttributeFactory.CreateEnumAttribute(
                AttributeAccessBehavior.AlwaysReadWrite,
                UpdateBehavior.OnDemand,
                new HelpSource("Vps.RunMode"),
                new Dictionary<RunMode, string>
                {
                    { Internal.RunMode.Running, Internal.RunMode.Running.ToString() },
                    { Internal.RunMode.WaitingOnSingle, Internal.RunMode.WaitingOnSingle.ToString() }
                },
                Internal.RunMode.Running);
            RunStopContent = AttributeFactory.CreateEnumAttribute(
                AttributeAccessBehavior.AlwaysReadOnly,
                UpdateBehavior.OnDemand,
                new HelpSource("Vps.RunStopContent"),
                new Dictionary<RunStopContent, string>
                {
                    { Internal.RunStopContent.Run, Internal.RunStopContent.Run.ToString() },
                    { Internal.RunStopContent.Pause, Strings.Pause },
                    { Internal.RunStopContent.Stop, Internal.RunStopContent.Stop.ToString() }
                },
                Internal.RunStopContent.Run);
            OutputGenerationStatus = AttributeFactory.CreateEnumAttribute(
                AttributeAccessBehavior.AlwaysReadOnly,
                UpdateBehavior.OnDemand,
                new HelpSource("Vps.OutputGenerationStatus"),
                Enum.GetValues(typeof(OutputGenerationStatus)).Cast<OutputGenerationStatus>().ToDictionary(status => status, status => status.ToString()),
                Internal.OutputGenerationStatus.Unknown);
            RetainGraphData = AttributeFactory.CreateBooleanAttribute(
                AttributeAccessBehavior.AlwaysReadOnly,
                UpdateBehavior.OnDemand,
                new HelpSource("Vps.RetainGraphData"),
                false);

            PowerLineFrequency = AttributeFactory.CreateEnumAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.CommitThenReadAttributeFromInstrument,
                new HelpSource("Vps.PowerLineFrequency"),
                new Dictionary<PowerLineFrequency, string>
                {
                    { Vps.PowerLineFrequency.FiftyHertz, Strings.FiftyHertz },
                    { Vps.PowerLineFrequency.SixtyHertz, Strings.SixtyHertz }
                },
                _defaultPowerLineFrequency);
            EnableOverranging = AttributeFactory.CreateBooleanAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.CommitThenReadAttributeFromInstrument,
                new HelpSource("Vps.EnableOverranging"),
                false,
                Strings.OverrangingEnabled,
                Strings.OverrangingDisabled);
            EnableMultichannelSession = AttributeFactory.CreateBooleanAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.CommitThenReadAttributeFromInstrument,
                new HelpSource("Vps.EnableMultichannelSession"),
                true,
                Strings.SessionTypeMultichannel,
                Strings.SessionTypeSingleChannel);
            FetchType = AttributeFactory.CreateEnumAttribute(
                AttributeAccessBehavior.AlwaysReadOnly,
                UpdateBehavior.OnDemand,
                new HelpSource("Vps.FetchType"),
                Enum.GetValues(typeof(FetchType)).Cast<FetchType>().ToDictionary(fetchType => fetchType, fetchType => fetchType.ToString()),
                Vps.FetchType.Unknown);
            PinMapContainsNoChannelGroups = AttributeFactory.CreateBooleanAttribute(
                AttributeAccessBehavior.AlwaysReadOnly,
                UpdateBehavior.OnDemand,
                new HelpSource("Vps.PinMapContainsNoChannelGroups"),
                false);

            ChannelsViewOptions = new ChannelsViewOptions();
            HardwareSynchronizationInformation = new HardwareSynchronizationInformation();

            ChartingGraphsContainerAttributes = new DisplayContainerAttributes(MaximumDisplayContainerHeight);
            ChartingStatisticsContainerAttributes = new DisplayContainerAttributes(MaximumDisplayContainerHeight);
            SweepGraphsContainerAttributes = new DisplayContainerAttributes(MaximumDisplayContainerHeight);
            SweepLegendContainerAttributes = new DisplayContainerAttributes(MaximumDisplayContainerHeight);

            // The waveform axes are owned here rather than by the axis configuration manager; the time
            // axis comes first, because the waveform strategy resets the first one to the capture time.
            var waveformTimeAxis = AxisUtilities.CreateWaveformTimeAxisConfiguration(0);
            _waveformAcquisitionAxisConfigurations = new List<AxisConfiguration>
            {
                waveformTimeAxis,
                AxisUtilities.CreateVoltageAxisConfiguration(1, Orientation.Vertical, Constants.WaveformModeRangeAdjuster),
                AxisUtilities.CreateAmperageAxisConfiguration(2, Orientation.Vertical, Constants.WaveformModeRangeAdjuster)
            };
            WaveformSettings = new WaveformSettings(waveformTimeAxis);

            _attributeSources.AddRange(axisConfigurationManager.AddAttributeSourceObserver(this));

            // Channels queued before this memento existed are created now; later ones as they are
            // queued.
            channelQueueManager.ChannelAdded += OnChannelSpecificationQueued;
            foreach (var specification in channelQueueManager.QueuedChannels.ToList())
            {
                CreateAndAddChannel(specification);
            }
        }

        #region Channels

        /// <summary>
        /// Gets the enabled source-and-sample channels of the active SMU mode.
        /// </summary>
        public IEnumerable<SourceAndSampleChannel> EnabledChannels =>
            GetQualifyingChannelsForActiveSmuMode().Where(channel => channel.Enabled.CurrentValue);

        /// <summary>
        /// Gets every channel that stands for an SMU channel: source-and-sample and sweep channels.
        /// </summary>
        public IEnumerable<Channel> HardwareChannels => Channels.OfType<Channel>();

        /// <summary>
        /// Gets the SMU channels the active SMU mode drives: the sweep channels in the sweep modes, and
        /// the qualifying source-and-sample channels otherwise.
        /// </summary>
        public IEnumerable<Channel> HardwareSmuChannels =>
            SmuMode.CurrentValue.IsSweepMode()
                ? Channels.OfType<SweepChannel>().Cast<Channel>()
                : GetQualifyingChannelsForActiveSmuMode();

        /// <summary>
        /// Gets the waveform preview channels, one per source-and-sample channel.
        /// </summary>
        public IEnumerable<WaveformPreviewChannel> WaveformPreviewChannels => _waveformPreviewChannels;

        /// <summary>
        /// Gets the source-and-sample channels that take part in the active SMU mode.
        /// </summary>
        public IEnumerable<SourceAndSampleChannel> GetQualifyingChannelsForActiveSmuMode()
        {
            return Channels.OfType<SourceAndSampleChannel>().Where(channel => channel.SupportedInActiveSmuMode.CurrentValue);
        }

        /// <summary>
        /// Gets the qualifying source-and-sample channels whose operating mode is not idle.
        /// </summary>
        public IEnumerable<SourceAndSampleChannel> GetChannelsInNonIdleMode()
        {
            return GetQualifyingChannelsForActiveSmuMode().Where(channel => !channel.OperatingMode.CurrentValue.IsIdle());
        }

        /// <summary>
        /// Gets the non-idle channels; with a valid pin map only those mapped to the selected site.
        /// </summary>
        public IEnumerable<SourceAndSampleChannel> GetChannelsInNonIdleModeInSelectedSite()
        {
            var channels = GetChannelsInNonIdleMode();
            return PinMapService.FileIsValid
                ? channels.Where(channel => channel.PinSiteConfiguration.MappedToCurrentlySelectedSite)
                : channels;
        }

        /// <summary>
        /// Gets the qualifying source-and-sample channels in the given operating mode.
        /// </summary>
        public IEnumerable<SourceAndSampleChannel> GetChannelsInOperatingMode(OperatingMode operatingMode)
        {
            return GetQualifyingChannelsForActiveSmuMode().Where(channel => channel.OperatingMode.CurrentValue == operatingMode);
        }

        /// <summary>
        /// Gets the enabled channels whose device can take part in a hardware-synchronized start.
        /// </summary>
        public IEnumerable<SourceAndSampleChannel> GetChannelsCompatibleForHardwareStartSynchronization()
        {
            return EnabledChannels.Where(channel => channel.DeviceCapabilities.SupportsHardwareStartSynchronizationForSource(channel.SourceIdInfo));
        }

        /// <summary>
        /// Gets the compatible channels that operate in a DC mode.
        /// </summary>
        public IEnumerable<SourceAndSampleChannel> GetChannelsOperatingInDcModeCompatibleForHardwareStartSynchronization()
        {
            return GetChannelsCompatibleForHardwareStartSynchronization().Where(channel => channel.OperatingMode.CurrentValue.IsDcMode());
        }

        /// <summary>
        /// Gets the enabled channels that operate in a mode other than DC.
        /// </summary>
        public IEnumerable<SourceAndSampleChannel> GetChannelsOperatingInNonDcMode()
        {
            return EnabledChannels.Where(channel => !channel.OperatingMode.CurrentValue.IsDcMode());
        }

        /// <summary>
        /// Gets the compatible channels that operate in a mode other than DC.
        /// </summary>
        public IEnumerable<SourceAndSampleChannel> GetChannelsOperatingInNonDcModeCompatibleForHardwareStartSynchronization()
        {
            return GetChannelsCompatibleForHardwareStartSynchronization().Where(channel => !channel.OperatingMode.CurrentValue.IsDcMode());
        }

        /// <summary>
        /// Looks up the on-the-fly container that a channel registered for <paramref name="attribute"/>.
        /// </summary>
        /// <param name="attribute">The changed attribute.</param>
        /// <param name="container">The container, or null when none is registered.</param>
        /// <returns>True when a container is registered for the attribute.</returns>
        public bool TryGetContainerForOnTheFlyAttribute(IAttribute attribute, out IOnTheFlyDriverAttributeContainer container)
        {
            return _onTheFlyAttributeContainers.TryGetValue(attribute, out container);
        }

        #endregion

        #region SMU mode and run state

        /// <summary>
        /// Gets the SMU mode attribute; the modes the present devices cannot run are disabled.
        /// </summary>
        public IEnumAttribute<SmuMode> SmuMode { get; }

        /// <summary>
        /// Gets the run mode: continuous or a single acquisition.
        /// </summary>
        public IEnumAttribute<RunMode> RunMode { get; }

        /// <summary>
        /// Gets what the run/stop control offers: Run while stopped, the active mode's stop content while running.
        /// </summary>
        public IEnumAttribute<RunStopContent> RunStopContent { get; }

        /// <summary>
        /// Gets the output generation status shown in the channels header.
        /// </summary>
        public IEnumAttribute<OutputGenerationStatus> OutputGenerationStatus { get; }

        /// <summary>
        /// Gets the attribute that tells whether the charting graphs keep their data on the next start.
        /// </summary>
        public IBooleanAttribute RetainGraphData { get; }

        /// <summary>
        /// Enables the SMU modes that the channels and their devices support and moves the SMU mode to
        /// source and sample when the current one is no longer supported.
        /// </summary>
        /// <param name="driverOperations">The driver operations of the instrument.</param>
        /// <returns>True when the SMU mode was changed.</returns>
        public bool UpdateAndTryCoerceSmuModeIfNeeded(IDriverOperations driverOperations)
        {
            var sourceAndSampleChannels = Channels.OfType<SourceAndSampleChannel>().ToList();
            var sweepChannels = Channels.OfType<SweepChannel>().ToList();
            bool sweepSupported = sweepChannels.Any() &&
                sweepChannels.All(channel => channel.DevicePresence != DevicePresence.NotPresent &&
                                             channel.DeviceCapabilities.SupportsSequenceModeForSource(channel.SourceIdInfo));
            var supported = new Dictionary<SmuMode, bool>
            {
                { Vps.SmuMode.SourceAndSample, true },
                {
                    Vps.SmuMode.WaveformAcquisition,
                    sourceAndSampleChannels.Any(channel => channel.DevicePresence != DevicePresence.NotPresent &&
                                                           channel.DeviceCapabilities.SupportsWaveformAcquisitionForSource(channel.SourceIdInfo))
                },
                { Vps.SmuMode.SingleChannelSweep, sweepSupported },
                { Vps.SmuMode.TwoChannelSweep, sweepSupported && sweepChannels.Count >= Constants.NumberOfSweepChannels }
            };

            foreach (var pair in SmuMode.SupportedEnumValueInformationPairs)
            {
                pair.Value.Enabled = supported.TryGetValue(pair.Key, out bool isSupported) && isSupported;
            }

            if (supported.TryGetValue(SmuMode.CurrentValue, out bool currentSupported) && currentSupported)
            {
                return false;
            }

            SmuMode.CurrentValue = Vps.SmuMode.SourceAndSample;
            return true;
        }

        #endregion

        #region Sessions and pin map

        /// <summary>
        /// Gets the attribute that holds, from the last snapshot, whether the pin map is valid and
        /// defines no channel groups.
        /// </summary>
        public IBooleanAttribute PinMapContainsNoChannelGroups { get; }

        /// <summary>
        /// Gets a value indicating whether the pin map is valid and defines no DCPower channel groups.
        /// </summary>
        public bool PinMapServiceIsValidAndContainsNoChannelGroups()
        {
            return PinMapService.FileIsValid && !PinMapHelpers.GetDCPowerChannelGroups(PinMapService.Instruments).Any();
        }

        /// <summary>
        /// Records the current channel grouping of the pin map, which the session decision reads.
        /// </summary>
        public void SnapshotPinMapChannelGroupConfiguration()
        {
            PinMapContainsNoChannelGroups.CurrentValue = PinMapServiceIsValidAndContainsNoChannelGroups();
        }

        /// <summary>
        /// Gets a value indicating whether the user turned multichannel sessions off.
        /// </summary>
        public bool ShouldForceLegacySessions()
        {
            return !EnableMultichannelSession.CurrentValue;
        }

        /// <summary>
        /// Gets a value indicating whether one session per channel has to be created: when forced by the
        /// user, when debugging a test program, or when the pin map of the last snapshot has no channel groups.
        /// </summary>
        public bool ShouldCreateLegacySessions()
        {
            return ShouldForceLegacySessions() ||
                !MonitorMode.CurrentValue.IsStandaloneMode(DebugStatus.CurrentValue) ||
                PinMapContainsNoChannelGroups.CurrentValue;
        }

        #endregion

        #region Instrument-wide settings

        /// <summary>
        /// Gets the power line frequency shared by all channels.
        /// </summary>
        public IEnumAttribute<PowerLineFrequency> PowerLineFrequency { get; }

        /// <summary>
        /// Sets the power line frequency that new instruments start with.
        /// </summary>
        public static PowerLineFrequency DefaultPowerLineFrequency
        {
            set
            {
                _defaultPowerLineFrequency = value;
            }
        }

        /// <summary>
        /// Gets the overranging setting shared by all channels.
        /// </summary>
        public IBooleanAttribute EnableOverranging { get; }

        /// <summary>
        /// Gets the attribute that tells whether channels may share multichannel sessions.
        /// </summary>
        public IBooleanAttribute EnableMultichannelSession { get; }

        /// <summary>
        /// Gets how readings are taken from the driver; set by the source-and-sample strategy.
        /// </summary>
        public IEnumAttribute<FetchType> FetchType { get; }

        /// <summary>
        /// Gets the channel list view options.
        /// </summary>
        public ChannelsViewOptions ChannelsViewOptions { get; }

        /// <summary>
        /// Gets the hardware start synchronization state.
        /// </summary>
        public HardwareSynchronizationInformation HardwareSynchronizationInformation { get; }

        /// <summary>
        /// Gets the waveform acquisition settings.
        /// </summary>
        public WaveformSettings WaveformSettings { get; }

        #endregion

        #region Axis configurations and display containers

        /// <summary>
        /// Gets the axis configurations of the axis configuration manager.
        /// </summary>
        public IEnumerable<AxisConfiguration> AttributeSources => _attributeSources;

        /// <summary>
        /// Gets the manager of the charting and sweep axis configurations.
        /// </summary>
        public IAxisConfigurationManager AxisConfigurationManager { get; }

        /// <summary>
        /// Gets the axis configurations of the charting display.
        /// </summary>
        public IEnumerable<AxisConfiguration> ChartingAxisConfigurations =>
            _attributeSources.Where(axisConfiguration => axisConfiguration.Identifier.CurrentValue.StartsWith(ChartingAxisIdentifierPrefix, StringComparison.Ordinal)).ToList();

        /// <summary>
        /// Gets the axis configurations of the sweep display.
        /// </summary>
        public IEnumerable<AxisConfiguration> SweepAxisConfigurations =>
            _attributeSources.Where(axisConfiguration => axisConfiguration.Identifier.CurrentValue.StartsWith(SweepAxisIdentifierPrefix, StringComparison.Ordinal)).ToList();

        /// <summary>
        /// Gets the axis configurations of the waveform display: time, voltage and current.
        /// </summary>
        public IEnumerable<AxisConfiguration> WaveformAcquisitionAxisConfigurations => _waveformAcquisitionAxisConfigurations;

        /// <summary>
        /// Gets the container state of the charting graphs.
        /// </summary>
        public DisplayContainerAttributes ChartingGraphsContainerAttributes { get; }

        /// <summary>
        /// Gets the container state of the charting statistics.
        /// </summary>
        public DisplayContainerAttributes ChartingStatisticsContainerAttributes { get; }

        /// <summary>
        /// Gets the container state of the sweep graphs.
        /// </summary>
        public DisplayContainerAttributes SweepGraphsContainerAttributes { get; }

        /// <summary>
        /// Gets the container state of the sweep legend.
        /// </summary>
        public DisplayContainerAttributes SweepLegendContainerAttributes { get; }

        /// <summary>
        /// Adds the voltage (horizontal) and current (vertical) sweep axes when they do not exist yet.
        /// </summary>
        public void AddSmuSweepAxesIfNeeded()
        {
            if (!HasSweepAxis(Strings.VoltageAxisLabel))
            {
                AxisConfigurationManager.AddAxisConfiguration(AxisUtilities.CreateVoltageAxisSpecification(
                    GetNextSweepAxisIndex(), SweepAxisIdentifierPrefix, Orientation.Horizontal, Constants.SweepModeRangeAdjuster));
            }

            if (!HasSweepAxis(Strings.CurrentAxisLabel))
            {
                AxisConfigurationManager.AddAxisConfiguration(AxisUtilities.CreateAmperageAxisSpecification(
                    GetNextSweepAxisIndex(), SweepAxisIdentifierPrefix, Orientation.Vertical, Constants.SweepModeRangeAdjuster));
            }
        }

        /// <summary>
        /// Keeps one sweep axis per enabled LCR measurement, plus the frequency and DC bias axes the LCR
        /// sweeps run along; axes of measurements that are no longer enabled are removed.
        /// </summary>
        /// <param name="lcrMeasurements">The LCR measurements of the sweep channel.</param>
        public void UpdateLcrSweepAxes(IEnumerable<SweepMeasurementConfiguration> lcrMeasurements)
        {
            var measurements = lcrMeasurements.ToList();
            if (!HasSweepAxis(Strings.FrequencyAxisLabel))
            {
                AddSweepAxis(Strings.FrequencyAxisLabel, Units.Hertz, Constants.HertzSupportedMetricPrefixes, Orientation.Horizontal, ScaleKind.LinearScale);
            }

            if (!HasSweepAxis(Strings.DcBiasAxisLabel))
            {
                AddSweepAxis(Strings.DcBiasAxisLabel, Units.Volts, Constants.VoltageSupportedMetricPrefixes, Orientation.Horizontal, ScaleKind.LinearScale);
            }

            foreach (var measurement in measurements.Where(measurement => measurement.Enabled.CurrentValue && !HasSweepAxis(measurement.NameWithUnits)))
            {
                AddSweepAxis(measurement.NameWithUnits, measurement.Units, measurement.UnitInformation.SupportedEntryPrefixes, Orientation.Vertical, measurement.DefaultScale);
            }

            var identifiersOfDisabledMeasurements = measurements
                .Where(measurement => !measurement.Enabled.CurrentValue)
                .Select(measurement => SweepChannel.GetAxisIdentifier(measurement.NameWithUnits))
                .ToList();
            foreach (var axisConfiguration in SweepAxisConfigurations.Where(axis => identifiersOfDisabledMeasurements.Contains(axis.Identifier.CurrentValue)))
            {
                AxisConfigurationManager.RemoveAxisConfiguration(axisConfiguration);
            }
        }

        /// <inheritdoc />
        public void UpdateAttributeSource(IAxisConfigurationManager axisConfigurationManager, IEnumerable<AxisConfiguration> attributeSources)
        {
            _attributeSources.Clear();
            _attributeSources.AddRange(attributeSources);
        }

        #endregion

        #region Configuration

        /// <inheritdoc />
        public override IEnumerable<IAttribute> CollectSynchronizedAttributes()
        {
            var attributes = new List<IAttribute>(base.CollectSynchronizedAttributes())
            {
                SmuMode,
                RunMode,
                RunStopContent,
                OutputGenerationStatus,
                RetainGraphData,
                PowerLineFrequency,
                EnableOverranging,
                EnableMultichannelSession,
                FetchType,
                PinMapContainsNoChannelGroups
            };
            attributes.AddRange(ChannelsViewOptions.CollectSynchronizedAttributes());
            attributes.AddRange(HardwareSynchronizationInformation.CollectSynchronizedAttributes());
            attributes.AddRange(WaveformSettings.CollectSynchronizedAttributes());
            attributes.AddRange(ChartingGraphsContainerAttributes.CollectSynchronizedAttributes());
            attributes.AddRange(ChartingStatisticsContainerAttributes.CollectSynchronizedAttributes());
            attributes.AddRange(SweepGraphsContainerAttributes.CollectSynchronizedAttributes());
            attributes.AddRange(SweepLegendContainerAttributes.CollectSynchronizedAttributes());
            return attributes;
        }

        /// <inheritdoc />
        public override void ExchangeConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export)
        {
            base.ExchangeConfiguration(lexicon, container, export);
            var vpsLexicon = (ConfigurationLexicon)lexicon;
            vpsLexicon.ExchangeConfiguration(container, vpsLexicon.SmuMode, SmuMode, export);
            vpsLexicon.ExchangeConfiguration(container, vpsLexicon.PowerLineFrequency, PowerLineFrequency, export);
            vpsLexicon.ExchangeConfiguration(container, vpsLexicon.EnableOverranging, EnableOverranging, export);
            vpsLexicon.ExchangeConfiguration(container, vpsLexicon.EnableMultichannelSession, EnableMultichannelSession, export);
            vpsLexicon.ExchangeConfiguration(container, ConfigurationLexicon.ChannelsViewOptions, ChannelsViewOptions, export);
            vpsLexicon.ExchangeConfiguration(container, ConfigurationLexicon.WaveformSettings, WaveformSettings, export);
            vpsLexicon.ExchangeConfiguration(container, vpsLexicon.ChartingGraphsDisplayContainer, ChartingGraphsContainerAttributes, export);
            vpsLexicon.ExchangeConfiguration(container, vpsLexicon.ChartingStatisticsDisplayContainer, ChartingStatisticsContainerAttributes, export);
            vpsLexicon.ExchangeConfiguration(container, vpsLexicon.SweepGraphDisplayContainer, SweepGraphsContainerAttributes, export);
            vpsLexicon.ExchangeConfiguration(container, vpsLexicon.SweepLegendDisplayContainer, SweepLegendContainerAttributes, export);
        }

        #endregion

        #region Channel management

        /// <inheritdoc />
        protected override void OnChannelsAdded(IEnumerable<IChannel> addedChannels, DeviceListInformation deviceListInformation)
        {
            base.OnChannelsAdded(addedChannels, deviceListInformation);
            var added = addedChannels.ToList();
            foreach (var channel in added.OfType<Channel>())
            {
                foreach (var pair in channel.OnTheFlyAttributeContainersToRegister())
                {
                    _onTheFlyAttributeContainers[pair.Key] = pair.Value;
                }
            }

            var previews = added.OfType<SourceAndSampleChannel>().Select(CreateWaveformPreviewChannel).ToList();
            _waveformPreviewChannels.AddRange(previews);
            WaveformSettings.OnChannelsAdded(added, deviceListInformation);
            if (previews.Any())
            {
                AddChannels(previews);
            }
        }

        /// <inheritdoc />
        protected override void OnChannelsRemoved(IEnumerable<IChannel> removedChannels, DeviceListInformation deviceListInformation)
        {
            base.OnChannelsRemoved(removedChannels, deviceListInformation);
            var removed = removedChannels.ToList();
            foreach (var channel in removed.OfType<Channel>())
            {
                foreach (var attribute in channel.OnTheFlyAttributeContainersToUnregister())
                {
                    _onTheFlyAttributeContainers.Remove(attribute);
                }
            }

            var removedNames = removed.OfType<SourceAndSampleChannel>().Select(channel => channel.Name.CurrentValue).ToList();
            var previews = _waveformPreviewChannels.Where(preview => removedNames.Contains(preview.AssociatedChannelName)).ToList();
            _waveformPreviewChannels.RemoveAll(previews.Contains);
            WaveformSettings.OnChannelsRemoved(removed, deviceListInformation);
            if (previews.Any())
            {
                RemoveChannels(previews);
            }
        }

        private void OnChannelSpecificationQueued(object sender, ChannelSpecification specification)
        {
            CreateAndAddChannel(specification);
        }

        /// <summary>
        /// Creates the channel a specification asks for: a sweep channel for the sweep function and a
        /// source-and-sample channel for any other function.
        /// </summary>
        private void CreateAndAddChannel(ChannelSpecification specification)
        {
            var parameters = new HardwareChannelConstructorParameters<IDeviceCapabilities>(
                specification, _compositeDeviceCapabilities, this, _driverAttributeFactory, NameValidator);
            Channel channel = specification.Function == ChannelFunction.Sweep.ToString()
                ? new SweepChannel(parameters, this)
                : new SourceAndSampleChannel(parameters, this);
            AddChannels(new IChannel[] { channel });
        }

        private WaveformPreviewChannel CreateWaveformPreviewChannel(SourceAndSampleChannel channel)
        {
            var parameters = new ChannelConstructorParameters(
                new ChannelSpecification(channel.Source.CurrentValue, ChannelFunction.None.ToString(), channel.DeviceIdInfo.ProductIdentifier, channel.DevicePresence),
                this,
                NameValidator);
            return new WaveformPreviewChannel(parameters, channel, channel.Name.CurrentValue);
        }

        private bool HasSweepAxis(string label)
        {
            var identifier = SweepChannel.GetAxisIdentifier(label);
            return SweepAxisConfigurations.Any(axisConfiguration => axisConfiguration.Identifier.CurrentValue == identifier);
        }

        private int GetNextSweepAxisIndex()
        {
            var sweepAxes = SweepAxisConfigurations.ToList();
            return (sweepAxes.Any() ? (int)sweepAxes.Max(axisConfiguration => axisConfiguration.ConfigurationIndex.CurrentValue) : 0) + 1;
        }

        private void AddSweepAxis(string label, Units units, IEnumerable<MetricPrefix> metricPrefixes, Orientation orientation, ScaleKind scaleKind)
        {
            AxisConfigurationManager.AddAxisConfiguration(new DoubleAxisSpecification(
                GetNextSweepAxisIndex(),
                label,
                SweepChannel.GetAxisIdentifier(label),
                units,
                metricPrefixes,
                Constants.SweepModeRangeAdjuster,
                orientation,
                scaleKind));
        }

        private IEnumAttribute<SmuMode> CreateSmuModeAttribute()
        {
            var smuModeInformation = new Dictionary<SmuMode, IEnumValueInformation>
            {
                { Vps.SmuMode.SourceAndSample, new EnumValueInformation { Enabled = true, ValueAsString = Strings.SourceAndSample } },
                { Vps.SmuMode.WaveformAcquisition, new EnumValueInformation { Enabled = true, ValueAsString = Strings.WaveformAcquisition } },
                { Vps.SmuMode.SingleChannelSweep, new EnumValueInformation { Enabled = true, ValueAsString = Strings.SingleChannelSweep } },
                { Vps.SmuMode.TwoChannelSweep, new EnumValueInformation { Enabled = true, ValueAsString = Strings.TwoChannelSweep } }
            };

            return AttributeFactory.CreateEnumAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.CommitThenReadAttributeFromInstrument,
                new HelpSource("Vps.SmuMode"),
                smuModeInformation,
                Vps.SmuMode.SourceAndSample);
        }

        #endregion
    }
}

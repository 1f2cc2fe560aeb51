/*
 * Sets up and runs the instrument on top of BaseInstrument. The constructor picks sources for two
 * initial sweep channels and hooks a composite axis observer into the axis configuration manager.
 * The overrides supply the memento, operations, error strategy, run-mode information and
 * configuration lexicon the base class builds on. The axis manager created in
 * CreateAttributeSourceManagersForInstruments is shared by the memento and the axis observers, so
 * it must exist before the memento is created and before the constructor body runs. Hardware work
 * such as stopping outputs or refreshing after pin map changes goes through
 * UpdateHardwareWithAction.
 */
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.InstrumentFramework.DataCapture;
using NationalInstruments.InstrumentFramework.Debug;
using NationalInstruments.InstrumentFramework.Plot2DControl;
using NationalInstruments.InstrumentFramework.TestStandIntegration;
using CompositeAxisConfigurationObserver = NationalInstruments.InstrumentFramework.Axis.CompositeAxisConfigurationObserver;
using IAxisConfigurationProvider = NationalInstruments.InstrumentFramework.Axis.IAxisConfigurationProvider;
using IAxisConfigurationObserver = NationalInstruments.InstrumentFramework.Axis.IAxisConfigurationObserver;
using AxisConfiguration = NationalInstruments.InstrumentFramework.Axis.AxisConfiguration;
using IAxisConfigurationManager = NationalInstruments.InstrumentFramework.Axis.IAxisConfigurationManager;
using AxisConfigurationManager = NationalInstruments.InstrumentFramework.Axis.AxisConfigurationManager;
using MonitorMode = NationalInstruments.InstrumentFramework.Converters.MonitorMode;
using MonitorModeExtensions = NationalInstruments.InstrumentFramework.Converters.MonitorModeExtensions;
using FeatureToggles = NationalInstruments.FeatureToggles.IFConvertersFeatureToggles;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal sealed class Instrument : BaseInstrument<InstrumentMemento, IDriverOperations, IDeviceCapabilities>, IAxisConfigurationProvider
    {
        /// <summary>
        /// Fans axis configuration changes out to the observers added through
        /// AddAxisConfigurationObserver; created once in the constructor.
        /// </summary>
        private readonly CompositeAxisConfigurationObserver _compositeAxisConfigurationObserver;

        /// <summary>
        /// Assigned in CreateAttributeSourceManagersForInstruments; the constructor dereferences it
        /// and CreateInstrumentMemento passes it on, so that method has to run first.
        /// </summary>
        private IAxisConfigurationManager _axisConfigurationManager;

        /// <summary>
        /// Set by CreateInstrumentViewModel and read by CollectDataForDataCapture; stays null until
        /// a view model is created.
        /// </summary>
        private InstrumentViewModel _instrumentViewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="Instrument"/> class.
        /// </summary>
        /// <param name="parameters">Parameter object which contains the parameters passed to the BaseInstrument constructor</param>
        public Instrument(InstrumentConstructorParameters parameters)
            : base(parameters)
        {
            IList<string> validSources;
            // With the demo toggle on, the sources of the first active device start the list.
            if (NationalInstruments.FeatureToggles.IFConvertersFeatureToggles.IsForceDemoModeEnabled)
            {
                validSources = GetDefaultDevice(parameters.DeviceManager).DeviceCapabilities.Sources.ToList();
            }
            else if (!parameters.DeviceManager.PreferredDevices.Any())
            {
                // Without preferred devices, every known source is valid.
                validSources = parameters.DeviceManager.Sources.ToList();
            }
            else
            {
                // With preferred devices, the list starts empty and is filled only by the loop
                // below.
                validSources = new List<string>();
            }

            foreach (IDeviceInformation device in parameters.DeviceManager.PreferredDevices)
            {
                ulong productId = device.ProductIdentifier;
                // Adds only the sources for which the device reports sequence-mode support; this
                // runs in all three cases above but adds nothing when there are no preferred
                // devices.
                validSources.AddRange(device.DeviceCapabilities.Sources.Where(source => ((IDeviceCapabilities)device.DeviceCapabilities).SupportsSequenceModeForSource(new SourceIdentificationInformation(source, productId, device.Server))));
            }

            // Example: valid sources A, B, C give A here; with no valid sources, the device
            // manager's first source is used, or null if it knows none.
            string sourceForFirstSweepChannel = validSources.Count == 0 ?
                parameters.DeviceManager.Sources.FirstOrDefault() : validSources.First();

            // The device is found by the device-name part of the source string, limited to
            // sourcemeters.
            System.Func<IDeviceInformation, bool> deviceInformationPredicate = (di => di.Name == sourceForFirstSweepChannel.GetDeviceNameFromChannelSource());
            IDeviceInformation deviceInformation = parameters.DeviceManager.GetDeviceInformation(deviceInformationPredicate, DeviceType.Sourcemeter);
            // Each added channel carries the Sweep function name plus the product identifier and
            // presence of its device.
            ChannelQueueManager.AddChannel(new ChannelSpecification(sourceForFirstSweepChannel, ChannelFunction.Sweep.ToString(), deviceInformation.ProductIdentifier, deviceInformation.DevicePresence));

            // Example: valid A, B, C give B, the first source not equal to A; with zero or one
            // valid source, both sweep channels share the first channel's source.
            string sourceForSecondSweepChannel = validSources.Count <= 1 ?
                sourceForFirstSweepChannel : validSources.First(source => !source.Equals(sourceForFirstSweepChannel));
            deviceInformationPredicate = (di => di.Name == sourceForSecondSweepChannel.GetDeviceNameFromChannelSource());
            deviceInformation = parameters.DeviceManager.GetDeviceInformation(deviceInformationPredicate, DeviceType.Sourcemeter);
            ChannelQueueManager.AddChannel(new ChannelSpecification(sourceForSecondSweepChannel, ChannelFunction.Sweep.ToString(), deviceInformation.ProductIdentifier, deviceInformation.DevicePresence));

            _compositeAxisConfigurationObserver = new CompositeAxisConfigurationObserver();
            // Registers the composite observer and gets back the current axis configuration
            // source, which is pushed to it right away when non-empty so observers start with
            // existing axes.
            var initialAxisConfigurationSource =
                _axisConfigurationManager.AddAttributeSourceObserver(
                    _compositeAxisConfigurationObserver);
            if (initialAxisConfigurationSource.Any())
            {
                _compositeAxisConfigurationObserver.UpdateAttributeSource(
                    _axisConfigurationManager, initialAxisConfigurationSource);
            }
        }

        /// <inheritdoc />
        public override bool SupportsMultipleChannels => true;

        /// <inheritdoc />
        public override bool ShowTargetSelector => false;

        /// <inheritdoc />
        public override ViewType SupportedViewTypes => ViewType.InstrumentPanels;

        /// <inheritdoc />
        public override bool SupportsSavingRunState => true;

        /// <inheritdoc />
        public override StartupBehavior StartupBehavior => StartupBehavior.Quick;

        /// <inheritdoc />
        public override UpdateBehavior HardwareChangeUpdateBehavior
        {
            get
            {
                // Each read asks the memento again, with empty arguments, rather than returning a
                // stored value.
                return Memento.GetUpdateBehaviorForDeviceDiscoveryEvent(EmptyGetUpdateBehaviorArgs);
            }
        }

        /// <inheritdoc />
        public override bool SupportsExportConfigurationFile =>
            NotificationCollection.NotificationType != NotificationType.EditTime &&
            !Memento.SmuMode.CurrentValue.IsSweepMode() &&
            Memento.EnabledChannels.Any();

        /// <inheritdoc />
        protected override int DefaultNumberOfChannelsToAdd
        {
            get
            {
                // Matches the constructor's source choice: without preferred devices, every source
                // counts.
                if (!DeviceManager.PreferredDevices.Any())
                {
                    return DeviceManager.Sources.Count();
                }
                // With preferred devices, their source counts are summed; two devices with 4 and 2
                // sources give 6.
                return DeviceManager.PreferredDevices.SelectMany(o => o.DeviceCapabilities.Sources).Count();
            }
        }

        /// <inheritdoc />
        protected override IDeviceDiscoveryNotificationFilter FilterForDeviceEvents => Memento.NotificationFilter;

        /// <inheritdoc />
        public override IInstrumentViewModel CreateInstrumentViewModel(Composition.ICompositionHost host)
        {
            // The stored reference is what CollectDataForDataCapture later passes to the TDMS
            // helper.
            _instrumentViewModel = new InstrumentViewModel(this, host);
            return _instrumentViewModel;
        }

        /// <inheritdoc />
        public override void SaveConfiguration()
        {
            LogChartingMeasurements(VpsCeipLogger.MeasurementsSnapshotSource.SaveConfiguration);
        }

        /// <summary>
        /// Logs the charting measurements from a certain source, used by CEIP.
        /// </summary>
        /// <param name="source">The <see cref="VpsCeipLogger.MeasurementsSnapshotSource"/>.</param>
        public void LogChartingMeasurements(VpsCeipLogger.MeasurementsSnapshotSource source)
        {
            SmuMode smuMode = Memento.SmuMode.CurrentValue;
            // Measurements are logged only when the SMU mode is SourceAndSample.
            if (smuMode == SmuMode.SourceAndSample)
            {
                // Only SourceAndSampleChannel channels are passed; other channel types in the
                // memento are skipped.
                VpsCeipLogger.LogChartingMeasurements(source, Memento.Channels.OfType<SourceAndSampleChannel>());
            }
        }

        /// <inheritdoc />
        public override void CollectDataForDataCapture(IList<DataCapture.IDataItem> dataItems)
        {
            // Instrument-level configuration is captured only outside Independent monitor mode,
            // while channel data is collected in every mode.
            if (Memento.MonitorMode.CurrentValue != MonitorMode.Independent)
            {
                DataCaptureUtilities.CollectInstrumentConfigurationData(this, dataItems);
            }
            TdmsCaptureHelper.CollectChannelData(this._instrumentViewModel, Memento, dataItems);
        }

        /// <inheritdoc />
        public override void RemoveDevices(IEnumerable<DeviceIdentificationInformation> devicesToRemove)
        {
            // Device names are materialized into a list so each channel's membership check runs
            // against one fixed set.
            var deviceNames = devicesToRemove.Select(dii => dii.Name).ToList();
            // A channel is removed when the device name parsed from its source matches a removed
            // device; only SourceAndSampleChannel channels are considered.
            IEnumerable<SourceAndSampleChannel> channelsToRemove = Memento.Channels.OfType<SourceAndSampleChannel>().Where(
                channel => deviceNames.Contains(channel.Source.CurrentValue.GetDeviceNameFromChannelSource()));
            base.RemoveChannels(channelsToRemove);
        }

        /// <inheritdoc />
        public override IEnumerable<IAttributeSourceManager> CreateAttributeSourceManagersForInstruments()
        {
            _axisConfigurationManager = new AxisConfigurationManager();
            return new IAxisConfigurationManager[] { _axisConfigurationManager };
        }

        /// <inheritdoc />
        public IEnumerable<AxisConfiguration> AddAxisConfigurationObserver(IAxisConfigurationObserver axisConfigurationObserver)
        {
            // The observer is added before the snapshot is returned, and the snapshot lists
            // charting axis configurations first, then sweep ones.
            _compositeAxisConfigurationObserver.AddObserver(axisConfigurationObserver);
            return Memento.ChartingAxisConfigurations.Concat(Memento.SweepAxisConfigurations);
        }

        /// <inheritdoc />
        public void RemoveAxisConfigurationObserver(IAxisConfigurationObserver axisConfigurationObserver)
        {
            _compositeAxisConfigurationObserver.RemoveObserver(axisConfigurationObserver);
        }

        /// <inheritdoc />
        public override void OnNotifyUpdateConfiguration()
        {
        }

        /// <inheritdoc />
        protected override void OnPinSiteAwarePreferencesChanged(object sender)
        {
            // Base handling runs first; the rest is skipped when there are no hardware channels.
            base.OnPinSiteAwarePreferencesChanged(sender);

            if (!Memento.HardwareChannels.Any())
            {
                return;
            }

            // The stored flag is compared with a freshly computed one; a difference means the pin
            // map gained or lost channel groups since the flag was last set.
            bool wereChannelGroupsAddedOrRemoved = Memento.PinMapContainsNoChannelGroups.CurrentValue != Memento.PinMapServiceIsValidAndContainsNoChannelGroups();
            if (Memento.MonitorMode.CurrentValue.IsStandaloneMode(Memento.DebugStatus.CurrentValue) && wereChannelGroupsAddedOrRemoved)
            {
                UpdateBehavior updateFlags = UpdateBehavior.Performance;
                // The queued action does nothing itself and carries only the Performance update
                // flag.
                var updateAction = new UpdateAction(() => { }, updateFlags);
                UpdateHardwareWithAction(updateAction);
            }
        }

        /// <inheritdoc />
        public override void StopAllOutputs()
        {
            // The base stop runs in every monitor mode; the driver-level stop below is skipped in
            // Independent mode.
            base.StopAllOutputs();

            if (Memento.MonitorMode.CurrentValue == MonitorMode.Independent)
            {
                return;
            }

            // The cast relies on CreateInstrumentOperations, which returns an
            // InstrumentOperations.
            var operations = (InstrumentOperations)InstrumentOperations;
            // The stop runs as an update action, using the update behavior the operations object
            // supplies for it.
            var updateAction = new UpdateAction(() => { operations.StopAllOutputs(Memento); }, operations.StopAllOutputsUpdateBehavior);
            UpdateHardwareWithAction(updateAction);
        }

        /// <inheritdoc/>
        protected override InstrumentMemento CreateInstrumentMemento(
            IDeviceManager deviceManager,
            IChannelQueueManager channelQueueManager,
            IDriverAttributeFactory driverAttributeFactory)
        {
            return new InstrumentMemento(
                deviceManager,
                channelQueueManager,
                driverAttributeFactory,
                DriverFactory.CreateNameValidator(),
                _axisConfigurationManager,
                NotificationCollection,
                this);
        }

        /// <inheritdoc/>
        protected override IInstrumentOperations<InstrumentMemento, IDriverOperations> CreateInstrumentOperations(
            IDriverFactory driverFactory,
            IDriverOperations driverOperations,
            IInstrumentNotificationCollection notificationCollection)
        {
            // The instrument registers itself as the monitor-mode, connection-status and
            // debug-information observer of the operations it creates.
            return new InstrumentOperations(driverFactory, driverOperations, notificationCollection, WorkSequencer)
            {
                MonitorModeChangeObserver = this,
                ConnectionStatusChangeObserver = this,
                InstrumentDebugInformation = this
            };
        }

        /// <inheritdoc/>
        protected override ITestStandIntegrationOperations CreateTestStandIntegrationOperations(InstrumentMemento memento, IDriverOperations driverOperations)
        {
            return new TestStandIntegrationOperations(memento, driverOperations);
        }

        /// <inheritdoc/>
        protected override IRunModeInformation CreateRunModeInformation()
        {
            // Casts the operations object, so InstrumentOperations must implement
            // IRunModeInformationStrategy.
            return new RunModeInformation((IRunModeInformationStrategy)InstrumentOperations);
        }

        /// <inheritdoc/>
        protected override bool TryGetCustomInstrumentErrorStrategy(System.Exception e, out IInstrumentErrorStrategy errorStrategy)
        {
            // The exception argument is not inspected: a new strategy is built on every call and
            // true is always returned, so this custom strategy applies to every error.
            errorStrategy = new InstrumentErrorStrategy(DriverFactory.CreateDriverExceptionTranslator(), InstrumentOperations.DriverOperations, GetCustomExceptionTranslator());
            return true;
        }

        /// <inheritdoc/>
        protected override IConfigurationLexicon CreateConfigurationLexicon()
        {
            return new ConfigurationLexicon();
        }

        /// <inheritdoc/>
        protected override string GetDefaultFunctionForDevice(NationalInstruments.InstrumentFramework.IDeviceCapabilities deviceCapabilities)
        {
            // No device gets a default function; every device yields an empty string.
            return string.Empty;
        }

        /// <inheritdoc />
        protected override IDeviceInformation GetDefaultDevice(IDeviceManager deviceManager)
        {
            // Lists devices whose presence is Active; the first in device manager order becomes
            // the default, or null when none are active.
            var devices = deviceManager.DeviceIdentificationInformations.Where(
                deviceIdInfo => deviceManager.GetDeviceInformation(deviceIdInfo).DevicePresence == DevicePresence.Active);
            return devices.Any() ? deviceManager.GetDeviceInformation(devices.First()) : null;
        }

        /// <inheritdoc />
        protected override IExceptionTranslator GetCustomExceptionTranslator()
        {
            // This null is what TryGetCustomInstrumentErrorStrategy passes as the instrument
            // exception translator.
            return null;
        }
    }
}

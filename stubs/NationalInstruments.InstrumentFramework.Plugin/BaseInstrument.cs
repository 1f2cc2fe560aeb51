// Stand-in for the host application's instrument framework: BaseInstrument, which builds the plug-in's memento and operations and runs updates, start/poll/stop.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NationalInstruments.InstrumentFramework.DataCapture;
using NationalInstruments.InstrumentFramework.Plot2DControl;
using NationalInstruments.InstrumentFramework.TestStandIntegration;

namespace NationalInstruments.InstrumentFramework.DataCapture
{
    public interface IDataItem
    {
    }
}

namespace NationalInstruments.InstrumentFramework
{
    internal interface IInstrumentViewModelRegistry
    {
        void AddViewModel(BaseInstrumentViewModel viewModel);

        void RemoveViewModel(BaseInstrumentViewModel viewModel);
    }

    public abstract class BaseInstrument<TMemento, TDriverOperations, TDeviceCapabilities> : IInstrument, IMonitorModeChangeObserver, IConnectionStatusChangeObserver, IInstrumentDebugInformation, IInstrumentViewModelRegistry
        where TMemento : BaseInstrumentMemento
        where TDriverOperations : class, IDriverOperations
        where TDeviceCapabilities : class, IDeviceCapabilities
    {
        private readonly object _runLock = new object();
        private readonly List<IChannelCollectionObserver> _channelCollectionObservers = new List<IChannelCollectionObserver>();
        private readonly List<(BaseInstrumentViewModel ViewModel, SynchronizationContext Context)> _viewModels = new List<(BaseInstrumentViewModel ViewModel, SynchronizationContext Context)>();
        private CancellationTokenSource _pollCancellation;
        private Task _pollTask;

        protected BaseInstrument(InstrumentConstructorParameters parameters)
        {
            InstrumentType = parameters.InstrumentType;
            DeviceManager = parameters.DeviceManager;
            DriverFactory = parameters.DriverFactory;
            NotificationCollection = parameters.NotificationCollection;
            WorkSequencer = parameters.WorkSequencer;
            ChannelQueueManager = parameters.ChannelQueueManager;

            // The attribute source managers come first: the plug-in's memento receives them.
            AttributeSourceManagers = CreateAttributeSourceManagersForInstruments().ToList();
            Memento = CreateInstrumentMemento(DeviceManager, ChannelQueueManager, parameters.DriverAttributeFactory);
            Memento.PinMapService = parameters.PinMapService;
            Memento.ChannelsAdded += OnMementoChannelsAdded;
            Memento.ChannelsRemoved += OnMementoChannelsRemoved;
            Memento.StateChanged += OnMementoStateChanged;

            var driverOperations = (TDriverOperations)DriverFactory.CreateDriverOperations(DeviceManager);
            InstrumentOperations = CreateInstrumentOperations(DriverFactory, driverOperations, NotificationCollection);
            TestStandIntegrationOperations = CreateTestStandIntegrationOperations(Memento, driverOperations);
            RunModeInformation = CreateRunModeInformation();
            ConfigurationLexicon = CreateConfigurationLexicon();

            AddDefaultChannels();
            Memento.WatchStateChanges();
        }

        public string InstrumentType { get; }

        public IDeviceManager DeviceManager { get; }

        public IInstrumentNotificationCollection NotificationCollection { get; }

        public TMemento Memento { get; }

        public IInstrumentOperations<TMemento, TDriverOperations> InstrumentOperations { get; }

        public ITestStandIntegrationOperations TestStandIntegrationOperations { get; }

        public IRunModeInformation RunModeInformation { get; }

        public IConfigurationLexicon ConfigurationLexicon { get; }

        public IEnumerable<IAttributeSourceManager> AttributeSourceManagers { get; }

        public bool IsStopped { get; private set; } = true;

        public bool CanStart => IsStopped;

        public IPinMapService PinMapService => Memento.PinMapService;

        BaseInstrumentMemento IInstrument.Memento => Memento;

        public bool IsDebugging => Memento.DebugStatus.CurrentValue == DebugStatus.Enabled;

        public virtual bool SupportsMultipleChannels => false;

        public virtual bool ShowTargetSelector => true;

        public virtual ViewType SupportedViewTypes => ViewType.None;

        public virtual bool SupportsSavingRunState => false;

        public virtual StartupBehavior StartupBehavior => StartupBehavior.Default;

        public virtual UpdateBehavior HardwareChangeUpdateBehavior => UpdateBehavior.UpdateAlways;

        public virtual bool SupportsExportConfigurationFile => false;

        protected IDriverFactory DriverFactory { get; }

        protected IChannelQueueManager ChannelQueueManager { get; }

        protected IWorkSequencer WorkSequencer { get; }

        protected GetUpdateBehaviorArgs EmptyGetUpdateBehaviorArgs { get; } = new GetUpdateBehaviorArgs();

        protected virtual int DefaultNumberOfChannelsToAdd => 1;

        protected virtual IDeviceDiscoveryNotificationFilter FilterForDeviceEvents => null;

        public abstract IInstrumentViewModel CreateInstrumentViewModel(NationalInstruments.Composition.ICompositionHost host);

        public virtual IEnumerable<IAttributeSourceManager> CreateAttributeSourceManagersForInstruments()
        {
            return Enumerable.Empty<IAttributeSourceManager>();
        }

        public virtual void SaveConfiguration()
        {
        }

        public virtual void CollectDataForDataCapture(IList<IDataItem> dataItems)
        {
        }

        public virtual void RemoveDevices(IEnumerable<DeviceIdentificationInformation> devicesToRemove)
        {
        }

        public virtual void OnNotifyUpdateConfiguration()
        {
        }

        public virtual void StopAllOutputs()
        {
            StopInstrument();
        }

        public void OnMonitorModeChanged()
        {
        }

        public void OnConnectionStatusChanged()
        {
        }

        public void AddChannelCollectionObserver(IChannelCollectionObserver observer)
        {
            _channelCollectionObservers.Add(observer);
            observer.UpdateChannels(Memento, Memento.Channels.ToList());
        }

        public void RemoveChannelCollectionObserver(IChannelCollectionObserver observer)
        {
            _channelCollectionObservers.Remove(observer);
        }

        public void UpdateHardwareWithAction(IUpdateAction updateAction)
        {
            UpdateHardware(updateAction, Enumerable.Empty<IAttribute>());
        }

        private void UpdateHardware(IUpdateAction updateAction, IEnumerable<IAttribute> changedBeforeAction)
        {
            List<IAttribute> changedAttributes;
            lock (_runLock)
            {
                changedAttributes = changedBeforeAction.Union(Memento.RecordChangedAttributes(updateAction.Action ?? (() => { }), CollectAxisAttributes())).ToList();
                if (!IsStopped && changedAttributes.Any() && changedAttributes.All(IsImmediateAttribute))
                {
                    RunWithErrorHandling(updateAction.UpdateBehavior, () => InstrumentOperations.UpdateImmediateAttributes(Memento, changedAttributes), changedAttributes);
                    updateAction.Completion?.Invoke();
                    return;
                }
            }

            // Any other change is applied to a stopped instrument; a run is stopped first and started again afterwards.
            bool restart = !IsStopped;
            if (restart)
            {
                StopInstrument();
            }
            lock (_runLock)
            {
                RunWithErrorHandling(updateAction.UpdateBehavior, () =>
                {
                    InstrumentOperations.UpdateConfiguration(Memento, new UpdateInformation(changedAttributes, false));
                    InstrumentOperations.QueryConfiguration(Memento);
                }, changedAttributes);
            }
            updateAction.Completion?.Invoke();
            if (restart)
            {
                StartInstrument();
            }
        }

        IEnumerable<Axis.AxisConfiguration> Axis.IAxisConfigurationProvider.AddAxisConfigurationObserver(Axis.IAxisConfigurationObserver axisConfigurationObserver)
        {
            return Enumerable.Empty<Axis.AxisConfiguration>();
        }

        void Axis.IAxisConfigurationProvider.RemoveAxisConfigurationObserver(Axis.IAxisConfigurationObserver axisConfigurationObserver)
        {
        }

        public void StartInstrument()
        {
            lock (_runLock)
            {
                if (!IsStopped)
                {
                    return;
                }
                bool started = RunWithErrorHandling(UpdateBehavior.UpdateAlways, () =>
                {
                    InstrumentOperations.UpdateConfiguration(Memento, new UpdateInformation(Enumerable.Empty<IAttribute>(), true));
                    InstrumentOperations.Start(Memento);
                });
                if (!started)
                {
                    return;
                }
                IsStopped = false;
                PostToViewModels(viewModel => viewModel.OnStart(this));
            }

            if (InstrumentOperations is IPollingInstrumentOperations<TMemento, TDriverOperations> pollingOperations)
            {
                _pollCancellation = new CancellationTokenSource();
                CancellationToken token = _pollCancellation.Token;
                _pollTask = Task.Run(() => Poll(pollingOperations, token));
            }
        }

        public void StopInstrument()
        {
            CancellationTokenSource cancellation = _pollCancellation;
            cancellation?.Cancel();
            if (!IsStopped && InstrumentOperations is ITriggeredInstrumentOperations<TMemento, TDriverOperations> triggeredOperations)
            {
                // An acquisition still waiting in the driver is cancelled, so the poll can end.
                triggeredOperations.Cancel();
            }
            if (_pollTask != null && !_pollTask.IsCompleted && Task.CurrentId != _pollTask.Id)
            {
                _pollTask.Wait();
            }
            StopRunning();
        }

        protected virtual void OnPinSiteAwarePreferencesChanged(object sender)
        {
        }

        protected void RemoveChannels(IEnumerable<IChannel> channels)
        {
            Memento.RemoveChannelsFromCollection(channels);
        }

        protected abstract TMemento CreateInstrumentMemento(IDeviceManager deviceManager, IChannelQueueManager channelQueueManager, IDriverAttributeFactory driverAttributeFactory);

        protected abstract IInstrumentOperations<TMemento, TDriverOperations> CreateInstrumentOperations(IDriverFactory driverFactory, TDriverOperations driverOperations, IInstrumentNotificationCollection notificationCollection);

        protected abstract ITestStandIntegrationOperations CreateTestStandIntegrationOperations(TMemento memento, TDriverOperations driverOperations);

        protected abstract IRunModeInformation CreateRunModeInformation();

        protected abstract IConfigurationLexicon CreateConfigurationLexicon();

        protected virtual bool TryGetCustomInstrumentErrorStrategy(Exception e, out IInstrumentErrorStrategy errorStrategy)
        {
            errorStrategy = null;
            return false;
        }

        protected virtual string GetDefaultFunctionForDevice(IDeviceCapabilities deviceCapabilities)
        {
            return string.Empty;
        }

        protected virtual IDeviceInformation GetDefaultDevice(IDeviceManager deviceManager)
        {
            return deviceManager.DeviceIdentificationInformations.Select(deviceManager.GetDeviceInformation).FirstOrDefault();
        }

        protected virtual IExceptionTranslator GetCustomExceptionTranslator()
        {
            return null;
        }

        private void Poll(IPollingInstrumentOperations<TMemento, TDriverOperations> pollingOperations, CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                bool keepRunning;
                lock (_runLock)
                {
                    if (IsStopped)
                    {
                        return;
                    }
                    keepRunning = RunWithErrorHandling(UpdateBehavior.None, () => pollingOperations.Execute(Memento)) && !RunModeInformation.ShouldStop;
                }
                if (!keepRunning)
                {
                    StopRunning();
                    return;
                }
                double interval = pollingOperations.GetPollInterval(Memento);
                if (token.WaitHandle.WaitOne(TimeSpan.FromMilliseconds(Math.Max(1, interval))))
                {
                    return;
                }
            }
        }

        private void StopRunning()
        {
            lock (_runLock)
            {
                if (IsStopped)
                {
                    return;
                }
                IsStopped = true;
                RunWithErrorHandling(UpdateBehavior.None, () => InstrumentOperations.Stop(Memento));
            }
        }

        void IInstrumentViewModelRegistry.AddViewModel(BaseInstrumentViewModel viewModel)
        {
            _viewModels.Add((viewModel, SynchronizationContext.Current));
        }

        void IInstrumentViewModelRegistry.RemoveViewModel(BaseInstrumentViewModel viewModel)
        {
            _viewModels.RemoveAll(entry => entry.ViewModel == viewModel);
        }

        // The view models hear of every attribute that an update, a start, a poll or a stop changed, on the thread that created them.
        private bool RunWithErrorHandling(UpdateBehavior updateBehavior, Action action, IEnumerable<IAttribute> changedByAction = null)
        {
            bool succeeded = false;
            List<IAttribute> changedAttributes = Memento.RecordChangedAttributes(() => succeeded = RunAndHandleError(updateBehavior, action), CollectAxisAttributes(), true);
            IReadOnlyCollection<IAttribute> notified = (changedByAction ?? Enumerable.Empty<IAttribute>()).Union(changedAttributes).ToList();
            if (notified.Any())
            {
                PostToViewModels(viewModel => viewModel.OnChangeAttributes(this, notified));
            }
            return succeeded;
        }

        private void PostToViewModels(Action<BaseInstrumentViewModel> notification)
        {
            foreach ((BaseInstrumentViewModel viewModel, SynchronizationContext context) in _viewModels.ToList())
            {
                if (context == null)
                {
                    notification(viewModel);
                }
                else
                {
                    context.Post(_ => notification(viewModel), null);
                }
            }
        }

        private bool RunAndHandleError(UpdateBehavior updateBehavior, Action action)
        {
            try
            {
                action();
                return true;
            }
            catch (Exception e)
            {
                var error = e as AggregateException ?? new AggregateException(e);
                if (TryGetCustomInstrumentErrorStrategy(e, out IInstrumentErrorStrategy errorStrategy) && errorStrategy != null)
                {
                    errorStrategy.PreviewUpdateInstrumentWithAction(updateBehavior);
                    errorStrategy.HandleInstrumentWithError(this, error);
                }
                else
                {
                    NotificationCollection.Add(new InstrumentNotification(NotificationIdentifier.None, string.Empty, NotificationFactory.FlattenException(error).Message));
                }
                return false;
            }
        }

        private void AddDefaultChannels()
        {
            IEnumerable<string> sources = DeviceManager.PreferredDevices.Any()
                ? DeviceManager.PreferredDevices.SelectMany(device => device.DeviceCapabilities.Sources)
                : DeviceManager.Sources;
            foreach (string source in sources.Take(DefaultNumberOfChannelsToAdd).ToList())
            {
                IDeviceInformation device = DeviceManager.GetDeviceInformation(source.GetDeviceNameFromChannelSource());
                ChannelQueueManager.AddChannel(new ChannelSpecification(source, GetDefaultFunctionForDevice(device.DeviceCapabilities), device.ProductIdentifier, device.DevicePresence));
            }
        }

        private static bool IsImmediateAttribute(IAttribute attribute)
        {
            // Only the attributes a running instrument takes on the fly (and plain display state) skip the full update.
            const UpdateBehavior immediateBehaviors = UpdateBehavior.UpdateOnInitialize | UpdateBehavior.OnDemand;
            return (attribute.UpdateBehavior & immediateBehaviors) != UpdateBehavior.None;
        }

        private List<IAttribute> CollectAxisAttributes()
        {
            return AttributeSourceManagers.OfType<Axis.IAxisConfigurationManager>()
                .SelectMany(manager => manager.AxisConfigurations)
                .SelectMany(axisConfiguration => axisConfiguration.CollectSynchronizedAttributes())
                .ToList();
        }

        // A synchronized attribute changed outside an update (no update holds the run lock on this thread): it is pushed
        // to the hardware as UpdateHardwareWithAction would push it.
        private void OnMementoStateChanged(object sender, IAttribute attribute)
        {
            if (!Monitor.IsEntered(_runLock))
            {
                UpdateHardware(new UpdateAction(null), new[] { attribute });
            }
        }

        private void OnMementoChannelsAdded(object sender, IEnumerable<IChannel> channels)
        {
            foreach (IChannelCollectionObserver observer in _channelCollectionObservers.ToList())
            {
                observer.OnAddChannels(Memento, channels);
            }
        }

        private void OnMementoChannelsRemoved(object sender, IEnumerable<IChannel> channels)
        {
            foreach (IChannelCollectionObserver observer in _channelCollectionObservers.ToList())
            {
                observer.OnRemoveChannels(Memento, channels);
            }
        }
    }
}

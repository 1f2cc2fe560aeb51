// Stand-in for the host application's instrument framework: instrument base, memento base, instrument operations, update actions and run information.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NationalInstruments.InstrumentFramework.Converters;
using Newtonsoft.Json.Linq;

namespace NationalInstruments.InstrumentFramework.Plot2DControl
{
    public enum ViewType
    {
        None,
        InstrumentPanels
    }
}

namespace NationalInstruments.InstrumentFramework
{
    public enum StartupBehavior
    {
        Default,
        Quick
    }

    public interface IUpdateAction
    {
        Action Action { get; }

        Action Completion { get; }

        UpdateBehavior UpdateBehavior { get; }
    }

    public class UpdateAction : IUpdateAction
    {
        public UpdateAction(Action action)
            : this(action, null, UpdateBehavior.None)
        {
        }

        public UpdateAction(Action action, UpdateBehavior updateBehavior)
            : this(action, null, updateBehavior)
        {
        }

        public UpdateAction(Action action, Action completion)
            : this(action, completion, UpdateBehavior.None)
        {
        }

        public UpdateAction(Action action, Action completion, UpdateBehavior updateBehavior)
        {
            Action = action;
            Completion = completion;
            UpdateBehavior = updateBehavior;
        }

        public Action Action { get; }

        public Action Completion { get; }

        public UpdateBehavior UpdateBehavior { get; }
    }

    public interface IUpdateInformation
    {
        IEnumerable<IAttribute> ChangedDriverAttributes { get; }

        bool IsVisitingStartedState { get; }
    }

    public sealed class UpdateInformation : IUpdateInformation
    {
        public UpdateInformation(IEnumerable<IAttribute> changedDriverAttributes, bool isVisitingStartedState)
        {
            ChangedDriverAttributes = changedDriverAttributes.ToList();
            IsVisitingStartedState = isVisitingStartedState;
        }

        public IEnumerable<IAttribute> ChangedDriverAttributes { get; }

        public bool IsVisitingStartedState { get; }
    }

    public interface IRunModeInformation
    {
        bool ShouldStop { get; }
    }

    public interface IWorkSequencer
    {
    }

    public sealed class WorkSequencer : IWorkSequencer
    {
    }

    public sealed class ValidationResult
    {
        public ValidationResult(string errorMessage)
        {
            ErrorMessage = errorMessage;
        }

        public static ValidationResult Success => null;

        public string ErrorMessage { get; }
    }

    public interface IMonitorModeChangeObserver
    {
        void OnMonitorModeChanged();
    }

    public interface IConnectionStatusChangeObserver
    {
        void OnConnectionStatusChanged();
    }

    public interface IInstrumentDebugInformation
    {
        bool IsDebugging { get; }
    }

    public interface IDeviceDiscoveryNotificationFilter
    {
    }

    public sealed class GetUpdateBehaviorArgs
    {
    }

    public interface IAttributeSourceManager
    {
    }

    public interface IDriverAttributeFactory
    {
    }

    public sealed class DriverAttributeFactoryStandIn : IDriverAttributeFactory
    {
    }

    public interface IDriverAttribute : IAttribute
    {
        void Configure(IDriverOperations driverOperations, IChannelParameters channelParameters);

        void Query(IDriverOperations driverOperations, IChannelParameters channelParameters);

        IDriverAttribute Duplicate();
    }

    public class InstrumentConstructorParameters
    {
        public InstrumentConstructorParameters(string instrumentType, IDeviceManager deviceManager, IDriverFactory driverFactory, IInstrumentNotificationCollection notificationCollection)
        {
            InstrumentType = instrumentType;
            DeviceManager = deviceManager;
            DriverFactory = driverFactory;
            NotificationCollection = notificationCollection;
        }

        public string InstrumentType { get; }

        public IDeviceManager DeviceManager { get; }

        public IDriverFactory DriverFactory { get; }

        public IInstrumentNotificationCollection NotificationCollection { get; }

        public IDriverAttributeFactory DriverAttributeFactory { get; set; } = new DriverAttributeFactoryStandIn();

        public IWorkSequencer WorkSequencer { get; set; } = new WorkSequencer();

        public IChannelQueueManager ChannelQueueManager { get; set; } = new ChannelQueueManager();

        public IPinMapService PinMapService { get; set; } = new PinMapService();
    }

    public interface IInstrument : IAttributeUpdateStrategy, Axis.IAxisConfigurationProvider
    {
        BaseInstrumentMemento Memento { get; }

        IPinMapService PinMapService { get; }

        bool CanStart { get; }

        void UpdateHardwareWithAction(IUpdateAction updateAction);

        IDeviceManager DeviceManager { get; }

        IInstrumentNotificationCollection NotificationCollection { get; }

        bool IsStopped { get; }

        void StartInstrument();

        void StopInstrument();

        void AddChannelCollectionObserver(IChannelCollectionObserver observer);

        void RemoveChannelCollectionObserver(IChannelCollectionObserver observer);

        IInstrumentViewModel CreateInstrumentViewModel(NationalInstruments.Composition.ICompositionHost host);
    }

    public interface IInstrumentFactory
    {
        IInstrument CreateInstrument(InstrumentConstructorParameters parameters);
    }

    public interface IInstrumentOperations<TMemento, TDriverOperations>
    {
        TDriverOperations DriverOperations { get; }

        void UpdateConfiguration(TMemento memento, IUpdateInformation updateInformation);

        void QueryConfiguration(TMemento memento);

        void UpdateImmediateAttributes(TMemento memento, IEnumerable<IAttribute> changedImmediateDriverAttributes);

        void Start(TMemento memento);

        void Stop(TMemento memento);
    }

    public interface IPollingInstrumentOperations<TMemento, TDriverOperations> : IInstrumentOperations<TMemento, TDriverOperations>
    {
        double GetPollInterval(TMemento memento);

        void Execute(TMemento memento);
    }

    public interface ITriggeredInstrumentOperations<TMemento, TDriverOperations> : IInstrumentOperations<TMemento, TDriverOperations>
    {
        void Cancel();
    }

    public abstract class InstrumentOperations<TMemento, TDriverOperations> : IInstrumentOperations<TMemento, TDriverOperations>
        where TMemento : BaseInstrumentMemento
        where TDriverOperations : class, IDriverOperations
    {
        protected InstrumentOperations(IDriverFactory driverFactory, TDriverOperations driverOperations, IInstrumentNotificationCollection notificationCollection, IWorkSequencer workSequencer)
        {
            DriverFactory = driverFactory;
            DriverOperations = driverOperations;
            NotificationCollection = notificationCollection;
            WorkSequencer = workSequencer;
            DriverUtility = driverFactory.DriverUtility;
            SessionOperations = CreateSessionOperations(driverFactory, driverOperations);
        }

        public TDriverOperations DriverOperations { get; }

        public IMonitorModeChangeObserver MonitorModeChangeObserver { get; set; }

        public IConnectionStatusChangeObserver ConnectionStatusChangeObserver { get; set; }

        public IInstrumentDebugInformation InstrumentDebugInformation { get; set; }

        protected IDriverFactory DriverFactory { get; }

        protected IDriverUtility DriverUtility { get; }

        protected ISessionOperations SessionOperations { get; }

        protected IInstrumentNotificationCollection NotificationCollection { get; }

        protected IWorkSequencer WorkSequencer { get; }

        protected bool Validated { get; private set; }

        protected virtual bool SupportsAutoMonitoring => false;

        protected virtual string DebugControlModeNotSupportedExceptionMessage => string.Empty;

        public void UpdateConfiguration(TMemento memento, IUpdateInformation updateInformation)
        {
            if (memento.MonitorMode.CurrentValue.IsControlMode(memento.DebugStatus.CurrentValue))
            {
                ValidationResult validationResult = DebugControlSupported(memento);
                if (validationResult != ValidationResult.Success)
                {
                    throw new InvalidOperationException(validationResult.ErrorMessage ?? DebugControlModeNotSupportedExceptionMessage);
                }
            }
            if (updateInformation.ChangedDriverAttributes.Contains(memento.MonitorMode) || updateInformation.ChangedDriverAttributes.Contains(memento.DebugStatus))
            {
                ChangeInstrumentMonitorMode(memento, updateInformation);
            }
            PreUpdateInstrumentConfiguration(memento, updateInformation);
            UpdateInstrumentConfiguration(memento, updateInformation, SessionType.Default);
            Validated = true;
        }

        public virtual void QueryConfiguration(TMemento memento)
        {
        }

        public virtual void UpdateImmediateAttributes(TMemento memento, IEnumerable<IAttribute> changedImmediateDriverAttributes)
        {
        }

        public virtual void Start(TMemento memento)
        {
        }

        public virtual void Stop(TMemento memento)
        {
        }

        public virtual bool ShouldClearConfiguration(IUpdateInformation updateInformation)
        {
            return DefaultShouldClearConfiguration(updateInformation);
        }

        protected bool DefaultShouldClearConfiguration(IUpdateInformation updateInformation)
        {
            return !Validated;
        }

        protected abstract void UpdateInstrumentConfiguration(TMemento memento, IUpdateInformation updateInformation, SessionType preferredSessionType);

        protected virtual void PreUpdateInstrumentConfiguration(TMemento memento, IUpdateInformation updateInformation)
        {
        }

        protected virtual void ChangeInstrumentMonitorMode(TMemento memento, IUpdateInformation updateInformation)
        {
        }

        protected virtual ValidationResult DebugControlSupported(TMemento memento)
        {
            return ValidationResult.Success;
        }

        protected virtual void ResetInstrumentStatistics(TMemento memento)
        {
        }

        protected virtual ISessionOperations CreateSessionOperations(IDriverFactory driverFactory, IDriverOperations driverOperations)
        {
            return driverFactory.DriverUtility as ISessionOperations;
        }
    }
}

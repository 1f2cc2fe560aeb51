// Stand-in for the host application's instrument framework: instrument notifications and error strategies.
using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.InstrumentFramework
{
    public enum NotificationType
    {
        RunTime,
        EditTime
    }

    public enum NotificationIdentifier
    {
        None,
        CoercionMessageDueToMissingOrSubstitutedDevicesInSystemArePresent,
        LcrChartLimitReached,
        MaximumChartsAlreadyReached,
        ChannelLimitReachedWarning
    }

    public static class SourceMeterNotificationIdentifier
    {
        public const NotificationIdentifier MaximumChartsAlreadyReached = NotificationIdentifier.MaximumChartsAlreadyReached;
    }

    public enum WarningCode
    {
        ChannelLimitReachedWarning = NotificationIdentifier.ChannelLimitReachedWarning
    }

    public interface IInstrumentNotification
    {
        NotificationIdentifier Identifier { get; }

        string Message { get; }
    }

    public sealed class InstrumentNotification : IInstrumentNotification
    {
        public InstrumentNotification(NotificationIdentifier identifier, string title, string message)
        {
            Identifier = identifier;
            Title = title;
            Message = message;
        }

        public NotificationIdentifier Identifier { get; }

        public string Title { get; }

        public string Message { get; }
    }

    public interface IInstrumentNotificationCollection
    {
        NotificationType NotificationType { get; }

        void Add(IInstrumentNotification notification);

        void Remove(NotificationIdentifier identifier);
    }

    public class InstrumentNotificationCollection : IInstrumentNotificationCollection
    {
        private readonly List<IInstrumentNotification> _notifications = new List<IInstrumentNotification>();

        public NotificationType NotificationType { get; set; }

        public IEnumerable<IInstrumentNotification> Notifications => _notifications;

        public event EventHandler NotificationsChanged;

        public void Add(IInstrumentNotification notification)
        {
            _notifications.RemoveAll(n => n.Identifier == notification.Identifier);
            _notifications.Add(notification);
            NotificationsChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Remove(NotificationIdentifier identifier)
        {
            if (_notifications.RemoveAll(n => n.Identifier == identifier) > 0)
            {
                NotificationsChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public static class NotificationFactory
    {
        public static IInstrumentNotification AnnounceFromWarning(string title, string message, IInstrumentNotificationCollection notificationCollection, NotificationIdentifier identifier)
        {
            return new InstrumentNotification(identifier, title, message);
        }

        public static Exception FlattenException(AggregateException exception)
        {
            AggregateException flattened = exception.Flatten();
            return flattened.InnerExceptions.Count == 1 ? flattened.InnerExceptions[0] : flattened;
        }
    }

    public interface IInstrumentErrorStrategy
    {
        bool HandleInstrumentWithError(IInstrument instrument, AggregateException error);

        bool UpdateInstrumentErrorHandler(IInstrument instrument);

        void PreviewUpdateInstrumentWithAction(UpdateBehavior updateBehaviorFlags);
    }
}

namespace NationalInstruments.InstrumentFramework.Debug
{
    public sealed class DebugInstrumentErrorStrategy : IInstrumentErrorStrategy
    {
        private readonly IExceptionTranslator _driverExceptionTranslator;
        private readonly NationalInstruments.InstrumentFramework.IDriverOperations _driverOperations;
        private readonly IExceptionTranslator _instrumentExceptionTranslator;

        public DebugInstrumentErrorStrategy(IExceptionTranslator driverExceptionTranslator, NationalInstruments.InstrumentFramework.IDriverOperations driverOperations, IExceptionTranslator instrumentExceptionTranslator)
        {
            _driverExceptionTranslator = driverExceptionTranslator;
            _driverOperations = driverOperations;
            _instrumentExceptionTranslator = instrumentExceptionTranslator;
        }

        public bool HandleInstrumentWithError(IInstrument instrument, AggregateException error)
        {
            Exception exception = NotificationFactory.FlattenException(error);
            exception = _instrumentExceptionTranslator?.Translate(exception) ?? _driverExceptionTranslator?.Translate(exception) ?? exception;
            instrument.NotificationCollection.Add(new InstrumentNotification(NotificationIdentifier.None, string.Empty, exception.Message));
            return false;
        }

        public bool UpdateInstrumentErrorHandler(IInstrument instrument)
        {
            return false;
        }

        public void PreviewUpdateInstrumentWithAction(UpdateBehavior updateBehaviorFlags)
        {
        }
    }
}

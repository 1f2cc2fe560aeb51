// Stand-in for the host platform's core services: internal error reports, usage telemetry entry points, keyboard focus helpers and a disposable that runs an action.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace NationalInstruments.Core
{
    public static class Log
    {
        public static void ReportError(string message)
        {
        }

        public static void ReportErrorInternal(int errorCode, string message)
        {
        }
    }

    public sealed class CoreEventSource
    {
        public static CoreEventSource Log { get; } = new CoreEventSource();

        public void LogUsage(string key, IDictionary<string, object> data, string uid)
        {
        }

        public void RecordUsageCount(string key)
        {
        }
    }

    public static class KeyboardHelpers
    {
        public static IInputElement Focus(IInputElement element)
        {
            return Keyboard.Focus(element);
        }
    }

    public sealed class DisposeAction : IDisposable
    {
        private Action _action;

        public DisposeAction(Action action)
        {
            _action = action;
        }

        public void Dispose()
        {
            Action action = _action;
            _action = null;
            action?.Invoke();
        }
    }
}

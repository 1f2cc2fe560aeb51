// Stand-in for the host application's instrument framework: monitor/debug modes, connection status and debug configuration.
using System.Collections.Generic;

namespace NationalInstruments.InstrumentFramework.Converters
{
    public enum MonitorMode
    {
        None,
        Standalone,
        Update,
        Measure,
        Independent,
        MonitorModeSourceAndSample,
        MonitorModeDebuggerCache
    }

    public static class MonitorModeExtensions
    {
        public static bool IsStandaloneMode(this MonitorMode monitorMode, DebugStatus debugStatus)
        {
            return debugStatus == DebugStatus.Inactive || monitorMode == MonitorMode.None || monitorMode == MonitorMode.Standalone;
        }

        public static bool IsControlMode(this MonitorMode monitorMode, DebugStatus debugStatus)
        {
            return debugStatus == DebugStatus.Enabled && monitorMode == MonitorMode.Update;
        }

        public static bool IsMonitorMode(this MonitorMode monitorMode, DebugStatus debugStatus)
        {
            return debugStatus == DebugStatus.Enabled &&
                (monitorMode == MonitorMode.Measure || monitorMode == MonitorMode.MonitorModeSourceAndSample || monitorMode == MonitorMode.Independent);
        }

        public static bool IsWaitingForSessions(this MonitorMode monitorMode, DebugStatus debugStatus)
        {
            return debugStatus == DebugStatus.Enabled && monitorMode == MonitorMode.MonitorModeDebuggerCache;
        }
    }
}

namespace NationalInstruments.InstrumentFramework
{
    using NationalInstruments.InstrumentFramework.Converters;

    public static class MonitorModeStateExtensions
    {
        public static bool IsStandaloneMode(this MonitorMode monitorMode, DebugStatus debugStatus) => MonitorModeExtensions.IsStandaloneMode(monitorMode, debugStatus);

        public static bool IsControlMode(this MonitorMode monitorMode, DebugStatus debugStatus) => MonitorModeExtensions.IsControlMode(monitorMode, debugStatus);

        public static bool IsMonitorMode(this MonitorMode monitorMode, DebugStatus debugStatus) => MonitorModeExtensions.IsMonitorMode(monitorMode, debugStatus);

        public static bool IsWaitingForSessions(this MonitorMode monitorMode, DebugStatus debugStatus) => MonitorModeExtensions.IsWaitingForSessions(monitorMode, debugStatus);
    }

    public enum DebugStatus
    {
        Inactive,
        Enabled
    }

    public enum ConnectionStatus
    {
        Connected,
        Disconnected
    }

    public enum InstrumentDebugState
    {
        None,
        Monitor,
        Control
    }

    public sealed class DebugConfiguration
    {
        public DebugConfiguration()
        {
            InstrumentDebugState = AttributeFactory.CreateEnumAttribute(
                AttributeAccessBehavior.AlwaysReadOnly,
                UpdateBehavior.OnDemand,
                new HelpSource("InstrumentDebugState"),
                new Dictionary<InstrumentDebugState, string>
                {
                    { NationalInstruments.InstrumentFramework.InstrumentDebugState.None, nameof(NationalInstruments.InstrumentFramework.InstrumentDebugState.None) },
                    { NationalInstruments.InstrumentFramework.InstrumentDebugState.Monitor, nameof(NationalInstruments.InstrumentFramework.InstrumentDebugState.Monitor) },
                    { NationalInstruments.InstrumentFramework.InstrumentDebugState.Control, nameof(NationalInstruments.InstrumentFramework.InstrumentDebugState.Control) }
                },
                NationalInstruments.InstrumentFramework.InstrumentDebugState.None);
        }

        public IEnumAttribute<InstrumentDebugState> InstrumentDebugState { get; }

        public void UpdateInstrumentDebugState(MonitorMode monitorMode, DebugStatus debugStatus)
        {
            if (monitorMode.IsControlMode(debugStatus))
            {
                InstrumentDebugState.CurrentValue = NationalInstruments.InstrumentFramework.InstrumentDebugState.Control;
            }
            else if (monitorMode.IsMonitorMode(debugStatus) || monitorMode.IsWaitingForSessions(debugStatus))
            {
                InstrumentDebugState.CurrentValue = NationalInstruments.InstrumentFramework.InstrumentDebugState.Monitor;
            }
            else
            {
                InstrumentDebugState.CurrentValue = NationalInstruments.InstrumentFramework.InstrumentDebugState.None;
            }
        }
    }
}

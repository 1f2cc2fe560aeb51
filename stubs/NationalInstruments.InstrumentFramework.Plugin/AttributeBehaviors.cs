// Stand-in for the host application's instrument framework: attribute access/update behaviours and help sources.
using System;

namespace NationalInstruments.InstrumentFramework
{
    public enum AttributeAccessBehavior
    {
        AlwaysReadWrite,
        AlwaysReadOnly,
        MonitorModeReadOnly,
        MonitorModeOrInactiveInControllerModeReadOnly
    }

    [Flags]
    public enum UpdateBehavior : long
    {
        None = 0,
        ActiveViOnly = 1L << 0,
        ApplyImmediately = 1L << 1,
        CoerceOnSessionUpdate = 1L << 2,
        CoercionUpdate = 1L << 3,
        CommitThenReadAttributeFromInstrument = 1L << 4,
        CommitValue = 1L << 5,
        Config_Channel_Protocol_MustBeDone = 1L << 6,
        Config_Resource_Protocol_MustBeDone = 1L << 7,
        DataCollection = 1L << 8,
        DeferredUntilCommit = 1L << 9,
        FreshIfAvailable = 1L << 10,
        Immediate = 1L << 11,
        Interactive = 1L << 12,
        NoUpdateInformationRequired = 1L << 13,
        NotifyUpdated = 1L << 14,
        OnConfigure = 1L << 15,
        OnDemand = 1L << 16,
        OnFetch = 1L << 17,
        OnGet = 1L << 18,
        OnLoad = 1L << 19,
        OnNextConfigOnly = 1L << 20,
        OnlyThisAttribute = 1L << 21,
        OnlyUpdateRemotely = 1L << 22,
        OverrideAlways = 1L << 23,
        Passive = 1L << 24,
        PerformOnThread = 1L << 25,
        Performance = 1L << 26,
        PropagateChanges = 1L << 27,
        ReconfigureSession = 1L << 28,
        SingleInitializeOnly = 1L << 29,
        SingleUpdatePerAcquisition = 1L << 30,
        StopInput = 1L << 31,
        StopInputAndOutput = 1L << 32,
        SwitchMode = 1L << 33,
        Synchronized = 1L << 34,
        Synchronous = 1L << 35,
        SynchronousActivity = 1L << 36,
        UpdateAlways = 1L << 37,
        UpdateImmediately = 1L << 38,
        UpdateOnInitialize = 1L << 39,
        UpdateOnUserAction = 1L << 40,
        ValidatePersistValueWhenSessionIsCommitted = 1L << 41,
        WhenRunEngineIsInactive = 1L << 42,
        WhenTaskGeneratesResults = 1L << 43,
        WriteWhileRunning = 1L << 44
    }

    public interface IHelpSource
    {
        string Identifier { get; }

        void UpdateIdentifier(string identifier);
    }

    public class HelpSource : IHelpSource
    {
        public HelpSource()
            : this(string.Empty)
        {
        }

        public HelpSource(string identifier)
        {
            Identifier = identifier;
        }

        public string Identifier { get; private set; }

        public void UpdateIdentifier(string identifier)
        {
            Identifier = identifier;
        }
    }
}

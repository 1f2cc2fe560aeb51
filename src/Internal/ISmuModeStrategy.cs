/*
 * Contract for a source-measure mode that drives the run cycle. It configures and queries the
 * driver, executes work, reacts to start and stop, stops every output, and applies immediate
 * attribute changes. It also exposes the poll interval, the content of the run/stop control, and
 * the update behavior used when outputs are stopped.
 */
using System.Collections.Generic;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal interface ISmuModeStrategy
    {
        void ChangeMonitorMode(IInstrumentMemento instrumentMemento, IDriverOperations driverOperations);

        void UpdateConfiguration(IInstrumentMemento instrumentMemento, IDriverOperations driverOperations, IUpdateInformation updateInformation, SessionType preferredSessionType);

        void QueryConfiguration(IInstrumentMemento instrumentMemento, IDriverOperations driverOperations, BatchedAttributeSetter attributeSetter);

        void Execute(IInstrumentMemento instrumentMemento, IDriverOperations driverOperations);

        void OnStart(IInstrumentMemento instrumentMemento, IDriverOperations driverOperations);

        void OnStop(IInstrumentMemento instrumentMemento, IDriverOperations driverOperations);

        /// <summary>
        /// Lets the caller ask whether running should end.
        /// </summary>
        bool ShouldStop();

        void StopAllOutputs(IInstrumentMemento instrumentMemento, IDriverOperations driverOperations);

        void UpdateImmediateAttributes(IInstrumentMemento instrumentMemento, IEnumerable<IAttribute> changedImmediateDriverAttributes);

        double PollIntervalInMilliseconds { get; }

        RunStopContent StopContent { get; }

        UpdateBehavior StopAllOutputsUpdateBehavior { get; }

        void ModifyUpdateBehaviorForAttributes(InstrumentMemento instrumentMemento);
    }
}

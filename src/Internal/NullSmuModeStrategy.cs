/*
 * Do-nothing SMU mode strategy exposed as a single shared instance through Instance; the private
 * constructor prevents any other instances. Every method returns immediately, and ShouldStop is
 * always false. The properties report a zero poll interval, Run as the stop content, and
 * SingleInitializeOnly for stopping all outputs.
 */
using System.Collections.Generic;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Represents NullSmuModeStrategy that is used for Magnus
    /// </summary>
    internal sealed class NullSmuModeStrategy : ISmuModeStrategy
    {
        /// <summary>
        /// The class holds no state, so one instance is shared by all callers.
        /// </summary>
        public static readonly NullSmuModeStrategy Instance = new NullSmuModeStrategy();

        private NullSmuModeStrategy()
        {
        }

        #region ISmuModeStrategy implementation

        public double PollIntervalInMilliseconds => 0;

        public RunStopContent StopContent => RunStopContent.Run;

        public UpdateBehavior StopAllOutputsUpdateBehavior => UpdateBehavior.SingleInitializeOnly;

        public void ChangeMonitorMode(
            IInstrumentMemento instrumentMemento,
            IDriverOperations driverOperations)
        {
        }

        public void Execute(
            IInstrumentMemento instrumentMemento,
            IDriverOperations driverOperations)
        {
        }

        public void ModifyUpdateBehaviorForAttributes(InstrumentMemento instrumentMemento)
        {
        }

        public void OnStart(
            IInstrumentMemento instrumentMemento,
            IDriverOperations driverOperations)
        {
        }

        public void OnStop(IInstrumentMemento instrumentMemento, IDriverOperations driverOperations)
        {
        }

        public void QueryConfiguration(
            IInstrumentMemento instrumentMemento,
            IDriverOperations driverOperations,
            BatchedAttributeSetter attributeSetter)
        {
        }

        /// <summary>
        /// Always false, so a caller checking it is never told to stop by this strategy.
        /// </summary>
        public bool ShouldStop()
        {
            return false;
        }

        public void StopAllOutputs(IInstrumentMemento instrumentMemento, IDriverOperations driverOperations)
        {
        }

        /// <summary>
        /// Ignores the update information and the session type; no driver calls happen here.
        /// </summary>
        public void UpdateConfiguration(
            IInstrumentMemento instrumentMemento,
            IDriverOperations driverOperations,
            IUpdateInformation updateInformation,
            SessionType preferredSessionType)
        {
        }

        public void UpdateImmediateAttributes(
            IInstrumentMemento instrumentMemento,
            IEnumerable<IAttribute> changedImmediateDriverAttributes)
        {
        }

        #endregion
    }
}

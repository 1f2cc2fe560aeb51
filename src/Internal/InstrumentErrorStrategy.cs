/*
 * Error strategy that wraps DebugInstrumentErrorStrategy and adds one step. Before delegating
 * error handling, it closes the hardware sessions when the driver reports the session as
 * irrecoverable. The other two methods only delegate.
 */
using System;
using NationalInstruments.InstrumentFramework.Debug;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal sealed class InstrumentErrorStrategy : IInstrumentErrorStrategy
    {
        private readonly IDriverOperations _driverOperations;
        private readonly IInstrumentErrorStrategy _debugInstrumentErrorStrategy;
        public InstrumentErrorStrategy(IExceptionTranslator driverExceptionTranslator, Vps.IDriverOperations driverOperations, IExceptionTranslator instrumentExceptionTranslator)
        {
            _driverOperations = driverOperations;
            // Both translators and the driver operations go to the wrapped debug strategy, which
            // does the actual handling.
            _debugInstrumentErrorStrategy = new DebugInstrumentErrorStrategy(driverExceptionTranslator, driverOperations, instrumentExceptionTranslator);
        }

        public bool HandleInstrumentWithError(IInstrument instrument, AggregateException error)
        {
            Exception ex = NotificationFactory.FlattenException(error);
            // The flattened exception is used only for this check; the original aggregate is still
            // passed on below.
            if (_driverOperations.IsSessionIrrecoverable(ex))
            {
                _driverOperations.CloseHardwareSessions();
            }
            return _debugInstrumentErrorStrategy.HandleInstrumentWithError(instrument, error);
        }

        public bool UpdateInstrumentErrorHandler(IInstrument instrument)
        {
            return _debugInstrumentErrorStrategy.UpdateInstrumentErrorHandler(instrument);
        }

        public void PreviewUpdateInstrumentWithAction(UpdateBehavior updateBehaviorFlags)
        {
            _debugInstrumentErrorStrategy.PreviewUpdateInstrumentWithAction(updateBehaviorFlags);
        }
    }
}

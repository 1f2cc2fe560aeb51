/*
 * Drives the instrument error strategy with simulated SMU exceptions and checks the session state
 * and notifications that result. It also checks which SMU modes count as sweep modes. HandleError
 * opens a session for the fixture source and passes the error wrapped in two AggregateExceptions.
 */
using System;
using System.Linq;
using NationalInstruments.InstrumentFramework.Vps.Internal;
using SimulatedSmu;
using Xunit;
using static NationalInstruments.InstrumentFramework.Vps.Tests.SimulatedSmuFixture;

namespace NationalInstruments.InstrumentFramework.Vps.Tests
{
    /// <summary>
    /// J38 the instrument's error strategy against the simulated SMU, and J34/J4 the SMU-mode rule the
    /// export gate and the mode switch rest on.
    /// </summary>
    public class ErrorAndExportTests
    {
        private readonly IDriverOperations _driver = CreateDriverOperations();
        private readonly InstrumentNotificationCollection _notifications = new InstrumentNotificationCollection();

        /// <summary>
        /// The double wrapping means the strategy has to reach the SMU exception through nested
        /// aggregates. The instrument only carries the notification collection the tests inspect.
        /// </summary>
        private bool HandleError(Exception error)
        {
            _driver.CreateSessionForChannel(new SourceIdentificationInformation(Source, SimulatedSmuDevice.SimulatedProductIdentifier, "localhost"), SessionType.Default);
            var strategy = new InstrumentErrorStrategy(new SimulatedSmuDriverFactory().CreateDriverExceptionTranslator(), _driver, null);
            var instrument = Stand<IInstrument>((nameof(IInstrument.NotificationCollection), _notifications));
            return strategy.HandleInstrumentWithError(instrument, new AggregateException(new AggregateException(error)));
        }

        [Fact]
        public void AnErrorThatLosesTheSessionClosesItAndIsReportedTranslated()
        {
            HandleError(new SimulatedSmuException("device removed", sessionLost: true));

            Assert.False(_driver.IsSessionAvailable(Source));
            // The lost-session error closes the session, and its one notification carries the
            // message as translated by the simulated driver's translator, prefix included.
            Assert.Equal("Simulated SMU: device removed", _notifications.Notifications.Single().Message);
        }

        [Fact]
        public void ARecoverableErrorKeepsTheSessionOpen()
        {
            HandleError(new SimulatedSmuException("level out of range"));

            Assert.True(_driver.IsSessionAvailable(Source));
            Assert.Single(_notifications.Notifications);
        }

        [Fact]
        public void OnlyTheTwoSweepModesCountAsSweep()
        {
            Assert.Equal(new[] { SmuMode.SingleChannelSweep, SmuMode.TwoChannelSweep }, Enum.GetValues<SmuMode>().Where(mode => mode.IsSweepMode()));
        }
    }
}

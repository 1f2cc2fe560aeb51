/*
 * Moves the instrument's output generation status through a run: start sets WaitingForTrigger,
 * execute cycles set Generating or NotGenerating, and update and stop fall back to Unknown in some
 * cases. Each method looks only at channels not in idle mode within the selected site and writes
 * the status on the InstrumentMemento passed in.
 */
using NationalInstruments.InstrumentFramework.Converters;
using NationalInstruments.InstrumentFramework;
using System.Linq;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal sealed class OutputGenerationStatusUtility
    {
        /// <summary>
        /// Status becomes Unknown when disconnected or when no channel in the selected site is
        /// active; otherwise the current status is left alone.
        /// </summary>
        public static void UpdateStatusInUpdateState(InstrumentMemento instrumentMemento, IUpdateInformation updateInformation)
        {
            if (instrumentMemento.ConnectionStatus.CurrentValue == ConnectionStatus.Disconnected)
            {
                instrumentMemento.OutputGenerationStatus.CurrentValue = OutputGenerationStatus.Unknown;
                return;
            }

            var channelsInNonIdleMode = instrumentMemento.GetChannelsInNonIdleModeInSelectedSite();
            if (!channelsInNonIdleMode.Any())
            {
                instrumentMemento.OutputGenerationStatus.CurrentValue = OutputGenerationStatus.Unknown;
                return;
            }
        }

        public static void UpdateStatusInStartedState(InstrumentMemento instrumentMemento)
        {
            var channelsInNonIdleMode = instrumentMemento.GetChannelsInNonIdleModeInSelectedSite();
            if (!channelsInNonIdleMode.Any())
            {
                return;
            }

            // Stays WaitingForTrigger until an execute cycle sees a fetched measurement or finds
            // every active output disabled.
            instrumentMemento.OutputGenerationStatus.CurrentValue = OutputGenerationStatus.WaitingForTrigger;
        }

        public static void UpdateStatusInExecuteCycle(InstrumentMemento instrumentMemento, bool atleastOneMeasurementFetched)
        {
            var channelsInNonIdleMode = instrumentMemento.GetChannelsInNonIdleModeInSelectedSite();
            if (!channelsInNonIdleMode.Any())
            {
                return;
            }

            // Disabled outputs take precedence: NotGenerating is set on each cycle while all
            // active channels have output off, even after Generating.
            if (channelsInNonIdleMode.All(ch => !ch.OutputEnabled.CurrentValue))
            {
                instrumentMemento.OutputGenerationStatus.CurrentValue = OutputGenerationStatus.NotGenerating;
                return;
            }

            // Generating is kept without further fetches; from any other status it is reached only
            // once a measurement has been fetched.
            if (instrumentMemento.OutputGenerationStatus.CurrentValue == OutputGenerationStatus.Generating)
            {
                return;
            }

            if (atleastOneMeasurementFetched)
            {
                instrumentMemento.OutputGenerationStatus.CurrentValue = OutputGenerationStatus.Generating;
            }
        }

        public static void UpdateStatusInStoppedState(InstrumentMemento instrumentMemento)
        {
            // A status still at WaitingForTrigger falls back to Unknown; Generating and
            // NotGenerating persist after stop.
            if (instrumentMemento.OutputGenerationStatus.CurrentValue == OutputGenerationStatus.WaitingForTrigger)
            {
                instrumentMemento.OutputGenerationStatus.CurrentValue = OutputGenerationStatus.Unknown;
            }
        }
    }
}

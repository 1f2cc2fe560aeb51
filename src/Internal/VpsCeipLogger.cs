using NationalInstruments.Core;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Records usage data for which measurements users enable and which plots they show, and how
    /// often the waveform acquisition mode is used.
    /// </summary>
    internal static class VpsCeipLogger
    {
        public enum MeasurementsSnapshotSource
        {
            /// <summary>
            /// Snapshot is taken when channel settings window is closed
            /// </summary>
            ChannelSettingsClosed,

            /// <summary>
            /// Snapshot is taken when plot settings window is closed
            /// </summary>
            PlotSettingsClosed,

            /// <summary>
            /// Snapshot is taken when we finalize the view model for instrument memento
            /// and we want to log the default selections
            /// </summary>
            FinalizeViewModel,

            /// <summary>
            /// Snapshot is taken when we save the configuration and want to log the final state
            /// </summary>
            SaveConfiguration
        }

        public const string VpsLcrMeasurementsKey = "IF_VPS_CHARTING_MEASUREMENTS";
        private const string VpsLcrMeasurementsUid = "XM`_ZMWH\\cPXVTOPZ_aLWTU^b";
        private const string SmuWaveformAcquisitionModeUsed = "INSTRUMENTSTUDIO_SMU_WAVEFORMACQUISITIONMODE";

        /// <summary>
        /// Log the active/visible charting measurements. This CEIP should be logged in 4 places in the product -
        /// finalize view model(when panel is opened) so that we see defaults selected by driver, when save config,
        /// channels settings window closes and plots settings window closes to capture the client selections.
        /// </summary>
        public static void LogChartingMeasurements(MeasurementsSnapshotSource source, IEnumerable<SourceAndSampleChannel> channels)
        {
            // The channels are enumerated twice, here and in the per-channel loop below, so a lazy
            // sequence is evaluated twice.
            var measurements = channels.SelectMany(ch => ch.ActiveMeasurements);

            var enabled = new List<string>();
            var visible = new List<string>();
            foreach (var m in measurements)
            {
                enabled.Add(m.BaseMeasurementTypeWithUnits);
                if (m.IsPlotVisible.CurrentValue)
                {
                    visible.Add(m.BaseMeasurementTypeWithUnits);
                }
            }

            // The summary lists drop duplicates across channels. The per-channel entries below
            // keep each channel's own names.
            var activeChannels = new Dictionary<string, object>
            {
                { "Snapshot source", System.Enum.GetName(source) },
                { "Enabled base measurement types", enabled.Distinct() },
                { "Visible charts", visible.Distinct() }
            };

            foreach (var ch in channels)
            {
                var enabledMeasurements = ch.ActiveMeasurements.Select(m => m.Name);
                // The queries are deferred and are evaluated only when the logger reads them.
                var visibleMeasurements = ch.ActiveMeasurements.Where(m => m.IsPlotVisible.CurrentValue)
                                                               .Select(m => m.Name);
                // Each channel is keyed by its name. Two channels with the same name overwrite
                // each other, and a channel named like one of the summary keys replaces that
                // entry.
                activeChannels[ch.Name.CurrentValue] = new Dictionary<string, object>
                {
                    { "Enabled measurements", enabledMeasurements },
                    { "Visible plots", visibleMeasurements }
                };
            }

            CoreEventSource.Log.LogUsage(
                VpsLcrMeasurementsKey,
                activeChannels,
                VpsLcrMeasurementsUid);
        }

        public static void LogSmuWaveformAcquisitionModeUsed()
		{
            // Only a usage count is recorded here, with no other details.
            CoreEventSource.Log.RecordUsageCount(SmuWaveformAcquisitionModeUsed);
        }
    }
}

using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Shows, in waveform acquisition mode, the output that a source-and-sample channel is going to
    /// generate, worked out from its operating mode settings before anything is acquired.
    /// </summary>
    internal sealed class WaveformPreviewChannel : BaseChannel
    {
        /// <summary>
        /// Number of sample intervals the capture time is divided into for the preview.
        /// </summary>
        private const int PreviewSampleIntervals = 1000;

        private readonly IWaveformPreviewDataProvider _dataProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="WaveformPreviewChannel"/> class.
        /// </summary>
        /// <param name="parameters">The host channel parameters; the source is the one of the associated channel.</param>
        /// <param name="dataProvider">The channel whose output is previewed.</param>
        /// <param name="associatedChannelName">The name of the channel whose output is previewed.</param>
        public WaveformPreviewChannel(ChannelConstructorParameters parameters, IWaveformPreviewDataProvider dataProvider, string associatedChannelName)
            : base(parameters)
        {
            _dataProvider = dataProvider;
            AssociatedChannelName = associatedChannelName;
            Alias.CurrentValue = string.Format(Resources.Strings.WaveformPreviewChannelAlias, dataProvider.ChannelAlias);

            VoltageWaveformAttribute = AttributeFactory.CreateDoubleWaveformAttribute(
                AttributeAccessBehavior.AlwaysReadOnly,
                UpdateBehavior.OnDemand,
                new HelpSource("Vps.WaveformPreviewChannel.VoltageWaveform"),
                double.NegativeInfinity,
                double.PositiveInfinity,
                UnitsFactory.CreateMetricUnits(Units.Volts));
            AmperageWaveformAttribute = AttributeFactory.CreateDoubleWaveformAttribute(
                AttributeAccessBehavior.AlwaysReadOnly,
                UpdateBehavior.OnDemand,
                new HelpSource("Vps.WaveformPreviewChannel.AmperageWaveform"),
                double.NegativeInfinity,
                double.PositiveInfinity,
                UnitsFactory.CreateMetricUnits(Units.Amps));
            VoltagePlotVisible = AttributeFactory.CreateBooleanAttribute(
                AttributeAccessBehavior.AlwaysReadWrite,
                UpdateBehavior.OnConfigure,
                new HelpSource("Vps.WaveformPreviewChannel.VoltagePlotVisible"),
                true);
            AmperagePlotVisible = AttributeFactory.CreateBooleanAttribute(
                AttributeAccessBehavior.AlwaysReadWrite,
                UpdateBehavior.OnConfigure,
                new HelpSource("Vps.WaveformPreviewChannel.AmperagePlotVisible"),
                true);
        }

        /// <summary>
        /// Gets the name of the channel whose output is previewed.
        /// </summary>
        public string AssociatedChannelName { get; }

        /// <summary>
        /// Gets the previewed voltage; empty while the channel sources a current.
        /// </summary>
        public IDoubleWaveformAttribute VoltageWaveformAttribute { get; }

        /// <summary>
        /// Gets the previewed current; empty while the channel sources a voltage.
        /// </summary>
        public IDoubleWaveformAttribute AmperageWaveformAttribute { get; }

        /// <summary>
        /// Gets the attribute that shows or hides the voltage preview plot.
        /// </summary>
        public IBooleanAttribute VoltagePlotVisible { get; }

        /// <summary>
        /// Gets the attribute that shows or hides the current preview plot.
        /// </summary>
        public IBooleanAttribute AmperagePlotVisible { get; }

        /// <summary>
        /// Gets the attributes of the channel that are synchronized, with the preview waveforms and
        /// their plot visibility, so that the views hear of a recomputed preview.
        /// </summary>
        public override IEnumerable<IAttribute> CollectSynchronizedAttributes()
        {
            return base.CollectSynchronizedAttributes()
                .Concat(new IAttribute[] { VoltageWaveformAttribute, AmperageWaveformAttribute, VoltagePlotVisible, AmperagePlotVisible })
                .ToList();
        }

        /// <summary>
        /// Gets a value indicating whether there is a preview to show: the instrument is in waveform
        /// acquisition mode and the channel's operating mode gave preview data.
        /// </summary>
        /// <param name="instrumentMemento">The memento of the instrument.</param>
        public bool IsWaveformPreviewAvailable(InstrumentMemento instrumentMemento)
        {
            return instrumentMemento.SmuMode.CurrentValue == SmuMode.WaveformAcquisition &&
                (VoltageWaveformAttribute.CurrentValue.SampleCount > 0 || AmperageWaveformAttribute.CurrentValue.SampleCount > 0);
        }

        /// <summary>
        /// Recomputes the preview waveforms from the operating mode settings of the associated channel
        /// over the capture time. The output runs once, as the device generates it on each start, and
        /// then holds its last level (the bias level of a pulse).
        /// </summary>
        /// <param name="instrumentMemento">The memento of the instrument.</param>
        public void UpdateWaveforms(InstrumentMemento instrumentMemento)
        {
            VoltageWaveformAttribute.ClearWaveform();
            AmperageWaveformAttribute.ClearWaveform();

            IReadOnlyList<WaveformPreviewSample> previewSamples = _dataProvider.GetWaveformPreviewData(instrumentMemento);
            double captureTime = instrumentMemento.WaveformSettings.WaveformAcquisitionCaptureTime.CurrentValue;
            OperatingMode operatingMode = _dataProvider.ChannelOperatingMode;
            if (previewSamples.Count == 0 || previewSamples.Sum(sample => sample.Duration) <= 0 || captureTime <= 0)
            {
                return;
            }

            double sampleInterval = captureTime / PreviewSampleIntervals;
            double[] levels = SampleLevels(previewSamples, sampleInterval);
            IDoubleWaveformAttribute waveformAttribute;
            if (operatingMode.IsAnyVoltageMode())
            {
                waveformAttribute = VoltageWaveformAttribute;
            }
            else if (operatingMode.IsAnyAmperageMode())
            {
                waveformAttribute = AmperageWaveformAttribute;
            }
            else
            {
                return;
            }

            waveformAttribute.AppendWaveform(
                PrecisionDateTime.MinValue,
                new PrecisionTimeSpan(sampleInterval),
                levels,
                waveformAttribute.Minimum,
                waveformAttribute.Maximum,
                waveformAttribute.Units,
                waveformAttribute.Name);
        }

        /// <summary>
        /// Samples the step sequence at every interval from 0 to the capture time (inclusive).
        /// </summary>
        private static double[] SampleLevels(IReadOnlyList<WaveformPreviewSample> previewSamples, double sampleInterval)
        {
            var levels = new double[PreviewSampleIntervals + 1];
            for (int i = 0; i < levels.Length; i++)
            {
                levels[i] = LevelAtTime(previewSamples, i * sampleInterval);
            }

            return levels;
        }

        private static double LevelAtTime(IReadOnlyList<WaveformPreviewSample> previewSamples, double time)
        {
            double stepEnd = 0;
            foreach (var sample in previewSamples)
            {
                stepEnd += sample.Duration;
                if (time < stepEnd)
                {
                    return sample.Level;
                }
            }

            // Past the end of the sequence the output holds the last level.
            return previewSamples[previewSamples.Count - 1].Level;
        }
    }
}

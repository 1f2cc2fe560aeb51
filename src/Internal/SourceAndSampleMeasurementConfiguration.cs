using NationalInstruments.Controls;
using System.Collections.Generic;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// This type contains all the configuration properties for the source and sample channel.
    /// </summary>
    internal sealed class SourceAndSampleMeasurementConfiguration : BaseMeasurementConfiguration, IConfigurationExchange
    {
        private readonly Statistics _statistics;

        public SourceAndSampleMeasurementConfiguration(MeasurementType measurementType, MeasurementIdentificationInformation measurementIdInfo,
            MeasurementUnitsInformation unitsInformation, DoubleFormattingMode formattingMode, bool enabled, Axis.ScaleKind scale)
            : this(measurementType, measurementIdInfo, unitsInformation, formattingMode, 6, enabled, scale)
        {
        }

        public SourceAndSampleMeasurementConfiguration(MeasurementType measurementType, MeasurementIdentificationInformation measurementIdInfo,
            MeasurementUnitsInformation unitsInformation, DoubleFormattingMode formattingMode, int numberOfDigits, bool enabled, Axis.ScaleKind scale)
            : base(measurementType, measurementIdInfo, unitsInformation, scale)
        {
            // The chart buffer size is derived from 20 by AxisUtilities.
            var chartDefaultSize = AxisUtilities.GetMaximumChartBufferSize(20d);

            // Always read-only for the user; its contents change through the collection, and
            // changes propagate.
            ChartCollection = AttributeFactory.CreateChartCollectionAttribute(
                AttributeAccessBehavior.AlwaysReadOnly,
                UpdateBehavior.PropagateChanges,
                new HelpSource("Vps.MeasurementConfiguration.ChartCollection"),
                new ChartCollection<PrecisionDateTime, double>(chartDefaultSize));

            // By default the plot is visible on the chart.
            IsPlotVisible = AttributeFactory.CreateBooleanAttribute(
                AttributeAccessBehavior.AlwaysReadWrite,
                UpdateBehavior.PropagateChanges,
                new HelpSource("Vps.MeasurementConfiguration.ChartingPlotVisible"),
                true);

            var units = UnitsFactory.CreateMetricUnits(Units);

            // Value and Enabled are taken from the statistics object, so both always follow it.
            _statistics = new Statistics(units, formattingMode, numberOfDigits, enabled);
        }

        /// <summary>
        /// Gets the statistics.
        /// </summary>
        /// <value>
        /// The statistics.
        /// </value>
        public Statistics Statistics => _statistics;

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public override IDoubleAttribute Value => _statistics.Value;

        /// <summary>
        /// Gets a value indicating whether this <see cref="SourceAndSampleMeasurementConfiguration"/> is enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if enabled; otherwise, <c>false</c>.
        /// </value>
        public override IBooleanAttribute Enabled => _statistics.Enabled;

        /// <summary>
        /// Gets the chart collection.
        /// </summary>
        /// <value>
        /// The chart collection.
        /// </value>
        public IChartCollectionAttribute<PrecisionDateTime, double> ChartCollection { get; }

        /// <summary>
        /// Gets the is plot visible indicator.
        /// </summary>
        /// <value>
        /// <c>true</c> if the plot is visible; otherwise, <c>false</c>.
        /// </value>
        public IBooleanAttribute IsPlotVisible { get; }

        public void ExchangeConfiguration(IConfigurationLexicon lexicon, Newtonsoft.Json.Linq.JContainer container, bool export)
        {
            // Throws InvalidCastException if the lexicon is not a ConfigurationLexicon.
            var castLexicon = (ConfigurationLexicon)lexicon;

            // Only the enabled state and plot visibility are imported or exported; chart data and
            // statistics values are not.
            lexicon.ExchangeConfiguration(container, castLexicon.MeasurementEnabled, _statistics.Enabled, export);
            lexicon.ExchangeConfiguration(container, castLexicon.ChartingIsPlotVisible, IsPlotVisible, export);
        }

        /// <summary>
        /// Collects the synchronized attributes to register for attribute synchronization for multi-slot execution.
        /// </summary>
        public IEnumerable<IAttribute> CollectSynchronizedMeasurementAttributes()
        {
            // Attributes kept in step across slots during multi-slot execution; statistics add
            // their own below.
            var attributes = new List<IAttribute>
                {
                    ShowWarning,
                    IsPlotVisible,
                    ChartCollection
                };
            attributes.AddRange(_statistics.CollectSynchronizedStatisticsAttributes());

            return attributes;
        }
    }
}

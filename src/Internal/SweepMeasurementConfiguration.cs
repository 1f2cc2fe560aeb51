namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    using System.Collections.Generic;
    using NationalInstruments.InstrumentFramework.Axis;
    using NationalInstruments.InstrumentFramework.Internal;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Measurement configuration for a sweep measurement.
    /// </summary>
    internal sealed class SweepMeasurementConfiguration : BaseMeasurementConfiguration, IConfigurationExchange
    {
        /// <summary>
        /// NaN marks that no value has been measured yet.
        /// </summary>
        private const double DefaultValue = double.NaN;

        #region Constructors

        /// <summary>
        /// Initializes an instance of <see cref="SweepMeasurementConfiguration"/> class.
        /// </summary>
        /// <param name="measurementType">Measurement type.</param>
        /// <param name="measurementIdInfo">Measurement id information.</param>
        /// <param name="unitsInformation">Measurement units information.</param>
        /// <param name="formattingMode">Formatting mode.</param>
        /// <param name="enabled">Measurement state.</param>
        /// <param name="scale">Scale kind of the measurement.</param>
        public SweepMeasurementConfiguration(
            MeasurementType measurementType, MeasurementIdentificationInformation measurementIdInfo, MeasurementUnitsInformation unitsInformation, DoubleFormattingMode formattingMode, bool enabled, ScaleKind scale)
            : this(measurementType, measurementIdInfo, unitsInformation, formattingMode, Constants.NumberOfDigitsForReadbackValues, enabled, scale)
        {
        }

        /// <summary>
        /// Initializes an instance of <see cref="SweepMeasurementConfiguration"/> class.
        /// </summary>
        /// <param name="measurementType">Measurement type.</param>
        /// <param name="measurementIdInfo">Measurement id information.</param>
        /// <param name="unitsInformation">Measurement units information.</param>
        /// <param name="formattingMode">Formatting mode.</param>
        /// <param name="numberOfDigits">The number of digits.</param>
        /// <param name="enabled">Measurement state.</param>
        /// <param name="scale">Scale kind of the measurement.</param>
        public SweepMeasurementConfiguration(
            MeasurementType measurementType, MeasurementIdentificationInformation measurementIdInfo, MeasurementUnitsInformation unitsInformation, DoubleFormattingMode formattingMode, int numberOfDigits, bool enabled, ScaleKind scale)
            : base(measurementType, measurementIdInfo, unitsInformation, scale)
        {
            Enabled = AttributeFactory.CreateBooleanAttribute(
                AttributeAccessBehavior.AlwaysReadWrite,
                UpdateBehavior.WhenRunEngineIsInactive,
                new HelpSource(HelpIdentifier),
                enabled);

            // The plot setting starts from the same flag as Enabled, so a measurement that is
            // created on is also plotted, and one created off is hidden until changed.
            IsPlotVisible = AttributeFactory.CreateBooleanAttribute(
                AttributeAccessBehavior.AlwaysReadWrite,
                UpdateBehavior.WhenRunEngineIsInactive,
                new HelpSource("Vps.MeasurementConfiguration.ChartingPlotVisible"),
                enabled);
            
            // Read-only for the user. The whole curve is replaced each time the task generates
            // results and starts empty.
            Samples = AttributeFactory.CreatePointCollectionAttribute(
                AttributeAccessBehavior.AlwaysReadOnly,
                UpdateBehavior.WhenTaskGeneratesResults,
                new HelpSource(HelpIdentifier),
                new PointCollection());

            // NaN until a result arrives, so the formatter shows no number instead of a zero. The
            // range is unbounded to accept any measured magnitude.
            Value = AttributeFactory.CreateDoubleAttribute(
                AttributeAccessBehavior.AlwaysReadOnly,
                UpdateBehavior.WhenTaskGeneratesResults,
                new HelpSource(HelpIdentifier),
                double.NegativeInfinity,
                double.PositiveInfinity,
                DefaultValue,
                NumericValueFormatterFactory.CreateDoubleValueFormatter(UnitsFactory.CreateMetricUnits(Units), formattingMode, numberOfDigits, -1, true));

            // Adding the base units in parenthesis if the there is a unit
            string baseUnits = Units == Units.None ? string.Empty : " (" + UnitInformation.MetricUnits.BaseUnits + ")";
            // For example, a measurement with metric base unit "V" gets "Name (V)". When Units is
            // Units.None, the name is used unchanged.
            NameWithUnits = Name + baseUnits;
        }
        #endregion Constructors

        #region Properties

        /// <inheritdoc/>
        public override IDoubleAttribute Value { get; }

        /// <summary>
        /// Gets the whole curve of the sweep measurement.
        /// </summary>
        public IPointCollectionAttribute Samples { get; }

        /// <inheritdoc/>
        public override IBooleanAttribute Enabled { get; }

        /// <summary>
        /// Gets the whether to plot in the main plot.
        /// </summary>
        public IBooleanAttribute IsPlotVisible { get; }

        /// <summary>
        /// The name shown with the base unit in parentheses. It is fixed at construction.
        /// </summary>
        public string NameWithUnits { get; }

        #endregion Properties

        /// <inheritdoc/>
        public void ExchangeConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export)
        {
            // The cast throws InvalidCastException if the lexicon passed in is not a
            // ConfigurationLexicon, because the key names exist only on that type.
            ConfigurationLexicon vpsLexicon;
            vpsLexicon = (ConfigurationLexicon)lexicon;
            // Only the on state and the plot setting are exchanged. Samples and Value are results,
            // so they are never exported or imported, and a load leaves the last curve and value
            // untouched.
            lexicon.ExchangeConfiguration(container, vpsLexicon.MeasurementEnabled, Enabled, export);
            lexicon.ExchangeConfiguration(container, vpsLexicon.ChartingIsPlotVisible, IsPlotVisible, export);
        }

        /// <inheritdoc/>
        public IEnumerable<IAttribute> CollectSynchronizedMeasurementAttributes()
        {
            // Lists the attributes kept in sync for this measurement. Enabled and IsPlotVisible
            // are saved and loaded, while Samples and Value are included so results reach the
            // synchronized side as well.
            return new List<IAttribute>()
            {
                Enabled,
                IsPlotVisible,
                Samples,
                ShowWarning,
                Value,
            };
        }
    }
}

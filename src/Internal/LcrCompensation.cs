using System;
using System.Collections.Generic;
using System.Numerics;
using Newtonsoft.Json.Linq;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// LCR compensation.
    /// </summary>
    internal sealed class LcrCompensation : IConfigurationExchange
    {
        private readonly IEnumerable<IAttribute> _compensationAttributes;

        /// <summary>
        /// Initializes a new instance of the LcrCompensation class.
        /// </summary>
        public LcrCompensation()
        {
            OpenShortLoadCompensationDataSource = DriverAttributeFactory.CreateOpenShortLoadCompensationDataSourceAttribute();
            // This source is always read-only and offers a single choice, onboard storage, so it
            // cannot be configured.
            CustomCableCompensationDataSource = AttributeFactory.CreateEnumAttribute(
                AttributeAccessBehavior.AlwaysReadOnly,
                UpdateBehavior.ActiveViOnly,
                new HelpSource("Vps.LcrCompensation.CustomCompensationDataSource"),
                new Dictionary<LcrOpenShortLoadCompensationDataSource, string>
                {
                    { LcrOpenShortLoadCompensationDataSource.OnboardStorage, Resources.Strings.OpenShortLoadCompensationDataSourceOnboardStorage }
                },
                LcrOpenShortLoadCompensationDataSource.OnboardStorage);

            OpenCompensationLastPerformedDate = DriverAttributeFactory.CreateCableCompensationLastPerformedDateAttribute(
                "Vps.LcrCompensation.OpenCompensationLastPerformedDate");
            ShortCompensationLastPerformedDate = DriverAttributeFactory.CreateCableCompensationLastPerformedDateAttribute(
                "Vps.LcrCompensation.ShortCompensationLastPerformedDate");
            LoadCompensationLastPerformedDate = DriverAttributeFactory.CreateCableCompensationLastPerformedDateAttribute(
                "Vps.LcrCompensation.LoadCompensationLastPerformedDate");
            ShortCustomCableCompensationLastPerformedDate = DriverAttributeFactory.CreateCableCompensationLastPerformedDateAttribute(
                "Vps.LcrCompensation.ShortCustomCompensationLastPerformedDate");
            OpenCustomCableCompensationLastPerformedDate = DriverAttributeFactory.CreateCableCompensationLastPerformedDateAttribute(
                "Vps.LcrCompensation.OpenCustomCompensationLastPerformedDate");

            ConfigureOpenCableCompensationEnabled = DriverAttributeFactory.CreateConfigureCableCompensationEnabledAttribute(
                "Vps.LcrCompensation.OpenCompensationEnabled");
            ConfigureShortCableCompensationEnabled = DriverAttributeFactory.CreateConfigureCableCompensationEnabledAttribute(
                "Vps.LcrCompensation.ShortCompensationEnabled");
            ConfigureLoadCableCompensationEnabled = DriverAttributeFactory.CreateConfigureCableCompensationEnabledAttribute(
                "Vps.LcrCompensation.LoadCompensationEnabled");
            ConfigureShortCustomCableCompensationEnabled = DriverAttributeFactory.CreateConfigureCableCompensationEnabledAttribute(
                "Vps.LcrCompensation.ShortCustomCompensationEnabled");

            PerformOpenCableCompensation = DriverAttributeFactory.CreatePerformCableCompensationAttribute(
                "Vps.LcrCompensation.OpenCompensationPerform");
            PerformShortCableCompensation = DriverAttributeFactory.CreatePerformCableCompensationAttribute(
                "Vps.LcrCompensation.ShortCompensationPerform");
            PerformLoadCableCompensation = DriverAttributeFactory.CreatePerformCableCompensationAttribute(
                "Vps.LcrCompensation.LoadCompensationPerform");
            PerformOpenCustomCableCompensation = DriverAttributeFactory.CreatePerformCableCompensationAttribute(
                "Vps.LcrCompensation.OpenCustomCompensationPerform");
            PerformShortCustomCableCompensation = DriverAttributeFactory.CreatePerformCableCompensationAttribute(
                "Vps.LcrCompensation.ShortCustomCompensationPerform");

            OpenCompensationFrequencyList = DriverAttributeFactory.CreateCompensationListAttribute(
                Constants.DoubleValueFormatterForFrequency.Duplicate(),
                "Vps.LcrCompensation.OpenCompensationFrequencyList",
                Resources.Strings.Frequency,
                new double[0]);
            ShortCompensationFrequencyList = DriverAttributeFactory.CreateCompensationListAttribute(
                Constants.DoubleValueFormatterForFrequency.Duplicate(),
                "Vps.LcrCompensation.ShortCompensationFrequencyList",
                Resources.Strings.Frequency,
                new double[0]);
            // Unlike the open and short lists, which start empty, the load frequency list starts
            // with one element holding 0.0. Its reference lists below also start with a single
            // element.
            LoadCompensationFrequencyList = DriverAttributeFactory.CreateCompensationListAttribute(
                Constants.DoubleValueFormatterForFrequency.Duplicate(),
                "Vps.LcrCompensation.LoadCompensationFrequencyList",
                Resources.Strings.Frequency,
                new double[1]);

            LoadCompensationResistanceList = DriverAttributeFactory.CreateCompensationListAttribute(
                Constants.DoubleValueFormatterForResistance.Duplicate(),
                "Vps.LcrCompensation.LoadCompensationReferenceValueAList",
                Resources.Strings.Resistance,
                new double[1]);

            LoadCompensationReactanceList = DriverAttributeFactory.CreateCompensationListAttribute(
                Constants.DoubleValueFormatterForReactance.Duplicate(),
                "Vps.LcrCompensation.LoadCompensationReferenceValueBList",
                Resources.Strings.Reactance,
                new double[1]);
            // The capacitance, inductance and reactance lists all share the ReferenceValueB help
            // identifier. Only one of them is meaningful at a time, as chosen by
            // LoadCompensationReferenceValueType.
            LoadCompensationCapacitanceList = DriverAttributeFactory.CreateCompensationListAttribute(
                Constants.DoubleValueFormatterForCapacitance.Duplicate(),
                "Vps.LcrCompensation.LoadCompensationReferenceValueBList",
                Resources.Strings.Capacitance,
                new double[1]);
            LoadCompensationInductanceList = DriverAttributeFactory.CreateCompensationListAttribute(
                Constants.DoubleValueFormatterForInductance.Duplicate(),
                "Vps.LcrCompensation.LoadCompensationReferenceValueBList",
                Resources.Strings.Inductance,
                new double[1]);

            LcrOpenCompensationParallelCapacitance = DriverAttributeFactory.CreateLcrCompensationDataAttribute(
                "Vps.LcrCompensation.LcrOpenCompensationParallelCapacitance",
                Units.Farad);
            LcrOpenCompensationParallelConductance = DriverAttributeFactory.CreateLcrCompensationDataAttribute(
                "Vps.LcrCompensation.LcrOpenCompensationParallelConductance",
                Units.Siemens);

            LcrShortCompensationSeriesInductance = DriverAttributeFactory.CreateLcrCompensationDataAttribute(
                "Vps.LcrCompensation.LcrShortCompensationSeriesInductance",
                Units.Henry);
            LcrShortCompensationSeriesResistance = DriverAttributeFactory.CreateLcrCompensationDataAttribute(
                "Vps.LcrCompensation.LcrShortCompensationSeriesResistance",
                Units.Ohm);

            LcrLoadCompensationParallelCapacitance = DriverAttributeFactory.CreateLcrCompensationDataAttribute(
                "Vps.LcrCompensation.LcrLoadCompensationParallelCapacitance",
                Units.Farad);
            LcrLoadCompensationDissipationFactor = DriverAttributeFactory.CreateLcrCompensationDataAttribute(
                "Vps.LcrCompensation.LcrLoadCompensationDissipationFactor",
                Units.NoMetaInformation);

            // Capacitance is the initial reference type, so the capacitance list is the active 'B'
            // list by default.
            LoadCompensationReferenceValueType = AttributeFactory.CreateEnumAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.OnNextConfigOnly,
                new HelpSource("Vps.LcrCompensation.LoadCompensationReferenceValueType"),
                new Dictionary<LcrReferenceValueType, string>
                {
                    { LcrReferenceValueType.Impedance, Resources.Strings.Impedance },
                    { LcrReferenceValueType.Capacitance, Resources.Strings.Capacitance },
                    { LcrReferenceValueType.Inductance, Resources.Strings.Inductance },
                    { LcrReferenceValueType.Resistance, Resources.Strings.Resistance }
                },
                LcrReferenceValueType.Capacitance);

            // The error text starts empty and remains read-write in every mode.
            CompensationError = AttributeFactory.CreateStringAttribute(
                AttributeAccessBehavior.AlwaysReadWrite,
                UpdateBehavior.SwitchMode,
                new HelpSource("Vps.LcrCompensation.CompensationError"),
                string.Empty);

            // CableType must be created before CableTypePreviousValue, because the previous value
            // takes its starting value from CableType.CurrentValue. Both therefore start as
            // NIStandardOneMeter.
            CableType = CreateCableLengthAttribute(CableLength.NIStandardOneMeter);
            CableTypePreviousValue = CreateCableLengthAttribute(CableType.CurrentValue);

            // This list is built once, after every attribute property is assigned. Attributes
            // assigned after this line would be left out of the synchronized set.
            _compensationAttributes = CollectCompensationAttributes();
        }

        /// <summary>
        /// Initializes a new instance of the LcrCompensation class.
        /// </summary>
        /// <param name="clone">The object to copy from.</param>
        private LcrCompensation(LcrCompensation clone)
        {
            OpenShortLoadCompensationDataSource = clone.OpenShortLoadCompensationDataSource.Duplicate();
            CustomCableCompensationDataSource = clone.CustomCableCompensationDataSource.Duplicate();
            CompensationError = clone.CompensationError.Duplicate();
            OpenCompensationLastPerformedDate = clone.OpenCompensationLastPerformedDate.Duplicate();
            ShortCompensationLastPerformedDate = clone.ShortCompensationLastPerformedDate.Duplicate();
            LoadCompensationLastPerformedDate = clone.LoadCompensationLastPerformedDate.Duplicate();
            ShortCustomCableCompensationLastPerformedDate = clone.ShortCustomCableCompensationLastPerformedDate.Duplicate();
            OpenCustomCableCompensationLastPerformedDate = clone.OpenCustomCableCompensationLastPerformedDate.Duplicate();

            ConfigureOpenCableCompensationEnabled = clone.ConfigureOpenCableCompensationEnabled.Duplicate();
            ConfigureShortCableCompensationEnabled = clone.ConfigureShortCableCompensationEnabled.Duplicate();
            ConfigureLoadCableCompensationEnabled = clone.ConfigureLoadCableCompensationEnabled.Duplicate();
            ConfigureShortCustomCableCompensationEnabled = clone.ConfigureShortCustomCableCompensationEnabled.Duplicate();

            PerformOpenCableCompensation = clone.PerformOpenCableCompensation.Duplicate();
            PerformShortCableCompensation = clone.PerformShortCableCompensation.Duplicate();
            PerformLoadCableCompensation = clone.PerformLoadCableCompensation.Duplicate();
            PerformOpenCustomCableCompensation = clone.PerformOpenCustomCableCompensation.Duplicate();
            PerformShortCustomCableCompensation = clone.PerformShortCustomCableCompensation.Duplicate();

            LoadCompensationReferenceValueType = clone.LoadCompensationReferenceValueType.Duplicate();

            // Double array lists are copied through the availability-preserving helper rather than
            // Duplicate directly, so that hidden lists still copy.
            OpenCompensationFrequencyList = DuplicateDoubleArrayAttribute(clone.OpenCompensationFrequencyList);
            ShortCompensationFrequencyList = DuplicateDoubleArrayAttribute(clone.ShortCompensationFrequencyList);
            LoadCompensationFrequencyList = DuplicateDoubleArrayAttribute(clone.LoadCompensationFrequencyList);
            LoadCompensationResistanceList = DuplicateDoubleArrayAttribute(clone.LoadCompensationResistanceList);
            LoadCompensationReactanceList = DuplicateDoubleArrayAttribute(clone.LoadCompensationReactanceList);
            LoadCompensationCapacitanceList = DuplicateDoubleArrayAttribute(clone.LoadCompensationCapacitanceList);
            LoadCompensationInductanceList = DuplicateDoubleArrayAttribute(clone.LoadCompensationInductanceList);

            LcrOpenCompensationParallelCapacitance = clone.LcrOpenCompensationParallelCapacitance.Duplicate();
            LcrOpenCompensationParallelConductance = clone.LcrOpenCompensationParallelConductance.Duplicate();
            LcrShortCompensationSeriesInductance = clone.LcrShortCompensationSeriesInductance.Duplicate();
            LcrShortCompensationSeriesResistance = clone.LcrShortCompensationSeriesResistance.Duplicate();
            LcrLoadCompensationParallelCapacitance = clone.LcrLoadCompensationParallelCapacitance.Duplicate();
            LcrLoadCompensationDissipationFactor = clone.LcrLoadCompensationDissipationFactor.Duplicate();
            CableType = clone.CableType.Duplicate();
            CableTypePreviousValue = clone.CableTypePreviousValue.Duplicate();

            // The list is rebuilt from the duplicated attributes, so a clone never shares
            // attribute instances with its source through this list.
            _compensationAttributes = CollectCompensationAttributes();
        }

        /// <summary>
        /// Gets the compensation source to use for open, short and load compensation.
        /// </summary>
        public IEnumAttribute<LcrOpenShortLoadCompensationDataSource> OpenShortLoadCompensationDataSource
        {
            get;
        }

        /// <summary>
        /// Gets the compensation source to use for custom short compensation.
        /// </summary>
        /// <remarks>This attribute cannot be configured.</remarks>
        public IEnumAttribute<LcrOpenShortLoadCompensationDataSource> CustomCableCompensationDataSource
        {
            get;
        }

        /// <summary>
        /// Gets the compensation error messages.
        /// </summary>
        public IStringAttribute CompensationError
        {
            get;
        }

        /// <summary>
        /// Gets the date and time the open compensation was last performed.
        /// </summary>
        public IStringAttribute OpenCompensationLastPerformedDate
        {
            get;
        }

        /// <summary>
        /// Gets the date and time the short compensation was last performed.
        /// </summary>
        public IStringAttribute ShortCompensationLastPerformedDate
        {
            get;
        }

        /// <summary>
        /// Gets the date and time the load compensation was last performed.
        /// </summary>
        public IStringAttribute LoadCompensationLastPerformedDate
        {
            get;
        }

        /// <summary>
        /// Gets the date and time the custom short compensation was last performed.
        /// </summary>
        public IStringAttribute ShortCustomCableCompensationLastPerformedDate
        {
            get;
        }

        /// <summary>
        /// Gets the date and time the custom open compensation was last performed.
        /// </summary>
        public IStringAttribute OpenCustomCableCompensationLastPerformedDate
        {
            get;
        }

        /// <summary>
        /// Gets whether to enable or disable open cable compensation.
        /// </summary>
        public IBooleanAttribute ConfigureOpenCableCompensationEnabled
        {
            get;
        }

        /// <summary>
        /// Gets whether to enable or disable short cable compensation.
        /// </summary>
        public IBooleanAttribute ConfigureShortCableCompensationEnabled
        {
            get;
        }

        /// <summary>
        /// Gets whether to enable or disable load cable compensation.
        /// </summary>
        public IBooleanAttribute ConfigureLoadCableCompensationEnabled
        {
            get;
        }

        /// <summary>
        /// Gets whether to enable or disable custom short compensation.
        /// </summary>
        public IBooleanAttribute ConfigureShortCustomCableCompensationEnabled
        {
            get;
        }

        /// <summary>
        /// Gets whether to perform open cable compensation.
        /// </summary>
        public IBooleanAttribute PerformOpenCableCompensation
        {
            get;
        }

        /// <summary>
        /// Gets whether to perform short cable compensation.
        /// </summary>
        public IBooleanAttribute PerformShortCableCompensation
        {
            get;
        }

        /// <summary>
        /// Gets whether to perform load cable compensation.
        /// </summary>
        public IBooleanAttribute PerformLoadCableCompensation
        {
            get;
        }

        /// <summary>
        /// Gets whether to perform open end reference measurement.
        /// </summary>
        public IBooleanAttribute PerformOpenCustomCableCompensation
        {
            get;
        }

        /// <summary>
        /// Gets whether to perform short end reference measurement.
        /// </summary>
        public IBooleanAttribute PerformShortCustomCableCompensation
        {
            get;
        }

        /// <summary>
        /// Gets the frequencies at which open compensation should be performed.
        /// </summary>
        public IDoubleArrayAttribute OpenCompensationFrequencyList
        {
            get;
        }

        /// <summary>
        /// Gets the frequencies at which short compensation should be performed.
        /// </summary>
        public IDoubleArrayAttribute ShortCompensationFrequencyList
        {
            get;
        }

        /// <summary>
        /// Gets the frequencies at which load compensation should be performed.
        /// </summary>
        public IDoubleArrayAttribute LoadCompensationFrequencyList
        {
            get;
        }

        /// <summary>
        /// Gets the resistance value at which load compensation should be performed for 'A' channel.
        /// </summary>
        public IDoubleArrayAttribute LoadCompensationResistanceList
        {
            get;
        }

        /// <summary>
        /// Gets the reactance value at which load compensation should be performed for 'B' channel.
        /// </summary>
        public IDoubleArrayAttribute LoadCompensationReactanceList
        {
            get;
        }

        /// <summary>
        /// Gets the capacitance value at which load compensation should be performed for 'B' channel.
        /// </summary>
        public IDoubleArrayAttribute LoadCompensationCapacitanceList
        {
            get;
        }

        /// <summary>
        /// Gets the inductance value at which load compensation should be performed for 'B' channel.
        /// </summary>
        public IDoubleArrayAttribute LoadCompensationInductanceList
        {
            get;
        }

        /// <summary>
        /// Gets the parallel capacitance portion of the open compensation data.
        /// </summary>
        public IDoubleAttribute LcrOpenCompensationParallelCapacitance
        {
            get;
        }

        /// <summary>
        /// Gets the parallel conductance portion of the open compensation data.
        /// </summary>
        public IDoubleAttribute LcrOpenCompensationParallelConductance
        {
            get;
        }

        /// <summary>
        /// Gets the series inductance portion of the short compensation data.
        /// </summary>
        public IDoubleAttribute LcrShortCompensationSeriesInductance
        {
            get;
        }

        /// <summary>
        /// Gets the series resistance portion of the short compensation data.
        /// </summary>
        public IDoubleAttribute LcrShortCompensationSeriesResistance
        {
            get;
        }

        /// <summary>
        /// Gets the parallel capacitance portion of the load compensation data.
        /// </summary>
        public IDoubleAttribute LcrLoadCompensationParallelCapacitance
        {
            get;
        }

        /// <summary>
        /// Gets the dissipation factor portion of the load compensation data.
        /// </summary>
        public IDoubleAttribute LcrLoadCompensationDissipationFactor
        {
            get;
        }

        /// <summary>
        /// Gets the reference value type for B array. ('A' value is resistance - real part of the impedance)
        /// </summary>
        public IEnumAttribute<LcrReferenceValueType> LoadCompensationReferenceValueType
        {
            get;
        }

        /// <summary>
        /// Gets the type of test fixture or cable to use for compensation.
        /// </summary>
        public IEnumAttribute<CableLength> CableType
        {
            get;
        }

        /// <summary>
        /// Gets the old type of test fixture or cable to use for compensation.
        /// </summary>
        public IEnumAttribute<CableLength> CableTypePreviousValue
        {
            get;
        }

        /// <summary>
        /// Duplicates this object.
        /// </summary>
        /// <returns>The duplicated object.</returns>
        public LcrCompensation Duplicate()
        {
            // The private copy constructor duplicates each attribute separately, so changing the
            // copy leaves this instance unchanged.
            return new LcrCompensation(this);
        }

        /// <summary>
        /// Collects all LCR compensation attributes.
        /// </summary>
        /// <returns>LCR compensation attributes.</returns>
        public IEnumerable<IAttribute> CollectSynchronizedCompensationAttributes()
        {
            // The same cached list instance is returned on every call.
            return _compensationAttributes;
        }

        /// <summary>
        /// Exchange configuration.
        /// </summary>
        /// <param name="lexicon">The configuration JSON schema.</param>
        /// <param name="container">The container with JSON configuration.</param>
        /// <param name="export">Whether the configuration is being exported.</param>
        public void ExchangeConfiguration(
            IConfigurationLexicon lexicon,
            JContainer container,
            bool export)
        {
            // Only the four enable flags and the two cable type values are saved or loaded.
            // Frequency lists, reference values, dates and captured data are not part of the
            // exchanged configuration. The cast requires the lexicon passed in to be a
            // ConfigurationLexicon, otherwise it throws InvalidCastException.
            var configurationLexicon = (ConfigurationLexicon)lexicon;
            lexicon.ExchangeConfiguration(container, configurationLexicon.LcrConfigureOpenCompensation, ConfigureOpenCableCompensationEnabled, export);
            lexicon.ExchangeConfiguration(container, configurationLexicon.LcrConfigureShortCompensation, ConfigureShortCableCompensationEnabled, export);
            lexicon.ExchangeConfiguration(container, configurationLexicon.LcrConfigureLoadCompensation, ConfigureLoadCableCompensationEnabled, export);
            lexicon.ExchangeConfiguration(container, configurationLexicon.LcrConfigureShortCustomCompensation, ConfigureShortCustomCableCompensationEnabled, export);
            // The current cable type and the previous cable type are exchanged as separate
            // entries, so both survive a save and load.
            lexicon.ExchangeConfiguration(container, configurationLexicon.LcrCableLength, CableType, export);
            lexicon.ExchangeConfiguration(container, configurationLexicon.LcrCableLengthPreviousValue, CableTypePreviousValue, export);
        }

        /// <summary>
        /// Update the compensation enabled attributes based on the mode specification. It updates the attribute value to either ReadOnly or ReadWrite.
        /// </summary>
        /// <param name="openCompensationAvailable">Enable Open compensation attribute.</param>
        public void UpdateOpenCompensationEnabledAccess(bool openCompensationAvailable)
        {
            // When the mode supports open compensation, access is recomputed from the attribute's
            // own rules; otherwise it is forced read-only. The three methods below follow the same
            // pattern for short, load and custom short.
            if (openCompensationAvailable)
            {
                ConfigureOpenCableCompensationEnabled.UpdateReadWriteAccess();
            }
            else
            {
                ConfigureOpenCableCompensationEnabled.MarkReadOnly();
            }
        }

        /// <summary>
        /// Update the compensation enabled attributes based on the mode specification. It updates the attribute value to either ReadOnly or ReadWrite.
        /// </summary>
        /// <param name="shortCompensationAvailable">Enable Short compensation attribute.</param>
        public void UpdateShortCompensationEnabledAccess(bool shortCompensationAvailable)
        {
            if (shortCompensationAvailable)
            {
                ConfigureShortCableCompensationEnabled.UpdateReadWriteAccess();
            }
            else
            {
                ConfigureShortCableCompensationEnabled.MarkReadOnly();
            }
        }

        /// <summary>
        /// Update the compensation enabled attributes based on the mode specification. It updates the attribute value to either ReadOnly or ReadWrite.
        /// </summary>
        /// <param name="loadCompensationAvailable">Enable Load compensation attribute.</param>
        public void UpdateLoadCompensationEnabledAccess(bool loadCompensationAvailable)
        {
            if (loadCompensationAvailable)
            {
                ConfigureLoadCableCompensationEnabled.UpdateReadWriteAccess();
            }
            else
            {
                ConfigureLoadCableCompensationEnabled.MarkReadOnly();
            }
        }

        /// <summary>
        /// Update the compensation enabled attributes based on the mode specification. It updates the attribute value to either ReadOnly or ReadWrite.
        /// </summary>
        /// <param name="shortCustomCompensationAvailable">Enable Custom Short compensation attribute.</param>
        public void UpdateShortCustomCompensationEnabledAccess(bool shortCustomCompensationAvailable)
        {
            if (shortCustomCompensationAvailable)
            {
                ConfigureShortCustomCableCompensationEnabled.UpdateReadWriteAccess();
            }
            else
            {
                ConfigureShortCustomCableCompensationEnabled.MarkReadOnly();
            }
        }

        /// <summary>
        /// Captures open compensation data based on stimulus frequency, susceptance and conductance.
        /// </summary>
        /// <param name="stimulusFrequency">The stimulus frequency in Hz.</param>
        /// <param name="susceptance">The susceptance.</param>
        /// <param name="conductance">The conductance.</param>
        public void UpdateOpenCompensationData(double stimulusFrequency, double susceptance, double conductance)
        {
            // ω = 2πf. Example: 1 kHz gives ω ≈ 6283.19 rad/s. C = B / ω, so B = 1e-6 S at 1 kHz
            // stores about 1.59e-10 F. The conductance is stored unchanged. A frequency of zero
            // yields infinity or NaN, not an exception.
            var omega = stimulusFrequency * 2 * Math.PI;
            LcrOpenCompensationParallelCapacitance.CurrentValue = susceptance / omega;
            LcrOpenCompensationParallelConductance.CurrentValue = conductance;
        }

        /// <summary>
        /// Captures short compensation data based on stimulus frequency, reactance and resistance.
        /// </summary>
        /// <param name="stimulusFrequency">The stimulus frequency in Hz.</param>
        /// <param name="reactance">The reactance.</param>
        /// <param name="resistance">The resistance.</param>
        public void UpdateShortCompensationData(double stimulusFrequency, double reactance, double resistance)
        {
            // L = X / ω. Example: X = 0.1 Ω at 1 kHz stores about 1.59e-5 H. The resistance is
            // stored unchanged. A frequency of zero yields infinity or NaN, not an exception.
            var omega = stimulusFrequency * 2 * Math.PI;
            LcrShortCompensationSeriesInductance.CurrentValue = reactance / omega;
            LcrShortCompensationSeriesResistance.CurrentValue = resistance;
        }

        /// <summary>
        /// Captures load compensation data based on stimulus frequency, resistance and reactance.
        /// </summary>
        /// <param name="stimulusFrequency">The stimulus frequency in Hz.</param>
        /// <param name="measuredResistance">The resistance in Ohm.</param>
        /// <param name="measuredReactance">The reactance in Ohm.</param>
        public void UpdateLoadCompensationData(double stimulusFrequency, double measuredResistance, double measuredReactance)
        {
            // Admittance is the reciprocal of the measured complex impedance R + jX. Example: R =
            // 3 and X = 4 give 1 / (3 + 4j) = 0.12 - 0.16j, so the susceptance is -0.16. A zero
            // impedance (R = 0 and X = 0) does not throw; Complex division yields non-finite
            // parts, which then flow into the capacitance below.
            Complex admittance = 1.0 / new Complex(measuredResistance, measuredReactance);
            var susceptance = admittance.Imaginary;

            var omega = stimulusFrequency * 2 * Math.PI;
            // Parallel capacitance is C = B / ω. Example: B = 1e-6 S at 1 kHz gives ω ≈ 6283.19
            // and C ≈ 1.59e-10 F. A stimulus frequency of zero makes ω zero, and the division
            // gives infinity or NaN rather than an exception.
            LcrLoadCompensationParallelCapacitance.CurrentValue = susceptance / omega;

            // The dissipation factor is stored as -R / X from the raw measurement, which equals G / B
            // of the admittance. Example: R = 3 and X = -4 give 0.75. When X is zero the result is
            // infinite, or NaN when R is also zero.
            LcrLoadCompensationDissipationFactor.CurrentValue = -measuredResistance / measuredReactance;
        }

        /// <summary>
        /// Updates the load compensation tool tips in case of reference value mismatch.
        /// </summary>
        public void UpdateLoadCompensationConfigurationMismatchTooltip()
        {
            // Compensation counts as performed whenever the last-performed date differs from the
            // localized "not available" text. A NaN value together with a performed compensation
            // is what switches the help text to the mismatch message.
            var hasValidCompensationData = LoadCompensationLastPerformedDate.CurrentValue != InstrumentFramework.Resources.Strings.NotAvailable;

            // The help identifier is set both ways on every call, so a later valid value restores
            // the normal help text. Nothing else needs to reset it.
            LcrLoadCompensationParallelCapacitance.HelpSource.UpdateIdentifier(hasValidCompensationData && double.IsNaN(LcrLoadCompensationParallelCapacitance.CurrentValue) ?
                    "Vps.LcrCompensation.LoadCompensationConfigurationMismatchHelpIdentifier" :
                    "Vps.LcrCompensation.LcrLoadCompensationParallelCapacitance");

            LcrLoadCompensationDissipationFactor.HelpSource.UpdateIdentifier(hasValidCompensationData && double.IsNaN(LcrLoadCompensationDissipationFactor.CurrentValue) ?
                    "Vps.LcrCompensation.LoadCompensationConfigurationMismatchHelpIdentifier" :
                    "Vps.LcrCompensation.LcrLoadCompensationDissipationFactor");
        }

        /// <summary>
        /// Gets attributes list that require command strings post layout change (various compensation controls hide and show).
        /// </summary>
        /// <returns>List of attributes that require command strings to be generated post layout change.</returns>
        public IEnumerable<IAttribute> GetAttributesCausingLayoutChange()
        {
            // A new list is built on each call. Only the perform triggers show or hide controls,
            // so they alone need command strings regenerated after a layout change.
            return new List<IAttribute>
            {
                    PerformOpenCableCompensation,
                    PerformShortCableCompensation,
                    PerformLoadCableCompensation,
                    PerformOpenCustomCableCompensation,
                    PerformShortCustomCableCompensation,
            };
        }

        /// <summary>
        /// Collects all compensation attributes.
        /// </summary>
        /// <returns>Compensation attributes.</returns>
        private IEnumerable<IAttribute> CollectCompensationAttributes()
        {
            // This list includes every attribute property. The perform entries appear here in
            // custom-short then custom-open order, which differs from the order used elsewhere in
            // this class.
            return new List<IAttribute>
            {
                OpenShortLoadCompensationDataSource,
                CustomCableCompensationDataSource,
                OpenCompensationLastPerformedDate,
                ShortCompensationLastPerformedDate,
                LoadCompensationLastPerformedDate,
                ShortCustomCableCompensationLastPerformedDate,
                OpenCustomCableCompensationLastPerformedDate,
                ConfigureOpenCableCompensationEnabled,
                ConfigureShortCableCompensationEnabled,
                ConfigureLoadCableCompensationEnabled,
                ConfigureShortCustomCableCompensationEnabled,
                PerformOpenCableCompensation,
                PerformShortCableCompensation,
                PerformLoadCableCompensation,
                PerformShortCustomCableCompensation,
                PerformOpenCustomCableCompensation,
                OpenCompensationFrequencyList,
                ShortCompensationFrequencyList,
                LoadCompensationFrequencyList,
                LoadCompensationResistanceList,
                LoadCompensationReactanceList,
                LoadCompensationCapacitanceList,
                LoadCompensationInductanceList,
                LcrOpenCompensationParallelCapacitance,
                LcrOpenCompensationParallelConductance,
                LcrShortCompensationSeriesInductance,
                LcrShortCompensationSeriesResistance,
                LcrLoadCompensationParallelCapacitance,
                LcrLoadCompensationDissipationFactor,
                LoadCompensationReferenceValueType,
                CompensationError,
                CableType,
                CableTypePreviousValue
            };
        }

        /// <summary>
        /// Ensures the double array attribute is marked available during clone operation since we might have mutated it already.
        /// </summary>
        /// <param name="other">The double array attribute to clone</param>
        /// <returns>A clone of the input.</returns>
        private IDoubleArrayAttribute DuplicateDoubleArrayAttribute(IDoubleArrayAttribute other)
        {
            // Duplicate is done with the attribute temporarily marked available, so a list that
            // was hidden (marked not available) can still be copied. The original availability is
            // restored afterwards, so the source object ends the call in the same state it started
            // in; only the returned copy is new.
            var unavailable = !other.Available;
            other.MarkAvailable();
            // The clone is taken through the array interface and cast back to
            // IDoubleArrayAttribute, so the copy keeps the same formatter, help source and values
            // as the source list.
            var result = (IDoubleArrayAttribute)((IArrayAttribute<double>)other).Duplicate();
            if (unavailable)
            {
                other.MarkNotAvailable();
            }

            return result;
        }

        /// <summary>
        /// Creates cable length enum attribute.
        /// </summary>
        /// <param name="initialLength">Cable length to be set as initial value.</param>
        /// <returns>Enum attribute for setting/getting cable length.</returns>
        private IEnumAttribute<CableLength> CreateCableLengthAttribute(CableLength initialLength)
        {
            // Every cable length except Custom is offered as enabled. Custom is listed but
            // disabled, so it shows without being selectable. The cable type and its previous
            // value share one help identifier.
            return AttributeFactory.CreateEnumAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.OnNextConfigOnly,
                new HelpSource("Vps.LcrCompensation.CableType"),
                new Dictionary<CableLength, IEnumValueInformation>
                {
                    { CableLength.ZeroMeters, new EnumValueInformation { Enabled = true, ValueAsString = Resources.Strings.CableTypeZeroMeters } },
                    { CableLength.NIStandardOneMeter, new EnumValueInformation { Enabled = true, ValueAsString = Resources.Strings.CableTypeNIOneMeter } },
                    { CableLength.NIStandardTwoMeter, new EnumValueInformation { Enabled = true, ValueAsString = Resources.Strings.CableTypeNITwoMeters } },
                    { CableLength.NIStandardFourMeter, new EnumValueInformation { Enabled = true, ValueAsString = Resources.Strings.CableTypeNIFourMeters } },
                    { CableLength.NIStandardTriaxialOneMeter, new EnumValueInformation { Enabled = true, ValueAsString = Resources.Strings.CableTypeNITriaxialOneMeter } },
                    { CableLength.NIStandardTriaxialTwoMeter, new EnumValueInformation { Enabled = true, ValueAsString = Resources.Strings.CableTypeNITriaxialTwoMeter } },
                    { CableLength.NIStandardTriaxialFourMeter, new EnumValueInformation { Enabled = true, ValueAsString = Resources.Strings.CableTypeNITriaxialFourMeter } },
                    { CableLength.CustomOnboardStorage, new EnumValueInformation { Enabled = false, ValueAsString = Resources.Strings.CableTypeCustom } }
                },
                initialLength);
        }
    }
}

/*
 * Base for describing one measurement. The constructor copies names, help identifier, lexicon key,
 * units and default scale from the two information objects into get-only properties. It also
 * creates a read-only ShowWarning flag that starts as false. Subclasses supply the Value and
 * Enabled attributes.
 */
using NationalInstruments.Controls;
using NationalInstruments.InstrumentFramework.Axis;
using NationalInstruments.InstrumentFramework.Converters;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal abstract class BaseMeasurementConfiguration
    {
        public BaseMeasurementConfiguration(MeasurementType measurementType,
                                            MeasurementIdentificationInformation measurementIdInfo,
                                            MeasurementUnitsInformation unitsInformation,
                                            ScaleKind scale)
        {
            MeasurementType = measurementType;
            // The first member access on measurementIdInfo throws NullReferenceException if it is
            // null, before any other property is set.
            Name = measurementIdInfo.LongName;
            ShortName = measurementIdInfo.ShortName;
            HelpIdentifier = measurementIdInfo.HelpIdentifier;
            LexiconKey = measurementIdInfo.LexiconKey;
            Units = unitsInformation.Units;
            UnitInformation = unitsInformation;
            DefaultScale = scale;
            // Each instance gets its own flag, created as AlwaysReadOnly with Passive updates and
            // an initial value of false.
            ShowWarning = AttributeFactory.CreateBooleanAttribute(AttributeAccessBehavior.AlwaysReadOnly,
                                                                  UpdateBehavior.Passive,
                                                                  new HelpSource("Vps.SourceAndSampleChannel.InCompliance"),
                                                                  false);
        }

        public abstract IDoubleAttribute Value { get; }
        public abstract IBooleanAttribute Enabled { get; }
        public MeasurementType MeasurementType { get; }
        public IBooleanAttribute ShowWarning   { get; }
        public string Name                     { get; }
        public string ShortName                { get; }
        public string HelpIdentifier           { get; }
        public string LexiconKey               { get; }
        public ScaleKind DefaultScale          { get; }
        public Units Units                     { get; }
        public MeasurementUnitsInformation UnitInformation { get; }
        /// <summary>
        /// Read through UnitInformation on every access, whereas Units was copied once in the
        /// constructor.
        /// </summary>
        public string BaseMeasurementTypeWithUnits => UnitInformation.BaseMeasurementTypeWithUnits;
    }
}

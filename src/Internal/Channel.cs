using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;
using NationalInstruments.Core;
using NationalInstruments.Semiconductor.Specifications;
using NationalInstruments.InstrumentFramework;
using NationalInstruments.InstrumentFramework.Converters;
using NationalInstruments.InstrumentFramework.Debug;
using NationalInstruments.InstrumentFramework.Document;
using NationalInstruments.InstrumentFramework.Vps;
using NationalInstruments.InstrumentFramework.Vps.Resources;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Base class for a channel.
    /// </summary>
    internal abstract class Channel : HardwareChannel<IDriverOperations, IDeviceCapabilities>
    {
        private readonly IStringAttribute _displayColor;
        private const double DefaultApertureTimeInPLCForSourceAndSample = 1;
        /// <summary>
        /// Both flags start as true, so the first ConfigureChannel always rebuilds the aperture
        /// range and units, even in auto mode. Loading a configuration sets them again.
        /// </summary>
        private bool _apertureTimeReconfigurationRequired = true;
        private bool _autorangeApertureTimeReconfigurationRequired = true;

        protected Channel(HardwareChannelConstructorParameters<IDeviceCapabilities> parameters, ChannelFunction channelFunction, IEnumAttribute<PowerLineFrequency> powerLineFrequency, IBooleanAttribute enableOverranging)
            : base(parameters)
        {
            // The source must exist before UpdateSourceAttribute and SourceIdInfo are used to look
            // up capabilities.
            CreateSourceAttributeBasedOnChannelType(((ChannelConstructorParameters)parameters).Source);
            UpdateSourceAttribute();
            RangesToFilterOut = new List<Range>();

            // init source capabilities
            SourceCapabilities = (ISourceCapabilities)DeviceCapabilities.CapabilitiesForSource(SourceIdInfo);

            // All four range attributes share RangesToFilterOut, so it must be created before
            // them.
            VoltageLevelRange = DriverAttributeFactory.CreateVoltageLevelRangeAttribute(SourceCapabilities, UpdateBehaviorBasedOnChannelType, RangesToFilterOut);
            VoltageLimitRange = DriverAttributeFactory.CreateVoltageLimitRangeAttribute(SourceCapabilities, UpdateBehaviorBasedOnChannelType, RangesToFilterOut);
            AmperageLevelRange = DriverAttributeFactory.CreateAmperageLevelRangeAttribute(SourceCapabilities, UpdateBehaviorBasedOnChannelType, RangesToFilterOut);
            AmperageLimitRange = DriverAttributeFactory.CreateAmperageLimitRangeAttribute(SourceCapabilities, UpdateBehaviorBasedOnChannelType, RangesToFilterOut);
            AmperageLimit = DriverAttributeFactory.CreateAmperageLimitAttribute(SourceCapabilities, UpdateBehaviorForOnTheFlyAttributes);
            VoltageLimit = DriverAttributeFactory.CreateVoltageLimitAttribute(SourceCapabilities, UpdateBehaviorForOnTheFlyAttributes);
            // This must run after both limit attributes exist. It adds hooks only on
            // measurement-autorange models.
            AssignOnTheFlyCoerceValueFunctions((AmperageLimitAttribute)AmperageLimit, (VoltageLimitAttribute)VoltageLimit);

            MeasurementReadbacks = new MeasurementReadbacks();

            Timestamp = AttributeFactory.CreateTimestampAttribute(
                AttributeAccessBehavior.AlwaysReadOnly,
                UpdateBehavior.SingleUpdatePerAcquisition,
                new HelpSource("Vps.SourceAndSampleChannel.Timestamp"),
                PrecisionDateTime.MinValue);

            PowerMeasurementValue = AttributeFactory.CreateDoubleAttribute(
                AttributeAccessBehavior.AlwaysReadOnly,
                UpdateBehavior.SingleUpdatePerAcquisition,
                new HelpSource("Vps.SourceAndSampleChannel.PowerMeasurementValue"),
                double.MinValue,
                double.MaxValue,
                double.NaN,
                NumericValueFormatterFactory.CreateSignificantDigitsDoubleValueFormatter(UnitsFactory.CreateMetricUnits(Units.Watts), 4));

            var sourceDelayRange = parameters.Capabilities.SourceDelayRangeForSource(SourceIdInfo);

            var sourceDelayValueFormatter = NumericValueFormatterFactory.CreateSignificantDigitsDoubleValueFormatter(
                UnitsFactory.CreateMetricUnits(Units.Seconds,
                    new List<MetricPrefix>()
                    {
                        MetricPrefix.Pico,
                        MetricPrefix.Nano,
                        MetricPrefix.Micro,
                        MetricPrefix.Milli
                    }), 6, MetricValueFormat.EngineeringNotation);

            SourceDelay = AttributeFactory.CreateDoubleCoercibleAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehaviorBasedOnChannelType,
                new HelpSource("Vps.Channel.SourceDelay"),
                sourceDelayRange.Minimum,
                sourceDelayRange.Maximum,
                DefaultValueOfSourceDelayBasedOnChannelType,
                sourceDelayValueFormatter);

            PowerLineFrequency = powerLineFrequency;
            EnableOverranging = enableOverranging;

            // advanced configurable attributes
            PreviousApertureTimeUnit = global::NationalInstruments.InstrumentFramework.Vps.ApertureTimeUnit.None;
            PreviousPowerLineFrequency = global::NationalInstruments.InstrumentFramework.Vps.PowerLineFrequency.NotSupported;

            var apertureRange = parameters.Capabilities.MeasurementCapabilitiesForSource(SourceIdInfo).ApertureTimeRange;

            ApertureTimeUnit = CreateApertureTimeUnitAttribute(global::NationalInstruments.InstrumentFramework.Vps.ApertureTimeUnit.PowerLineCycles, UpdateBehaviorBasedOnChannelType, "Vps.Channel.ApertureTimeUnit");

            var timeValueFormatter = NumericValueFormatterFactory.CreateSignificantDigitsDoubleValueFormatter(
                UnitsFactory.CreateMetricUnits(Units.Hertz,
                    new List<MetricPrefix>() { MetricPrefix.Micro }), 6, MetricValueFormat.EngineeringNotation);

            ApertureTimeMode = AttributeFactory.CreateBooleanAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.SingleUpdatePerAcquisition,
                new HelpSource("Vps.Channel.ApertureTimeMode"),
                true,
                Strings.Auto,
                Strings.Manual);

            ApertureTime = AttributeFactory.CreateDoubleCoercibleAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehaviorBasedOnChannelType,
                new HelpSource("Vps.Channel.ApertureTime"),
                double.MinValue,
                double.MaxValue,
                DefaultApertureTimeInPLCForSourceAndSample,
                timeValueFormatter);

            // A null aperture range means the source has no configurable aperture, so all three
            // attributes are hidden.
            if (apertureRange == null)
            {
                ApertureTimeUnit.MarkNotAvailable();
                ApertureTime.MarkNotAvailable();
                ApertureTimeMode.MarkNotAvailable();
            }

            InCompliance = AttributeFactory.CreateBooleanAttribute(
                AttributeAccessBehavior.AlwaysReadOnly,
                UpdateBehavior.SingleUpdatePerAcquisition,
                new HelpSource("Vps.SourceAndSampleChannel.InCompliance"),
                false);

            InAcCompliance = AttributeFactory.CreateBooleanAttribute(
                AttributeAccessBehavior.AlwaysReadOnly,
                UpdateBehavior.SingleUpdatePerAcquisition,
                new HelpSource("Vps.Channel.InAcCompliance"),
                false);

            InDcCompliance = AttributeFactory.CreateBooleanAttribute(
                AttributeAccessBehavior.AlwaysReadOnly,
                UpdateBehavior.SingleUpdatePerAcquisition,
                new HelpSource("Vps.Channel.InDcCompliance"),
                false);

            // Create SenseMode is an advanced configurable attribute.
            SenseMode = CreateSenseModeAttribute(SourceCapabilities.SupportedSenseModes, SourceCapabilities.SupportedSenseModes.First(), UpdateBehaviorBasedOnChannelType);

            VoltageLevelAutorange = AttributeFactory.CreateBooleanAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehaviorBasedOnChannelType,
                new HelpSource("Vps.Channel.VoltageLevelAutorange"),
                SupportsAutoRange,
                Strings.Auto,
                Strings.Manual);

            VoltageLimitAutorange = AttributeFactory.CreateBooleanAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehaviorBasedOnChannelType,
                new HelpSource("Vps.Channel.VoltageLimitAutorange"),
                SupportsAutoRange && SourceCapabilities.SupportsVoltageLimits,
                Strings.Auto,
                Strings.Manual);

            AmperageLevelAutorange = AttributeFactory.CreateBooleanAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehaviorBasedOnChannelType,
                new HelpSource("Vps.Channel.AmperageLevelAutorange"),
                SupportsAutoRange,
                Strings.Auto,
                Strings.Manual);

            AmperageLimitAutorange = AttributeFactory.CreateBooleanAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehaviorBasedOnChannelType,
                new HelpSource("Vps.Channel.AmperageLimitAutorange"),
                SupportsAutoRange,
                Strings.Auto,
                Strings.Manual);

            SmuMeasurementAutorange = AttributeFactory.CreateBooleanAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehaviorBasedOnChannelType,
                new HelpSource("Vps.Channel.SmuMeasurementAutorange"),
                SupportsSmuMeasurementAutorange,
                Strings.MeasurementAutorangeEnabled,
                Strings.MeasurementAutorangeDisabled);

            AutorangeApertureTimeMode = AttributeFactory.CreateBooleanAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehaviorBasedOnChannelType,
                new HelpSource("Vps.Channel.AutorangeApertureTimeMode"),
                true,
                Strings.Auto,
                Strings.Custom);

            AutorangeMinimumApertureTime = AttributeFactory.CreateDoubleCoercibleAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehaviorBasedOnChannelType,
                new HelpSource("Vps.Channel.AutorangeMinimumApertureTime"),
                double.MinValue,
                double.MaxValue,
                default(double),
                timeValueFormatter.Duplicate());

            AutorangeMinimumApertureTimeUnit = CreateApertureTimeUnitAttribute(global::NationalInstruments.InstrumentFramework.Vps.ApertureTimeUnit.PowerLineCycles, UpdateBehaviorBasedOnChannelType, "Vps.Channel.AutorangeMinimumApertureTimeUnit");

            PreviousAutorangeApertureTimeUnit = global::NationalInstruments.InstrumentFramework.Vps.ApertureTimeUnit.None;

            // The autorange aperture attributes depend on the same aperture capability.
            if (apertureRange == null)
            {
                AutorangeApertureTimeMode.MarkNotAvailable();
                AutorangeMinimumApertureTime.MarkNotAvailable();
                AutorangeMinimumApertureTimeUnit.MarkNotAvailable();
            }

            var autorangeBehaviorInformation = new Dictionary<AutorangeBehavior, IEnumValueInformation>()
            {
                { Vps.AutorangeBehavior.RangeUpToLimitThenDown, new EnumValueInformation {Enabled = true, ValueAsString = Strings.RangeUpToLimitThenDown } },
                { Vps.AutorangeBehavior.RangeUp, new EnumValueInformation {Enabled = true, ValueAsString = Strings.RangeUp } },
                { Vps.AutorangeBehavior.RangeUpAndDown, new EnumValueInformation {Enabled = true, ValueAsString = Strings.RangeUpAndDown } }
            };

            AutorangeBehavior = AttributeFactory.CreateEnumAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehaviorBasedOnChannelType,
                new HelpSource("Vps.Channel.AutorangeBehavior"),
                autorangeBehaviorInformation,
                Vps.AutorangeBehavior.RangeUpToLimitThenDown);

            AutorangeMinimumVoltageRange = AttributeFactory.CreateDoubleCoercibleAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehaviorBasedOnChannelType,
                new HelpSource("Vps.Channel.AutorangeMinimumVoltageRange"),
                SourceCapabilities.VoltageLimitRangeDefault.Minimum,
                SourceCapabilities.VoltageLimitRangeDefault.Maximum,
                SourceCapabilities.VoltageLimitRangeDefault.Minimum,
                DoubleAttribute.GetPercentageIntervalForValue(
                    defaultValue: SourceCapabilities.VoltageLimitRangeDefault.Minimum,
                    percentageForInterval: .05),
                Constants.DoubleValueFormatterForVoltage.Duplicate());

            AutorangeMinimumCurrentRange = AttributeFactory.CreateDoubleCoercibleAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehaviorBasedOnChannelType,
                new HelpSource("Vps.Channel.AutorangeMinimumCurrentRange"),
                SourceCapabilities.AmperageLimitRangeDefault.Minimum,
                SourceCapabilities.AmperageLimitRangeDefault.Maximum,
                SourceCapabilities.AmperageLimitRangeDefault.Minimum,
                CustomValueFormatterUtility.GetDefaultIntervalForAmperageAttributes(SourceCapabilities.AmperageLimitRangeDefault.Minimum, SourceCapabilities),
                Constants.DoubleValueFormatterForAmperage.Duplicate());

            // Every MergedChannels value is offered, with its enum name as display text.
            var mergedChannelsInformation = Enum.GetValues(typeof(MergedChannels)).Cast<MergedChannels>().ToDictionary(x => x, x => x.ToString());

            MergedChannels = AttributeFactory.CreateEnumAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehaviorBasedOnChannelType,
                null,
                mergedChannelsInformation,
                Vps.MergedChannels.None);

            // This readback is common for attributes of both SourceAndSampleChannel and WaveformAcquisitionChannel classes
            IsReadbackValueObsolete = AttributeFactory.CreateBooleanAttribute(
                AttributeAccessBehavior.AlwaysReadOnly,
                UpdateBehavior.OnDemand,
                new HelpSource("Vps.SourceAndSampleChannel.ReadbackValueObsolete"),
                false);

            // Sweeping attributes are not included in Channel class since waveformAcquisition does not have these attributes

            LcrConfiguration = new LcrConfiguration(SourceCapabilities, SupportsLcrOperatingMode, channelFunction);

            ActiveFunction = CreateActiveFunctionAttribute(channelFunction);

            _displayColor = AttributeFactory.CreateStringAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehaviorBasedOnChannelType,
                new HelpSource("Vps.Channel.DisplayColor"),
                PlotColor.CurrentValue);
            // A new channel plots with a 3-pixel line.
            PlotThickness.CurrentValue = Constants.DefaultPlotThickness;

            TransientResponseConfiguration = new TransientResponseConfiguration(SourceIdInfo, DeviceCapabilities, UpdateBehaviorBasedOnChannelType, channelFunction);

            OperatingMode = CreateOperatingModeAttribute();
        }

        protected Channel(Channel clone, IChannelCollection channelCollection)
            : base(clone, channelCollection)
        {
            // The parent collection must be an InstrumentMemento. The clone uses the parent's
            // shared line frequency and overranging attributes instead of copies.
            var parent = (InstrumentMemento)channelCollection;
            EnableOverranging = parent.EnableOverranging;
            PowerLineFrequency = parent.PowerLineFrequency;

            Source = clone.Source.Duplicate();

            PreviousApertureTimeUnit = clone.PreviousApertureTimeUnit;
            PreviousPowerLineFrequency = clone.PreviousPowerLineFrequency;

            VoltageLevelRange = clone.VoltageLevelRange.Duplicate();
            AmperageLevelRange = clone.AmperageLevelRange.Duplicate();
            VoltageLimitRange = clone.VoltageLimitRange.Duplicate();
            AmperageLimitRange = clone.AmperageLimitRange.Duplicate();
            AmperageLimit = clone.AmperageLimit.Duplicate();
            VoltageLimit = clone.VoltageLimit.Duplicate();
            // The coercion hooks must be attached again, because they point at this instance's
            // members.
            AssignOnTheFlyCoerceValueFunctions((AmperageLimitAttribute)AmperageLimit, (VoltageLimitAttribute)VoltageLimit);

            MeasurementReadbacks = clone.MeasurementReadbacks.Duplicate();

            Timestamp = clone.Timestamp.Duplicate();

            PowerMeasurementValue = clone.PowerMeasurementValue.Duplicate();

            SourceDelay = clone.SourceDelay.Duplicate();

            // advanced configurable attributes
            ApertureTimeUnit = clone.ApertureTimeUnit.Duplicate();
            ApertureTimeMode = clone.ApertureTimeMode.Duplicate();
            ApertureTime = clone.ApertureTime.Duplicate();

            InCompliance = clone.InCompliance.Duplicate();

            InAcCompliance = clone.InAcCompliance.Duplicate();

            InDcCompliance = clone.InDcCompliance.Duplicate();

            SenseMode = clone.SenseMode.Duplicate();

            VoltageLevelAutorange = clone.VoltageLevelAutorange.Duplicate();
            VoltageLimitAutorange = clone.VoltageLimitAutorange.Duplicate();
            AmperageLevelAutorange = clone.AmperageLevelAutorange.Duplicate();
            AmperageLimitAutorange = clone.AmperageLimitAutorange.Duplicate();
            SmuMeasurementAutorange = clone.SmuMeasurementAutorange.Duplicate();
            AutorangeApertureTimeMode = clone.AutorangeApertureTimeMode.Duplicate();
            AutorangeMinimumApertureTime = clone.AutorangeMinimumApertureTime.Duplicate();
            AutorangeMinimumApertureTimeUnit = clone.AutorangeMinimumApertureTimeUnit.Duplicate();
            PreviousAutorangeApertureTimeUnit = clone.PreviousAutorangeApertureTimeUnit;
            AutorangeBehavior = clone.AutorangeBehavior.Duplicate();
            AutorangeMinimumVoltageRange = clone.AutorangeMinimumVoltageRange.Duplicate();
            AutorangeMinimumCurrentRange = clone.AutorangeMinimumCurrentRange.Duplicate();

            MergedChannels = clone.MergedChannels.Duplicate();

            IsReadbackValueObsolete = clone.IsReadbackValueObsolete.Duplicate();

            LcrConfiguration = clone.LcrConfiguration.Duplicate();

            ActiveFunction = clone.ActiveFunction.Duplicate();

            // The display colour attribute is the same instance as the clone's, not a copy.
            _displayColor = clone._displayColor;
            PlotThickness.CurrentValue = Convert.ToInt32(clone.PlotThickness.CurrentValue);
            TransientResponseConfiguration = clone.TransientResponseConfiguration.Duplicate();
            OperatingMode = clone.OperatingMode.Duplicate();

            // The filter list starts empty, while the capabilities object is shared with the
            // clone.
            RangesToFilterOut = new List<Range>();
            SourceCapabilities = clone.SourceCapabilities;
        }

        /// <summary>
        /// Gets the update behavior used for the attributes of this channel type.
        /// </summary>
        protected abstract UpdateBehavior UpdateBehaviorBasedOnChannelType { get; }

        /// <summary>
        /// Gets the update behavior used for the attributes that can change on the fly.
        /// </summary>
        protected abstract UpdateBehavior UpdateBehaviorForOnTheFlyAttributes { get; }

        /// <summary>
        /// Gets the default source delay for this channel type.
        /// </summary>
        protected abstract double DefaultValueOfSourceDelayBasedOnChannelType { get; }

        /// <summary>
        /// Gets the AmperageLimit attribute, which represents the maximum current in amps that the instrument can output on the specified channel.
        /// </summary>
        public IDoubleAttribute AmperageLimit { get; }

        /// <summary>
        /// Gets the VoltageLimit attribute, which represents the maximum voltage in volts that the instrument can output on the specified channel.
        /// </summary>
        public IDoubleAttribute VoltageLimit { get; }

        /// <summary>
        /// Gets the measurement readbacks
        /// </summary>
        public MeasurementReadbacks MeasurementReadbacks { get; }

        /// <summary>
        /// Gets the Timestamp attribute, which represents the timestamp of data read back from last task in pin map.
        /// </summary>
        public ITimestampAttribute Timestamp { get; }

        /// <summary>
        /// Gets the ApertureTimeUnit attribute, which represents the aperture time unit of the channels specified in the channel name string.
        /// </summary>
        public IEnumAttribute<ApertureTimeUnit> ApertureTimeUnit { get; }

        /// <summary>
        /// Gets the ApertureTime attribute, which represents the amount of time that the measure unit samples an input signal to calculate a measurement.
        /// </summary>
        public IDoubleAttribute ApertureTime { get; }

        /// <summary>
        /// Gets the Source Delay attribute, which represents the time between when the source unit is configured, and when the source unit is committed.
        /// </summary>
        public IDoubleAttribute SourceDelay { get; }

        /// <summary>
        /// Gets the ApertureTimeMode attribute, which determines whether the aperture time is automatically calculated based on the settings of all other options or manually specified.
        /// </summary>
        public IBooleanAttribute ApertureTimeMode { get; }

        /// <summary>
        /// Gets the InCompliance attribute, which represents whether the instrument is at a Voltage or Current limit.
        /// </summary>
        public IBooleanAttribute InCompliance { get; }

        /// <summary>
        /// Gets the InAcCompliance attribute, which represents whether the instrument is at AC component limit.
        /// </summary>
        public IBooleanAttribute InAcCompliance { get; }

        /// <summary>
        /// Gets the InDcCompliance attribute, which represents whether the instrument is at DC component limit.
        /// </summary>
        public IBooleanAttribute InDcCompliance { get; }

        /// <summary>
        /// Gets the OperatingModeFactory attribute, which represents the current operating mode in which the device is, i.e., whether it is sourcing a voltage, or sourcing a current, or measuring, or is idle.
        /// </summary>
        public IEnumAttribute<OperatingMode> OperatingMode { get; protected set; }

        /// <summary>
        /// Gets the SenseMode attribute, which indicates if the instrument should measure locally or make a remote measurement.
        /// </summary>
        public IEnumAttribute<SenseMode> SenseMode { get; }

        /// <summary>
        /// Gets the PowerMeasurementValue attribute, which represents the value of power in watts that the instrument has measured.
        /// </summary>
        public IDoubleAttribute PowerMeasurementValue { get; }

        /// <summary>
        /// Gets the VoltageLevelRange attribute, which is an array of voltage levels at which valid setpoint for Voltage Level Attribute lies.
        /// </summary>
        public IEnumAttribute<double> VoltageLevelRange { get; }

        /// <summary>
        /// Gets the AmperageLevelRange attribute, which is an array of current levels at which valid setpoint for Amperage Level Attribute lies.
        /// </summary>
        public IEnumAttribute<double> AmperageLevelRange { get; }

        /// <summary>
        /// Gets the VoltageLimitRange attribute, which is an array of voltage levels at which valid setpoint for Voltage Limit lies.
        /// </summary>
        public IEnumAttribute<double> VoltageLimitRange { get; }

        /// <summary>
        /// Gets the AmperageLimitRange attribute, which is an array of current levels at which valid setpoint for Amperage Limit lies.
        /// </summary>
        public IEnumAttribute<double> AmperageLimitRange { get; }

        /// <summary>
        /// Gets the VoltageLevelAutorange attribute, which indicates whether measure source entities automatically defines voltage level ranges.
        /// </summary>
        public IBooleanAttribute VoltageLevelAutorange { get; }

        /// <summary>
        /// Gets the VoltageLimitAutorange attribute, which indicates whether measure source entities automatically defines voltage limit ranges.
        /// </summary>
        public IBooleanAttribute VoltageLimitAutorange { get; }

        /// <summary>
        /// Gets the AmperageLevelAutorange attribute, which indicates whether measure source entities automatically defines current level ranges.
        /// </summary>
        public IBooleanAttribute AmperageLevelAutorange { get; }

        /// <summary>
        /// Gets the AmperageLimitAutorange attribute, which indicates whether measure source entities automatically defines current limit ranges.
        /// </summary>
        public IBooleanAttribute AmperageLimitAutorange { get; }

        /// <summary>
        /// Gets the SmuMeasurementAutorange attribute, which indicates whether SMU measurement instrument should perform automatic ranging for voltage and current measurements.
        /// </summary>
        public IBooleanAttribute SmuMeasurementAutorange { get; }

        /// <summary>
        /// Gets the AutorangeApertureTimeMode attribute, which determines whether minimum aperture time used during automatic measurement ranging is automatically derived from other instrument settings or manually specified by setting the AutorangeMinimumApertureTime attribute.
        /// </summary>
        public IBooleanAttribute AutorangeApertureTimeMode { get; }

        /// <summary>
        /// Gets the AutorangeApertureTime attribute, which represents the minimum amount of time that the measure unit samples an input signal to calculate a measurement during automatic measurement ranging operation.
        /// </summary>
        public IDoubleAttribute AutorangeMinimumApertureTime { get; }

        /// <summary>
        /// Gets the AutorangeApertureTimeUnit attribute, which represents the UNIT of the minimum aperture time setting used during automatic measurement ranging operation.
        /// </summary>
        public IEnumAttribute<ApertureTimeUnit> AutorangeMinimumApertureTimeUnit { get; }

        /// <summary>
        /// Gets the AutorangeBehavior attribute, which determines how the device automatically ranges the voltage and current measurements.
        /// </summary>
        public IEnumAttribute<AutorangeBehavior> AutorangeBehavior { get; }

        /// <summary>
        /// Gets the AutorangeMinimumVoltageRange attribute, which represents the minimum range which the instrument uses to measure the voltage during the automatic measurement ranging operation.
        /// </summary>
        public IDoubleAttribute AutorangeMinimumVoltageRange { get; }

        /// <summary>
        /// Gets the AutorangeMinimumCurrentRange attribute, which represents the minimum range which the instrument uses to measure the current during the automatic measurement ranging operation.
        /// </summary>
        public IDoubleAttribute AutorangeMinimumCurrentRange { get; }

        /// <summary>
        /// Gets the MergedChannels attribute, which represents the channels that have Gang Mode and Bypass Relay enabled.
        /// </summary>
        public IEnumAttribute<MergedChannels> MergedChannels { get; }

        /// <summary>
        /// Gets the attribute specifying whether the readback values are obsolete.
        /// </summary>
        public IBooleanAttribute IsReadbackValueObsolete { get; }

        /// <summary>
        /// Gets the configurable LCR measurement options.
        /// </summary>
        public LcrConfiguration LcrConfiguration { get; }

        /// <summary>
        /// Gets the ActiveFunction attribute, which determines the active function of the channel.
        /// </summary>
        public override IEnumAttribute<string> ActiveFunction { get; protected set; }

        /// <summary>
        /// Gets or sets the previous value of the ApertureTimeUnit Attribute.
        /// </summary>
        public ApertureTimeUnit PreviousApertureTimeUnit { get; set; }

        /// <summary>
        /// Gets or sets the previous value of the PowerLineFrequency Attribute.
        /// </summary>
        public PowerLineFrequency PreviousPowerLineFrequency { get; set; }

        /// <summary>
        /// Gets or sets the previous value of the AutorangeApertureTimeUnit Attribute.
        /// </summary>
        public ApertureTimeUnit PreviousAutorangeApertureTimeUnit { get; set; }

        /// <summary>
        /// Gets a value indicating whether the model in this channel supports autorange.
        /// </summary>
        public bool SupportsAutoRange =>
            DeviceCapabilities.SupportsAutoRangeForSource(SourceIdInfo);

        /// <summary>
        /// Gets a value indicating whether the model in this channel supports measurement autorange.
        /// </summary>
        public bool SupportsSmuMeasurementAutorange =>
            DeviceCapabilities.SupportsSmuMeasurementAutoRangeForSource(SourceIdInfo);

        /// <summary>
        /// Gets a value indicating whether the model in this channel supports LCR Mode
        /// </summary>
        public bool SupportsLcrOperatingMode => DeviceCapabilities.GetSupportedOperatingModes(SourceIdInfo).Contains(global::NationalInstruments.InstrumentFramework.Vps.OperatingMode.LCR);

        /// <summary>
        /// Gets the display color for the plot preview.
        /// </summary>
        public IStringAttribute DisplayColor
        {
            get
            {
                // If channel is idle we do not want to display colors in the plot preview. So we return a hex string with all alpha and no color
                _displayColor.CurrentValue = OperatingMode.CurrentValue != global::NationalInstruments.InstrumentFramework.Vps.OperatingMode.Idle ? PlotColor.CurrentValue : "#00FFFFFF";
                return _displayColor;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the Source is Downloaded.
        /// </summary>
        public bool IsSourceInUse
        {
            get
            {
                // Only an available device is queried. A missing device always reports the source
                // as not in use.
                if (DevicePresence != DevicePresence.Available)
                {
                    return false;
                }

                var capability = (ISourceCapabilities)DeviceCapabilities.CapabilitiesForSource(SourceIdInfo);
                return capability.IsSourceInUse;
            }
        }

        /// <summary>
        /// Gets the power line frequency attribute
        /// </summary>
        public IEnumAttribute<PowerLineFrequency> PowerLineFrequency { get; }

        /// <summary>
        /// Gets the enable overranging attribute
        /// </summary>
        public IBooleanAttribute EnableOverranging { get; }

        /// <summary>
        /// Gets the transient response configuration
        /// </summary>
        public TransientResponseConfiguration TransientResponseConfiguration { get; }

        /// <summary>
        /// Gets a list of ranges to filter out from the ranges attributes
        /// </summary>
        public IList<Range> RangesToFilterOut { get; }

        /// <summary>
        /// Gets the source capabilities
        /// </summary>
        public ISourceCapabilities SourceCapabilities { get; }

        protected override bool AllowAutomaticSourceSwitchWhenSourceUnsupported => true;

        /// <summary>
        /// Collects the attributes of this channel that are exported to TestStand.
        /// </summary>
        public abstract override IEnumerable<IAttributeDisplayInformation> CollectAttributesForTestStandExport();

        /// <summary>
        /// Gets the ranges appropriate to pin and ganging configuration.
        /// </summary>
        public static IEnumerable<Range> GetSupportedRanges(IEnumerable<IRange> possibleRanges, bool includePulsingRanges, GangingConfiguration gangingConfiguration)
        {
            IList<Range> ranges;
            switch (gangingConfiguration)
            {
                case GangingConfiguration.X1:
                default:
                    // Unknown ganging values fall back to the single-channel (X1) ranges.
                    ranges = possibleRanges.Cast<Range>().Where(range => range.GangingConfiguration == GangingConfiguration.X1).ToList();
                    break;
                case GangingConfiguration.X2:
                    ranges = possibleRanges.Cast<Range>().Where(range => range.GangingConfiguration == GangingConfiguration.X2).ToList();
                    break;
                case GangingConfiguration.X4:
                    ranges = possibleRanges.Cast<Range>().Where(range => range.GangingConfiguration == GangingConfiguration.X4).ToList();
                    break;
            }

            var pulsingRanges = ranges.Where(range => range.PulsingOnly).ToList();
            var constantOutputRanges = ranges.Except(pulsingRanges).ToList();

            if (!includePulsingRanges)
            {
                // Without pulsing, only ranges usable for constant output are returned. An empty
                // input gives an empty list.
                return constantOutputRanges;
            }

            // Each pulsing range replaces any constant-output range whose maximum matches within
            // tolerance. The result then has one entry per maximum, and the pulsing variant wins.
            // Constant-output-only ranges are then removed, because pulsing was requested.
            foreach (var pulsingRange in pulsingRanges)
            {
                constantOutputRanges.RemoveAll(range => EqualityUtility.EqualWithinTolerance(range.Maximum, pulsingRange.Maximum));
                constantOutputRanges.Add(pulsingRange);
            }

            constantOutputRanges.RemoveWhere(range => range.ConstantOutputModeOnly);

            return constantOutputRanges;
        }

        /// <summary>
        /// Gets the ranges appropriate to pin and ganging configuration.
        /// </summary>
        public IEnumerable<Range> GetSupportedRanges(IEnumerable<IRange> possibleRanges, bool includePulsingRanges)
        {
            return GetSupportedRanges(possibleRanges, includePulsingRanges, MergedChannels.CurrentValue.ToGangingConfiguration());
        }

        /// <summary>
        /// Queries instrument for the channel's settings.
        /// </summary>
        public void QueryConfiguration(IDriverOperations driverOperations, BatchedAttributeSetter attributeSetter)
        {
            var sourceName = Source.CurrentValue;
            // A disabled channel stops the query here, and no other setting is read. Only a
            // channel in SourceAndSample function is marked disabled and idle; a sweep channel
            // keeps its state.
            if (!driverOperations.QueryChannelEnabled(sourceName))
            {
                // Model changes are queued through the batched setter instead of being applied
                // directly, so events are raised together once the query finishes.
                attributeSetter.AddAction(
                    () =>
                    {
                        if (ActiveFunction.CurrentValue.Equals(ChannelFunction.SourceAndSample.ToString()))
                        {
                            Enabled.CurrentValue = false;
                            OperatingMode.CurrentValue = global::NationalInstruments.InstrumentFramework.Vps.OperatingMode.Idle;
                        }
                    },
                    queueEvents: true);
                return;
            }

            var operatingMode = driverOperations.QueryOperatingMode(sourceName);

            // If the current operating mode is an LCR sweep mode, preserve it.
            // LCR sweeps are not queryable.
            // LCR dc bias sweeps are not queryable.
            if (operatingMode.IsLcrMode() && OperatingMode.CurrentValue.IsLcrSweepMode())
            {
                operatingMode = OperatingMode.CurrentValue;
            }

            attributeSetter.AddSetter(operatingMode, OperatingMode, true);
            // Only the limit that matters for the mode is read back. Voltage modes report a
            // current limit range, and current modes report a voltage limit range.
            if (operatingMode.IsDcVoltageOrListVoltageMode())
            {
                driverOperations.QueryAmperageLimitRange(sourceName, out var amperageLimitRange);
                driverOperations.QueryAmperageLimitAutorange(sourceName, out var isAmperageLimitAutorange);

                attributeSetter.AddAction(
                    () =>
                    {
                        AmperageLimitAutorange.CurrentValue = isAmperageLimitAutorange;
                        AmperageLimitRange.CurrentValue = amperageLimitRange;
                        // Setpoints are re-bounded after the new range arrives; otherwise they
                        // would keep the limits of the previous range.
                        UpdateSetpointsBasedOnRange();
                    },
                    queueEvents: true);
            }

            if (operatingMode.IsDcAmperageOrListAmperageMode())
            {
                driverOperations.QueryVoltageLimitAutorange(sourceName, out var isVoltageLimitAutorange);
                driverOperations.QueryVoltageLimitRange(sourceName, out var voltageLimitRange);

                attributeSetter.AddAction(
                    () =>
                    {
                        VoltageLimitAutorange.CurrentValue = isVoltageLimitAutorange;
                        VoltageLimitRange.CurrentValue = voltageLimitRange;
                        UpdateSetpointsBasedOnRange();
                    },
                    queueEvents: true);
            }

            QueryAdvancedParameters(driverOperations, attributeSetter);
            QueryConfigurationBasedOnChannelType(driverOperations, attributeSetter);
        }

        /// <summary>
        /// Gets the attributes on this channel that cause the UI layout to be updated.
        /// </summary>
        public override IEnumerable<IAttribute> GetChannelAttributesCausingLayoutChange()
        {
            var attributes = new List<IAttribute>()
            {
                Source,
                OperatingMode,
                Alias,
                ApertureTimeMode,
                AmperageLimitAutorange,
                AmperageLevelAutorange,
                VoltageLimitAutorange,
                VoltageLevelAutorange,
                SmuMeasurementAutorange,
                AutorangeApertureTimeMode,
            };

            attributes.AddRange(PinSiteConfiguration.GetAttributesCausingLayoutChange());
            attributes.AddRange(LcrConfiguration.GetAttributesCausingLayoutChange());

            return attributes;
        }

        /// <summary>
        /// Update operating mode list based on instrument debug state
        /// </summary>
        public void UpdateOperatingModeListBasedOnDebugState(InstrumentDebugState instrumentDebugState)
        {
            // List mode can be supported only in non-debug (no debug or export) cases.
            var isListSupported = instrumentDebugState == InstrumentDebugState.None;

            var possibleOperatingModes = OperatingMode.SupportedEnumValueInformationPairs;

            // The Idle choice is enabled only outside debugging and export.
            foreach (var supportedOperatingModeMapping in possibleOperatingModes)
            {
                if (supportedOperatingModeMapping.Key == global::NationalInstruments.InstrumentFramework.Vps.OperatingMode.Idle)
                {
                    supportedOperatingModeMapping.Value.Enabled = isListSupported;
                }
            }

            // While a list mode is selected, the list modes are left untouched, so the current
            // value stays selectable.
            if (OperatingMode.CurrentValue.IsListMode())
            {
                return;
            }

            foreach (var supportedOperatingModeMapping in possibleOperatingModes)
            {
                if (supportedOperatingModeMapping.Key.IsListMode())
                {
                    // List modes are enabled only when there is no debug or export state.
                    supportedOperatingModeMapping.Value.Enabled = isListSupported;
                }
            }
        }

        /// <summary>
        /// Returns whether the given channel matches the connection on the given source.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <returns>true, if the channel matches the connection, false otherwise.</returns>
        public override bool MatchesPinMapConnection(IConnection connection)
        {
            // This channel can represent sourceChannel or sampleChannel
            return base.MatchesPinMapConnection(connection) &&
                connection.Instrument.InstrumentType.Equals("NIDCPowerInstrument", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Gets the selected range structure from the given ranges, when the current range value is the maximum value in the range structure.
        /// </summary>
        internal IRange GetSelectedRangeForAttribute(IEnumerable<IRange> ranges, IEnumAttribute<double> rangeAttribute)
        {
            // ToDictionary throws if two ranges share the same maximum. First throws if no range
            // maximum matches the rounded value, so the ranges must be non-empty and have distinct
            // maxima.
            var rangeDictionary = ranges.ToDictionary(key => key.Maximum, value => value.Maximum);
            var roundedRange = rangeAttribute.RoundToNearest(rangeDictionary, rangeAttribute.CurrentValue);

            return ranges.First(range => EqualityUtility.EqualWithinTolerance(roundedRange, range.Maximum));
        }

        internal IRange CreateAutorange(IEnumerable<Range> ranges)
        {
            // First() throws on an empty list, so at least one supported range is required. The
            // auto range spans the lowest minimum to the highest maximum of all ranges, and
            // likewise for the overrange bounds. It takes its type and units from the first entry.
            var supportedRangeList = ranges.ToList();
            var rangeType = supportedRangeList.First().RangeType;
            var minimum = supportedRangeList.Select(range => range.Minimum).MinOrDefault(0);
            var maximum = supportedRangeList.Select(range => range.Maximum).MaxOrDefault(0);
            var minimumOverRange = supportedRangeList.Select(range => range.MinimumOverRange).MinOrDefault(0);
            var maximumOverRange = supportedRangeList.Select(range => range.MaximumOverRange).MaxOrDefault(0);
            var unit = supportedRangeList.First().Units;
            return RangeFactory.CreateRange(minimum, maximum, unit, global::NationalInstruments.InstrumentFramework.Resources.Strings.Auto, minimumOverRange, maximumOverRange, pulsingOnly: false, gangingConfiguration: MergedChannels.CurrentValue.ToGangingConfiguration(), constantOutputModeOnly: false, supportsOutputOverranging: supportedRangeList.Any(range => range.SupportsOutputOverranging), rangeType: rangeType, autoRange: true);
        }

        /// <summary>
        /// Update the value and range of a setpoint attribute based on a selected range.
        /// </summary>
        internal void UpdateSetpointBasedOnRange(IDoubleAttribute setpoint, IRange setpointRange, bool autoRange, IEnumerable<IRange> rangeList)
        {
            var range = (Range)setpointRange;
            var coercedSetpointValue = setpoint.CurrentValue;
            OperatingModeUtility.UpdateSupportedPrefixesBasedOnRange(setpoint, setpointRange, autoRange, rangeList);

            OperatingModeUtility.GetMinAndMaxForSetPointRange(setpointRange, EnableOverranging.CurrentValue, out var minimum, out var maximum);

            // Only bipolar symmetric ranges with a non-zero minimum get the rare-case clamping of
            // the dead band around zero. For a zero minimum, or for other ranges, the attribute
            // does its own coercion.
            if (!range.Minimum.Equals(0) && range.RangeType == RangeType.BipolarSymmetric)
            {
                // When range is zero, overranging checks should not be done.
                UpdateSetpointForRareCases(ref minimum, ref maximum, ref coercedSetpointValue, range);
                // The value passed here has already been clamped into [minimum, maximum] by
                // UpdateSetpointForRareCases.
                setpoint.UpdateRangeAndValue(coercedSetpointValue, minimum, maximum, setpoint.Units);
            }
            else
            {
                setpoint.UpdateRangeAndValue(setpoint.CurrentValue, minimum, maximum, setpoint.Units);
                ((DoubleCoercibleAttribute)setpoint).UpdateCoercedValue();
            }
        }

        /// <summary>
        /// Updates the setpoints of this channel based on the selected ranges.
        /// </summary>
        internal abstract void UpdateSetpointsBasedOnRange();

        /// <summary>
        /// Updates the formatting of the measurement attributes.
        /// </summary>
        internal abstract void UpdateMeasurementAttributesFormatting();

        /// <summary>
        /// Gets the on-the-fly attribute containers to register.
        /// </summary>
        internal abstract IDictionary<IAttribute, IOnTheFlyDriverAttributeContainer> OnTheFlyAttributeContainersToRegister();

        /// <summary>
        /// Gets the on-the-fly attributes to unregister.
        /// </summary>
        internal abstract IEnumerable<IAttribute> OnTheFlyAttributeContainersToUnregister();

        /// <summary>
        /// Updates the attributes and coerces them if needed.
        /// </summary>
        internal abstract bool UpdateAndTryCoerceAttributesIfNeeded(InstrumentDebugState instrumentDebugState, SmuMode smuMode);

        /// <summary>
        /// Resets the measurements.
        /// </summary>
        internal void ResetMeasurements()
        {
            var currentMeasurementReadback = MeasurementReadbacks.GetReadback(MeasurementType.SmuCurrent);
            var voltageMeasurementReadback = MeasurementReadbacks.GetReadback(MeasurementType.SmuVoltage);

            // NaN with unbounded ranges marks the readbacks as empty until the next acquisition,
            // and the compliance flags are cleared with them.
            currentMeasurementReadback.UpdateRangeAndValue(double.NaN, double.NegativeInfinity, double.PositiveInfinity, UnitsFactory.CreateMetricUnits(Units.Amperes));
            voltageMeasurementReadback.UpdateRangeAndValue(double.NaN, double.NegativeInfinity, double.PositiveInfinity, UnitsFactory.CreateMetricUnits(Units.Volts));
            PowerMeasurementValue.UpdateRangeAndValue(double.NaN, double.NegativeInfinity, double.PositiveInfinity, UnitsFactory.CreateMetricUnits(Units.Watts));

            InCompliance.CurrentValue = false;
            InAcCompliance.CurrentValue = false;
            InDcCompliance.CurrentValue = false;
            IsReadbackValueObsolete.CurrentValue = false;
        }

        /// <summary>
        /// Calculate Aperture time based on ApertureTimeUnit.
        /// </summary>
        /// <returns> aperture time in seconds</returns>
        internal double CalculateApertureTimeInSeconds()
        {
            var apertureTime = ApertureTime.CurrentValue;
            var apertureTimeUnit = ApertureTimeUnit.CurrentValue;
            var powerLineFrequency = PowerLineFrequency.CurrentValue;

            if (apertureTimeUnit == global::NationalInstruments.InstrumentFramework.Vps.ApertureTimeUnit.PowerLineCycles)
            {
                // Converts cycles to seconds: 1 PLC at 60 Hz gives 1/60 ≈ 0.0167 s, and 1 PLC at
                // 50 Hz gives 0.02 s. The enum value is used as the frequency in hertz.
                return ApertureTime.CurrentValue / (double)powerLineFrequency;
            }

            return apertureTime;
        }

        internal void UpdateApertureTimeConfiguration()
        {
            var apertureRange = DeviceCapabilities.MeasurementCapabilitiesForSource(SourceIdInfo).ApertureTimeRange;
            if (ApertureTimeMode.CurrentValue)
            {
                var instrumentMemento = (InstrumentMemento)ChannelCollection;
                if (instrumentMemento.SmuMode.CurrentValue == SmuMode.SourceAndSample)
                {
                    // The capability range is in seconds, so multiplying by the line frequency
                    // expresses it in cycles. For example, a 1 µs to 1 s range at 60 Hz becomes
                    // 0.00006 to 60 PLC.
                    var minRange = (int)PowerLineFrequency.CurrentValue * apertureRange.Minimum;
                    var maxRange = (int)PowerLineFrequency.CurrentValue * apertureRange.Maximum;
                    // Auto mode in DC always resets the value to the 1 PLC default, and any manual
                    // value is overwritten.
                    ApertureTime.UpdateRangeAndValue(DefaultApertureTimeInPLCForSourceAndSample, minRange, maxRange, UnitsFactory.CreateMetricUnits(Units.Hertz, new List<MetricPrefix> { MetricPrefix.Micro }));
                    ApertureTimeUnit.CurrentValue = global::NationalInstruments.InstrumentFramework.Vps.ApertureTimeUnit.PowerLineCycles;
                }
                else if (instrumentMemento.SmuMode.CurrentValue == SmuMode.WaveformAcquisition)
                {
                    // In waveform acquisition, auto mode uses the shortest aperture the hardware
                    // allows, expressed in seconds.
                    var apertureTimeForWaveformAcquisition = apertureRange.Minimum;
                    ApertureTime.UpdateRangeAndValue(apertureTimeForWaveformAcquisition, apertureRange.Minimum, apertureRange.Maximum, UnitsFactory.CreateMetricUnits(Units.Seconds, new List<MetricPrefix> { MetricPrefix.Pico, MetricPrefix.Nano, MetricPrefix.Micro, MetricPrefix.Milli }));
                    ApertureTimeUnit.CurrentValue = global::NationalInstruments.InstrumentFramework.Vps.ApertureTimeUnit.Seconds;
                }
            }

            // If we are using auto mode for aperture time, no need to update units in the measure unit
            if (ApertureTimeMode.CurrentValue && !_apertureTimeReconfigurationRequired)
            {
                return;
            }

            var isPowerLineFrequencyChanged = !(PreviousPowerLineFrequency == PowerLineFrequency.CurrentValue);
            var isTimeUnitChanged = !(PreviousApertureTimeUnit == ApertureTimeUnit.CurrentValue);

            // Nothing has changed since the last run, so the range and value are left alone to
            // avoid re-coercing a value the user set.
            if (!isTimeUnitChanged && !isPowerLineFrequencyChanged && !_apertureTimeReconfigurationRequired)
            {
                return;
            }

            // The flag is cleared before the update, so the forced reconfiguration happens only
            // once per load.
            _apertureTimeReconfigurationRequired = false;

            // True when there is nothing to convert: no previous unit was recorded, the line
            // frequency changed (the value is then kept rather than rescaled), or the unit is
            // unchanged. Only a real unit change with the same line frequency triggers the
            // multiply or divide below.
            var keepApertureTimeValue = PreviousApertureTimeUnit == global::NationalInstruments.InstrumentFramework.Vps.ApertureTimeUnit.None || isPowerLineFrequencyChanged || !isTimeUnitChanged;

            if (ApertureTimeUnit.CurrentValue == global::NationalInstruments.InstrumentFramework.Vps.ApertureTimeUnit.PowerLineCycles)
            {
                // When the unit has just switched from seconds to power line cycles, the stored
                // value is still in seconds and is converted by multiplying by the line frequency;
                // for example, 0.02 s at 50 Hz becomes 1 PLC. If the previous unit was None, the
                // line frequency changed, or the unit did not change, the current value is kept as
                // it is.
                var newValue = keepApertureTimeValue ? ApertureTime.CurrentValue : (int)PowerLineFrequency.CurrentValue * ApertureTime.CurrentValue;
                var minRange = (int)PowerLineFrequency.CurrentValue * apertureRange.Minimum;
                var maxRange = (int)PowerLineFrequency.CurrentValue * apertureRange.Maximum;
                ApertureTime.UpdateRangeAndValue(newValue, minRange, maxRange, UnitsFactory.CreateMetricUnits(Units.Hertz, new List<MetricPrefix> { MetricPrefix.Micro }));
                ApertureTime.CoerceAndUpdateValue(newValue);
            }
            else
            {
                // This is the reverse conversion. When the unit has just switched from power line
                // cycles to seconds, the value is divided by the line frequency; for example, 2
                // PLC at 60 Hz becomes about 0.0333 s. The integer cast of the frequency enum is
                // its value in hertz.
                var newValue = keepApertureTimeValue ? ApertureTime.CurrentValue : ApertureTime.CurrentValue / (int)PowerLineFrequency.CurrentValue;
                ApertureTime.UpdateRangeAndValue(newValue, apertureRange.Minimum, apertureRange.Maximum, UnitsFactory.CreateMetricUnits(Units.Seconds, new List<MetricPrefix> { MetricPrefix.Pico, MetricPrefix.Nano, MetricPrefix.Micro, MetricPrefix.Milli }));
            }
        }

        internal void UpdateAutorangeApertureTimeConfiguration()
        {
            var apertureRange = DeviceCapabilities.MeasurementCapabilitiesForSource(SourceIdInfo).ApertureTimeRange;

            if (AutorangeApertureTimeMode.CurrentValue)
            {
                // In auto mode the autorange minimum aperture is reset to 0 with a range of the
                // hardware minimum, in cycles, up to 1 PLC. The value 0 lies below minRange, so it
                // is left to the attribute's own coercion.
                var minRange = (int)PowerLineFrequency.CurrentValue * apertureRange.Minimum;
                const double maxRange = 1D;
                AutorangeMinimumApertureTime.UpdateRangeAndValue(0, minRange, maxRange, UnitsFactory.CreateMetricUnits(Units.Hertz, new List<MetricPrefix> { MetricPrefix.Micro }));
                AutorangeMinimumApertureTimeUnit.CurrentValue = global::NationalInstruments.InstrumentFramework.Vps.ApertureTimeUnit.PowerLineCycles;
            }

            // If we are using auto mode for aperture time, no need to update units in the measure unit
            if (AutorangeApertureTimeMode.CurrentValue && !_autorangeApertureTimeReconfigurationRequired)
            {
                return;
            }

            var isPowerLineFrequencyChanged = !(PreviousPowerLineFrequency == PowerLineFrequency.CurrentValue);
            var isTimeUnitChanged = !(PreviousAutorangeApertureTimeUnit == AutorangeMinimumApertureTimeUnit.CurrentValue);

            if (!isTimeUnitChanged && !isPowerLineFrequencyChanged && !_autorangeApertureTimeReconfigurationRequired)
            {
                return;
            }

            _autorangeApertureTimeReconfigurationRequired = false;

            // Same rule as the main aperture time: keep the value unless the unit changed while
            // the line frequency stayed the same.
            var keepApertureTimeValue = PreviousAutorangeApertureTimeUnit == global::NationalInstruments.InstrumentFramework.Vps.ApertureTimeUnit.None || isPowerLineFrequencyChanged || !isTimeUnitChanged;

            if (AutorangeMinimumApertureTimeUnit.CurrentValue == global::NationalInstruments.InstrumentFramework.Vps.ApertureTimeUnit.PowerLineCycles)
            {
                // This mirrors the main aperture conversion. Seconds are multiplied by the line
                // frequency to get PLC only when the unit really changed; for example, 0.01 s at
                // 50 Hz becomes 0.5 PLC.
                var newValue = keepApertureTimeValue ? AutorangeMinimumApertureTime.CurrentValue : (int)PowerLineFrequency.CurrentValue * AutorangeMinimumApertureTime.CurrentValue;
                var minRange = (int)PowerLineFrequency.CurrentValue * apertureRange.Minimum;
                var maxRange = 1D;
                AutorangeMinimumApertureTime.UpdateRangeAndValue(newValue, minRange, maxRange, UnitsFactory.CreateMetricUnits(Units.Hertz, new List<MetricPrefix> { MetricPrefix.Micro }));
                AutorangeMinimumApertureTime.CoerceAndUpdateValue(newValue);
            }
            else
            {
                // PLC are divided by the line frequency to get seconds only when the unit really
                // changed. The upper bound is one line cycle in seconds, 1/60 ≈ 16.7 ms at 60 Hz,
                // which matches the 1 PLC maximum used for the PLC unit.
                var newValue = keepApertureTimeValue ? AutorangeMinimumApertureTime.CurrentValue : AutorangeMinimumApertureTime.CurrentValue / (int)PowerLineFrequency.CurrentValue;
                AutorangeMinimumApertureTime.UpdateRangeAndValue(newValue, apertureRange.Minimum, 1 / (double)PowerLineFrequency.CurrentValue, UnitsFactory.CreateMetricUnits(Units.Seconds, new List<MetricPrefix> { MetricPrefix.Pico, MetricPrefix.Nano, MetricPrefix.Micro, MetricPrefix.Milli }));
            }
        }

        /// <summary>
        /// Sets values for attributes using the queried measurement autorange settings, after converting them to proper units and Autorange Aperture time unit.
        /// </summary>
        internal void UpdateAutorangeApertureTimeConfigurationFromQuery(SmuMeasurementAutorangeSettings autorangeSettings)
        {
            double minimumApertureTimeQueried = autorangeSettings.MinimumApertureTime;
            bool isAutoApertureTimeMode = autorangeSettings.IsAutoApertureTimeMode;
            var minimumApertureTimeUnitQueried = autorangeSettings.MinimumApertureTimeUnit;
            // A NaN minimum aperture means the setting was not reported, so the autorange aperture
            // attributes keep their values.
            if (AutorangeMinimumApertureTime.Available && !double.IsNaN(minimumApertureTimeQueried))
            {
                AutorangeApertureTimeMode.CurrentValue = isAutoApertureTimeMode;
                var instrumentMemento = (InstrumentMemento)ChannelCollection;
                // In standalone or control mode the queried value is kept as it is. Otherwise its
                // range is derived from the queried unit.
                if (instrumentMemento.MonitorMode.CurrentValue.IsStandaloneMode(instrumentMemento.DebugStatus.CurrentValue) || instrumentMemento.MonitorMode.CurrentValue.IsControlMode(instrumentMemento.DebugStatus.CurrentValue))
                {
                    //Checks meant for protecting standalone mode which can have no instruments until base files are loaded.
                    AutorangeMinimumApertureTime.CurrentValue = minimumApertureTimeQueried;
                    AutorangeMinimumApertureTime.UpdateIntervalBasedOnCurrentValue();
                }
                else
                {
                    var apertureRange = DeviceCapabilities.MeasurementCapabilitiesForSource(SourceIdInfo).ApertureTimeRange;

                    if (minimumApertureTimeUnitQueried == global::NationalInstruments.InstrumentFramework.Vps.ApertureTimeUnit.PowerLineCycles)
                    {
                        var minRange = (int)PowerLineFrequency.CurrentValue * apertureRange.Minimum;
                        const double maxRange = 1D;
                        // In PLC, the range runs from the hardware minimum in cycles up to 1
                        // cycle.
                        AutorangeMinimumApertureTime.UpdateRangeAndValue(minimumApertureTimeQueried, minRange, maxRange, UnitsFactory.CreateMetricUnits(Units.Hertz));
                    }
                    else
                    {
                        // In seconds, the range runs from the hardware minimum up to one line
                        // period.
                        AutorangeMinimumApertureTime.UpdateRangeAndValue(minimumApertureTimeQueried, apertureRange.Minimum, 1 / (double)PowerLineFrequency.CurrentValue, UnitsFactory.CreateMetricUnits(Units.Seconds));
                    }
                }
                // Recording the queried unit as the previous unit means the next configuration
                // pass sees no unit change and does not rescale the queried value.
                AutorangeMinimumApertureTimeUnit.CurrentValue = minimumApertureTimeUnitQueried;
                PreviousAutorangeApertureTimeUnit = minimumApertureTimeUnitQueried;
            }
        }

        internal static void UpdateMeasurementAutorangeMinimumRangeAttribute(IDoubleAttribute minRangeAttribute, IBooleanAttribute limitAutorangeAttribute, IDoubleAttribute limitAttribute, IEnumAttribute<double> rangeLimitAttribute)
        {
            // The upper bound is the selected limit range, or the limit value itself when limit
            // autorange is on, because no fixed range applies then. The lower bound is the limit's
            // own minimum.
            var minimumRange = limitAttribute.Minimum;
            var maximumRange = rangeLimitAttribute.CurrentValue;
            if (limitAutorangeAttribute.CurrentValue)
            {
                maximumRange = limitAttribute.CurrentValue;
            }

            CustomValueFormatterUtility.UpdatePrefixesForDoubleAttribute(minRangeAttribute, minimumRange, maximumRange);
            minRangeAttribute.UpdateRange(minimumRange, maximumRange, minRangeAttribute.Units);
            // The current value is re-coerced after the range changes, so it cannot remain outside
            // the new bounds.
            minRangeAttribute.CoerceAndUpdateValue(minRangeAttribute.CurrentValue);
        }

        /// <summary>
        /// Configures the LCR Compensation Options
        /// </summary>
        internal void UpdateLcrCompensationConfiguration(IDriverOperations driverOperations, string sourceName)
        {
            var lcrCompensation = LcrConfiguration.LcrCompensation;

            // Configure the cable type and perform compensation operations as necessary
            driverOperations.ConfigureLcrCableLength(sourceName, lcrCompensation.CableType.CurrentValue);
            // The procedures run in the order open, short, load, custom open, custom short. Each
            // runs only if its Perform flag is set. The cable length is configured first, so the
            // procedures use the selected cable.
            PerformCompensationProcedure(PerformOpenCompensation, driverOperations, sourceName, lcrCompensation.PerformOpenCableCompensation);
            PerformCompensationProcedure(PerformShortCompensation, driverOperations, sourceName, lcrCompensation.PerformShortCableCompensation);
            PerformCompensationProcedure(PerformLoadCompensation, driverOperations, sourceName, lcrCompensation.PerformLoadCableCompensation);
            PerformCompensationProcedure(PerformOpenCustomCompensation, driverOperations, sourceName, lcrCompensation.PerformOpenCustomCableCompensation);
            PerformCompensationProcedure(PerformShortCustomCompensation, driverOperations, sourceName, lcrCompensation.PerformShortCustomCableCompensation);

            // Set compensation enabled options depending on driver state simulation.
            if (driverOperations.IsDeviceSimulated(SourceIdInfo))
            {
                lcrCompensation.ConfigureOpenCableCompensationEnabled.CurrentValue = false;
                lcrCompensation.ConfigureShortCableCompensationEnabled.CurrentValue = false;
                lcrCompensation.ConfigureLoadCableCompensationEnabled.CurrentValue = false;
                lcrCompensation.ConfigureShortCustomCableCompensationEnabled.CurrentValue = false;
            }

            // Configure compensation data source and compensation enabled options
            driverOperations.ConfigureOpenShortLoadCompensationDataSource(sourceName, lcrCompensation.OpenShortLoadCompensationDataSource.CurrentValue);
            driverOperations.ConfigureOpenCompensationEnabled(sourceName, lcrCompensation.ConfigureOpenCableCompensationEnabled.CurrentValue);
            driverOperations.ConfigureShortCompensationEnabled(sourceName, lcrCompensation.ConfigureShortCableCompensationEnabled.CurrentValue);
            driverOperations.ConfigureLoadCompensationEnabled(sourceName, lcrCompensation.ConfigureLoadCableCompensationEnabled.CurrentValue);
            driverOperations.ConfigureShortCustomCompensationEnabled(sourceName, lcrCompensation.ConfigureShortCustomCableCompensationEnabled.CurrentValue);
        }

        /// <summary>
        /// Queries the last performed date and frequency settings.
        /// </summary>
        /// <returns>
        /// Item1: set to true if we successfully queried the value, and false if we set the NotAvailable string because we could not
        /// Item2: string representing queried string, or NotAvailable if we were unable to query it
        /// </returns>
        internal (bool, string) QueryCompensationLastPerformedDate(IDriverOperations driverOperations, SourceIdentificationInformation sourceIdInfo, CableCompensationProcedureType compensationType)
        {
            var queryWasSuccessful = false;
            var queryResult = global::NationalInstruments.InstrumentFramework.Resources.Strings.NotAvailable;
            try
            {
                // On failure, or on a caught exception, the result stays NotAvailable and false.
                // Callers compare against that string to skip the data queries.
                if (driverOperations.TryQueryCompensationLastPerformed(sourceIdInfo, compensationType, out var queried))
                {
                    // The date is formatted in the user's culture with the general short pattern,
                    // meant for display.
                    queryResult = queried.ToString("g", CultureInfo.CurrentCulture);
                    queryWasSuccessful = true;
                }
            }
            catch (Exception e) when (ExceptionHelper.ShouldExceptionBeCaught(e))
            {
            }

            return (queryWasSuccessful, queryResult);
        }

        /// <summary>
        /// Queries impedance measurements caused by open compensation.
        /// </summary>
        /// <returns>
        /// Item1 is conductance component of the open compensation data
        /// Item2 is susceptance component of the open compensation data
        /// </returns>
        internal (double, double) QueryOpenCompensationMeasurementValues(IDriverOperations driverOperations, string sourceName, bool openCompensationEnabled, string openCompensationLastPerformedDate)
        {
            double conductance = double.NaN;
            double susceptance = double.NaN;
            var instrumentMemento = (InstrumentMemento)ChannelCollection;
            // The query is skipped when compensation has never been performed, or in monitor mode,
            // where the driver configuration must not be changed. NaN is then returned for both
            // components.
            if (openCompensationLastPerformedDate != global::NationalInstruments.InstrumentFramework.Resources.Strings.NotAvailable && !instrumentMemento.MonitorMode.CurrentValue.IsMonitorMode(instrumentMemento.DebugStatus.CurrentValue))
            {
                try
                {
                    // Compensation data can only be read while open compensation is enabled. The
                    // finally block restores the caller's enable state whether or not the read
                    // succeeds.
                    driverOperations.ConfigureOpenCompensationEnabled(sourceName, true);
                    (conductance, susceptance) = driverOperations.QueryOpenCompensationData(sourceName);
                }
                catch (Exception e) when (ExceptionHelper.ShouldExceptionBeCaught(e))
                {
                }
                finally
                {
                    // This always restores the caller's value, including after a caught exception,
                    // so the query leaves the driver enable state as it found it.
                    driverOperations.ConfigureOpenCompensationEnabled(sourceName, openCompensationEnabled);
                }
            }

            return (conductance, susceptance);
        }

        /// <summary>
        /// Queries impedance measurements caused by short compensation.
        /// </summary>
        /// <returns>
        /// Item1 is resistance component of the short compensation data
        /// Item2 is reactance component of the short compensation data
        /// </returns>
        internal (double, double) QueryShortCompensationMeasurementValues(IDriverOperations driverOperations, string sourceName, bool shortCompensationEnabled, string shortCompensationLastPerformedDate)
        {
            double resistanceMs = double.NaN;
            double reactanceMs = double.NaN;
            var instrumentMemento = (InstrumentMemento)ChannelCollection;
            // Same rules as the open query: no data without a last-performed date, and no driver
            // changes in monitor mode.
            if (shortCompensationLastPerformedDate != global::NationalInstruments.InstrumentFramework.Resources.Strings.NotAvailable && !instrumentMemento.MonitorMode.CurrentValue.IsMonitorMode(instrumentMemento.DebugStatus.CurrentValue))
            {
                try
                {
                    driverOperations.ConfigureShortCompensationEnabled(sourceName, true);
                    (resistanceMs, reactanceMs) = driverOperations.QueryShortCompensationData(sourceName);
                }
                catch (Exception e) when (ExceptionHelper.ShouldExceptionBeCaught(e))
                {
                }
                finally
                {
                    driverOperations.ConfigureShortCompensationEnabled(sourceName, shortCompensationEnabled);
                }
            }

            return (resistanceMs, reactanceMs);
        }

        /// <summary>
        /// Queries impedance measurements caused by load compensation.
        /// </summary>
        /// <returns>
        /// Item1 is resistance component of the load compensation data
        /// Item2 is reactance component of the load compensation data
        /// </returns>
        internal (double, double) QueryLoadCompensationMeasurementValues(IDriverOperations driverOperations, string sourceName, bool openCompensationEnabled, bool shortCompensationEnabled, bool loadCompensationEnabled, string loadCompensationLastPerformedDate)
        {
            double resistanceMs = double.NaN;
            double reactanceMs = double.NaN;
            var instrumentMemento = (InstrumentMemento)ChannelCollection;
            if (loadCompensationLastPerformedDate != global::NationalInstruments.InstrumentFramework.Resources.Strings.NotAvailable && !instrumentMemento.MonitorMode.CurrentValue.IsMonitorMode(instrumentMemento.DebugStatus.CurrentValue))
            {
                try
                {
                    // Load data is read with open, short and load compensation all enabled. The
                    // finally block restores all three to the caller's values.
                    driverOperations.ConfigureOpenCompensationEnabled(sourceName, true);
                    driverOperations.ConfigureShortCompensationEnabled(sourceName, true);
                    driverOperations.ConfigureLoadCompensationEnabled(sourceName, true);
                    (resistanceMs, reactanceMs) = driverOperations.QueryLoadCompensationData(sourceName);
                }
                catch (Exception e) when (ExceptionHelper.ShouldExceptionBeCaught(e))
                {
                }
                finally
                {
                    driverOperations.ConfigureOpenCompensationEnabled(sourceName, openCompensationEnabled);
                    driverOperations.ConfigureShortCompensationEnabled(sourceName, shortCompensationEnabled);
                    driverOperations.ConfigureLoadCompensationEnabled(sourceName, loadCompensationEnabled);
                }
            }

            return (resistanceMs, reactanceMs);
        }

        /// <summary>
        /// Collects the attributes that cause a measurement reset for the current SMU mode.
        /// </summary>
        protected internal abstract IEnumerable<IAttribute> CollectAttributesCausingMeasurementResetForSmuMode();

        /// <summary>
        /// Creates the source attribute for this channel type.
        /// </summary>
        protected abstract void CreateSourceAttributeBasedOnChannelType(string source);

        /// <summary>
        /// Queries the settings that are specific to this channel type.
        /// </summary>
        protected abstract void QueryConfigurationBasedOnChannelType(IDriverOperations driverOperations, BatchedAttributeSetter attributeSetter);

        /// <summary>
        /// Creates the operating mode attribute for this channel type.
        /// </summary>
        protected abstract IEnumAttribute<OperatingMode> CreateOperatingModeAttribute();

        /// <summary>
        /// Updates range values and ranges associated with the given range attribute.
        /// </summary>
        protected static void UpdateFilteredRangeAttribute(IEnumAttribute<double> rangeAttribute, IEnumerable<IRange> ranges, IEnumerable<Range> filterRanges)
        {
            // A null filter means nothing is excluded. Otherwise matching uses RangeComparer
            // rather than reference equality.
            if (filterRanges != null)
            {
                ranges = ranges.Except(filterRanges, new RangeComparer());
            }

            UpdateRangeAttribute(rangeAttribute, ranges);
        }

        protected override void OnDiscoveredChannelsChanged()
        {
            OnPinSiteAwarePreferencesChanged(this);
        }

        /// <summary>
        /// Apply the current values in the shared state to the driver.
        /// </summary>
        protected override void ConfigureChannel(IDriverOperations driverOperations, SourceSearchNotificationHandler handler, IUpdateInformation updateInformation, SessionType preferredSessionType)
        {
            var sourceName = Source.CurrentValue;
            driverOperations.ConfigureSense(sourceName, SenseMode.CurrentValue);
            driverOperations.ConfigureOverranging(sourceName, EnableOverranging.CurrentValue);
            driverOperations.ConfigureSourceDelay(sourceName, SourceDelay.CurrentValue);

            // The aperture range and units are rebuilt before the driver call, so the driver gets
            // a value in the final unit.
            if (ApertureTime.Available)
            {
                UpdateApertureTimeConfiguration();
                // The line frequency is sent before the aperture time, so a value in PLC is
                // interpreted with the correct frequency.
                driverOperations.ConfigurePowerLineFrequency(sourceName, PowerLineFrequency.CurrentValue);
                driverOperations.ConfigureApertureTime(SourceIdInfo, ApertureTime.CurrentValue, ApertureTimeUnit.CurrentValue);
            }

            if (SupportsSmuMeasurementAutorange && AutorangeMinimumApertureTime.Available)
            {
                UpdateAutorangeApertureTimeConfiguration();
            }

            // The measurements are cleared only when an attribute that invalidates them changed in
            // this update.
            if (CollectAttributesCausingMeasurementReset().Any(attribute => updateInformation.ChangedDriverAttributes.Contains(attribute)))
            {
                ResetMeasurements();
            }

            UpdateMeasurementAttributesFormatting();

            TransientResponseConfiguration.Configure(this, driverOperations, updateInformation);
        }

        protected override IEnumerable<IAttribute> CollectSynchronizedHardwareChannelAttributes()
        {
            var attributes = new List<IAttribute>
            {
                VoltageLevelRange,
                VoltageLevelAutorange,
                VoltageLimitRange,
                VoltageLimitAutorange,
                VoltageLimit,
                AmperageLevelRange,
                AmperageLevelAutorange,
                AmperageLimitRange,
                AmperageLimitAutorange,
                AmperageLimit,
                SmuMeasurementAutorange,
                AutorangeBehavior,
                AutorangeMinimumVoltageRange,
                AutorangeMinimumCurrentRange,
                PowerMeasurementValue,
                SourceDelay,
                OperatingMode,
                SenseMode,
                Timestamp,
                InCompliance,
                InAcCompliance,
                InDcCompliance,
                MergedChannels,
                IsReadbackValueObsolete
            };

            // Aperture attributes join synchronization only when available, the same as in the
            // measurement-reset list.
            if (AutorangeMinimumApertureTime.Available)
            {
                attributes.Add(AutorangeApertureTimeMode);
                attributes.Add(AutorangeMinimumApertureTime);
                attributes.Add(AutorangeMinimumApertureTimeUnit);
            }

            if (ApertureTime.Available)
            {
                attributes.Add(ApertureTimeMode);
                attributes.Add(ApertureTime);
                attributes.Add(ApertureTimeUnit);
            }

            attributes.AddRange(LcrConfiguration.CollectSynchronizedAttributes());
            attributes.AddRange(TransientResponseConfiguration.CollectSynchronizedAttributes());
            attributes.AddRange(MeasurementReadbacks.CollectSynchronizedAttributes());

            return attributes;
        }

        protected override void ExchangeHardwareChannelConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export)
        {
            var currentLexicon = (ConfigurationLexicon)lexicon;

            // On import, name, alias and plot colour are marked dirty so they are applied even
            // when their loaded values equal the current ones.
            if (!export)
            {
                Name.MarkDirty();
                Alias.MarkDirty();
                PlotColor.MarkDirty();
            }

            lexicon.ExchangeConfiguration(container, currentLexicon.OperatingMode, OperatingMode, export);
            lexicon.ExchangeConfiguration(container, currentLexicon.SenseMode, SenseMode, export);
            lexicon.ExchangeConfiguration(container, currentLexicon.VoltageLevelAutoRange, VoltageLevelAutorange, export);
            lexicon.ExchangeConfiguration(container, currentLexicon.AmperageLevelAutoRange, AmperageLevelAutorange, export);
            lexicon.ExchangeConfiguration(container, currentLexicon.VoltageLimitAutoRange, VoltageLimitAutorange, export);
            lexicon.ExchangeConfiguration(container, currentLexicon.AmperageLimitAutoRange, AmperageLimitAutorange, export);
            lexicon.ExchangeConfiguration(container, currentLexicon.SmuMeasurementAutorange, SmuMeasurementAutorange, export);
            lexicon.ExchangeConfiguration(container, currentLexicon.AutorangeBehavior, AutorangeBehavior, export);
            lexicon.ExchangeConfiguration(container, currentLexicon.AutorangeMinimumVoltageRange, AutorangeMinimumVoltageRange, export);
            lexicon.ExchangeConfiguration(container, currentLexicon.AutorangeMinimumCurrentRange, AutorangeMinimumCurrentRange, export);

            // The aperture settings are exchanged only when the hardware supports them, so files
            // for models without them have no such keys.
            if (AutorangeMinimumApertureTime.Available)
            {
                lexicon.ExchangeConfiguration(container, currentLexicon.AutorangeApertureTimeMode, AutorangeApertureTimeMode, export);
                lexicon.ExchangeConfiguration(container, currentLexicon.AutorangeMinimumApertureTime, AutorangeMinimumApertureTime, export);
                lexicon.ExchangeConfiguration(container, currentLexicon.AutorangeMinimumApertureTimeUnit, AutorangeMinimumApertureTimeUnit, export);
                if (!export)
                {
                    // currently autorange aperture time mode deserialization is not added to all NI-DCPower drivers
                    // resetting the aperture time mode attribute to false if it is unable to deserialize.
                    if (!((JObject)container).IsPropertyPresent(currentLexicon.AutorangeApertureTimeMode))
                    {
                        AutorangeApertureTimeMode.CurrentValue = false;
                    }

                    // This forces the next configuration to rebuild the range and units for the
                    // loaded values, even in auto mode.
                    _autorangeApertureTimeReconfigurationRequired = true;
                }
            }

            lexicon.ExchangeConfiguration(container, currentLexicon.VoltageLevelRange, VoltageLevelRange, export);
            lexicon.ExchangeConfiguration(container, currentLexicon.AmperageLevelRange, AmperageLevelRange, export);
            lexicon.ExchangeConfiguration(container, currentLexicon.VoltageLimitRange, VoltageLimitRange, export);
            lexicon.ExchangeConfiguration(container, currentLexicon.AmperageLimitRange, AmperageLimitRange, export);
            lexicon.ExchangeConfiguration(container, currentLexicon.SourceDelay, SourceDelay, export);
            lexicon.ExchangeConfiguration(container, currentLexicon.ActiveFunction, ActiveFunction, export);

            lexicon.ExchangeConfiguration(container, currentLexicon.TransientResponseConfiguration, TransientResponseConfiguration, export);

            if (ApertureTime.Available)
            {
                lexicon.ExchangeConfiguration(container, currentLexicon.ApertureTimeMode, ApertureTimeMode, export);
                lexicon.ExchangeConfiguration(container, currentLexicon.ApertureTimeUnit, ApertureTimeUnit, export);
                lexicon.ExchangeConfiguration(container, currentLexicon.ApertureTime, ApertureTime, export);
                if (!export)
                {
                    // currently aperture time mode deserialization is not added to all NI-DCPower drivers
                    // resetting the aperture time mode attribute to false if it is unable to deserialize.
                    if (!((JObject)container).IsPropertyPresent(currentLexicon.ApertureTimeMode))
                    {
                        // Files without the aperture mode property load as manual.
                        ApertureTimeMode.CurrentValue = false;
                    }

                    // The next ConfigureChannel rebuilds the aperture range for the loaded unit,
                    // even in auto mode.
                    _apertureTimeReconfigurationRequired = true;
                }
            }

            LcrConfiguration.ExchangeConfiguration(lexicon, container, export);
        }

        private (bool, bool, bool, bool) QueryCompensationEnabled(IDriverOperations driverOperations, string sourceName)
        {
            driverOperations.QueryOpenCompensationEnabled(sourceName, out var openCompensationEnabled);
            driverOperations.QueryShortCompensationEnabled(sourceName, out var shortCompensationEnabled);
            driverOperations.QueryLoadCompensationEnabled(sourceName, out var loadCompensationEnabled);
            driverOperations.QueryShortCustomCompensationEnabled(sourceName, out var shortCustomCompensationEnabled);

            return (openCompensationEnabled, shortCompensationEnabled, loadCompensationEnabled, shortCustomCompensationEnabled);
        }

        private static void UpdateRangeAttribute(IEnumAttribute<double> rangeAttribute, IEnumerable<IRange> ranges)
        {
            // Range maxima act as keys: duplicate maxima throw here. The current value is snapped
            // to the nearest available maximum before the list is replaced.
            var rangeDictionary = ranges.ToDictionary(range => range.Maximum, range => range.Maximum);
            var roundedRange = rangeAttribute.RoundToNearest(rangeDictionary, rangeAttribute.CurrentValue);
            var rangeInfo = ranges.ToDictionary(range => range.Maximum, range => range.Description);
            // The list and the value are replaced together, so the value always belongs to the new
            // list.
            rangeAttribute.UpdateSupportedEnumValuePairsAndValue(rangeInfo, roundedRange);
        }

        private static IEnumAttribute<SenseMode> CreateSenseModeAttribute(IEnumerable<SenseMode> supportedSenseModes, SenseMode senseMode, UpdateBehavior updateBehavior)
        {
            var senseModeInformation = new Dictionary<SenseMode, string>();
            var allSenseModeInformation = new Dictionary<SenseMode, string> { { global::NationalInstruments.InstrumentFramework.Vps.SenseMode.Local, Strings.Local }, { global::NationalInstruments.InstrumentFramework.Vps.SenseMode.Remote, Strings.Remote }};

            // Modes are added in Local, then Remote order, and only if supported. The resulting
            // list can be empty if neither is supported.
            foreach (var modeInformation in allSenseModeInformation)
            {
                if (supportedSenseModes.Contains(modeInformation.Key))
                {
                    senseModeInformation.Add(modeInformation.Key, modeInformation.Value);
                }
            }

            return AttributeFactory.CreateEnumAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                updateBehavior,
                new HelpSource("Vps.Channel.SenseMode"),
                senseModeInformation,
                senseMode);
        }

        /// <summary>
        /// Update the setpoint attribute value and minimum maximum range at the rare cases when there is a overlap between source and overranging.
        /// </summary>
        private void UpdateSetpointForRareCases(ref double minimum, ref double maximum, ref double coercedSetpointValue, Range range)
        {
            if (EnableOverranging.CurrentValue)
            {
                UpdateSetpointForRareCasesWithOverranging(ref coercedSetpointValue, range);
            }
            else
            {
                // Without overranging, a value inside the dead band around zero is pushed out to
                // the range minimum, and the sign is kept. For example, with a minimum of 0.1,
                // 0.05 becomes 0.1 and -0.05 becomes -0.1, while 0 becomes 0.1.
                if (coercedSetpointValue >= 0 && coercedSetpointValue < range.Minimum)
                {
                    coercedSetpointValue = range.Minimum;
                }
                else if (coercedSetpointValue < 0 && coercedSetpointValue > -range.Minimum)
                {
                    coercedSetpointValue = -range.Minimum;
                }
            }

            // we need to make sure set point is in the source and pulse ranges. In the rare cases when there is any overlap, the values can go beyond and a fix is done based on this check.
            if (coercedSetpointValue > maximum)
            {
                coercedSetpointValue = maximum;
            }
            else if (coercedSetpointValue < minimum)
            {
                coercedSetpointValue = minimum;
            }
        }

        private void QueryAdvancedParameters(IDriverOperations driverOperations, BatchedAttributeSetter attributeSetter)
        {
            var sourceName = Source.CurrentValue;
            driverOperations.QueryAdvancedOptions(
                 sourceName,
                 out var sourceDelay,
                 out var apertureTime,
                 out var transientResponseMode,
                 out var overrangingEnabled,
                 out var apertureTimeUnit,
                 out var powerLineFrequency);

            var senseMode = driverOperations.QuerySenseMode(sourceName);

            attributeSetter.AddAction(
                () =>
                {
                    SourceDelay.CurrentValue = sourceDelay;
                    SourceDelay.UpdateIntervalBasedOnCurrentValue();
                    SenseMode.CurrentValue = senseMode;
                    EnableOverranging.CurrentValue = overrangingEnabled;

                    // NotSupported means the driver has no line frequency for this source, so the
                    // existing setting is kept instead of being overwritten.
                    if (powerLineFrequency != global::NationalInstruments.InstrumentFramework.Vps.PowerLineFrequency.NotSupported)
                    {
                        PowerLineFrequency.CurrentValue = powerLineFrequency;
                    }

                    // A NaN aperture means the driver did not report one. The aperture attributes
                    // are then left unchanged.
                    if (ApertureTime.Available && !double.IsNaN(apertureTime))
                    {
                        var instrumentMemento = (InstrumentMemento)ChannelCollection;
                        // In standalone or control mode the queried values are taken as they are.
                        // In monitor mode the range is rebuilt around the queried value instead.
                        if (instrumentMemento.MonitorMode.CurrentValue.IsStandaloneMode(instrumentMemento.DebugStatus.CurrentValue) || instrumentMemento.MonitorMode.CurrentValue.IsControlMode(instrumentMemento.DebugStatus.CurrentValue))
                        {
                            //Checks meant for protecting standalone mode which can have no instruments until base files are loaded.
                            UpdateApertureTimeInStandaloneMode(apertureTime, apertureTimeUnit, powerLineFrequency);
                        }
                        else
                        {
                            UpdateApertureTimeInMonitorMode(apertureTimeUnit, apertureTime);
                        }
                    }
                },
                queueEvents: true);

            TransientResponseConfiguration.QueryCustomParameters(this, driverOperations, transientResponseMode, attributeSetter);
        }

        private void UpdateApertureTimeInMonitorMode(ApertureTimeUnit apertureTimeUnit, double apertureTime)
        {
            var apertureRange = DeviceCapabilities.MeasurementCapabilitiesForSource(SourceIdInfo).ApertureTimeRange;
            // When we are in MonitorMode, need not consider power line frequency and instead format it in terms of MetricPrefixes.
            if (apertureTimeUnit == global::NationalInstruments.InstrumentFramework.Vps.ApertureTimeUnit.PowerLineCycles)
            {
                // Line frequency times the capability range in seconds gives the range in cycles,
                // as in UpdateApertureTimeConfiguration.
                var minRange = (int)PowerLineFrequency.CurrentValue * apertureRange.Minimum;
                var maxRange = (int)PowerLineFrequency.CurrentValue * apertureRange.Maximum;
                ApertureTime.UpdateRangeAndValue(apertureTime, minRange, maxRange, UnitsFactory.CreateMetricUnits(Units.Hertz));
            }
            else
            {
                ApertureTime.UpdateRangeAndValue(apertureTime, apertureRange.Minimum, apertureRange.Maximum, UnitsFactory.CreateMetricUnits(Units.Seconds));
            }

            // In monitor mode the readback is shown as a manual value, because only a manual value
            // can be displayed with its own units and range.
            ApertureTimeMode.CurrentValue = false;
            ApertureTimeUnit.CurrentValue = apertureTimeUnit;
            PreviousApertureTimeUnit = apertureTimeUnit;
        }

        private void UpdateApertureTimeInStandaloneMode(double apertureTime, ApertureTimeUnit apertureTimeUnit, PowerLineFrequency powerLineFrequency)
        {
            ApertureTime.CurrentValue = apertureTime;
            ApertureTime.UpdateIntervalBasedOnCurrentValue();
            ApertureTimeUnit.CurrentValue = apertureTimeUnit;
            PowerLineFrequency.CurrentValue = powerLineFrequency;
            // Both previous values are synchronized with the queried ones, so the next
            // configuration pass treats them as unchanged and does no conversion.
            PreviousApertureTimeUnit = apertureTimeUnit;
            PreviousPowerLineFrequency = powerLineFrequency;
        }

        /// <summary>
        /// Collects attributes on this channel that, when changed, cause the measurement to be considered obsolete and require reset.
        /// </summary>
        private IEnumerable<IAttribute> CollectAttributesCausingMeasurementReset()
        {
            var attributes = new List<IAttribute>
            {
                Source,
                Pinout,
                DeviceModelName,
                AccessoryModelName,
                ProductIdentifier,
                SupportedSources,
                VoltageLevelRange,
                VoltageLevelAutorange,
                VoltageLimitRange,
                VoltageLimitAutorange,
                VoltageLimit,
                AmperageLevelRange,
                AmperageLevelAutorange,
                AmperageLimitRange,
                AmperageLimitAutorange,
                AmperageLimit,
                SmuMeasurementAutorange,
                AutorangeBehavior,
                AutorangeMinimumVoltageRange,
                AutorangeMinimumCurrentRange,
                SourceDelay,
                OperatingMode,
                SenseMode,
                MergedChannels
            };

            if (AutorangeMinimumApertureTime.Available)
            {
                attributes.Add(AutorangeApertureTimeMode);
                attributes.Add(AutorangeMinimumApertureTime);
                attributes.Add(AutorangeMinimumApertureTimeUnit);
            }

            if (ApertureTime.Available)
            {
                attributes.Add(ApertureTime);
                attributes.Add(ApertureTimeUnit);
            }

            attributes.AddRange(TransientResponseConfiguration.CollectAttributesCausingMeasurementReset());
            attributes.AddRange(CollectAttributesCausingMeasurementResetForSmuMode());

            return attributes;
        }

        private void UpdateSetpointForRareCasesWithOverranging(ref double coercedSetpointValue, Range range)
        {
            // With overranging, the dead band is bounded by MinimumOverRange instead of Minimum,
            // with the same sign handling. Zero counts as positive.
            if (coercedSetpointValue >= 0)
            {
                if (coercedSetpointValue < range.MinimumOverRange)
                {
                    coercedSetpointValue = range.MinimumOverRange;
                }
            }
            else
            {
                if (coercedSetpointValue > -range.MinimumOverRange)
                {
                    coercedSetpointValue = -range.MinimumOverRange;
                }
            }
        }

        private IEnumAttribute<ApertureTimeUnit> CreateApertureTimeUnitAttribute(ApertureTimeUnit apertureTimeUnit, UpdateBehavior updateBehavior, string helpIdentifier)
        {
            var apertureTimeUnitInformation = new Dictionary<ApertureTimeUnit, string> { { global::NationalInstruments.InstrumentFramework.Vps.ApertureTimeUnit.Seconds, Strings.Seconds }, { global::NationalInstruments.InstrumentFramework.Vps.ApertureTimeUnit.PowerLineCycles, Strings.PowerLineCycles } };
            return AttributeFactory.CreateEnumAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                updateBehavior,
                new HelpSource(helpIdentifier),
                apertureTimeUnitInformation,
                apertureTimeUnit);
        }

        private IEnumAttribute<string> CreateActiveFunctionAttribute(ChannelFunction activeFunction)
        {
            var functionInformation = new Dictionary<string, string>
            {
                { ChannelFunction.SourceAndSample.ToString(), ChannelFunction.SourceAndSample.ToString() },
                { ChannelFunction.Sweep.ToString(), ChannelFunction.Sweep.ToString() }
            };
            return AttributeFactory.CreateEnumAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.SingleUpdatePerAcquisition,
                new HelpSource("Vps.Channel.ActiveFunction"),
                functionInformation,
                activeFunction.ToString());
        }

        /// <summary>
        /// Overrides the amperage and voltage limit attributes to perform on-the-fly coercion based on certain significant changes in model values.
        /// This is done to maintain the view so that if the limit is set to a value at a given range, it reflects the same value once the range autoranges to a different value on a property change.
        /// This is required only when SMU measurement autorange is enabled in the model.
        /// This function assigns an on-the-fly coercion methods to the two attribute instances.
        /// </summary>
        /// <param name="amperageLimitAttribute">Amperage limit attribute instance, whose on-the-fly coercion method assignment is required.</param>
        /// <param name="voltageLimitAttribute">Voltage limit attribute instance, whose on-the-fly coercion method assignment is required.</param>
        private void AssignOnTheFlyCoerceValueFunctions(AmperageLimitAttribute amperageLimitAttribute, VoltageLimitAttribute voltageLimitAttribute)
        {
            // Coercion hooks are installed only on models with measurement autorange. Otherwise
            // the limits keep their default coercion.
            if (SupportsSmuMeasurementAutorange)
            {
                amperageLimitAttribute.CoerceValue = CoerceAmperageLimitOnTheFly;
                voltageLimitAttribute.CoerceValue = CoerceVoltageLimitOnTheFly;
            }
        }

        private void CoerceAmperageLimitOnTheFly(IDoubleAttribute limitAttribute)
        {
            var instrumentMemento = (InstrumentMemento)ChannelCollection;
            CoerceLimitAttributeOnTheFly(instrumentMemento.SmuMode, SmuMeasurementAutorange, limitAttribute, AutorangeMinimumCurrentRange);
        }

        private void CoerceVoltageLimitOnTheFly(IDoubleAttribute limitAttribute)
        {
            var instrumentMemento = (InstrumentMemento)ChannelCollection;
            CoerceLimitAttributeOnTheFly(instrumentMemento.SmuMode, SmuMeasurementAutorange, limitAttribute, AutorangeMinimumVoltageRange);
        }

        // This sets the current value of the limit attribute to its coerced value.
        private static void CoerceLimitAttributeOnTheFly(IEnumAttribute<SmuMode> smuMode, IBooleanAttribute autorange, IDoubleAttribute limit, IDoubleAttribute autorangeMinRange)
        {
            // The limit is raised to the autorange minimum range only while measurement autorange
            // is on and not in waveform acquisition. For example, a 1 mA limit with a 10 mA
            // minimum becomes 10 mA. Limits above the minimum are never lowered.
            if (autorange.CurrentValue && smuMode.CurrentValue != SmuMode.WaveformAcquisition)
            {
                // minRange loses its effect when in automatic range mode, below logic is to calculate and return the minimum of the Autorange method.
                limit.CurrentValue = limit.CurrentValue < autorangeMinRange.CurrentValue ? autorangeMinRange.CurrentValue : limit.CurrentValue;
            }
        }

        /// <summary>
        /// Returns an IDisposable object that configures LCR compensation procedures appropriately and restores the configuration after the operation.
        /// </summary>
        private static IDisposable CompensationProcedureCleanup(IDriverOperations driverOperations, string sourceName, IBooleanAttribute performCompensation)
        {
            return new DisposeAction(
                () =>
                {
                    // This runs after every procedure, so the driver ends in LCR mode.
                    driverOperations.ConfigureOperatingMode(sourceName, global::NationalInstruments.InstrumentFramework.Vps.OperatingMode.LCR);
                    performCompensation.CurrentValue = false;
                });
        }

        /// <summary>
        /// Wrapper which peforms compensation procedures with the appropriate configuration changes to the driver and cleanup for driver to get back into LCR mode and also to change the Perform*CableCompensation attribute back to false.
        /// </summary>
        private void PerformCompensationProcedure(Action<IDriverOperations, string> procedure, IDriverOperations driverOperations, string sourceName, IBooleanAttribute performCompensation)
        {
            if (performCompensation.CurrentValue)
            {
                // State-change watching is suspended while the procedure runs. The cleanup inside
                // still resets the Perform flag before watching resumes.
                using (((IInstrumentMemento)ChannelCollection).GuardStateChangeWatcher())
                {
                    // Disposal always returns the driver to LCR mode and clears the Perform flag,
                    // even if the procedure throws, so the procedure does not run again on the
                    // next configuration.
                    using (CompensationProcedureCleanup(driverOperations, sourceName, performCompensation))
                    {
                        procedure(driverOperations, sourceName); // Note: The procedure may change performCompensation's value, requiring procedural cleanup
                    }
                }
            }
        }

        private void PerformOpenCompensation(IDriverOperations driverOperations, string sourceName)
        {
            try
            {
                driverOperations.PerformOpenCompensation(
                    sourceName,
                    LcrConfiguration.LcrCompensation.OpenCompensationFrequencyList.CurrentValue
                );
                // A success clears any error from an earlier attempt.
                LcrConfiguration.LcrCompensation.CompensationError.CurrentValue = string.Empty;

                // Write access is refreshed before the enable is set to true, so the assignment is
                // allowed.
                LcrConfiguration.LcrCompensation.ConfigureOpenCableCompensationEnabled.UpdateReadWriteAccess();
                LcrConfiguration.LcrCompensation.ConfigureOpenCableCompensationEnabled.CurrentValue = true;

                // The cable length is applied again after the procedure, so the cable selection is
                // in effect afterwards.
                driverOperations.ConfigureLcrCableLength(sourceName, LcrConfiguration.LcrCompensation.CableType.CurrentValue);
            }
            catch (Exception e) when (ExceptionHelper.ShouldExceptionBeCaught(e))
            {
                // The error is reported through the model instead of being thrown, so the cleanup
                // and any later procedures still run.
                LcrConfiguration.LcrCompensation.CompensationError.CurrentValue = e.Message;
            }
        }

        private void PerformShortCompensation(IDriverOperations driverOperations, string sourceName)
        {
            try
            {
                driverOperations.PerformShortCompensation(
                    sourceName,
                    LcrConfiguration.LcrCompensation.ShortCompensationFrequencyList.CurrentValue
                );
                LcrConfiguration.LcrCompensation.CompensationError.CurrentValue = string.Empty;

                LcrConfiguration.LcrCompensation.ConfigureShortCableCompensationEnabled.UpdateReadWriteAccess();
                LcrConfiguration.LcrCompensation.ConfigureShortCableCompensationEnabled.CurrentValue = true;

                driverOperations.ConfigureLcrCableLength(sourceName, LcrConfiguration.LcrCompensation.CableType.CurrentValue);
            }
            catch (Exception e) when (ExceptionHelper.ShouldExceptionBeCaught(e))
            {
                LcrConfiguration.LcrCompensation.CompensationError.CurrentValue = e.Message;
            }
        }

        private void PerformLoadCompensation(IDriverOperations driverOperations, string sourceName)
        {
            var lcrCompensation = LcrConfiguration.LcrCompensation;
            try
            {
                // There is one spot per load frequency. The reference arrays are indexed by the
                // same position, so each must be at least as long as the frequency list.
                var loadCompensation = new LcrLoadCompensationSpot[lcrCompensation.LoadCompensationFrequencyList.Length];
                var loadCompFrequencyArray = lcrCompensation.LoadCompensationFrequencyList;
                var refValueType = lcrCompensation.LoadCompensationReferenceValueType.CurrentValue;
                GetLoadCompensationReferenceValueArrays(lcrCompensation, refValueType, out var referenceValueAArray, out var referenceValueBArray);
                for (int i = 0; i < lcrCompensation.LoadCompensationFrequencyList.Length; i++)
                {
                    loadCompensation[i] = new LcrLoadCompensationSpot(
                        loadCompFrequencyArray.CurrentValue[i],
                        refValueType,
                        referenceValueAArray[i],
                        referenceValueBArray[i]
                    );
                }

                driverOperations.PerformLoadCompensation(sourceName, loadCompensation);
                lcrCompensation.CompensationError.CurrentValue = string.Empty;

                lcrCompensation.ConfigureLoadCableCompensationEnabled.UpdateReadWriteAccess();
                lcrCompensation.ConfigureLoadCableCompensationEnabled.CurrentValue = true;

                driverOperations.ConfigureLcrCableLength(sourceName, LcrConfiguration.LcrCompensation.CableType.CurrentValue);
            }
            catch (Exception e) when (ExceptionHelper.ShouldExceptionBeCaught(e))
            {
                lcrCompensation.CompensationError.CurrentValue = e.Message;
            }
        }

        private void PerformOpenCustomCompensation(IDriverOperations driverOperations, string sourceName)
        {
            try
            {
                driverOperations.PerformOpenCustomCompensation(sourceName);
                LcrConfiguration.LcrCompensation.CompensationError.CurrentValue = string.Empty;

                driverOperations.ConfigureLcrCableLength(sourceName, LcrConfiguration.LcrCompensation.CableType.CurrentValue);
            }
            catch (Exception e) when (ExceptionHelper.ShouldExceptionBeCaught(e))
            {
                LcrConfiguration.LcrCompensation.CompensationError.CurrentValue = e.Message;
            }
        }

        private void PerformShortCustomCompensation(IDriverOperations driverOperations, string sourceName)
        {
            try
            {
                driverOperations.PerformShortCustomCompensation(sourceName);
                LcrConfiguration.LcrCompensation.CompensationError.CurrentValue = string.Empty;

                LcrConfiguration.LcrCompensation.ConfigureShortCustomCableCompensationEnabled.UpdateReadWriteAccess();
                LcrConfiguration.LcrCompensation.ConfigureShortCustomCableCompensationEnabled.CurrentValue = true;

                // The current cable type is saved before switching to custom onboard storage, so
                // it can be restored later.
                LcrConfiguration.LcrCompensation.CableTypePreviousValue.CurrentValue = LcrConfiguration.LcrCompensation.CableType.CurrentValue;
                // After a custom short compensation the driver uses the stored custom data.
                LcrConfiguration.LcrCompensation.CableType.CurrentValue = CableLength.CustomOnboardStorage;
                driverOperations.ConfigureLcrCableLength(sourceName, LcrConfiguration.LcrCompensation.CableType.CurrentValue);
            }
            catch (Exception e) when (ExceptionHelper.ShouldExceptionBeCaught(e))
            {
                LcrConfiguration.LcrCompensation.CompensationError.CurrentValue = e.Message;
            }
        }

        private static void GetLoadCompensationReferenceValueArrays(LcrCompensation lcrCompensation, LcrReferenceValueType referenceValueType, out double[] referenceValueAArray, out double[] referenceValueBArray)
        {
            switch (referenceValueType)
            {
                case LcrReferenceValueType.Impedance:
                    referenceValueAArray = lcrCompensation.LoadCompensationResistanceList.CurrentValue;
                    referenceValueBArray = lcrCompensation.LoadCompensationReactanceList.CurrentValue;
                    break;
                case LcrReferenceValueType.Capacitance:
                    referenceValueAArray = lcrCompensation.LoadCompensationCapacitanceList.CurrentValue;
                    // Only the first value carries data here. The second array has the same
                    // length, filled with zeros.
                    referenceValueBArray = Enumerable.Repeat(0.0, referenceValueAArray.Length).ToArray(); // Hardware expects an array of zeroes corresponding to unsupported value source type in capacitance mode.
                    break;
                case LcrReferenceValueType.Inductance:
                    referenceValueAArray = lcrCompensation.LoadCompensationInductanceList.CurrentValue;
                    referenceValueBArray = Enumerable.Repeat(0.0, referenceValueAArray.Length).ToArray(); // Hardware expects an array of zeroes corresponding to unsupported value source type in inductance mode.
                    break;
                case LcrReferenceValueType.Resistance:
                    referenceValueAArray = lcrCompensation.LoadCompensationResistanceList.CurrentValue;
                    referenceValueBArray = Enumerable.Repeat(0.0, referenceValueAArray.Length).ToArray(); // Hardware expects an array of zeroes corresponding to unsupported value source type in resistance mode.
                    break;
                default:
                    // For an unknown reference type both arrays are null.
                    referenceValueAArray = null;
                    referenceValueBArray = null;
                    break;
            }
        }
    }
}

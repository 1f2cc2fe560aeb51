/*
 * Drives one source-and-sample channel in LCR mode, using the shared channel object it receives at
 * construction for both configured and read-back values. UpdateConfiguration sends the channel's
 * LCR attributes through the driver operations in a fixed order. It first puts the channel in
 * single-point source mode and LCR operating mode, and it ends with output enable.
 * QueryConfiguration reads the same settings, plus the state of each compensation procedure, from
 * the driver first. It then hands one deferred action to the batched setter, which writes all the
 * read values into the attributes. CollectAttributesForTestStandExport builds display rows from
 * the attributes' current values, while several other strategy members do nothing or return fixed
 * values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using NationalInstruments.Core;
using IFramework = NationalInstruments.InstrumentFramework;
using NationalInstruments.InstrumentFramework.Vps.Resources;
using VpsStrings = NationalInstruments.InstrumentFramework.Vps.Resources.Strings;
using NationalInstruments.SourceModel;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Configures and queries the instrument for LCR mode.
    /// </summary>
    internal sealed class LcrOperatingModeStrategy : ILcrOperatingModeStrategy
    {
        /// <summary>
        /// The channel whose attributes supply the values that are sent and receive the values that
        /// are queried. Each driver-facing method reads the channel name from its Source attribute
        /// at call time instead of caching it.
        /// </summary>
        private readonly SourceAndSampleChannel _sourceAndSampleChannel;

        /// <summary>
        /// Fixed at Double.MaxValue and never changed by this class.
        /// </summary>
        public double MaximumConductionVoltageOnThreshold { get; } = Double.MaxValue;

        /// <summary>
        /// Only stores the channel; no driver calls happen until UpdateConfiguration or
        /// QueryConfiguration is called.
        /// </summary>
        public LcrOperatingModeStrategy(SourceAndSampleChannel sourceAndSampleChannel)
        {
            _sourceAndSampleChannel = sourceAndSampleChannel;
        }

        /// <summary>
        /// Returns the fixed value -1 whatever the channel state.
        /// </summary>
        public double MinimumCaptureTime => -1d;

        /// <summary>
        /// Always false here, whatever the channel state.
        /// </summary>
        public bool IsWaveformPreviewAvailableInDebugControlMode => false;

        /// <summary>
        /// Reports false, which agrees with UpdateConfiguration clearing any active advanced
        /// sequence rather than configuring one.
        /// </summary>
        public bool UsesAdvancedSequences => false;

        /// <summary>
        /// Nothing is exchanged: LCR settings are neither written to nor read from the JSON
        /// container here, whichever way the export flag points.
        /// </summary>
        public void ExchangeConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export)
        {
        }

        public void UpdateConfiguration(IDriverOperations driverOperations, IUpdateInformation updateInformation)
        {
            // The Source attribute's current value names the channel for every driver call below,
            // so the whole update targets the channel selected when the update starts.
            string channelName = _sourceAndSampleChannel.Source.CurrentValue;
            // The clear call is made only when the device capabilities report sequence-mode
            // support for this source; on other devices it is skipped.
            if (_sourceAndSampleChannel.DeviceCapabilities.SupportsSequenceModeForSource(_sourceAndSampleChannel.SourceIdInfo))
            {
                driverOperations.ClearActiveAdvancedSequence(channelName);
            }

            // Source mode and operating mode are set before any of the LCR-specific settings that
            // follow.
            driverOperations.ConfigureSourceMode(channelName, SourceMode.SinglePoint);
            driverOperations.ConfigureOperatingMode(channelName, OperatingMode.LCR);

            // Compensation configuration is delegated to the channel object, which makes its own
            // driver calls with the same channel name.
            _sourceAndSampleChannel.UpdateLcrCompensationConfiguration(driverOperations, channelName);

            // Points the output-enable help at the LCR identifier; the deferred action in
            // QueryConfiguration sets the same identifier.
            _sourceAndSampleChannel.OutputEnabled.HelpSource.UpdateIdentifier("Vps.SourceAndSampleChannel.LcrOutputEnabled");

            // Only the level that matches the stimulus function is sent. Voltage sends the voltage
            // level, and every other value takes the amperage branch.
            var lcrStimulusFunction = _sourceAndSampleChannel.LcrConfiguration.LcrStimulusFunction.CurrentValue;
            driverOperations.ConfigureLcrStimulusFunction(channelName, lcrStimulusFunction);
            if (lcrStimulusFunction == LcrStimulusFunction.Voltage)
            {
                driverOperations.ConfigureLcrVoltageLevel(channelName, _sourceAndSampleChannel.LcrConfiguration.LcrVoltageLevel.CurrentValue);
            }
            else
            {
                driverOperations.ConfigureLcrAmperageLevel(channelName, _sourceAndSampleChannel.LcrConfiguration.LcrAmperageLevel.CurrentValue);
            }

            // The bias source decides which bias level is sent. For Off, or any value other than
            // Voltage and Current, neither branch runs and no bias level is configured.
            var lcrDcBiasSource = _sourceAndSampleChannel.LcrConfiguration.LcrDcBiasSource.CurrentValue;
            driverOperations.ConfigureLcrDcBiasSource(channelName, lcrDcBiasSource);
            if (lcrDcBiasSource == LcrDcBiasSource.Voltage)
            {
                // Update the voltage bias range each time, since it might have changed
                var bias = _sourceAndSampleChannel.LcrConfiguration.GetVoltageBiasRange(_sourceAndSampleChannel.SourceCapabilities);
                // The range is symmetric about zero. A bias limit of 5 gives an allowed range of
                // -5 to 5 in the attribute's own units, and this is applied before the current
                // value is read and sent.
                _sourceAndSampleChannel.LcrConfiguration.LcrVoltageBiasLevel.UpdateRange(-bias, bias, _sourceAndSampleChannel.LcrConfiguration.LcrVoltageBiasLevel.Units);
                driverOperations.ConfigureLcrVoltageBiasLevel(channelName, _sourceAndSampleChannel.LcrConfiguration.LcrVoltageBiasLevel.CurrentValue);
            }
            else if (lcrDcBiasSource == LcrDcBiasSource.Current)
            {
                // Update the current bias range each time, since it might have changed
                var bias = _sourceAndSampleChannel.LcrConfiguration.GetAmperageBiasRange(_sourceAndSampleChannel.SourceCapabilities);
                // Builds the same symmetric range as the voltage branch, using the amperage bias
                // attribute's units.
                _sourceAndSampleChannel.LcrConfiguration.LcrAmperageBiasLevel.UpdateRange(-bias, bias, _sourceAndSampleChannel.LcrConfiguration.LcrAmperageBiasLevel.Units);
                driverOperations.ConfigureLcrAmperageBiasLevel(channelName, _sourceAndSampleChannel.LcrConfiguration.LcrAmperageBiasLevel.CurrentValue);
            }

            // The stimulus frequency is sent for every stimulus function and bias source.
            driverOperations.ConfigureLcrStimulusFrequency(channelName, _sourceAndSampleChannel.LcrConfiguration.LcrStimulusFrequency.CurrentValue);

            // Impedance range and load configuration are delegated to the configuration object,
            // which issues its own driver calls.
            _sourceAndSampleChannel.LcrConfiguration.ConfigureLcrImpedanceRangeAndLoadConfiguration(driverOperations, channelName);

            driverOperations.ConfigureLcrAutomaticLevelControl(channelName, _sourceAndSampleChannel.LcrConfiguration.LcrAutomaticLevelControl.CurrentValue);

            driverOperations.ConfigureLcrDcBiasAutomaticLevelControl(channelName, _sourceAndSampleChannel.LcrConfiguration.LcrDcBiasAutomaticLevelControl.CurrentValue);

            // The measurement-time choice is sent first, and it also decides whether the custom
            // time stays editable.
            driverOperations.ConfigureLcrMeasurementTime(channelName, _sourceAndSampleChannel.LcrConfiguration.LcrMeasurementTime.CurrentValue);

            // Any choice other than Custom makes the custom time read-only; Custom restores its
            // read/write access.
            if (_sourceAndSampleChannel.LcrConfiguration.LcrMeasurementTime.CurrentValue != LcrMeasurementTime.Custom)
            {
                _sourceAndSampleChannel.LcrConfiguration.LcrCustomMeasurementTime.MarkReadOnly();
            }
            else
            {
                _sourceAndSampleChannel.LcrConfiguration.LcrCustomMeasurementTime.UpdateReadWriteAccess();
            }

            // The custom measurement time is sent in every case, whichever measurement-time choice
            // is active.
            driverOperations.ConfigureLcrCustomMeasurementTime(channelName, _sourceAndSampleChannel.LcrConfiguration.LcrCustomMeasurementTime.CurrentValue);

            // Output enable is sent last, after every other LCR setting above.
            driverOperations.ConfigureOutputEnable(channelName, _sourceAndSampleChannel.OutputEnabled.CurrentValue);
        }

        /// <summary>
        /// No closing work follows UpdateConfiguration in this mode.
        /// </summary>
        public void EndUpdateConfiguration(IDriverOperations driverOperations)
        {
        }

        /// <summary>
        /// All driver reads happen first, in this call. The attribute writes are collected into one
        /// action on the batched setter, so they are applied together afterwards.
        /// </summary>
        public void QueryConfiguration(IDriverOperations driverOperations, BatchedAttributeSetter batchedAttributeSetter)
        {
            // The channel name comes from the Source attribute, as in UpdateConfiguration.
            var channelName = _sourceAndSampleChannel.Source.CurrentValue;

            // Both voltage and amperage levels are read whatever the stimulus function; the
            // deferred action then keeps only the matching one.
            driverOperations.QueryLcrStimulusFunction(channelName, out var lcrStimulusFunction);
            driverOperations.QueryLcrVoltageLevel(channelName, out double voltageLevel);
            driverOperations.QueryLcrAmperageLevel(channelName, out double amperageLevel);

            // Both bias levels are read whatever the bias source; the switch in the deferred
            // action picks which one to store.
            driverOperations.QueryLcrDcBiasSource(channelName, out var lcrDcBiasSource);
            driverOperations.QueryLcrVoltageBiasLevel(channelName, out double voltageBiasLevel);
            driverOperations.QueryLcrAmperageBiasLevel(channelName, out double amperageBiasLevel);

            driverOperations.QueryLcrStimulusFrequency(channelName, out double stimulusFrequency);

            // The returned data is passed unchanged to UpdateLcrImpedanceRangeAndLoadConfiguration
            // inside the deferred action.
            var impedanceRangeAndLoadConfigurationData = _sourceAndSampleChannel.LcrConfiguration.QueryLcrImpedanceRangeAndLoadConfiguration(driverOperations, channelName);

            driverOperations.QueryLcrAutomaticLevelControl(channelName, out var automaticLevelControl);
            driverOperations.QueryLcrDcBiasAutomaticLevelControl(channelName, out var dcBiasAutomaticLevelControl);

            driverOperations.QueryLcrMeasurementTime(channelName, out var measurementTime);

            driverOperations.QueryLcrCustomMeasurementTime(channelName, out double customMeasurementTime);

            // These enabled flags feed both the configured-enable attributes and the compensation
            // measurement queries below.
            driverOperations.QueryOpenCompensationEnabled(channelName, out bool openCompensationEnabled);
            driverOperations.QueryShortCompensationEnabled(channelName, out bool shortCompensationEnabled);
            driverOperations.QueryLoadCompensationEnabled(channelName, out bool loadCompensationEnabled);

            driverOperations.QueryShortCustomCompensationEnabled(channelName, out bool shortCustomCompensationEnabled);

            driverOperations.QueryLcrCableLength(channelName, out var cableLength);

            var outputEnabled = driverOperations.QueryOutputEnabled(channelName);

            // Captured outside the lambda so the action writes to this compensation object. The
            // queries below return an availability flag and a last-performed date for each of the
            // open, short, load, short-custom and open-custom procedures; the open-custom flag is
            // discarded. The open, short and load measurement values are queried using the enabled
            // flags and dates, and the load query also takes the open and short flags.
            var lcrCompensation = _sourceAndSampleChannel.LcrConfiguration.LcrCompensation;

            (bool openCompensationAvailable, string openCompensationDate) =
                _sourceAndSampleChannel.QueryCompensationLastPerformedDate(driverOperations,
                    _sourceAndSampleChannel.SourceIdInfo, CableCompensationProcedureType.Open);

            (bool shortCompensationAvailable, string shortCompensationDate) =
                _sourceAndSampleChannel.QueryCompensationLastPerformedDate(driverOperations,
                    _sourceAndSampleChannel.SourceIdInfo, CableCompensationProcedureType.Short);

            (bool loadCompensationAvailable, string loadCompensationDate) =
                _sourceAndSampleChannel.QueryCompensationLastPerformedDate(driverOperations,
                    _sourceAndSampleChannel.SourceIdInfo, CableCompensationProcedureType.Load);

            (bool shortCustomCableCompensationAvailable, string shortCustomCableCompensationDate) =
                _sourceAndSampleChannel.QueryCompensationLastPerformedDate(driverOperations,
                    _sourceAndSampleChannel.SourceIdInfo, CableCompensationProcedureType.ShortCustom);

            (bool _, string openCustomCableCompensationDate) =
                _sourceAndSampleChannel.QueryCompensationLastPerformedDate(driverOperations,
                    _sourceAndSampleChannel.SourceIdInfo, CableCompensationProcedureType.OpenCustom);

            (double conductance, double susceptance) = _sourceAndSampleChannel.QueryOpenCompensationMeasurementValues(
                driverOperations, channelName, openCompensationEnabled, openCompensationDate);

            (double resistance, double reactance) = _sourceAndSampleChannel.QueryShortCompensationMeasurementValues(
                driverOperations, channelName, shortCompensationEnabled, shortCompensationDate);

            (double measuredResistance, double measuredReactance) =
                _sourceAndSampleChannel.QueryLoadCompensationMeasurementValues(driverOperations,
                    channelName, openCompensationEnabled, shortCompensationEnabled, loadCompensationEnabled,
                    loadCompensationDate);

            // The action uses only values captured above and makes no driver calls of its own.
            batchedAttributeSetter.AddAction(() =>
            {
                _sourceAndSampleChannel.OutputEnabled.HelpSource.UpdateIdentifier("Vps.SourceAndSampleChannel.LcrOutputEnabled");

                // The stimulus function is stored before the level, and only the matching level
                // gets a new value and interval. The other level attribute keeps its previous
                // value.
                _sourceAndSampleChannel.LcrConfiguration.LcrStimulusFunction.CurrentValue = lcrStimulusFunction;
                if (lcrStimulusFunction == LcrStimulusFunction.Voltage)
                {
                    UpdateCurrentValueAndInterval(_sourceAndSampleChannel.LcrConfiguration.LcrVoltageLevel, voltageLevel);
                }
                else
                {
                    UpdateCurrentValueAndInterval(_sourceAndSampleChannel.LcrConfiguration.LcrAmperageLevel, amperageLevel);
                }

                // Off changes no bias level. Any unrecognized value logs an internal error and
                // also leaves both bias levels unchanged.
                _sourceAndSampleChannel.LcrConfiguration.LcrDcBiasSource.CurrentValue = lcrDcBiasSource;
                switch (lcrDcBiasSource)
                {
                    case LcrDcBiasSource.Voltage:
                        UpdateCurrentValueAndInterval(_sourceAndSampleChannel.LcrConfiguration.LcrVoltageBiasLevel, voltageBiasLevel);
                        break;
                    case LcrDcBiasSource.Current:
                        UpdateCurrentValueAndInterval(_sourceAndSampleChannel.LcrConfiguration.LcrAmperageBiasLevel, amperageBiasLevel);
                        break;
                    case LcrDcBiasSource.Off:
                        break;
                    default:
                        Log.ReportErrorInternal(0, "Unknown LcrDcBiasSource");
                        break;
                }

                // The same queried frequency is also passed to all three compensation data updates
                // below.
                UpdateCurrentValueAndInterval(_sourceAndSampleChannel.LcrConfiguration.LcrStimulusFrequency, stimulusFrequency);

                _sourceAndSampleChannel.LcrConfiguration.UpdateLcrImpedanceRangeAndLoadConfiguration(impedanceRangeAndLoadConfigurationData);

                _sourceAndSampleChannel.LcrConfiguration.LcrAutomaticLevelControl.CurrentValue = automaticLevelControl;
                _sourceAndSampleChannel.LcrConfiguration.LcrDcBiasAutomaticLevelControl.CurrentValue = dcBiasAutomaticLevelControl;
                // Unlike UpdateConfiguration, the action does not change whether the custom time
                // is read-only.
                _sourceAndSampleChannel.LcrConfiguration.LcrMeasurementTime.CurrentValue = measurementTime;
                UpdateCurrentValueAndInterval(_sourceAndSampleChannel.LcrConfiguration.LcrCustomMeasurementTime, customMeasurementTime);

                // The queried cable length is stored in the CableType attribute.
                lcrCompensation.CableType.CurrentValue = cableLength;
                // Each availability flag from the last-performed-date queries sets whether that
                // compensation enable can be changed. Open-custom has no access update here.
                lcrCompensation.UpdateOpenCompensationEnabledAccess(openCompensationAvailable);
                lcrCompensation.UpdateShortCompensationEnabledAccess(shortCompensationAvailable);
                lcrCompensation.UpdateLoadCompensationEnabledAccess(loadCompensationAvailable);
                lcrCompensation.UpdateShortCustomCompensationEnabledAccess(shortCustomCableCompensationAvailable);

                // The date strings are stored exactly as the channel's query returned them.
                lcrCompensation.OpenCompensationLastPerformedDate.CurrentValue = openCompensationDate;
                lcrCompensation.ShortCompensationLastPerformedDate.CurrentValue = shortCompensationDate;
                lcrCompensation.LoadCompensationLastPerformedDate.CurrentValue = loadCompensationDate;

                // Both custom-cable dates are stored, even though only short-custom received an
                // access update above.
                lcrCompensation.ShortCustomCableCompensationLastPerformedDate.CurrentValue = shortCustomCableCompensationDate;
                lcrCompensation.OpenCustomCableCompensationLastPerformedDate.CurrentValue = openCustomCableCompensationDate;

                // The enabled flags read from the driver become the configured enable values.
                lcrCompensation.ConfigureOpenCableCompensationEnabled.CurrentValue = openCompensationEnabled;
                lcrCompensation.ConfigureShortCableCompensationEnabled.CurrentValue = shortCompensationEnabled;
                lcrCompensation.ConfigureLoadCableCompensationEnabled.CurrentValue = loadCompensationEnabled;

                lcrCompensation.ConfigureShortCustomCableCompensationEnabled.CurrentValue = shortCustomCompensationEnabled;

                // The argument orders differ between the three calls. Open takes susceptance then
                // conductance, short takes reactance then resistance, and load takes resistance
                // then reactance, each after the queried frequency.
                lcrCompensation.UpdateOpenCompensationData(stimulusFrequency, susceptance, conductance);
                lcrCompensation.UpdateShortCompensationData(stimulusFrequency, reactance, resistance);
                lcrCompensation.UpdateLoadCompensationData(stimulusFrequency, measuredResistance, measuredReactance);
                // Runs after all three compensation data updates, so it works on the newly written
                // load data.
                lcrCompensation.UpdateLoadCompensationConfigurationMismatchTooltip();

                // Output enable is written last, mirroring its position in UpdateConfiguration.
                _sourceAndSampleChannel.OutputEnabled.CurrentValue = outputEnabled;
            }, true);
        }

        /// <summary>
        /// Set points are not adjusted from the range in this mode.
        /// </summary>
        public void UpdateSetPointsBasedOnRange(ISourceCapabilities sourceCapabilities)
        {
        }

        /// <summary>
        /// No attribute is reported as causing a layout change in LCR mode.
        /// </summary>
        public IEnumerable<IAttribute> GetAttributesCausingLayoutChange()
        {
            return Enumerable.Empty<IAttribute>();
        }

        /// <summary>
        /// Measurement formatting is left unchanged by this strategy.
        /// </summary>
        public void UpdateMeasurementAttributesFormatting()
        {
        }

        /// <summary>
        /// No attributes are synchronized across channels in this mode.
        /// </summary>
        public IEnumerable<IAttribute> CollectSynchronizedChannelAttributes()
        {
            return Enumerable.Empty<IAttribute>();
        }

        /// <summary>
        /// Collects the information about the key attributes / properties
        /// for the test stand export dialog.
        /// The 'source' represents the channel or timing engine from which
        /// the current mode strategy is called upon and thus also
        /// its output channel (if any).
        /// </summary>
        public IEnumerable<IAttributeDisplayInformation> CollectAttributesForTestStandExport(string source)
        {
            // Rows appear in the order added: frequency, stimulus function, level, bias, both
            // level-control settings, impedance range, measurement time, cable type and the four
            // compensation flags.
            var items = new List<IAttributeDisplayInformation>();

            // LCR Configuration
            var channel = _sourceAndSampleChannel;

            // Frequency and stimulus function are always added first.
            items.Add(AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(channel.LcrConfiguration.LcrStimulusFrequency.FormattedValueWithUnits,
                VpsStrings.Frequency, source));
            items.Add(AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(channel.LcrConfiguration.LcrStimulusFunction.CurrentValueAsString,
                VpsStrings.LcrStimulusFunction, source));

            // The level row follows the stimulus function and the bias row the DC bias source, as
            // in Configure; with the bias source Off no bias row is added.
            switch (channel.LcrConfiguration.LcrStimulusFunction.CurrentValue)
            {
                // A stimulus function other than Voltage or Current adds no level row.
                case LcrStimulusFunction.Voltage:
                    items.Add(AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(channel.LcrConfiguration.LcrVoltageLevel.FormattedValueWithUnits,
                        VpsStrings.Level, source));
                    break;
                case LcrStimulusFunction.Current:
                    items.Add(AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(channel.LcrConfiguration.LcrAmperageLevel.FormattedValueWithUnits,
                        VpsStrings.Level, source));
                    break;
            }

            switch (channel.LcrConfiguration.LcrDcBiasSource.CurrentValue)
            {
                // A voltage bias source adds a row labeled Bias showing the voltage bias level.
                case LcrDcBiasSource.Voltage:
                    items.Add(AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(channel.LcrConfiguration.LcrVoltageBiasLevel.FormattedValueWithUnits,
                        VpsStrings.Bias, source));
                    break;
                case LcrDcBiasSource.Current:
                    items.Add(AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(channel.LcrConfiguration.LcrAmperageBiasLevel.FormattedValueWithUnits,
                        VpsStrings.Bias, source));
                    break;
            }

            // The two level-control rows use the attributes' string form of their current values.
            items.Add(AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(channel.LcrConfiguration.LcrAutomaticLevelControl.CurrentValueAsString,
                VpsStrings.AutomaticLevelControl, source));

            items.Add(AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(channel.LcrConfiguration.LcrDcBiasAutomaticLevelControl.CurrentValueAsString,
                VpsStrings.DcBiasAutomaticLevelControl, source));

            // The Ω symbol in the formatted range is replaced with the resource text for ohms, so
            // a value such as 10 kΩ becomes 10 k followed by that text.
            string impedanceRangeText = channel.LcrConfiguration.LcrImpedanceRange.FormattedValueWithUnits.Replace("Ω", IFramework.Resources.Strings.OhmsFull);
            items.Add(AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(impedanceRangeText,
                VpsStrings.ImpedanceRange, source));

            // The measurement-time row always shows the custom measurement time, whichever
            // measurement-time choice is active.
            items.Add(AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(channel.LcrConfiguration.LcrCustomMeasurementTime.FormattedValueWithUnits,
                VpsStrings.LcrMeasurementTime, source));

            // The compensation rows report the configured enable values, not whether each
            // procedure is available.
            items.Add(AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(channel.LcrConfiguration.LcrCompensation.CableType.CurrentValueAsString,
                VpsStrings.CableTypeLabel, source));

            items.Add(AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(channel.LcrConfiguration.LcrCompensation.ConfigureOpenCableCompensationEnabled.CurrentValueAsString,
                VpsStrings.OpenLcrCompensationApplied, source));

            items.Add(AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(channel.LcrConfiguration.LcrCompensation.ConfigureShortCableCompensationEnabled.CurrentValueAsString,
                VpsStrings.ShortLcrCompensationApplied, source));

            items.Add(AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(channel.LcrConfiguration.LcrCompensation.ConfigureLoadCableCompensationEnabled.CurrentValueAsString,
                VpsStrings.LoadLcrCompensationApplied, source));

            items.Add(AttributeDisplayInformationFactory.CreateChannelAttributeDisplayInformation(channel.LcrConfiguration.LcrCompensation.ConfigureShortCustomCableCompensationEnabled.CurrentValueAsString,
                VpsStrings.CustomCableCompensationApplied, source));

            return items;
        }

        /// <summary>
        /// LCR mode gives no waveform preview: an empty array is returned whatever the duration.
        /// </summary>
        public IReadOnlyList<WaveformPreviewSample> GetWaveformPreviewData(double totalDuration)
        {
            return Array.Empty<WaveformPreviewSample>();
        }

        public void ChangeMonitorMode(IInstrumentMemento instrumentMemento, IDriverOperations driverOperations)
        {
            // LCR does not support monitor mode
            return;
        }

        /// <summary>
        /// Every measurement type gets a provider built on the impedance range attribute.
        /// </summary>
        public IStatisticsValueSourceRangeProvider CreateRangeProvider(MeasurementType measurementType,
            IAttributeUpdateStrategy attributeUpdateStrategy)
        {
            return new DoubleAttributeValueSourceRangeProvider(GetRangeAttribute(), attributeUpdateStrategy);
        }

        /// <summary>
        /// The impedance range is this mode's range attribute, so range providers follow it.
        /// </summary>
        public IDoubleAttribute GetRangeAttribute()
        {
            return _sourceAndSampleChannel.LcrConfiguration.LcrImpedanceRange;
        }

        /// <summary>
        /// Used only by the deferred query action, for numeric attributes that have an interval.
        /// </summary>
        private static void UpdateCurrentValueAndInterval(IDoubleAttribute attribute, double value)
        {
            // The value is assigned before the interval update is called, so the interval is
            // computed with the new value already in place.
            attribute.CurrentValue = value;
            attribute.UpdateIntervalBasedOnCurrentValue();
        }
    }
}

// Stands in for the SMU and its driver: the LCR meter of the simulated SMU and its open/short/load compensation.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using NationalInstruments;
using NationalInstruments.InstrumentFramework;
using NationalInstruments.InstrumentFramework.Vps;

namespace SimulatedSmu
{
    public sealed partial class SimulatedSmuDriverOperations
    {
        /// <summary>Above this stimulus frequency the largest impedance range is one decade lower.</summary>
        private const double HighFrequencyBand = 10e3;

        private static void SetLcrDefaults(SimulatedSmuSourceState state)
        {
            var capabilities = state.Capabilities;
            state.Set(nameof(ConfigureLcrStimulusFunction), LcrStimulusFunction.Voltage);
            state.Set(nameof(ConfigureLcrVoltageLevel), capabilities.LcrVoltageLevelDefault);
            state.Set(nameof(ConfigureLcrAmperageLevel), capabilities.LcrAmperageLevelDefault);
            state.Set(nameof(ConfigureLcrDcBiasSource), LcrDcBiasSource.Off);
            state.Set(nameof(ConfigureLcrVoltageBiasLevel), capabilities.LcrVoltageBiasLevelDefault);
            state.Set(nameof(ConfigureLcrAmperageBiasLevel), capabilities.LcrAmperageBiasLevelDefault);
            state.Set(nameof(ConfigureLcrStimulusFrequency), capabilities.LcrFrequencyDefault);
            state.Set(nameof(ConfigureLcrImpedanceRangeSource), LcrImpedanceRangeSource.Auto);
            state.Set(nameof(ConfigureLcrLoadCapacitance), capabilities.LcrLoadCapacitanceDefault);
            state.Set(nameof(ConfigureLcrLoadInductance), capabilities.LcrLoadInductanceDefault);
            state.Set(nameof(ConfigureLcrLoadResistance), capabilities.LcrLoadResistanceDefault);
            state.Set(nameof(ConfigureLcrImpedanceRange), capabilities.LcrImpedanceRangeDefault);
            state.Set(nameof(ConfigureLcrAutomaticLevelControl), LcrAutomaticLevelControl.Off);
            state.Set(nameof(ConfigureLcrDcBiasAutomaticLevelControl), LcrAutomaticLevelControl.Off);
            state.Set(nameof(ConfigureLcrMeasurementTime), LcrMeasurementTime.Medium);
            state.Set(nameof(ConfigureLcrCustomMeasurementTime), capabilities.LcrCustomMeasurementTimeDefault);
            state.Set(nameof(ConfigureLcrCableLength), CableLength.NIStandardOneMeter);
        }

        #region LCR settings

        public void ConfigureLcrStimulusFunction(string sourceName, LcrStimulusFunction stimulusFunction) => State(sourceName).Set(nameof(ConfigureLcrStimulusFunction), stimulusFunction);

        public void ConfigureLcrVoltageLevel(string sourceName, double level) => State(sourceName).Set(nameof(ConfigureLcrVoltageLevel), level);

        public void ConfigureLcrAmperageLevel(string sourceName, double level) => State(sourceName).Set(nameof(ConfigureLcrAmperageLevel), level);

        public void ConfigureLcrDcBiasSource(string sourceName, LcrDcBiasSource dcBiasSource) => State(sourceName).Set(nameof(ConfigureLcrDcBiasSource), dcBiasSource);

        public void ConfigureLcrVoltageBiasLevel(string sourceName, double level) => State(sourceName).Set(nameof(ConfigureLcrVoltageBiasLevel), level);

        public void ConfigureLcrAmperageBiasLevel(string sourceName, double level) => State(sourceName).Set(nameof(ConfigureLcrAmperageBiasLevel), level);

        public void ConfigureLcrStimulusFrequency(string sourceName, double frequency) => State(sourceName).Set(nameof(ConfigureLcrStimulusFrequency), frequency);

        public void ConfigureLcrImpedanceRangeSource(string sourceName, LcrImpedanceRangeSource impedanceRangeSource) => State(sourceName).Set(nameof(ConfigureLcrImpedanceRangeSource), impedanceRangeSource);

        public void ConfigureLcrLoadCapacitance(string sourceName, double loadCapacitance) => State(sourceName).Set(nameof(ConfigureLcrLoadCapacitance), loadCapacitance);

        public void ConfigureLcrLoadInductance(string sourceName, double loadInductance) => State(sourceName).Set(nameof(ConfigureLcrLoadInductance), loadInductance);

        public void ConfigureLcrLoadResistance(string sourceName, double loadResistance) => State(sourceName).Set(nameof(ConfigureLcrLoadResistance), loadResistance);

        public void ConfigureLcrImpedanceRange(string sourceName, double impedanceRange) => State(sourceName).Set(nameof(ConfigureLcrImpedanceRange), impedanceRange);

        public void ConfigureLcrAutomaticLevelControl(string sourceName, LcrAutomaticLevelControl levelControl) => State(sourceName).Set(nameof(ConfigureLcrAutomaticLevelControl), levelControl);

        public void ConfigureLcrDcBiasAutomaticLevelControl(string sourceName, LcrAutomaticLevelControl levelControl) => State(sourceName).Set(nameof(ConfigureLcrDcBiasAutomaticLevelControl), levelControl);

        public void ConfigureLcrMeasurementTime(string sourceName, LcrMeasurementTime measurementTime) => State(sourceName).Set(nameof(ConfigureLcrMeasurementTime), measurementTime);

        public void ConfigureLcrCustomMeasurementTime(string sourceName, double customMeasurementTime) => State(sourceName).Set(nameof(ConfigureLcrCustomMeasurementTime), customMeasurementTime);

        public void ConfigureLcrCableLength(string sourceName, CableLength cableLength) => State(sourceName).Set(nameof(ConfigureLcrCableLength), cableLength);

        public void QueryLcrStimulusFunction(string sourceName, out LcrStimulusFunction stimulusFunction) => stimulusFunction = State(sourceName).Get<LcrStimulusFunction>(nameof(ConfigureLcrStimulusFunction));

        public void QueryLcrVoltageLevel(string sourceName, out double voltageLevel)
        {
            var state = State(sourceName);
            voltageLevel = Clamp(state.Get<double>(nameof(ConfigureLcrVoltageLevel)), state.Capabilities.LcrVoltageLevelRange);
        }

        public void QueryLcrAmperageLevel(string sourceName, out double amperageLevel)
        {
            var state = State(sourceName);
            amperageLevel = Clamp(state.Get<double>(nameof(ConfigureLcrAmperageLevel)), state.Capabilities.LcrAmperageLevelRange);
        }

        public void QueryLcrDcBiasSource(string sourceName, out LcrDcBiasSource dcBiasSource) => dcBiasSource = State(sourceName).Get<LcrDcBiasSource>(nameof(ConfigureLcrDcBiasSource));

        public void QueryLcrVoltageBiasLevel(string sourceName, out double voltageBiasLevel)
        {
            var state = State(sourceName);
            voltageBiasLevel = Clamp(state.Get<double>(nameof(ConfigureLcrVoltageBiasLevel)), state.Capabilities.LcrVoltageBiasLevelRange);
        }

        public void QueryLcrAmperageBiasLevel(string sourceName, out double amperageBiasLevel)
        {
            var state = State(sourceName);
            amperageBiasLevel = Clamp(state.Get<double>(nameof(ConfigureLcrAmperageBiasLevel)), state.Capabilities.LcrAmperageBiasLevelRange);
        }

        public void QueryLcrStimulusFrequency(string sourceName, out double frequency) => frequency = LcrFrequency(State(sourceName));

        public void QueryLcrImpedanceRangeSource(string sourceName, out LcrImpedanceRangeSource impedanceRangeSource) => impedanceRangeSource = State(sourceName).Get<LcrImpedanceRangeSource>(nameof(ConfigureLcrImpedanceRangeSource));

        public void QueryLcrLoadCapacitance(string sourceName, out double loadCapacitance)
        {
            var state = State(sourceName);
            loadCapacitance = Clamp(state.Get<double>(nameof(ConfigureLcrLoadCapacitance)), state.Capabilities.LcrLoadCapacitanceRange);
        }

        public void QueryLcrLoadInductance(string sourceName, out double loadInductance)
        {
            var state = State(sourceName);
            loadInductance = Clamp(state.Get<double>(nameof(ConfigureLcrLoadInductance)), state.Capabilities.LcrLoadInductanceRange);
        }

        public void QueryLcrLoadResistance(string sourceName, out double loadResistance)
        {
            var state = State(sourceName);
            loadResistance = Clamp(state.Get<double>(nameof(ConfigureLcrLoadResistance)), state.Capabilities.LcrLoadResistanceRange);
        }

        public void QueryLcrImpedanceRange(string sourceName, out double impedanceRange)
        {
            var state = State(sourceName);
            impedanceRange = CoerceImpedanceRange(state, state.Get<double>(nameof(ConfigureLcrImpedanceRange)), LcrFrequency(state));
        }

        public void QueryLcrAutomaticLevelControl(string sourceName, out LcrAutomaticLevelControl levelControl) => levelControl = State(sourceName).Get<LcrAutomaticLevelControl>(nameof(ConfigureLcrAutomaticLevelControl));

        public void QueryLcrDcBiasAutomaticLevelControl(string sourceName, out LcrAutomaticLevelControl levelControl) => levelControl = State(sourceName).Get<LcrAutomaticLevelControl>(nameof(ConfigureLcrDcBiasAutomaticLevelControl));

        public void QueryLcrMeasurementTime(string sourceName, out LcrMeasurementTime measurementTime) => measurementTime = State(sourceName).Get<LcrMeasurementTime>(nameof(ConfigureLcrMeasurementTime));

        public void QueryLcrCustomMeasurementTime(string sourceName, out double customMeasurementTime)
        {
            var state = State(sourceName);
            customMeasurementTime = Clamp(state.Get<double>(nameof(ConfigureLcrCustomMeasurementTime)), state.Capabilities.LcrCustomMeasurementTimeRange);
        }

        public void QueryLcrCableLength(string sourceName, out CableLength cableLength) => cableLength = State(sourceName).Get<CableLength>(nameof(ConfigureLcrCableLength));

        /// <summary>The impedance range the device would use at each frequency (none given: at the stimulus frequency).</summary>
        public double[] QueryLcrImpedanceRangesAtStimulusFrequency(string sourceName, params double[] stimulusFrequencies)
        {
            var state = State(sourceName);
            return (stimulusFrequencies ?? new[] { LcrFrequency(state) }).Select(frequency => ImpedanceRangeAt(state, frequency)).ToArray();
        }

        private static double LcrFrequency(SimulatedSmuSourceState state)
        {
            return Clamp(state.Get<double>(nameof(ConfigureLcrStimulusFrequency)), state.Capabilities.LcrFrequencyRange);
        }

        private static double LcrDcBias(SimulatedSmuSourceState state)
        {
            switch (state.Get<LcrDcBiasSource>(nameof(ConfigureLcrDcBiasSource)))
            {
                case LcrDcBiasSource.Voltage:
                    return Clamp(state.Get<double>(nameof(ConfigureLcrVoltageBiasLevel)), state.Capabilities.LcrVoltageBiasLevelRange);
                case LcrDcBiasSource.Current:
                    return Clamp(state.Get<double>(nameof(ConfigureLcrAmperageBiasLevel)), state.Capabilities.LcrAmperageBiasLevelRange);
                default:
                    return 0;
            }
        }

        private static double CoerceImpedanceRange(SimulatedSmuSourceState state, double impedanceRange, double frequency)
        {
            var range = state.Capabilities.LcrImpedanceRangeRange;
            double maximum = frequency > HighFrequencyBand ? range.Maximum / 10 : range.Maximum;
            return Math.Clamp(impedanceRange, range.Minimum, maximum);
        }

        /// <summary>Auto follows the load actually connected, Manual the configured range, LoadConfiguration the described load.</summary>
        private static double ImpedanceRangeAt(SimulatedSmuSourceState state, double frequency)
        {
            double impedance;
            switch (state.Get<LcrImpedanceRangeSource>(nameof(ConfigureLcrImpedanceRangeSource)))
            {
                case LcrImpedanceRangeSource.Manual:
                    impedance = state.Get<double>(nameof(ConfigureLcrImpedanceRange));
                    break;
                case LcrImpedanceRangeSource.LoadConfiguration:
                    double omega = 2 * Math.PI * frequency;
                    double capacitance = state.Get<double>(nameof(ConfigureLcrLoadCapacitance));
                    double reactance = (omega * state.Get<double>(nameof(ConfigureLcrLoadInductance))) - (capacitance == 0 ? 0 : 1 / (omega * capacitance));
                    impedance = new Complex(state.Get<double>(nameof(ConfigureLcrLoadResistance)), reactance).Magnitude;
                    break;
                default:
                    // Auto ranging follows the fixed modelled DUT as seen through the modelled
                    // fixture. Nothing connected to a real channel is read; a real instrument
                    // ranges on whatever load is actually wired to it.
                    impedance = SimulatedSmuLoad.ThroughFixture(SimulatedSmuLoad.DutImpedance(frequency), frequency).Magnitude;
                    break;
            }

            return CoerceImpedanceRange(state, impedance, frequency);
        }

        #endregion

        #region LCR measurement and sweeps

        /// <summary>
        /// Measures the R-C load through the fixture at the given frequency and DC bias, then removes
        /// the fixture with whatever compensation is enabled. The DC bias sees only the resistor.
        /// </summary>
        private LcrMeasurement MeasureLcr(SimulatedSmuSourceState state, double frequency, double dcBias)
        {
            var capabilities = state.Capabilities;
            bool outputEnabled = state.Get<bool>(nameof(ConfigureOutputEnable));
            double dcVoltage = 0;
            double dcCurrent = 0;
            bool dcInCompliance = false;
            var biasSource = state.Get<LcrDcBiasSource>(nameof(ConfigureLcrDcBiasSource));
            if (outputEnabled && biasSource == LcrDcBiasSource.Voltage)
            {
                var limit = capabilities.LcrAmperageBiasLevelRange;
                (dcVoltage, dcCurrent, dcInCompliance) = SimulatedSmuLoad.SourceVoltage(dcBias, limit.Minimum, limit.Maximum);
            }
            else if (outputEnabled && biasSource == LcrDcBiasSource.Current)
            {
                var limit = capabilities.LcrVoltageBiasLevelRange;
                (dcVoltage, dcCurrent, dcInCompliance) = SimulatedSmuLoad.SourceAmperage(dcBias, limit.Minimum, limit.Maximum);
            }

            // The impedance always comes from the same modelled load and fixture, whatever the
            // settings describe. A real LCR meter measures whatever is connected. Only the
            // stimulus level, the DC bias and the enabled compensation change what comes back.
            var measured = SimulatedSmuLoad.ThroughFixture(SimulatedSmuLoad.DutImpedance(frequency), frequency);
            Complex acVoltage = Complex.Zero;
            Complex acCurrent = Complex.Zero;
            bool acInCompliance = false;
            if (outputEnabled && state.Get<LcrStimulusFunction>(nameof(ConfigureLcrStimulusFunction)) == LcrStimulusFunction.Voltage)
            {
                QueryLcrVoltageLevel(state.Name, out double level);
                acVoltage = level;
                acCurrent = acVoltage / measured;
                double maximum = capabilities.LcrAmperageLevelRange.Maximum;
                if (acCurrent.Magnitude > maximum)
                {
                    acCurrent *= maximum / acCurrent.Magnitude;
                    acVoltage = acCurrent * measured;
                    acInCompliance = true;
                }
            }
            else if (outputEnabled)
            {
                QueryLcrAmperageLevel(state.Name, out double level);
                acCurrent = level;
                acVoltage = acCurrent * measured;
                double maximum = capabilities.LcrVoltageLevelRange.Maximum;
                if (acVoltage.Magnitude > maximum)
                {
                    acVoltage *= maximum / acVoltage.Magnitude;
                    acCurrent = acVoltage / measured;
                    acInCompliance = true;
                }
            }

            var impedance = outputEnabled ? Compensate(state, measured, frequency) : new Complex(double.NaN, double.NaN);
            var admittance = 1.0 / impedance;
            double omega = 2 * Math.PI * frequency;
            return new LcrMeasurement(
                dcVoltage,
                dcCurrent,
                frequency,
                ToComplexDouble(acVoltage),
                ToComplexDouble(acCurrent),
                ToComplexDouble(impedance),
                impedance.Magnitude,
                impedance.Phase * 180 / Math.PI,
                ToComplexDouble(admittance),
                admittance.Magnitude,
                admittance.Phase * 180 / Math.PI,
                impedance.Imaginary / omega,
                -1 / (omega * impedance.Imaginary),
                impedance.Real,
                -1 / (omega * admittance.Imaginary),
                admittance.Imaginary / omega,
                1 / admittance.Real,
                Math.Abs(impedance.Real / impedance.Imaginary),
                Math.Abs(impedance.Imaginary / impedance.Real),
                dcInCompliance,
                acInCompliance,
                PrecisionDateTime.Now)
            {
                ImpedanceRange = ImpedanceRangeAt(state, frequency),
            };
        }

        private static ComplexDouble ToComplexDouble(Complex value)
        {
            return new ComplexDouble(value.Real, value.Imaginary);
        }

        /// <summary>Open/short correction Zd = (Zm - Zs) / (1 - (Zm - Zs) Yo), then the load correction against the nearest standard.</summary>
        private static Complex Compensate(SimulatedSmuSourceState state, Complex measured, double frequency)
        {
            var impedance = CompensateOpenShort(state, measured, frequency);
            if (state.Get<bool>(nameof(ConfigureLoadCompensationEnabled)) && state.LoadData.Count > 0)
            {
                var spot = state.LoadData.OrderBy(entry => Math.Abs(entry.Key - frequency)).First();
                impedance = spot.Value.Reference * impedance / CompensateOpenShort(state, spot.Value.Measured, spot.Key);
            }

            return impedance;
        }

        private static Complex CompensateOpenShort(SimulatedSmuSourceState state, Complex measured, double frequency)
        {
            bool custom = state.Get<bool>(nameof(ConfigureShortCustomCompensationEnabled));
            var openData = state.Get<bool>(nameof(ConfigureOpenCompensationEnabled)) ? state.OpenData : custom ? state.OpenCustomData : null;
            var shortData = state.Get<bool>(nameof(ConfigureShortCompensationEnabled)) ? state.ShortData : custom ? state.ShortCustomData : null;
            var shortImpedance = shortData != null && shortData.Count > 0 ? SimulatedSmuLoad.Interpolate(shortData, frequency) : Complex.Zero;
            var openAdmittance = openData != null && openData.Count > 0 ? SimulatedSmuLoad.Interpolate(openData, frequency) : Complex.Zero;
            var withoutShort = measured - shortImpedance;
            return withoutShort / (1 - (withoutShort * openAdmittance));
        }

        public void ConfigureAdvancedLcrSequence(string sourceName, OperatingMode operatingMode, double[] sequenceData)
        {
            var state = State(sourceName);
            state.Set<(OperatingMode, double[])?>("LcrSequence", (operatingMode, sequenceData));
            state.SweepPointsFetched = 0;
        }

        /// <summary>One measurement per configured frequency or bias step not fetched yet.</summary>
        public bool ReadLcrSweepPoints(string sourceName, out LcrMeasurement[] measurements, out int fetchBacklog)
        {
            var state = State(sourceName);
            var sequence = state.Get<(OperatingMode Mode, double[] Steps)?>("LcrSequence");
            var steps = state.HasSession && sequence.HasValue ? sequence.Value.Steps : Array.Empty<double>();
            // All steps not yet fetched are computed and returned at once on the first read. Start
            // and GenerationStart are never consulted. Real hardware yields sweep points only as
            // it generates them, so a read there can return fewer points than remain.
            measurements = steps.Skip(state.SweepPointsFetched)
                .Select(step => sequence.Value.Mode == OperatingMode.LcrDcBiasSweep
                    ? MeasureLcr(state, LcrFrequency(state), step)
                    : MeasureLcr(state, Clamp(step, state.Capabilities.LcrFrequencyRange), LcrDcBias(state)))
                .ToArray();
            fetchBacklog = measurements.Length;
            state.SweepPointsFetched += measurements.Length;
            return measurements.Length > 0;
        }

        /// <summary>One measurement at the step set by ConfigureSweepStep.</summary>
        public bool ReadLcrSweepMeasurement(string sourceName, out LcrMeasurement[] measurements, out int numberOfMeasurements)
        {
            var state = State(sourceName);
            measurements = state.HasSession ? new[] { MeasureLcr(state, LcrFrequency(state), LcrDcBias(state)) } : Array.Empty<LcrMeasurement>();
            numberOfMeasurements = measurements.Length;
            return measurements.Length > 0;
        }

        #endregion

        #region Compensation

        public void ConfigureOpenShortLoadCompensationDataSource(string sourceName, LcrOpenShortLoadCompensationDataSource dataSource)
        {
            State(sourceName).Set(nameof(ConfigureOpenShortLoadCompensationDataSource), dataSource);
        }

        /// <summary>Measures the open fixture (its stray admittance) at each frequency; none given: at the stimulus frequency.</summary>
        public void PerformOpenCompensation(string sourceName, double[] frequencies)
        {
            var state = State(sourceName);
            state.OpenData.Clear();
            foreach (double frequency in FrequenciesOrStimulus(state, frequencies))
            {
                // The open data is computed from the fixture model rather than measured. The
                // stored admittance is 1 / (Zshort + 1 / Yopen) at each frequency. A real
                // instrument would take it from the actual open fixture.
                state.OpenData[frequency] = 1.0 / (SimulatedSmuLoad.ShortImpedance(frequency) + (1.0 / SimulatedSmuLoad.OpenAdmittance(frequency)));
            }

            state.CompensationLastPerformed[CableCompensationProcedureType.Open] = DateTime.Now;
        }

        /// <summary>Measures the shorted fixture (its residual impedance) at each frequency.</summary>
        public void PerformShortCompensation(string sourceName, double[] frequencies)
        {
            var state = State(sourceName);
            state.ShortData.Clear();
            foreach (double frequency in FrequenciesOrStimulus(state, frequencies))
            {
                // The short data is the model's residual fixture impedance at each frequency, not
                // a measurement of a real shorted fixture.
                state.ShortData[frequency] = SimulatedSmuLoad.ShortImpedance(frequency);
            }

            state.CompensationLastPerformed[CableCompensationProcedureType.Short] = DateTime.Now;
        }

        /// <summary>Measures the load standard of each spot, taken to be what its reference values describe.</summary>
        public void PerformLoadCompensation(string sourceName, LcrLoadCompensationSpot[] spots)
        {
            var state = State(sourceName);
            state.LoadData.Clear();
            foreach (var spot in spots)
            {
                var reference = SimulatedSmuLoad.ReferenceImpedance(spot);
                // The measured value of each load standard is its reference impedance passed
                // through the modelled fixture. Because of this, load correction against these
                // data gives back the reference exactly at the spot's frequency. A real instrument
                // measures the standard that is actually connected.
                state.LoadData[spot.Frequency] = (reference, SimulatedSmuLoad.ThroughFixture(reference, spot.Frequency));
            }

            state.CompensationLastPerformed[CableCompensationProcedureType.Load] = DateTime.Now;
        }

        public void PerformOpenCustomCompensation(string sourceName)
        {
            var state = State(sourceName);
            double frequency = LcrFrequency(state);
            state.OpenCustomData.Clear();
            // Like the open procedure, this stores the modelled value, only at the clamped
            // stimulus frequency. Each call first clears any earlier custom data.
            state.OpenCustomData[frequency] = 1.0 / (SimulatedSmuLoad.ShortImpedance(frequency) + (1.0 / SimulatedSmuLoad.OpenAdmittance(frequency)));
            state.CompensationLastPerformed[CableCompensationProcedureType.OpenCustom] = DateTime.Now;
        }

        public void PerformShortCustomCompensation(string sourceName)
        {
            var state = State(sourceName);
            double frequency = LcrFrequency(state);
            state.ShortCustomData.Clear();
            state.ShortCustomData[frequency] = SimulatedSmuLoad.ShortImpedance(frequency);
            state.CompensationLastPerformed[CableCompensationProcedureType.ShortCustom] = DateTime.Now;
        }

        private static IEnumerable<double> FrequenciesOrStimulus(SimulatedSmuSourceState state, double[] frequencies)
        {
            return frequencies != null && frequencies.Length > 0
                ? frequencies.Select(frequency => Clamp(frequency, state.Capabilities.LcrFrequencyRange))
                : new[] { LcrFrequency(state) };
        }

        public void ConfigureOpenCompensationEnabled(string sourceName, bool openCompensationEnabled) => State(sourceName).Set(nameof(ConfigureOpenCompensationEnabled), openCompensationEnabled);

        public void ConfigureShortCompensationEnabled(string sourceName, bool shortCompensationEnabled) => State(sourceName).Set(nameof(ConfigureShortCompensationEnabled), shortCompensationEnabled);

        public void ConfigureLoadCompensationEnabled(string sourceName, bool loadCompensationEnabled) => State(sourceName).Set(nameof(ConfigureLoadCompensationEnabled), loadCompensationEnabled);

        public void ConfigureShortCustomCompensationEnabled(string sourceName, bool shortCustomCompensationEnabled) => State(sourceName).Set(nameof(ConfigureShortCustomCompensationEnabled), shortCustomCompensationEnabled);

        public void QueryOpenCompensationEnabled(string sourceName, out bool openCompensationEnabled) => openCompensationEnabled = State(sourceName).Get<bool>(nameof(ConfigureOpenCompensationEnabled));

        public void QueryShortCompensationEnabled(string sourceName, out bool shortCompensationEnabled) => shortCompensationEnabled = State(sourceName).Get<bool>(nameof(ConfigureShortCompensationEnabled));

        public void QueryLoadCompensationEnabled(string sourceName, out bool loadCompensationEnabled) => loadCompensationEnabled = State(sourceName).Get<bool>(nameof(ConfigureLoadCompensationEnabled));

        public void QueryShortCustomCompensationEnabled(string sourceName, out bool shortCustomCompensationEnabled) => shortCustomCompensationEnabled = State(sourceName).Get<bool>(nameof(ConfigureShortCustomCompensationEnabled));

        /// <summary>The open data at the stimulus frequency; readable only while open compensation is enabled and after it was performed.</summary>
        public (double ConductanceData, double SusceptanceData) QueryOpenCompensationData(string sourceName)
        {
            var state = State(sourceName);
            RequireCompensationData(state, nameof(ConfigureOpenCompensationEnabled), state.OpenData.Count, "Open");
            var admittance = SimulatedSmuLoad.Interpolate(state.OpenData, LcrFrequency(state));
            return (admittance.Real, admittance.Imaginary);
        }

        public (double ResistanceData, double ReactanceData) QueryShortCompensationData(string sourceName)
        {
            var state = State(sourceName);
            RequireCompensationData(state, nameof(ConfigureShortCompensationEnabled), state.ShortData.Count, "Short");
            var impedance = SimulatedSmuLoad.Interpolate(state.ShortData, LcrFrequency(state));
            return (impedance.Real, impedance.Imaginary);
        }

        /// <summary>The measured load standard of the spot nearest to the stimulus frequency.</summary>
        public (double ResistanceData, double ReactanceData) QueryLoadCompensationData(string sourceName)
        {
            var state = State(sourceName);
            RequireCompensationData(state, nameof(ConfigureLoadCompensationEnabled), state.LoadData.Count, "Load");
            double frequency = LcrFrequency(state);
            var measured = state.LoadData.OrderBy(entry => Math.Abs(entry.Key - frequency)).First().Value.Measured;
            return (measured.Real, measured.Imaginary);
        }

        private static void RequireCompensationData(SimulatedSmuSourceState state, string enabledKey, int dataCount, string procedure)
        {
            if (!state.Get<bool>(enabledKey))
            {
                throw new SimulatedSmuException($"{procedure} compensation is not enabled on {state.Name}.");
            }

            if (dataCount == 0)
            {
                throw new SimulatedSmuException($"{procedure} compensation has not been performed on {state.Name}.");
            }
        }

        public bool IsDeviceSimulated(SourceIdentificationInformation sourceIdInfo)
        {
            return State(sourceIdInfo.Source).Device.IsSimulated;
        }

        /// <summary>When the procedure last ran in this run of the simulated device; false if it has not.</summary>
        public bool TryQueryCompensationLastPerformed(SourceIdentificationInformation sourceIdInfo, CableCompensationProcedureType compensationType, out DateTime lastPerformed)
        {
            return State(sourceIdInfo.Source).CompensationLastPerformed.TryGetValue(compensationType, out lastPerformed);
        }

        #endregion
    }
}

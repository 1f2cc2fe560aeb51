// Stands in for the SMU and its driver: sessions, source/measure settings and readbacks of the simulated SMU.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using NationalInstruments;
using NationalInstruments.InstrumentFramework;
using NationalInstruments.InstrumentFramework.Vps;
using IDriverOperations = NationalInstruments.InstrumentFramework.Vps.IDriverOperations;
using VpsRange = NationalInstruments.InstrumentFramework.Vps.Internal.Range;

namespace SimulatedSmu
{
    /// <summary>Raised by the simulated driver; SessionLost marks errors after which a session cannot be used again.</summary>
    public sealed class SimulatedSmuException : Exception
    {
        public SimulatedSmuException(string message, bool sessionLost = false)
            : base(message)
        {
            SessionLost = sessionLost;
        }

        public bool SessionLost { get; }
    }

    /// <summary>
    /// Keeps every setting per source and computes the readbacks from them through the load in
    /// <see cref="SimulatedSmuLoad"/>. Settings are stored as configured and coerced to the device's
    /// ranges when they are queried or used, as the hardware does when it commits them.
    /// </summary>
    public sealed partial class SimulatedSmuDriverOperations : IDriverOperations
    {
        private readonly Dictionary<string, SimulatedSmuSourceState> _sources = new Dictionary<string, SimulatedSmuSourceState>();
        private readonly List<IDeviceInformation> _devices = new List<IDeviceInformation>();
        private string _outerSweepSource;
        private SmuMode _activeSmuMode = SmuMode.Undefined;
        private List<string> _hardwareStartOrder = new List<string>();

        /// <summary>Drives every channel of the simulated SMU devices that the device manager knows.</summary>
        public SimulatedSmuDriverOperations(IDeviceManager deviceManager)
        {
            DeviceManager = deviceManager;
            foreach (var deviceIdInfo in deviceManager.DeviceIdentificationInformations)
            {
                var device = deviceManager.GetDeviceInformation(deviceIdInfo);
                if (device.DeviceCapabilities is SimulatedSmuDeviceCapabilities deviceCapabilities)
                {
                    _devices.Add(device);
                    foreach (var source in deviceCapabilities.Sources)
                    {
                        _sources[source] = CreateState(new SimulatedSmuSourceState(source, device, deviceCapabilities));
                    }
                }
            }
        }

        private static double PowerLineFrequencyInHertz(SimulatedSmuSourceState state)
        {
            var frequency = state.Get<PowerLineFrequency>(nameof(ConfigurePowerLineFrequency));
            return frequency == PowerLineFrequency.NotSupported ? 60 : (int)frequency;
        }

        private static SimulatedSmuSourceState CreateState(SimulatedSmuSourceState state)
        {
            var capabilities = state.Capabilities;
            state.Set(nameof(ConfigureSourceMode), SourceMode.SinglePoint);
            state.Set(nameof(ConfigureOperatingMode), OperatingMode.ConstantVoltage);
            state.Set(nameof(ConfigureComplianceLimitSymmetry), ComplianceLimitSymmetry.Symmetric);
            state.Set(nameof(ConfigureVoltageLevel), capabilities.VoltageLevelDefault);
            state.Set(nameof(ConfigureVoltageLevelRange), capabilities.VoltageLevelRangeDefault.Maximum);
            state.Set(nameof(ConfigureVoltageLimit), capabilities.VoltageLimitDefault);
            state.Set(nameof(ConfigureVoltageLimitHigh), capabilities.VoltageLimitDefault);
            state.Set(nameof(ConfigureVoltageLimitLow), -capabilities.VoltageLimitDefault);
            state.Set(nameof(ConfigureVoltageLimitRange), capabilities.VoltageLimitRangeDefault.Maximum);
            state.Set(nameof(ConfigureAmperageLevel), capabilities.AmperageLevelDefault);
            state.Set(nameof(ConfigureAmperageLevelRange), capabilities.AmperageLevelRangeDefault.Maximum);
            state.Set(nameof(ConfigureAmperageLimit), capabilities.AmperageLimitDefault);
            state.Set(nameof(ConfigureAmperageLimitHigh), capabilities.AmperageLimitDefault);
            state.Set(nameof(ConfigureAmperageLimitLow), -capabilities.AmperageLimitDefault);
            state.Set(nameof(ConfigureAmperageLimitRange), capabilities.AmperageLimitRangeDefault.Maximum);
            state.Set(nameof(ConfigureCurrentLevelRisingSlewRate), capabilities.CurrentLevelRisingSlewRateDefault);
            state.Set(nameof(ConfigureCurrentLevelFallingSlewRate), capabilities.CurrentLevelFallingSlewRateDefault);
            state.Set(nameof(ConfigureSmuMeasurementAutorangeAdvancedSettings), (true, 1.0, ApertureTimeUnit.PowerLineCycles));
            state.Set(nameof(ConfigureSmuMeasurementAutorangeMinimumVoltageRange), capabilities.VoltageLevelRanges.Min(range => range.Maximum));
            state.Set(nameof(ConfigureSmuMeasurementAutorangeMinimumCurrentRange), capabilities.AmperageLevelRanges.Min(range => range.Maximum));
            state.Set(nameof(ConfigureApertureTime), (1.0, ApertureTimeUnit.PowerLineCycles));
            state.Set(nameof(ConfigurePowerLineFrequency), PowerLineFrequency.SixtyHertz);
            state.Set(nameof(ConfigureTransientResponse), TransientResponseMode.Normal);
            state.Set(nameof(ConfigureCustomVoltageTransientResponseParameters), (50e3, 20e3, 0.16));
            state.Set(nameof(ConfigureCustomAmperageTransientResponseParameters), (50e3, 20e3, 0.16));
            state.Set(nameof(ConfigureMeasureRecordLength), 1);
            state.Set(nameof(ConfigureMeasureBufferSize), state.DeviceCapabilities.DefaultMeasureBufferSizeInSamples(SourceIdInfo(state)));
            state.Set(nameof(ConfigureHardwareStartTrigger), (TriggerType.Immediate, string.Empty));
            state.Set(nameof(ConfigurePulseTimingParameters), (1e-3, 1e-3, 0.0));
            state.Set(nameof(ConfigurePulseVoltageLevels), (0.0, 0.0, capabilities.VoltageLevelRangeDefault.Maximum));
            state.Set(nameof(ConfigurePulseAmperageLevels), (0.0, 0.0, capabilities.AmperageLevelRangeDefault.Maximum));
            state.Set(nameof(ConfigureSymmetricPulseVoltageLimits), (capabilities.VoltageLimitDefault, capabilities.VoltageLimitDefault, capabilities.VoltageLimitRangeDefault.Maximum));
            state.Set(nameof(ConfigureAsymmetricPulseVoltageLimits), (-capabilities.VoltageLimitDefault, capabilities.VoltageLimitDefault, -capabilities.VoltageLimitDefault, capabilities.VoltageLimitDefault, capabilities.VoltageLimitRangeDefault.Maximum));
            state.Set(nameof(ConfigureSymmetricPulseAmperageLimits), (capabilities.AmperageLimitDefault, capabilities.AmperageLimitDefault, capabilities.AmperageLimitRangeDefault.Maximum));
            state.Set(nameof(ConfigureAsymmetricPulseAmperageLimits), (-capabilities.AmperageLimitDefault, capabilities.AmperageLimitDefault, -capabilities.AmperageLimitDefault, capabilities.AmperageLimitDefault, capabilities.AmperageLimitRangeDefault.Maximum));
            SetLcrDefaults(state);
            return state;
        }

        private SimulatedSmuSourceState State(string sourceName)
        {
            return sourceName != null && _sources.TryGetValue(sourceName, out var state)
                ? state
                : throw new SimulatedSmuException($"'{sourceName}' is not a channel of the simulated SMU.");
        }

        #region Sessions

        public void SetActiveSmuMode(SmuMode activeSmuMode)
        {
            _activeSmuMode = activeSmuMode;
        }

        public bool IsSessionAvailable(string sourceName)
        {
            return sourceName != null && _sources.TryGetValue(sourceName, out var state) && state.HasSession;
        }

        public bool IsMultiChannelSessionAvailableForSource(string sourceName)
        {
            return IsSessionAvailable(sourceName) && _sources[sourceName].InMultiChannelSession;
        }

        public void CreateSessionForChannel(SourceIdentificationInformation sourceIdInfo, SessionType preferredSessionType)
        {
            OpenSession(sourceIdInfo.Source, preferredSessionType, false, sourceIdInfo.Source);
        }

        /// <summary>One session for all the given sources, named after them as a multi-channel resource.</summary>
        public void CreateSessionForChannels(IEnumerable<SourceIdentificationInformation> sourceIdInfos, SessionType preferredSessionType)
        {
            var sources = sourceIdInfos.Select(sourceIdInfo => sourceIdInfo.Source).ToList();
            foreach (var source in sources)
            {
                OpenSession(source, preferredSessionType, true, string.Join(",", sources));
            }
        }

        private void OpenSession(string sourceName, SessionType sessionType, bool multiChannel, string resourceName)
        {
            var state = State(sourceName);
            if (!IsPresent(state))
            {
                throw new SimulatedSmuException($"{state.Device.Name} is not present.", true);
            }

            state.HasSession = true;
            state.Capabilities.IsSourceInUse = true;
            state.SessionType = sessionType;
            state.InMultiChannelSession = multiChannel;
            state.SessionResourceName = resourceName;
        }

        public void AbortAndCloseSession(string sourceName)
        {
            var state = State(sourceName);
            state.HasSession = false;
            state.Capabilities.IsSourceInUse = false;
            state.InMultiChannelSession = false;
            state.SessionResourceName = null;
            state.GenerationStart = null;
        }

        /// <summary>Asks the device manager, which tracks devices coming and going.</summary>
        private bool IsPresent(SimulatedSmuSourceState state)
        {
            return DeviceManager.GetDeviceInformation(state.Device.DeviceIdentificationInformation).DevicePresence != DevicePresence.NotPresent;
        }

        public void ValidateExistingSessions()
        {
            foreach (var state in _sources.Values.Where(state => state.HasSession && !IsPresent(state)))
            {
                AbortAndCloseSession(state.Name);
            }
        }

        /// <summary>
        /// Only checks that the channel exists and programs nothing, unlike an NI-DCPower commit,
        /// which applies the pending settings to the hardware.
        /// </summary>
        public void CommitSession(string sourceName)
        {
            State(sourceName);
        }

        public bool IsSessionIrrecoverable(Exception e)
        {
            return e is SimulatedSmuException { SessionLost: true };
        }

        public bool QueryChannelEnabled(string sourceName)
        {
            return IsSessionAvailable(sourceName);
        }

        public MergedChannels QueryMergedChannels(string sourceName)
        {
            // The simulated channels are never ganged.
            State(sourceName);
            return MergedChannels.None;
        }

        #endregion

        #region Modes, levels and limits

        public void ConfigureSourceMode(string sourceName, SourceMode sourceMode) => State(sourceName).Set(nameof(ConfigureSourceMode), sourceMode);

        public SourceMode QuerySourceMode(string sourceName) => State(sourceName).Get<SourceMode>(nameof(ConfigureSourceMode));

        public void ConfigureOperatingMode(string sourceName, OperatingMode operatingMode) => State(sourceName).Set(nameof(ConfigureOperatingMode), operatingMode);

        public OperatingMode QueryOperatingMode(string sourceName) => State(sourceName).Get<OperatingMode>(nameof(ConfigureOperatingMode));

        public void ConfigureComplianceLimitSymmetry(string sourceName, ComplianceLimitSymmetry complianceLimitSymmetry) => State(sourceName).Set(nameof(ConfigureComplianceLimitSymmetry), complianceLimitSymmetry);

        public ComplianceLimitSymmetry QueryComplianceLimitSymmetry(string sourceName) => State(sourceName).Get<ComplianceLimitSymmetry>(nameof(ConfigureComplianceLimitSymmetry));

        public void ConfigureOutputEnable(string sourceName, bool outputEnable) => State(sourceName).Set(nameof(ConfigureOutputEnable), outputEnable);

        public bool QueryOutputEnabled(string sourceName) => State(sourceName).Get<bool>(nameof(ConfigureOutputEnable));

        public void ConfigureVoltageLevel(string sourceName, double voltageLevel) => State(sourceName).Set(nameof(ConfigureVoltageLevel), voltageLevel);

        public void ConfigureVoltageLevelRange(string sourceName, double voltageLevelRange) => State(sourceName).Set(nameof(ConfigureVoltageLevelRange), voltageLevelRange);

        public void ConfigureVoltageLevelAutorange(string sourceName, bool isVoltageLevelAutorange) => State(sourceName).Set(nameof(ConfigureVoltageLevelAutorange), isVoltageLevelAutorange);

        public void ConfigureVoltageLimit(string sourceName, double voltageLimit) => State(sourceName).Set(nameof(ConfigureVoltageLimit), voltageLimit);

        public void ConfigureVoltageLimitLow(string sourceName, double voltageLimitLow) => State(sourceName).Set(nameof(ConfigureVoltageLimitLow), voltageLimitLow);

        public void ConfigureVoltageLimitHigh(string sourceName, double voltageLimitHigh) => State(sourceName).Set(nameof(ConfigureVoltageLimitHigh), voltageLimitHigh);

        public void ConfigureVoltageLimitRange(string sourceName, double voltageLimitRange) => State(sourceName).Set(nameof(ConfigureVoltageLimitRange), voltageLimitRange);

        public void ConfigureVoltageLimitAutorange(string sourceName, bool isVoltageLimitAutorange) => State(sourceName).Set(nameof(ConfigureVoltageLimitAutorange), isVoltageLimitAutorange);

        public void ConfigureAmperageLevel(string sourceName, double amperageLevel) => State(sourceName).Set(nameof(ConfigureAmperageLevel), amperageLevel);

        public void ConfigureAmperageLevelRange(string sourceName, double amperageLevelRange) => State(sourceName).Set(nameof(ConfigureAmperageLevelRange), amperageLevelRange);

        public void ConfigureAmperageLevelAutorange(string sourceName, bool isAmperageLevelAutorange) => State(sourceName).Set(nameof(ConfigureAmperageLevelAutorange), isAmperageLevelAutorange);

        public void ConfigureAmperageLimit(string sourceName, double amperageLimit) => State(sourceName).Set(nameof(ConfigureAmperageLimit), amperageLimit);

        public void ConfigureAmperageLimitLow(string sourceName, double currentLimitLow) => State(sourceName).Set(nameof(ConfigureAmperageLimitLow), currentLimitLow);

        public void ConfigureAmperageLimitHigh(string sourceName, double currentLimitHigh) => State(sourceName).Set(nameof(ConfigureAmperageLimitHigh), currentLimitHigh);

        public void ConfigureAmperageLimitRange(string sourceName, double amperageLimitRange) => State(sourceName).Set(nameof(ConfigureAmperageLimitRange), amperageLimitRange);

        public void ConfigureAmperageLimitAutorange(string sourceName, bool isAmperageLimitAutorange) => State(sourceName).Set(nameof(ConfigureAmperageLimitAutorange), isAmperageLimitAutorange);

        public void ConfigureCurrentLevelRisingSlewRate(string sourceName, double currentLevelRisingSlewRate) => State(sourceName).Set(nameof(ConfigureCurrentLevelRisingSlewRate), currentLevelRisingSlewRate);

        public void ConfigureCurrentLevelFallingSlewRate(string sourceName, double currentLevelFallingSlewRate) => State(sourceName).Set(nameof(ConfigureCurrentLevelFallingSlewRate), currentLevelFallingSlewRate);

        public void QueryVoltageLevel(string sourceName, out double voltageLevel) => voltageLevel = VoltageLevel(State(sourceName));

        public void QueryVoltageLevelAutorange(string sourceName, out bool isVoltageLevelAutorange) => isVoltageLevelAutorange = State(sourceName).Get<bool>(nameof(ConfigureVoltageLevelAutorange));

        public void QueryVoltageLevelRange(string sourceName, out double voltageLevelRange) => voltageLevelRange = VoltageLevelRange(State(sourceName));

        public void QueryVoltageLimit(string sourceName, out double voltageLimit) => voltageLimit = VoltageLimits(State(sourceName), true).High;

        public void QueryVoltageLimitLow(string sourceName, out double voltageLimitLow) => voltageLimitLow = VoltageLimits(State(sourceName), false).Low;

        public void QueryVoltageLimitHigh(string sourceName, out double voltageLimitHigh) => voltageLimitHigh = VoltageLimits(State(sourceName), false).High;

        public void QueryVoltageLimitRange(string sourceName, out double voltageLimitRange) => voltageLimitRange = VoltageLimitRange(State(sourceName));

        public void QueryVoltageLimitAutorange(string sourceName, out bool isVoltageLimitAutorange) => isVoltageLimitAutorange = State(sourceName).Get<bool>(nameof(ConfigureVoltageLimitAutorange));

        public void QueryAmperageLevel(string sourceName, out double amperageLevel) => amperageLevel = AmperageLevel(State(sourceName));

        public void QueryAmperageLevelAutorange(string sourceName, out bool isAmperageLevelAutorange) => isAmperageLevelAutorange = State(sourceName).Get<bool>(nameof(ConfigureAmperageLevelAutorange));

        public void QueryAmperageLevelRange(string sourceName, out double amperageLevelRange) => amperageLevelRange = AmperageLevelRange(State(sourceName));

        public void QueryAmperageLimit(string sourceName, out double amperageLimit) => amperageLimit = AmperageLimits(State(sourceName), true).High;

        public void QueryAmperageLimitLow(string sourceName, out double currentLimitLow) => currentLimitLow = AmperageLimits(State(sourceName), false).Low;

        public void QueryAmperageLimitHigh(string sourceName, out double currentLimitHigh) => currentLimitHigh = AmperageLimits(State(sourceName), false).High;

        public void QueryAmperageLimitRange(string sourceName, out double amperageLimitRange) => amperageLimitRange = AmperageLimitRange(State(sourceName));

        public void QueryAmperageLimitAutorange(string sourceName, out bool isAmperageLimitAutorange) => isAmperageLimitAutorange = State(sourceName).Get<bool>(nameof(ConfigureAmperageLimitAutorange));

        public void QueryCurrentLevelRisingSlewRate(string sourceName, out double currentLevelRisingSlewRate)
        {
            var state = State(sourceName);
            currentLevelRisingSlewRate = Clamp(state.Get<double>(nameof(ConfigureCurrentLevelRisingSlewRate)), state.Capabilities.CurrentLevelRisingSlewRateRange);
        }

        public void QueryCurrentLevelFallingSlewRate(string sourceName, out double currentLevelFallingSlewRate)
        {
            var state = State(sourceName);
            currentLevelFallingSlewRate = Clamp(state.Get<double>(nameof(ConfigureCurrentLevelFallingSlewRate)), state.Capabilities.CurrentLevelFallingSlewRateRange);
        }

        private static double Clamp(double value, IRange range)
        {
            return Math.Clamp(value, range.Minimum, range.Maximum);
        }

        private static IEnumerable<IRange> DcRanges(IEnumerable<IRange> ranges)
        {
            return ranges.Where(range => !((VpsRange)range).PulsingOnly);
        }

        private static IRange RangeWithMaximum(IEnumerable<IRange> ranges, double maximum)
        {
            return ranges.First(range => range.Maximum == maximum);
        }

        /// <summary>A level sits within +/- the range (105 % with overranging).</summary>
        private static double CoerceLevel(SimulatedSmuSourceState state, double level, IEnumerable<IRange> ranges, double rangeMaximum)
        {
            var range = (VpsRange)RangeWithMaximum(ranges, rangeMaximum);
            double maximum = state.Get<bool>(nameof(ConfigureOverranging)) ? range.MaximumOverRange : range.Maximum;
            return Math.Clamp(level, -maximum, maximum);
        }

        /// <summary>A symmetric limit is a magnitude between the range's minimum and maximum; asymmetric limits sit within +/- the range.</summary>
        private static (double Low, double High) CoerceLimits(SimulatedSmuSourceState state, double symmetric, double low, double high, bool useSymmetric, IEnumerable<IRange> ranges, double rangeMaximum)
        {
            var range = (VpsRange)RangeWithMaximum(ranges, rangeMaximum);
            double maximum = state.Get<bool>(nameof(ConfigureOverranging)) ? range.MaximumOverRange : range.Maximum;
            if (useSymmetric)
            {
                double limit = Math.Clamp(Math.Abs(symmetric), range.Minimum, maximum);
                return (-limit, limit);
            }

            return (Math.Clamp(low, -maximum, maximum), Math.Clamp(high, -maximum, maximum));
        }

        private static double VoltageLevelRange(SimulatedSmuSourceState state)
        {
            var ranges = DcRanges(state.Capabilities.VoltageLevelRanges);
            return state.Get<bool>(nameof(ConfigureVoltageLevelAutorange))
                ? SimulatedSmuRanges.Fit(ranges, state.Get<double>(nameof(ConfigureVoltageLevel)))
                : SimulatedSmuRanges.Fit(ranges, state.Get<double>(nameof(ConfigureVoltageLevelRange)));
        }

        private static double VoltageLevel(SimulatedSmuSourceState state)
        {
            return CoerceLevel(state, state.Get<double>(nameof(ConfigureVoltageLevel)), state.Capabilities.VoltageLevelRanges, VoltageLevelRange(state));
        }

        private static double AmperageLevelRange(SimulatedSmuSourceState state)
        {
            var ranges = DcRanges(state.Capabilities.AmperageLevelRanges);
            return state.Get<bool>(nameof(ConfigureAmperageLevelAutorange))
                ? SimulatedSmuRanges.Fit(ranges, state.Get<double>(nameof(ConfigureAmperageLevel)))
                : SimulatedSmuRanges.Fit(ranges, state.Get<double>(nameof(ConfigureAmperageLevelRange)));
        }

        private static double AmperageLevel(SimulatedSmuSourceState state)
        {
            return CoerceLevel(state, state.Get<double>(nameof(ConfigureAmperageLevel)), state.Capabilities.AmperageLevelRanges, AmperageLevelRange(state));
        }

        private static double VoltageLimitRange(SimulatedSmuSourceState state)
        {
            var ranges = DcRanges(state.Capabilities.VoltageLimitRanges);
            bool symmetric = state.Get<ComplianceLimitSymmetry>(nameof(ConfigureComplianceLimitSymmetry)) == ComplianceLimitSymmetry.Symmetric;
            double largestLimit = symmetric
                ? state.Get<double>(nameof(ConfigureVoltageLimit))
                : Math.Max(Math.Abs(state.Get<double>(nameof(ConfigureVoltageLimitLow))), Math.Abs(state.Get<double>(nameof(ConfigureVoltageLimitHigh))));
            return state.Get<bool>(nameof(ConfigureVoltageLimitAutorange))
                ? SimulatedSmuRanges.Fit(ranges, largestLimit)
                : SimulatedSmuRanges.Fit(ranges, state.Get<double>(nameof(ConfigureVoltageLimitRange)));
        }

        private static (double Low, double High) VoltageLimits(SimulatedSmuSourceState state, bool? symmetric = null)
        {
            bool useSymmetric = symmetric ?? state.Get<ComplianceLimitSymmetry>(nameof(ConfigureComplianceLimitSymmetry)) == ComplianceLimitSymmetry.Symmetric;
            return CoerceLimits(
                state,
                state.Get<double>(nameof(ConfigureVoltageLimit)),
                state.Get<double>(nameof(ConfigureVoltageLimitLow)),
                state.Get<double>(nameof(ConfigureVoltageLimitHigh)),
                useSymmetric,
                state.Capabilities.VoltageLimitRanges,
                VoltageLimitRange(state));
        }

        private static double AmperageLimitRange(SimulatedSmuSourceState state)
        {
            var ranges = DcRanges(state.Capabilities.AmperageLimitRanges);
            bool symmetric = state.Get<ComplianceLimitSymmetry>(nameof(ConfigureComplianceLimitSymmetry)) == ComplianceLimitSymmetry.Symmetric;
            double largestLimit = symmetric
                ? state.Get<double>(nameof(ConfigureAmperageLimit))
                : Math.Max(Math.Abs(state.Get<double>(nameof(ConfigureAmperageLimitLow))), Math.Abs(state.Get<double>(nameof(ConfigureAmperageLimitHigh))));
            return state.Get<bool>(nameof(ConfigureAmperageLimitAutorange))
                ? SimulatedSmuRanges.Fit(ranges, largestLimit)
                : SimulatedSmuRanges.Fit(ranges, state.Get<double>(nameof(ConfigureAmperageLimitRange)));
        }

        private static (double Low, double High) AmperageLimits(SimulatedSmuSourceState state, bool? symmetric = null)
        {
            bool useSymmetric = symmetric ?? state.Get<ComplianceLimitSymmetry>(nameof(ConfigureComplianceLimitSymmetry)) == ComplianceLimitSymmetry.Symmetric;
            return CoerceLimits(
                state,
                state.Get<double>(nameof(ConfigureAmperageLimit)),
                state.Get<double>(nameof(ConfigureAmperageLimitLow)),
                state.Get<double>(nameof(ConfigureAmperageLimitHigh)),
                useSymmetric,
                state.Capabilities.AmperageLimitRanges,
                AmperageLimitRange(state));
        }

        #endregion

        #region Measurement settings

        public void ConfigureSmuMeasurementAutorange(string sourceName, bool smuMeasurementAutorangeEnabled) => State(sourceName).Set(nameof(ConfigureSmuMeasurementAutorange), smuMeasurementAutorangeEnabled);

        public void ConfigureSmuMeasurementAutorangeAdvancedSettings(string sourceName, bool isAutoApertureTimeMode, double minimumApertureTime, ApertureTimeUnit minimumApertureTimeUnit)
        {
            State(sourceName).Set(nameof(ConfigureSmuMeasurementAutorangeAdvancedSettings), (isAutoApertureTimeMode, minimumApertureTime, minimumApertureTimeUnit));
        }

        public void ConfigureSmuMeasurementAutorangeBehavior(string sourceName, AutorangeBehavior autorangeBehavior) => State(sourceName).Set(nameof(ConfigureSmuMeasurementAutorangeBehavior), autorangeBehavior);

        public void ConfigureSmuMeasurementAutorangeMinimumVoltageRange(string sourceName, double minimumVoltageRange) => State(sourceName).Set(nameof(ConfigureSmuMeasurementAutorangeMinimumVoltageRange), minimumVoltageRange);

        public void ConfigureSmuMeasurementAutorangeMinimumCurrentRange(string sourceName, double minimumCurrentRange) => State(sourceName).Set(nameof(ConfigureSmuMeasurementAutorangeMinimumCurrentRange), minimumCurrentRange);

        public SmuMeasurementAutorangeSettings QuerySmuMeasurementAutorangeSettings(string sourceName)
        {
            var state = State(sourceName);
            var (isAutoApertureTimeMode, minimumApertureTime, minimumApertureTimeUnit) =
                state.Get<(bool, double, ApertureTimeUnit)>(nameof(ConfigureSmuMeasurementAutorangeAdvancedSettings));
            return new SmuMeasurementAutorangeSettings
            {
                IsSmuMeasurementAutorangeEnabled = state.Get<bool>(nameof(ConfigureSmuMeasurementAutorange)),
                IsAutoApertureTimeMode = isAutoApertureTimeMode,
                MinimumApertureTime = minimumApertureTime,
                MinimumApertureTimeUnit = minimumApertureTimeUnit,
                AutorangeBehavior = state.Get<AutorangeBehavior>(nameof(ConfigureSmuMeasurementAutorangeBehavior)),
            };
        }

        public double QuerySmuMeasurementAutorangeMinimumVoltageRange(string sourceName)
        {
            var state = State(sourceName);
            return SimulatedSmuRanges.Fit(DcRanges(state.Capabilities.VoltageLevelRanges), state.Get<double>(nameof(ConfigureSmuMeasurementAutorangeMinimumVoltageRange)));
        }

        public double QuerySmuMeasurementAutorangeMinimumCurrentRange(string sourceName)
        {
            var state = State(sourceName);
            return SimulatedSmuRanges.Fit(DcRanges(state.Capabilities.AmperageLevelRanges), state.Get<double>(nameof(ConfigureSmuMeasurementAutorangeMinimumCurrentRange)));
        }

        /// <summary>With measurement autorange the range that held the last reading (not below the minimum); else the configured one.</summary>
        public double QueryActualVoltageRangeForLastFetch(string sourceName)
        {
            var state = State(sourceName);
            if (state.Get<bool>(nameof(ConfigureSmuMeasurementAutorange)))
            {
                var ranges = DcRanges(state.Capabilities.VoltageLevelRanges);
                return Math.Max(SimulatedSmuRanges.Fit(ranges, state.LastVoltage), QuerySmuMeasurementAutorangeMinimumVoltageRange(sourceName));
            }

            return SourcesAmperage(state.Get<OperatingMode>(nameof(ConfigureOperatingMode))) ? VoltageLimitRange(state) : VoltageLevelRange(state);
        }

        public double QueryActualAmperageRangeForLastFetch(string sourceName)
        {
            var state = State(sourceName);
            if (state.Get<bool>(nameof(ConfigureSmuMeasurementAutorange)))
            {
                var ranges = DcRanges(state.Capabilities.AmperageLevelRanges);
                return Math.Max(SimulatedSmuRanges.Fit(ranges, state.LastAmperage), QuerySmuMeasurementAutorangeMinimumCurrentRange(sourceName));
            }

            return SourcesAmperage(state.Get<OperatingMode>(nameof(ConfigureOperatingMode))) ? AmperageLevelRange(state) : AmperageLimitRange(state);
        }

        public void ConfigureSense(string sourceName, SenseMode senseMode) => State(sourceName).Set(nameof(ConfigureSense), senseMode);

        public SenseMode QuerySenseMode(string sourceName) => State(sourceName).Get<SenseMode>(nameof(ConfigureSense));

        public void ConfigureOverranging(string sourceName, bool enableOverranging) => State(sourceName).Set(nameof(ConfigureOverranging), enableOverranging);

        public void ConfigureApertureTime(SourceIdentificationInformation sourceIdInfo, double apertureTime, ApertureTimeUnit apertureTimeUnit)
        {
            State(sourceIdInfo.Source).Set(nameof(ConfigureApertureTime), (apertureTime, apertureTimeUnit));
        }

        public void ConfigurePowerLineFrequency(string sourceName, PowerLineFrequency powerLineFrequency) => State(sourceName).Set(nameof(ConfigurePowerLineFrequency), powerLineFrequency);

        public void ConfigureSourceDelay(string sourceName, double sourceDelay) => State(sourceName).Set(nameof(ConfigureSourceDelay), sourceDelay);

        public void ConfigureTransientResponse(string sourceName, TransientResponseMode transientResponseMode) => State(sourceName).Set(nameof(ConfigureTransientResponse), transientResponseMode);

        public void ConfigureCustomVoltageTransientResponseParameters(string sourceName, double gainBandwidth, double compensationFrequency, double poleZeroRatio)
        {
            State(sourceName).Set(nameof(ConfigureCustomVoltageTransientResponseParameters), (gainBandwidth, compensationFrequency, poleZeroRatio));
        }

        public void ConfigureCustomAmperageTransientResponseParameters(string sourceName, double gainBandwidth, double compensationFrequency, double poleZeroRatio)
        {
            State(sourceName).Set(nameof(ConfigureCustomAmperageTransientResponseParameters), (gainBandwidth, compensationFrequency, poleZeroRatio));
        }

        public void QueryCustomVoltageTransientResponseParameters(string sourceName, out double gainBandwidth, out double compensationFrequency, out double poleZeroRatio)
        {
            var state = State(sourceName);
            var sourceIdInfo = SourceIdInfo(state);
            (gainBandwidth, compensationFrequency, poleZeroRatio) = state.Get<(double, double, double)>(nameof(ConfigureCustomVoltageTransientResponseParameters));
            gainBandwidth = Clamp(gainBandwidth, state.DeviceCapabilities.VoltageGainBandwidthRange(sourceIdInfo));
            compensationFrequency = Clamp(compensationFrequency, state.DeviceCapabilities.CompensationFrequencyRange(sourceIdInfo));
            poleZeroRatio = Clamp(poleZeroRatio, state.DeviceCapabilities.PoleZeroRatioRange(sourceIdInfo));
        }

        public void QueryCustomAmperageTransientResponseParameters(string sourceName, out double gainBandwidth, out double compensationFrequency, out double poleZeroRatio)
        {
            var state = State(sourceName);
            var sourceIdInfo = SourceIdInfo(state);
            (gainBandwidth, compensationFrequency, poleZeroRatio) = state.Get<(double, double, double)>(nameof(ConfigureCustomAmperageTransientResponseParameters));
            gainBandwidth = Clamp(gainBandwidth, state.DeviceCapabilities.AmperageGainBandwidthRange(sourceIdInfo));
            compensationFrequency = Clamp(compensationFrequency, state.DeviceCapabilities.CompensationFrequencyRange(sourceIdInfo));
            poleZeroRatio = Clamp(poleZeroRatio, state.DeviceCapabilities.PoleZeroRatioRange(sourceIdInfo));
        }

        public void QueryAdvancedOptions(string sourceName, out double sourceDelay, out double apertureTime, out TransientResponseMode transientResponseMode, out bool overrangingEnabled, out ApertureTimeUnit apertureTimeUnit, out PowerLineFrequency powerLineFrequency)
        {
            var state = State(sourceName);
            sourceDelay = SourceDelay(state);
            QueryApertureTimeSettings(sourceName, out apertureTime, out apertureTimeUnit, out powerLineFrequency);
            transientResponseMode = state.Get<TransientResponseMode>(nameof(ConfigureTransientResponse));
            overrangingEnabled = state.Get<bool>(nameof(ConfigureOverranging));
        }

        /// <summary>The aperture is coerced into the device's aperture range, in the unit it was configured in.</summary>
        public void QueryApertureTimeSettings(string sourceName, out double apertureTime, out ApertureTimeUnit apertureTimeUnit, out PowerLineFrequency powerLineFrequency)
        {
            var state = State(sourceName);
            (apertureTime, apertureTimeUnit) = state.Get<(double, ApertureTimeUnit)>(nameof(ConfigureApertureTime));
            powerLineFrequency = state.Get<PowerLineFrequency>(nameof(ConfigurePowerLineFrequency));
            double seconds = ApertureInSeconds(state);
            apertureTime = apertureTimeUnit == ApertureTimeUnit.PowerLineCycles ? seconds * PowerLineFrequencyInHertz(state) : seconds;
        }

        private static double ApertureInSeconds(SimulatedSmuSourceState state)
        {
            var (apertureTime, apertureTimeUnit) = state.Get<(double, ApertureTimeUnit)>(nameof(ConfigureApertureTime));
            double seconds = apertureTimeUnit == ApertureTimeUnit.PowerLineCycles ? apertureTime / PowerLineFrequencyInHertz(state) : apertureTime;
            var range = state.DeviceCapabilities.MeasurementCapabilitiesForSource(SourceIdInfo(state)).ApertureTimeRange;
            return Clamp(seconds, range);
        }

        private static double SourceDelay(SimulatedSmuSourceState state)
        {
            return Clamp(state.Get<double>(nameof(ConfigureSourceDelay)), state.DeviceCapabilities.SourceDelayRangeForSource(SourceIdInfo(state)));
        }

        private static SourceIdentificationInformation SourceIdInfo(SimulatedSmuSourceState state)
        {
            return new SourceIdentificationInformation(state.Name, state.Device.ProductIdentifier, state.Device.Server);
        }

        public void ConfigureConductionVoltageOnThreshold(string sourceName, double conductionVoltageOnThreshold) => State(sourceName).Set(nameof(ConfigureConductionVoltageOnThreshold), conductionVoltageOnThreshold);

        public void ConfigureConductionVoltageOffThreshold(string sourceName, double conductionVoltageOffThreshold) => State(sourceName).Set(nameof(ConfigureConductionVoltageOffThreshold), conductionVoltageOffThreshold);

        public void ConfigureConductionVoltageMode(string sourceName, ConductionVoltageMode conductionVoltageMode) => State(sourceName).Set(nameof(ConfigureConductionVoltageMode), conductionVoltageMode);

        public void QueryConductionVoltageOnThreshold(string sourceName, out double conductionVoltageOnThreshold) => conductionVoltageOnThreshold = State(sourceName).Get<double>(nameof(ConfigureConductionVoltageOnThreshold));

        public void QueryConductionVoltageOffThreshold(string sourceName, out double conductionVoltageOffThreshold) => conductionVoltageOffThreshold = State(sourceName).Get<double>(nameof(ConfigureConductionVoltageOffThreshold));

        public void QueryConductionVoltageMode(string sourceName, out ConductionVoltageMode conductionVoltageMode) => conductionVoltageMode = State(sourceName).Get<ConductionVoltageMode>(nameof(ConfigureConductionVoltageMode));

        public void ConfigureFetchSettings(SourceIdentificationInformation sourceIdInfo, FetchSettings fetchSettings) => State(sourceIdInfo.Source).Set(nameof(ConfigureFetchSettings), fetchSettings);

        public void ConfigureMeasureRecordLength(string sourceName, int measureRecordLength) => State(sourceName).Set(nameof(ConfigureMeasureRecordLength), measureRecordLength);

        public void ConfigureMeasureBufferSize(string sourceName, int measureBufferSize) => State(sourceName).Set(nameof(ConfigureMeasureBufferSize), measureBufferSize);

        public void QueryMeasureBufferSize(string sourceName, out int measureBufferSize) => measureBufferSize = State(sourceName).Get<int>(nameof(ConfigureMeasureBufferSize));

        /// <summary>One sample per aperture.</summary>
        public double QueryMeasureRecordDeltaTime(SourceIdentificationInformation sourceIdentificationInformation)
        {
            return ApertureInSeconds(State(sourceIdentificationInformation.Source));
        }

        public void ConfigureMeasureSettingsForSequenceMode(string sourceName) => State(sourceName).Set(nameof(ConfigureMeasureSettingsForSequenceMode), true);

        public void ConfigureTriggersForWaveformFetch(string sourceName, OperatingMode operatingMode) => State(sourceName).Set(nameof(ConfigureTriggersForWaveformFetch), operatingMode);

        #endregion

        #region Triggers

        public void ConfigureHardwareStartTrigger(SourceIdentificationInformation sourceIdInfo, OperatingMode operatingMode, TriggerType triggerType, string triggerSource)
        {
            State(sourceIdInfo.Source).Set(nameof(ConfigureHardwareStartTrigger), (triggerType, triggerSource));
        }

        public void QueryHardwareStartTrigger(SourceIdentificationInformation sourceIdInfo, OperatingMode operatingMode, out TriggerType triggerType, out string triggerSource)
        {
            (triggerType, triggerSource) = State(sourceIdInfo.Source).Get<(TriggerType, string)>(nameof(ConfigureHardwareStartTrigger));
        }

        /// <summary>The start trigger of a channel is exported as /Device/Engine{channel}/StartTrigger.</summary>
        public string CreateStartTriggerTerminalName(SourceIdentificationInformation masterSourceIdInfo, OperatingMode masterChannelOperatingMode)
        {
            var state = State(masterSourceIdInfo.Source);
            return $"/{state.Device.Name}/Engine{state.Name.Substring(state.Name.LastIndexOf('/') + 1)}/StartTrigger";
        }

        /// <summary>A digital edge can come only from a terminal of a device in this chassis.</summary>
        public bool IsTriggerRouteValid(string sourceName)
        {
            var (triggerType, triggerSource) = State(sourceName).Get<(TriggerType, string)>(nameof(ConfigureHardwareStartTrigger));
            return triggerType != TriggerType.DigitalEdge
                || _devices.Any(device => triggerSource != null && triggerSource.StartsWith($"/{device.Name}/", StringComparison.OrdinalIgnoreCase));
        }

        public void SetHardwareStartOrder(IEnumerable<string> sourceList)
        {
            _hardwareStartOrder = sourceList.ToList();
        }

        #endregion

        #region Sequences, pulses and sweeps

        public void ConfigureSequence(string sourceName, double[] sequenceData)
        {
            var state = State(sourceName);
            state.Set("Sequence", new SimulatedSmuSequence(null, sequenceData, Array.Empty<double>(), false, SequenceBeginBehavior.FirstSetpoint, SequenceEndBehavior.HoldLastSetpoint, null));
            state.SweepPointsFetched = 0;
        }

        public void ConfigureSequenceStepDeltaTimeEnabled(string sourceName, bool enabled) => State(sourceName).Set(nameof(ConfigureSequenceStepDeltaTimeEnabled), enabled);

        public bool QuerySequenceStepDeltaTimeEnabled(string sourceName) => State(sourceName).Get<bool>(nameof(ConfigureSequenceStepDeltaTimeEnabled));

        public void ConfigureAdvancedVoltageSequence(string sourceName, bool enableDeltaTime, SequenceBeginBehavior beginBehavior, SequenceEndBehavior endBehavior, OperatingMode operatingMode, double[] voltageList, double[] stepSequenceDeltaTimes, bool outputEnabled)
        {
            var state = State(sourceName);
            state.Set("Sequence", new SimulatedSmuSequence(operatingMode, voltageList, stepSequenceDeltaTimes, enableDeltaTime, beginBehavior, endBehavior, outputEnabled));
            state.SweepPointsFetched = 0;
        }

        public void ConfigureAdvancedAmperageSequence(string sourceName, bool enableDeltaTime, SequenceBeginBehavior beginBehavior, SequenceEndBehavior endBehavior, OperatingMode operatingMode, double[] amperageList, double[] stepSequenceDeltaTimes, bool outputEnabled)
        {
            var state = State(sourceName);
            state.Set("Sequence", new SimulatedSmuSequence(operatingMode, amperageList, stepSequenceDeltaTimes, enableDeltaTime, beginBehavior, endBehavior, outputEnabled));
            state.SweepPointsFetched = 0;
        }

        /// <summary>The commit step is what the output holds before the sequence starts.</summary>
        public void CreateCommitStep(string sourceName, bool supportsStepDeltaTime, SequenceBeginBehavior beginBehavior, double firstStep, OperatingMode operatingMode, bool outputEnabled)
        {
            State(sourceName).Set(nameof(CreateCommitStep), (beginBehavior == SequenceBeginBehavior.FirstSetpoint ? firstStep : 0.0, outputEnabled));
        }

        public void ClearActiveAdvancedSequence(string sourceName)
        {
            var state = State(sourceName);
            state.Set<SimulatedSmuSequence>("Sequence", null);
            state.Set<(OperatingMode, double[])?>("LcrSequence", null);
            state.SweepPointsFetched = 0;
        }

        public void ConfigureOuterChannelForSweep(string sourceName)
        {
            State(sourceName);
            _outerSweepSource = sourceName;
        }

        public void ConfigureSweepStep(string sourceName, OperatingMode operatingMode, double value)
        {
            var state = State(sourceName);
            switch (operatingMode)
            {
                case OperatingMode.LcrFrequencySweep:
                    state.Set(nameof(ConfigureLcrStimulusFrequency), value);
                    break;
                case OperatingMode.LcrDcBiasSweep:
                    state.Set(state.Get<LcrDcBiasSource>(nameof(ConfigureLcrDcBiasSource)) == LcrDcBiasSource.Current ? nameof(ConfigureLcrAmperageBiasLevel) : nameof(ConfigureLcrVoltageBiasLevel), value);
                    break;
                default:
                    state.Set(SourcesAmperage(operatingMode) ? nameof(ConfigureAmperageLevel) : nameof(ConfigureVoltageLevel), value);
                    break;
            }
        }

        public void ConfigurePulseTimingParameters(string sourceName, double pulseOnTime, double pulseOffTime, double pulseBiasDelay)
        {
            State(sourceName).Set(nameof(ConfigurePulseTimingParameters), (pulseOnTime, pulseOffTime, pulseBiasDelay));
        }

        public void QueryPulseTimingParameters(string sourceName, out double pulseOnTime, out double pulseOffTime, out double pulseBiasDelay)
        {
            var state = State(sourceName);
            var sourceIdInfo = SourceIdInfo(state);
            (pulseOnTime, pulseOffTime, pulseBiasDelay) = state.Get<(double, double, double)>(nameof(ConfigurePulseTimingParameters));
            pulseOnTime = Clamp(pulseOnTime, state.DeviceCapabilities.PulseOnTimeRange(sourceIdInfo));
            pulseOffTime = Clamp(pulseOffTime, state.DeviceCapabilities.PulseOffTimeRange(sourceIdInfo));
            pulseBiasDelay = Clamp(pulseBiasDelay, state.DeviceCapabilities.PulseBiasDelayRange(sourceIdInfo));
        }

        public void ConfigurePulseVoltageLevels(string sourceName, double pulseBiasVoltageLevel, double pulseVoltageLevel, double pulseVoltageLevelRange)
        {
            State(sourceName).Set(nameof(ConfigurePulseVoltageLevels), (pulseBiasVoltageLevel, pulseVoltageLevel, pulseVoltageLevelRange));
        }

        public void ConfigurePulseAmperageLevels(string sourceName, double pulseBiasAmperageLevel, double pulseAmperageLevel, double pulseAmperageLevelRange)
        {
            State(sourceName).Set(nameof(ConfigurePulseAmperageLevels), (pulseBiasAmperageLevel, pulseAmperageLevel, pulseAmperageLevelRange));
        }

        public void QueryPulseVoltageLevels(string sourceName, out double pulseBiasVoltageLevel, out double pulseVoltageLevel, out double pulseVoltageLevelRange)
        {
            (pulseBiasVoltageLevel, pulseVoltageLevel, pulseVoltageLevelRange) = PulseLevels(State(sourceName), false);
        }

        public void QueryPulseAmperageLevels(string sourceName, out double pulseBiasAmperageLevel, out double pulseAmperageLevel, out double pulseAmperageLevelRange)
        {
            (pulseBiasAmperageLevel, pulseAmperageLevel, pulseAmperageLevelRange) = PulseLevels(State(sourceName), true);
        }

        private static (double Bias, double Level, double Range) PulseLevels(SimulatedSmuSourceState state, bool amperage)
        {
            var ranges = amperage ? state.Capabilities.AmperageLevelRanges : state.Capabilities.VoltageLevelRanges;
            var (bias, level, range) = state.Get<(double, double, double)>(amperage ? nameof(ConfigurePulseAmperageLevels) : nameof(ConfigurePulseVoltageLevels));
            range = SimulatedSmuRanges.Fit(ranges, range);
            return (CoerceLevel(state, bias, ranges, range), CoerceLevel(state, level, ranges, range), range);
        }

        public void ConfigureSymmetricPulseVoltageLimits(string sourceName, double pulseBiasVoltageLimit, double pulseVoltageLimit, double pulseVoltageLimitRange)
        {
            State(sourceName).Set(nameof(ConfigureSymmetricPulseVoltageLimits), (pulseBiasVoltageLimit, pulseVoltageLimit, pulseVoltageLimitRange));
        }

        public void ConfigurePulseVoltageLimitRange(string sourceName, double pulseVoltageLimitRange)
        {
            var state = State(sourceName);
            var (bias, limit, _) = state.Get<(double, double, double)>(nameof(ConfigureSymmetricPulseVoltageLimits));
            state.Set(nameof(ConfigureSymmetricPulseVoltageLimits), (bias, limit, pulseVoltageLimitRange));
            var (biasLow, biasHigh, low, high, _) = state.Get<(double, double, double, double, double)>(nameof(ConfigureAsymmetricPulseVoltageLimits));
            state.Set(nameof(ConfigureAsymmetricPulseVoltageLimits), (biasLow, biasHigh, low, high, pulseVoltageLimitRange));
        }

        public void ConfigureAsymmetricPulseVoltageLimits(string sourceName, double pulseBiasVoltageLimitLow, double pulseBiasVoltageLimitHigh, double pulseVoltageLimitLow, double pulseVoltageLimitHigh, double pulseVoltageLimitRange)
        {
            State(sourceName).Set(nameof(ConfigureAsymmetricPulseVoltageLimits), (pulseBiasVoltageLimitLow, pulseBiasVoltageLimitHigh, pulseVoltageLimitLow, pulseVoltageLimitHigh, pulseVoltageLimitRange));
        }

        public void ConfigureSymmetricPulseAmperageLimits(string sourceName, double pulseBiasAmperageLimit, double pulseAmperageLimit, double pulseAmperageLimitRange)
        {
            State(sourceName).Set(nameof(ConfigureSymmetricPulseAmperageLimits), (pulseBiasAmperageLimit, pulseAmperageLimit, pulseAmperageLimitRange));
        }

        public void ConfigureAsymmetricPulseAmperageLimits(string sourceName, double pulseBiasAmperageLimitLow, double pulseBiasAmperageLimitHigh, double pulseAmperageLimitLow, double pulseAmperageLimitHigh, double pulseAmperageLimitRange)
        {
            State(sourceName).Set(nameof(ConfigureAsymmetricPulseAmperageLimits), (pulseBiasAmperageLimitLow, pulseBiasAmperageLimitHigh, pulseAmperageLimitLow, pulseAmperageLimitHigh, pulseAmperageLimitRange));
        }

        public void QuerySymmetricPulseVoltageLimits(string sourceName, out double pulseBiasVoltageLimit, out double pulseVoltageLimit, out double pulseVoltageLimitRange)
        {
            var limits = PulseLimits(State(sourceName), false, true);
            (pulseBiasVoltageLimit, pulseVoltageLimit, pulseVoltageLimitRange) = (limits.BiasHigh, limits.High, limits.Range);
        }

        public void QueryAsymmetricPulseVoltageLimits(string sourceName, out double pulseBiasVoltageLimitLow, out double pulseBiasVoltageLimitHigh, out double pulseVoltageLimitLow, out double pulseVoltageLimitHigh, out double pulseVoltageLimitRange)
        {
            (pulseBiasVoltageLimitLow, pulseBiasVoltageLimitHigh, pulseVoltageLimitLow, pulseVoltageLimitHigh, pulseVoltageLimitRange) = PulseLimits(State(sourceName), false, false);
        }

        public void QuerySymmetricPulseAmperageLimits(string sourceName, out double pulseBiasAmperageLimit, out double pulseAmperageLimit, out double pulseAmperageLimitRange)
        {
            var limits = PulseLimits(State(sourceName), true, true);
            (pulseBiasAmperageLimit, pulseAmperageLimit, pulseAmperageLimitRange) = (limits.BiasHigh, limits.High, limits.Range);
        }

        public void QueryAsymmetricPulseAmperageLimits(string sourceName, out double pulseBiasAmperageLimitLow, out double pulseBiasAmperageLimitHigh, out double pulseAmperageLimitLow, out double pulseAmperageLimitHigh, out double pulseAmperageLimitRange)
        {
            (pulseBiasAmperageLimitLow, pulseBiasAmperageLimitHigh, pulseAmperageLimitLow, pulseAmperageLimitHigh, pulseAmperageLimitRange) = PulseLimits(State(sourceName), true, false);
        }

        private static (double BiasLow, double BiasHigh, double Low, double High, double Range) PulseLimits(SimulatedSmuSourceState state, bool amperage, bool? symmetric = null)
        {
            bool useSymmetric = symmetric ?? state.Get<ComplianceLimitSymmetry>(nameof(ConfigureComplianceLimitSymmetry)) == ComplianceLimitSymmetry.Symmetric;
            var ranges = amperage ? state.Capabilities.AmperageLimitRanges : state.Capabilities.VoltageLimitRanges;
            var (biasLimit, limit, symmetricRange) = state.Get<(double, double, double)>(amperage ? nameof(ConfigureSymmetricPulseAmperageLimits) : nameof(ConfigureSymmetricPulseVoltageLimits));
            var (biasLow, biasHigh, low, high, asymmetricRange) = state.Get<(double, double, double, double, double)>(amperage ? nameof(ConfigureAsymmetricPulseAmperageLimits) : nameof(ConfigureAsymmetricPulseVoltageLimits));
            double range = SimulatedSmuRanges.Fit(ranges, useSymmetric ? symmetricRange : asymmetricRange);
            var bias = CoerceLimits(state, biasLimit, biasLow, biasHigh, useSymmetric, ranges, range);
            var pulse = CoerceLimits(state, limit, low, high, useSymmetric, ranges, range);
            return (bias.Low, bias.High, pulse.Low, pulse.High, range);
        }

        #endregion

        #region Generation and readbacks

        private static bool SourcesAmperage(OperatingMode operatingMode)
        {
            return operatingMode.IsAnyAmperageMode();
        }

        /// <summary>The source/measure point of a channel at time t after the start of generation (null: a plain reading now).</summary>
        private (double Voltage, double Amperage, bool InCompliance) SmuPoint(SimulatedSmuSourceState state, OperatingMode operatingMode, double? time)
        {
            bool outputEnabled = state.Get<bool>(nameof(ConfigureOutputEnable));
            switch (operatingMode)
            {
                case OperatingMode.ConstantVoltage:
                    return outputEnabled ? SimulatedSmuLoad.SourceVoltage(VoltageLevel(state), AmperageLimits(state).Low, AmperageLimits(state).High) : (0, 0, false);
                case OperatingMode.ConstantCurrent:
                    return outputEnabled ? SimulatedSmuLoad.SourceAmperage(AmperageLevel(state), VoltageLimits(state).Low, VoltageLimits(state).High) : (0, 0, false);
                case OperatingMode.PulseVoltage:
                case OperatingMode.PulseCurrent:
                    return outputEnabled ? PulsePoint(state, operatingMode, time) : (0, 0, false);
                case OperatingMode.ListVoltage:
                case OperatingMode.ListCurrent:
                    return ListPoint(state, operatingMode, time);
                default:
                    return (0, 0, false);
            }
        }

        /// <summary>A single pulse: the pulse level for the on time, then the bias level; a plain reading is taken during the pulse.</summary>
        private (double Voltage, double Amperage, bool InCompliance) PulsePoint(SimulatedSmuSourceState state, OperatingMode operatingMode, double? time)
        {
            bool amperage = operatingMode == OperatingMode.PulseCurrent;
            QueryPulseTimingParameters(state.Name, out double onTime, out _, out _);
            bool pulseOn = !time.HasValue || time.Value < onTime;
            var levels = PulseLevels(state, amperage);
            var limits = PulseLimits(state, !amperage);
            double level = pulseOn ? levels.Level : levels.Bias;
            return amperage
                ? SimulatedSmuLoad.SourceAmperage(level, pulseOn ? limits.Low : limits.BiasLow, pulseOn ? limits.High : limits.BiasHigh)
                : SimulatedSmuLoad.SourceVoltage(level, pulseOn ? limits.Low : limits.BiasLow, pulseOn ? limits.High : limits.BiasHigh);
        }

        /// <summary>Steps through the active sequence; before the start the commit step holds, after the end the end behavior.</summary>
        private (double Voltage, double Amperage, bool InCompliance) ListPoint(SimulatedSmuSourceState state, OperatingMode operatingMode, double? time)
        {
            var sequence = state.Get<SimulatedSmuSequence>("Sequence");
            double elapsed = time ?? (state.GenerationStart.HasValue ? (DateTime.Now - state.GenerationStart.Value).TotalSeconds : -1);
            double level;
            bool outputEnabled;
            if (sequence == null || sequence.Levels.Length == 0 || elapsed < 0)
            {
                (level, outputEnabled) = state.Get<(double, bool)>(nameof(CreateCommitStep));
            }
            else
            {
                var durations = StepDurations(state, sequence);
                int step = 0;
                while (step < durations.Length && elapsed >= durations[step])
                {
                    elapsed -= durations[step];
                    step++;
                }

                outputEnabled = (sequence.OutputEnabled ?? state.Get<bool>(nameof(ConfigureOutputEnable)))
                    && (step < durations.Length || sequence.EndBehavior == SequenceEndBehavior.HoldLastSetpoint);
                level = sequence.Levels[Math.Min(step, sequence.Levels.Length - 1)];
            }

            if (!outputEnabled)
            {
                return (0, 0, false);
            }

            return SequencePoint(state, operatingMode, level);
        }

        /// <summary>A step is coerced to the configured level range (or, autoranged, to the range that holds it) and sourced into the load.</summary>
        private static (double Voltage, double Amperage, bool InCompliance) SequencePoint(SimulatedSmuSourceState state, OperatingMode operatingMode, double level)
        {
            bool amperage = SourcesAmperage(operatingMode);
            var ranges = amperage ? state.Capabilities.AmperageLevelRanges : state.Capabilities.VoltageLevelRanges;
            bool autorange = state.Get<bool>(amperage ? nameof(ConfigureAmperageLevelAutorange) : nameof(ConfigureVoltageLevelAutorange));
            double range = SimulatedSmuRanges.Fit(DcRanges(ranges), autorange ? level : state.Get<double>(amperage ? nameof(ConfigureAmperageLevelRange) : nameof(ConfigureVoltageLevelRange)));
            level = CoerceLevel(state, level, ranges, range);
            return amperage
                ? SimulatedSmuLoad.SourceAmperage(level, VoltageLimits(state).Low, VoltageLimits(state).High)
                : SimulatedSmuLoad.SourceVoltage(level, AmperageLimits(state).Low, AmperageLimits(state).High);
        }

        /// <summary>Each step lasts its delta time when enabled, else the source delay plus one aperture.</summary>
        private static double[] StepDurations(SimulatedSmuSourceState state, SimulatedSmuSequence sequence)
        {
            var deltaTimeRange = state.DeviceCapabilities.SequenceStepDeltaTimeRange(SourceIdInfo(state));
            double defaultDuration = SourceDelay(state) + ApertureInSeconds(state);
            return sequence.Levels
                .Select((_, step) => sequence.DeltaTimeEnabled && step < sequence.DeltaTimes.Length ? Clamp(sequence.DeltaTimes[step], deltaTimeRange) : defaultDuration)
                .ToArray();
        }

        public bool Read(string sourceName, OperatingMode operatingMode, out IMeasurement measurement, out bool isReadbackValueObsolete)
        {
            // The simulated device measures at once, so a reading is never stale.
            isReadbackValueObsolete = false;
            measurement = null;
            var state = State(sourceName);
            if (!state.HasSession)
            {
                return false;
            }

            if (operatingMode.IsLcrMode())
            {
                measurement = MeasureLcr(state, LcrFrequency(state), LcrDcBias(state));
                return true;
            }

            var (voltage, amperage, inCompliance) = SmuPoint(state, operatingMode, null);
            state.LastVoltage = voltage;
            state.LastAmperage = amperage;
            measurement = new SmuMeasurement(voltage, amperage, PrecisionDateTime.Now, inCompliance);
            return true;
        }

        /// <summary>Every configured step once, from the step after the last one fetched; the inner channel of a two-channel sweep runs once per outer step.</summary>
        public bool ReadSweepPoints(string sourceName, out double[] voltages, out double[] amperages, out bool[] inCompliance, out int fetchBacklog)
        {
            var state = State(sourceName);
            var sequence = state.Get<SimulatedSmuSequence>("Sequence");
            var steps = state.HasSession && sequence != null ? sequence.Levels : Array.Empty<double>();
            int repetitions = 1;
            if (_activeSmuMode == SmuMode.TwoChannelSweep && _outerSweepSource != null && _outerSweepSource != sourceName)
            {
                repetitions = Math.Max(1, _sources[_outerSweepSource].Get<SimulatedSmuSequence>("Sequence")?.Levels.Length ?? 1);
            }

            var operatingMode = sequence?.Mode ?? state.Get<OperatingMode>(nameof(ConfigureOperatingMode));
            bool outputEnabled = sequence?.OutputEnabled ?? state.Get<bool>(nameof(ConfigureOutputEnable));
            var points = Enumerable.Repeat(steps, repetitions).SelectMany(levels => levels).Skip(state.SweepPointsFetched)
                .Select(level => outputEnabled ? SequencePoint(state, operatingMode, level) : (0, 0, false))
                .ToList();
            voltages = points.Select(point => point.Voltage).ToArray();
            amperages = points.Select(point => point.Amperage).ToArray();
            inCompliance = points.Select(point => point.InCompliance).ToArray();
            fetchBacklog = points.Count;
            state.SweepPointsFetched += points.Count;
            if (points.Count > 0)
            {
                state.LastVoltage = voltages.Last();
                state.LastAmperage = amperages.Last();
            }

            return points.Count > 0;
        }

        /// <summary>The requested number of samples, one per record delta time from the start of generation.</summary>
        public bool TryReadWaveform(SourceIdentificationInformation sourceIdInfo, int numberOfPoints, out double[] voltageWaveform, out double[] amperageWaveform, out bool[] inCompliance, out double dt)
        {
            var state = State(sourceIdInfo.Source);
            dt = QueryMeasureRecordDeltaTime(sourceIdInfo);
            if (!state.HasSession || numberOfPoints <= 0)
            {
                voltageWaveform = Array.Empty<double>();
                amperageWaveform = Array.Empty<double>();
                inCompliance = Array.Empty<bool>();
                return false;
            }

            var operatingMode = state.Get<OperatingMode>(nameof(ConfigureOperatingMode));
            double sampleInterval = dt;
            var points = Enumerable.Range(0, numberOfPoints).Select(sample => SmuPoint(state, operatingMode, sample * sampleInterval)).ToList();
            voltageWaveform = points.Select(point => point.Voltage).ToArray();
            amperageWaveform = points.Select(point => point.Amperage).ToArray();
            inCompliance = points.Select(point => point.InCompliance).ToArray();
            state.LastVoltage = voltageWaveform.Last();
            state.LastAmperage = amperageWaveform.Last();
            return true;
        }

        /// <summary>Blocks until a running list or pulse has played out.</summary>
        public void WaitForGenerationToComplete(string sourceName, OperatingMode operatingMode)
        {
            var state = State(sourceName);
            if (!state.GenerationStart.HasValue)
            {
                return;
            }

            double duration = 0;
            if (operatingMode == OperatingMode.PulseVoltage || operatingMode == OperatingMode.PulseCurrent)
            {
                QueryPulseTimingParameters(sourceName, out double onTime, out double offTime, out double biasDelay);
                duration = biasDelay + onTime + offTime;
            }
            else if (state.Get<SimulatedSmuSequence>("Sequence") is SimulatedSmuSequence sequence)
            {
                duration = StepDurations(state, sequence).Sum();
            }

            double remaining = duration - (DateTime.Now - state.GenerationStart.Value).TotalSeconds;
            if (remaining > 0)
            {
                Thread.Sleep(TimeSpan.FromSeconds(remaining));
            }
        }

        public void StopOutput(SourceIdentificationInformation sourceIdInfo, OperatingMode operatingMode)
        {
            State(sourceIdInfo.Source).GenerationStart = null;
            ConfigureOutputEnable(sourceIdInfo.Source, false);
        }

        #endregion
    }
}

// Stands in for the SMU and its driver: what one channel of the simulated SMU can source and measure (ranges, defaults, modes).
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.InstrumentFramework;
using NationalInstruments.InstrumentFramework.Converters;
using NationalInstruments.InstrumentFramework.Vps;
using ISourceCapabilities = NationalInstruments.InstrumentFramework.Vps.ISourceCapabilities;

namespace SimulatedSmu
{
    /// <summary>
    /// Builds the range objects for one simulated channel: symmetric ranges with 5 % overrange and
    /// an optional minimum magnitude, plain spans for times and frequencies, and Fit, which returns
    /// the smallest range maximum that covers a value's magnitude (within one part per billion) or
    /// the largest when none does. The source capabilities class fills its voltage and current
    /// level and limit lists from these when it is constructed. Limit minima are one hundredth of
    /// each maximum, a pulsed-only 3 A range is appended to both current lists, and the defaults
    /// are picked by position (6 V and 10 mA). All other capabilities are fixed values, apart from
    /// IsSourceInUse, which internal code sets. The measure capabilities class gives a fixed
    /// aperture span and reports that fetching is supported.
    /// </summary>
    internal static class SimulatedSmuRanges
    {
        /// <summary>A symmetric range of +/- maximum; overranging allows 5 % more. minimum is the smallest magnitude (limits only).</summary>
        public static IRange Create(double maximum, global::NationalInstruments.Units units, string description, double minimum = 0, bool pulsingOnly = false)
        {
            return RangeFactory.CreateRange(
                minimum,
                maximum,
                UnitsFactory.CreateMetricUnits(units),
                description,
                minimum,
                maximum * 1.05,
                pulsingOnly,
                GangingConfiguration.X1,
                false,
                true,
                RangeType.BipolarSymmetric);
        }

        /// <summary>A plain span of allowed values (times, frequencies, ...).</summary>
        public static IRange Span(double minimum, double maximum, global::NationalInstruments.Units units)
        {
            return RangeFactory.CreateRange(
                minimum,
                maximum,
                UnitsFactory.CreateMetricUnits(units),
                string.Empty,
                minimum,
                maximum,
                false,
                GangingConfiguration.X1,
                false,
                false,
                RangeType.BipolarAsymmetric);
        }

        /// <summary>The smallest of the ranges that holds the value; the largest when none does.</summary>
        public static double Fit(IEnumerable<IRange> ranges, double value)
        {
            var maxima = ranges.Select(range => range.Maximum).OrderBy(maximum => maximum).ToList();
            return maxima.FirstOrDefault(maximum => maximum >= System.Math.Abs(value) * (1 - 1e-9), maxima.Last());
        }
    }

    /// <summary>One channel: 0.6/6/20 V, 10 uA .. 1 A (3 A pulsed), LCR from 40 Hz to 2 MHz.</summary>
    internal sealed class SimulatedSmuSourceCapabilities : ISourceCapabilities
    {
        private const global::NationalInstruments.Units Volts = global::NationalInstruments.Units.Volts;
        private const global::NationalInstruments.Units Amps = global::NationalInstruments.Units.Amps;

        public SimulatedSmuSourceCapabilities()
        {
            VoltageLevelRanges = new[] { 0.6, 6, 20 }.Select(max => SimulatedSmuRanges.Create(max, Volts, Describe(max, "V"))).ToList();
            VoltageLimitRanges = new[] { 0.6, 6, 20 }.Select(max => SimulatedSmuRanges.Create(max, Volts, Describe(max, "V"), max / 100)).ToList();
            var amperageMaxima = new[] { 10e-6, 100e-6, 1e-3, 10e-3, 100e-3, 1 };
            AmperageLevelRanges = amperageMaxima.Select(max => SimulatedSmuRanges.Create(max, Amps, Describe(max, "A")))
                .Append(SimulatedSmuRanges.Create(3, Amps, Describe(3, "A"), 0, true)).ToList();
            AmperageLimitRanges = amperageMaxima.Select(max => SimulatedSmuRanges.Create(max, Amps, Describe(max, "A"), max / 100))
                .Append(SimulatedSmuRanges.Create(3, Amps, Describe(3, "A"), 0.03, true)).ToList();
            VoltageLevelRangeDefault = VoltageLevelRanges.ElementAt(1);
            VoltageLimitRangeDefault = VoltageLimitRanges.ElementAt(1);
            AmperageLevelRangeDefault = AmperageLevelRanges.ElementAt(3);
            AmperageLimitRangeDefault = AmperageLimitRanges.ElementAt(3);
        }

        /// <summary>Whether a session of the simulated driver holds the channel.</summary>
        public bool IsSourceInUse { get; internal set; }

        public IRange VoltageLevelRangeDefault { get; }

        public IRange VoltageLimitRangeDefault { get; }

        public IRange AmperageLevelRangeDefault { get; }

        public IRange AmperageLimitRangeDefault { get; }

        public bool HasInvertedCurrentPolarity => false;

        public double AmperageLevelDefault => 0;

        public double VoltageLevelDefault => 0;

        public bool SupportsVoltageLimits => true;

        public double VoltageLimitDefault => 1;

        public double AmperageLimitDefault => 1e-3;

        public bool SupportsTracking => false;

        public IEnumerable<IRange> AmperageLevelRanges { get; }

        public IEnumerable<IRange> AmperageLimitRanges { get; }

        public IEnumerable<IRange> VoltageLevelRanges { get; }

        public IEnumerable<IRange> VoltageLimitRanges { get; }

        public IRange CurrentLevelRisingSlewRateRange { get; } = SimulatedSmuRanges.Span(1, 1e6, global::NationalInstruments.Units.Unspecified);

        public IRange CurrentLevelFallingSlewRateRange { get; } = SimulatedSmuRanges.Span(1, 1e6, global::NationalInstruments.Units.Unspecified);

        public double CurrentLevelRisingSlewRateDefault => 1e6;

        public double CurrentLevelFallingSlewRateDefault => 1e6;

        public IEnumerable<SenseMode> SupportedSenseModes { get; } = new[] { SenseMode.Local, SenseMode.Remote };

        public IEnumerable<TransientResponseMode> SupportedTransientResponseModes { get; } =
            new[] { TransientResponseMode.Normal, TransientResponseMode.Slow, TransientResponseMode.Fast, TransientResponseMode.Custom };

        public double LcrVoltageLevelDefault => 0.5;

        public IRange LcrVoltageLevelRange { get; } = SimulatedSmuRanges.Span(0, 7.07, global::NationalInstruments.Units.VoltRms);

        public double LcrAmperageLevelDefault => 1e-3;

        public IRange LcrAmperageLevelRange { get; } = SimulatedSmuRanges.Span(0, 0.1, global::NationalInstruments.Units.AmpereRms);

        public double LcrVoltageBiasLevelDefault => 0;

        public IRange LcrVoltageBiasLevelRange { get; } = SimulatedSmuRanges.Span(-20, 20, Volts);

        public double LcrAmperageBiasLevelDefault => 0;

        public IRange LcrAmperageBiasLevelRange { get; } = SimulatedSmuRanges.Span(-0.1, 0.1, Amps);

        public double LcrFrequencyDefault => 1000;

        public IRange LcrFrequencyRange { get; } = SimulatedSmuRanges.Span(40, 2e6, global::NationalInstruments.Units.Hertz);

        public double LcrLoadCapacitanceDefault => SimulatedSmuLoad.Capacitance;

        public IRange LcrLoadCapacitanceRange { get; } = SimulatedSmuRanges.Span(0, 1, global::NationalInstruments.Units.Farads);

        public double LcrLoadInductanceDefault => 0;

        public IRange LcrLoadInductanceRange { get; } = SimulatedSmuRanges.Span(0, 1, global::NationalInstruments.Units.Henrys);

        public double LcrLoadResistanceDefault => SimulatedSmuLoad.Resistance;

        public IRange LcrLoadResistanceRange { get; } = SimulatedSmuRanges.Span(0, 1e9, global::NationalInstruments.Units.Ohms);

        public double LcrImpedanceRangeDefault => 1000;

        public IRange LcrImpedanceRangeRange { get; } = SimulatedSmuRanges.Span(1, 1e6, global::NationalInstruments.Units.Ohms);

        public double LcrCustomMeasurementTimeDefault => 0.01;

        public IRange LcrCustomMeasurementTimeRange { get; } = SimulatedSmuRanges.Span(1e-3, 10, global::NationalInstruments.Units.Seconds);

        private static string Describe(double maximum, string unit)
        {
            return maximum >= 1 ? $"{maximum} {unit}"
                : maximum >= 1e-3 ? $"{System.Math.Round(maximum * 1e3, 6)} m{unit}"
                : $"{System.Math.Round(maximum * 1e6, 6)} u{unit}";
        }
    }

    /// <summary>Aperture from 5 us to 1 s; fetching is supported.</summary>
    internal sealed class SimulatedSmuMeasureCapabilities : IVpsMeasureCapabilitiesInformation
    {
        public IRange ApertureTimeRange { get; } = SimulatedSmuRanges.Span(5e-6, 1, global::NationalInstruments.Units.Seconds);

        public bool SupportsFetch => true;
    }
}

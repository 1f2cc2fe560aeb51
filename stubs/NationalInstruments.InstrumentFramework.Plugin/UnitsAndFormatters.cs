// Stand-in for the host application's instrument framework: units, metric prefixes and numeric value formatters.
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.InstrumentFramework.Converters;

namespace NationalInstruments.InstrumentFramework.Converters
{
    public enum MetricPrefix
    {
        Pico,
        Nano,
        Micro,
        Milli,
        None,
        Kilo,
        Mega,
        Giga
    }

    public enum MetricValueFormat
    {
        NotAsciiMetric,
        Engineering,
        EngineeringNotation,
        Exponential
    }

    public static class Units
    {
        public const NationalInstruments.Units Ampere = NationalInstruments.Units.Ampere;
        public const NationalInstruments.Units Volt = NationalInstruments.Units.Volt;
        public const NationalInstruments.Units Second = NationalInstruments.Units.Second;
        public const NationalInstruments.Units Hertz = NationalInstruments.Units.Hertz;
        public const NationalInstruments.Units Unspecified = NationalInstruments.Units.Unspecified;
    }

    public static class MetricPrefixExtensions
    {
        public static MetricPrefix Next(this MetricPrefix prefix)
        {
            return prefix == MetricPrefix.Giga ? prefix : prefix + 1;
        }
    }

    public static class MetricUnitsUtility
    {
        public static int ExponentForPrefix(MetricPrefix prefix)
        {
            return ((int)prefix - (int)MetricPrefix.None) * 3;
        }

        public static MetricPrefix MetricPrefixForExponent(int exponent)
        {
            int index = (int)Math.Floor(exponent / 3.0) + (int)MetricPrefix.None;
            return (MetricPrefix)Math.Max((int)MetricPrefix.Pico, Math.Min((int)MetricPrefix.Giga, index));
        }

        public static int GetExponent(double value)
        {
            if (value == 0 || double.IsNaN(value) || double.IsInfinity(value))
            {
                return 0;
            }
            return (int)Math.Floor(Math.Log10(Math.Abs(value)));
        }

        public static int GetMetricExponent(double value)
        {
            if (value == 0 || double.IsNaN(value) || double.IsInfinity(value))
            {
                return 0;
            }
            int exponent = (int)Math.Floor(Math.Log10(Math.Abs(value)));
            return (int)Math.Floor(exponent / 3.0) * 3;
        }
    }
}

namespace NationalInstruments.InstrumentFramework
{
    public enum DoubleFormattingMode
    {
        Autoscale,
        SignificantDigits,
        UseFixedPointFormat,
        UseSignificantDigits,
        UseSignificantFigures
    }

    public interface IUnits
    {
        NationalInstruments.Units BaseUnits { get; }

        IUnits Duplicate();
    }

    public sealed class MetricUnits : IUnits
    {
        public MetricUnits(NationalInstruments.Units baseUnits, MetricPrefix defaultPrefix, IEnumerable<MetricPrefix> supportedPrefixes)
        {
            BaseUnits = baseUnits;
            DefaultPrefix = defaultPrefix;
            SupportedPrefixes = supportedPrefixes.ToList();
        }

        public NationalInstruments.Units BaseUnits { get; }

        public MetricPrefix DefaultPrefix { get; }

        public IEnumerable<MetricPrefix> SupportedPrefixes { get; set; }

        public IUnits Duplicate() => new MetricUnits(BaseUnits, DefaultPrefix, SupportedPrefixes);

        public override bool Equals(object obj) => obj is MetricUnits other && other.BaseUnits == BaseUnits && other.DefaultPrefix == DefaultPrefix && other.SupportedPrefixes.SequenceEqual(SupportedPrefixes);

        public override int GetHashCode() => BaseUnits.GetHashCode() ^ DefaultPrefix.GetHashCode();

        public override string ToString() => BaseUnits.ToString();
    }

    public static class UnitsFactory
    {
        public static IUnits CreateMetricUnits(NationalInstruments.Units units)
        {
            return new MetricUnits(units, MetricPrefix.None, new[] { MetricPrefix.None });
        }

        public static IUnits CreateMetricUnits(NationalInstruments.Units units, IEnumerable<MetricPrefix> supportedPrefixes)
        {
            var prefixes = supportedPrefixes.ToList();
            return new MetricUnits(units, prefixes.Contains(MetricPrefix.None) || prefixes.Count == 0 ? MetricPrefix.None : prefixes[0], prefixes);
        }

        public static IUnits CreateMetricUnits(MetricPrefix defaultPrefix, NationalInstruments.Units units)
        {
            return new MetricUnits(units, defaultPrefix, new[] { defaultPrefix });
        }

        public static IUnits CreateIntegerUnits(NationalInstruments.Units units)
        {
            return new MetricUnits(units, MetricPrefix.None, new[] { MetricPrefix.None });
        }
    }

    public class DoubleValueFormatter
    {
        public DoubleValueFormatter(IUnits units, DoubleFormattingMode formattingMode, int numberOfDigits, MetricValueFormat metricValueFormat)
        {
            Units = units;
            FormattingMode = formattingMode;
            NumberOfDigits = numberOfDigits;
            MetricValueFormat = metricValueFormat;
        }

        public IUnits Units { get; set; }

        public DoubleFormattingMode FormattingMode { get; set; }

        public int NumberOfDigits { get; set; }

        public MetricValueFormat MetricValueFormat { get; set; }

        public DoubleValueFormatter Duplicate()
        {
            return new DoubleValueFormatter(Units?.Duplicate(), FormattingMode, NumberOfDigits, MetricValueFormat);
        }

        public string FormatWithUnits(double value)
        {
            if (double.IsNaN(value))
            {
                return "NaN";
            }
            string format = FormattingMode == DoubleFormattingMode.UseFixedPointFormat ? "F" + Math.Max(0, NumberOfDigits) : "G" + Math.Max(1, NumberOfDigits);
            string symbol = Units == null ? string.Empty : UnitsSymbols.GetSymbol(Units.BaseUnits);
            string text = value.ToString(format, System.Globalization.CultureInfo.CurrentCulture);
            return symbol.Length == 0 ? text : text + " " + symbol;
        }
    }

    public static class UnitsSymbols
    {
        public static string GetSymbol(NationalInstruments.Units units)
        {
            switch (units)
            {
                case NationalInstruments.Units.Volt:
                case NationalInstruments.Units.Volts:
                    return "V";
                case NationalInstruments.Units.VoltRms:
                    return "Vrms";
                case NationalInstruments.Units.VoltsPerSecond:
                    return "V/s";
                case NationalInstruments.Units.Ampere:
                case NationalInstruments.Units.Amperes:
                case NationalInstruments.Units.Amps:
                    return "A";
                case NationalInstruments.Units.AmpereRms:
                case NationalInstruments.Units.AmperesRms:
                    return "Arms";
                case NationalInstruments.Units.Watts:
                    return "W";
                case NationalInstruments.Units.Ohm:
                case NationalInstruments.Units.Ohms:
                    return "\u03A9";
                case NationalInstruments.Units.Siemens:
                    return "S";
                case NationalInstruments.Units.Farad:
                case NationalInstruments.Units.Farads:
                    return "F";
                case NationalInstruments.Units.Henry:
                case NationalInstruments.Units.Henrys:
                    return "H";
                case NationalInstruments.Units.Hertz:
                    return "Hz";
                case NationalInstruments.Units.Degree:
                case NationalInstruments.Units.Degrees:
                    return "\u00B0";
                case NationalInstruments.Units.Second:
                case NationalInstruments.Units.Seconds:
                case NationalInstruments.Units.Time:
                    return "s";
                case NationalInstruments.Units.Samples:
                    return "S";
                default:
                    return string.Empty;
            }
        }
    }

    public static class NumericValueFormatterFactory
    {
        public static DoubleValueFormatter CreateSignificantDigitsDoubleValueFormatter(IUnits units, int significantDigits, bool useMetricPrefix, MetricValueFormat metricValueFormat)
        {
            return new DoubleValueFormatter(units, DoubleFormattingMode.SignificantDigits, significantDigits, metricValueFormat);
        }

        public static DoubleValueFormatter CreateSignificantDigitsDoubleValueFormatter(IUnits units, int significantDigits = 6, MetricValueFormat metricValueFormat = MetricValueFormat.NotAsciiMetric)
        {
            return new DoubleValueFormatter(units, DoubleFormattingMode.SignificantDigits, significantDigits, metricValueFormat);
        }

        public static DoubleValueFormatter CreateDigitsOfPrecisionDoubleValueFormatter(IUnits units, int digitsOfPrecision)
        {
            return new DoubleValueFormatter(units, DoubleFormattingMode.UseFixedPointFormat, digitsOfPrecision, MetricValueFormat.NotAsciiMetric);
        }

        public static DoubleValueFormatter CreateDoubleValueFormatter(IUnits units, DoubleFormattingMode formattingMode = DoubleFormattingMode.Autoscale, int numberOfDigits = 6, int minimumExponent = -1, bool useMetricPrefix = true)
        {
            return new DoubleValueFormatter(units, formattingMode, numberOfDigits, MetricValueFormat.NotAsciiMetric);
        }
    }
}

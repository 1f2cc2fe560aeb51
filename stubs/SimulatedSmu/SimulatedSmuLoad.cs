// Stands in for the SMU and its driver: the load wired to every simulated channel and the test fixture it sits in.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using NationalInstruments.InstrumentFramework.Vps;

namespace SimulatedSmu
{
    /// <summary>
    /// Each channel drives a 1 kOhm resistor with 100 nF in parallel (the capacitor only matters for LCR).
    /// The fixture adds an open-circuit stray (5 pF, 1 nS) and a short-circuit residual (50 mOhm, 20 nH),
    /// which is what open/short compensation measures and removes.
    /// </summary>
    internal static class SimulatedSmuLoad
    {
        public const double Resistance = 1000.0;
        public const double Capacitance = 100e-9;
        public const double StrayConductance = 1e-9;
        public const double StrayCapacitance = 5e-12;
        public const double ResidualResistance = 0.05;
        public const double ResidualInductance = 20e-9;

        /// <summary>Sources a voltage into the resistor; the current is clamped at the limits, which drags the voltage down.</summary>
        public static (double Voltage, double Amperage, bool InCompliance) SourceVoltage(double level, double limitLow, double limitHigh)
        {
            double amperage = level / Resistance;
            if (amperage > limitHigh || amperage < limitLow)
            {
                amperage = Math.Clamp(amperage, limitLow, limitHigh);
                return (amperage * Resistance, amperage, true);
            }

            return (level, amperage, false);
        }

        /// <summary>Sources a current into the resistor; the voltage is clamped at the limits.</summary>
        public static (double Voltage, double Amperage, bool InCompliance) SourceAmperage(double level, double limitLow, double limitHigh)
        {
            double voltage = level * Resistance;
            if (voltage > limitHigh || voltage < limitLow)
            {
                voltage = Math.Clamp(voltage, limitLow, limitHigh);
                return (voltage, voltage / Resistance, true);
            }

            return (voltage, level, false);
        }

        public static Complex DutImpedance(double frequency)
        {
            return 1.0 / new Complex(1.0 / Resistance, 2 * Math.PI * frequency * Capacitance);
        }

        public static Complex OpenAdmittance(double frequency)
        {
            return new Complex(StrayConductance, 2 * Math.PI * frequency * StrayCapacitance);
        }

        public static Complex ShortImpedance(double frequency)
        {
            return new Complex(ResidualResistance, 2 * Math.PI * frequency * ResidualInductance);
        }

        /// <summary>What the terminals see of a device under test through the fixture.</summary>
        public static Complex ThroughFixture(Complex impedance, double frequency)
        {
            return ShortImpedance(frequency) + 1.0 / (OpenAdmittance(frequency) + 1.0 / impedance);
        }

        /// <summary>The impedance that a load compensation reference value describes.</summary>
        public static Complex ReferenceImpedance(LcrLoadCompensationSpot spot)
        {
            double omega = 2 * Math.PI * spot.Frequency;
            switch (spot.ReferenceValueType)
            {
                case LcrReferenceValueType.Capacitance:
                    // A = capacitance; B is unused (zero).
                    return 1.0 / new Complex(0, omega * spot.ReferenceValueA);
                case LcrReferenceValueType.Inductance:
                    // A = inductance; B is unused (zero).
                    return new Complex(0, omega * spot.ReferenceValueA);
                case LcrReferenceValueType.Resistance:
                    // A = resistance; B is unused (zero).
                    return new Complex(spot.ReferenceValueA, 0);
                default:
                    // A = resistance, B = reactance.
                    return new Complex(spot.ReferenceValueA, spot.ReferenceValueB);
            }
        }

        /// <summary>Linear interpolation between the measured frequencies, held flat outside them.</summary>
        public static Complex Interpolate(SortedDictionary<double, Complex> data, double frequency)
        {
            var points = data.ToList();
            if (frequency <= points[0].Key)
            {
                return points[0].Value;
            }

            for (int i = 1; i < points.Count; i++)
            {
                if (frequency <= points[i].Key)
                {
                    double fraction = (frequency - points[i - 1].Key) / (points[i].Key - points[i - 1].Key);
                    return points[i - 1].Value + ((points[i].Value - points[i - 1].Value) * fraction);
                }
            }

            return points[points.Count - 1].Value;
        }
    }
}

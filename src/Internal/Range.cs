/*
 * Describes an output or measurement range as a plain settable data object, and provides an
 * equality comparer that matches ranges on their limits alone. Range's own hash combines all
 * twelve of its properties with XOR, while RangeComparer looks only at Maximum and Minimum.
 */
using System;
using System.Collections.Generic;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal sealed class Range : IRange
    {
        public double Minimum { get; set; }
        public double Maximum { get; set; }
        public IUnits Units { get; set; }
        public bool AutoRange { get; set; }
        public string Description { get; set; }
        public double MinimumOverRange { get; set; }
        public double MaximumOverRange { get; set; }
        public bool SupportsOutputOverranging { get; set; }
        public bool PulsingOnly { get; set; }
        public GangingConfiguration GangingConfiguration { get; set; }
        public bool ConstantOutputModeOnly { get; set; }
        public RangeType RangeType { get; set; }

        public override int GetHashCode()
        {
            return Minimum.GetHashCode()
                ^ Maximum.GetHashCode()
                ^ Units.GetHashCode()
                ^ AutoRange.GetHashCode()
                ^ Description.GetHashCode()
                ^ MinimumOverRange.GetHashCode()
                ^ MaximumOverRange.GetHashCode()
                ^ SupportsOutputOverranging.GetHashCode()
                ^ PulsingOnly.GetHashCode()
                ^ GangingConfiguration.GetHashCode()
                ^ ConstantOutputModeOnly.GetHashCode()
                ^ RangeType.GetHashCode();
        }
    }

    internal sealed class RangeComparer : IEqualityComparer<IRange>
    {
        /// <summary>
        /// Two ranges with the same Maximum and Minimum compare equal even when units, description
        /// or any other property differ. Two nulls are equal through ReferenceEquals; a single null
        /// is not equal to anything.
        /// </summary>
        public bool Equals(IRange x, IRange y)
        {
            if (ReferenceEquals(x, y))
            {
                return true;
            }
            if (x == null || y == null)
            {
                return false;
            }
            // double.Equals is used rather than ==, so two NaN limits count as equal.
            if (!x.Maximum.Equals(y.Maximum))
            {
                return false;
            }
            if (!x.Minimum.Equals(y.Minimum))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public int GetHashCode(IRange obj)
        {
            // Hashes the same two limits that Equals compares, so ranges of 0..10 V and 0..10 A
            // fall in the same bucket and then match.
            return obj.Maximum.GetHashCode() ^ obj.Minimum.GetHashCode();
        }
    }
}

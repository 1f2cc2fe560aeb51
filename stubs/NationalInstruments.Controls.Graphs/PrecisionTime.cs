// Stand-in for the host application's data types: PrecisionDateTime and PrecisionTimeSpan.
using System;

namespace NationalInstruments
{
    public struct PrecisionTimeSpan
    {
        public PrecisionTimeSpan(double seconds)
        {
            TotalSeconds = seconds;
        }

        public double TotalSeconds { get; }
    }

    public struct PrecisionDateTime : IComparable<PrecisionDateTime>, IEquatable<PrecisionDateTime>
    {
        private readonly DateTime _dateTime;

        public PrecisionDateTime(DateTime dateTime)
        {
            _dateTime = dateTime;
        }

        public static PrecisionDateTime MinValue => new PrecisionDateTime(DateTime.MinValue);

        public static PrecisionDateTime Now => new PrecisionDateTime(DateTime.Now);

        public long WholeSeconds => _dateTime.Ticks / TimeSpan.TicksPerSecond;

        public double FractionalSeconds => (_dateTime.Ticks % TimeSpan.TicksPerSecond) / (double)TimeSpan.TicksPerSecond;

        public string ToShortDateString() => _dateTime.ToShortDateString();

        public override string ToString() => _dateTime.ToString("o");

        public string ToString(string format) => _dateTime.ToString(format);

        public int CompareTo(PrecisionDateTime other) => _dateTime.CompareTo(other._dateTime);

        public bool Equals(PrecisionDateTime other) => _dateTime == other._dateTime;

        /// <summary>
        /// Adding a span here truncates it to whole 100-nanosecond ticks because this stub wraps a
        /// DateTime, whereas the real type keeps a much finer fraction of a second.
        /// </summary>
        public static PrecisionDateTime operator +(PrecisionDateTime left, PrecisionTimeSpan right) => new PrecisionDateTime(left._dateTime.AddTicks((long)(right.TotalSeconds * TimeSpan.TicksPerSecond)));

        public static bool operator <(PrecisionDateTime left, PrecisionDateTime right) => left._dateTime < right._dateTime;

        public static bool operator >(PrecisionDateTime left, PrecisionDateTime right) => left._dateTime > right._dateTime;

        public static bool operator <=(PrecisionDateTime left, PrecisionDateTime right) => left._dateTime <= right._dateTime;

        public static bool operator >=(PrecisionDateTime left, PrecisionDateTime right) => left._dateTime >= right._dateTime;
    }
}

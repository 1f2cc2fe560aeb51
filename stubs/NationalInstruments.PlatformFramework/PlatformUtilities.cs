// Stand-in for the host platform's general utilities: tolerant comparisons, argument verification, range coercion, exception filtering and single-item sequences.
using System;
using System.Collections.Generic;

namespace NationalInstruments
{
    public static class EqualityUtility
    {
        private const double RelativeTolerance = 1e-12;

        public static bool EqualWithinTolerance(double left, double right)
        {
            if (left == right)
            {
                return true;
            }
            return Math.Abs(left - right) <= RelativeTolerance * Math.Max(1.0, Math.Max(Math.Abs(left), Math.Abs(right)));
        }

        public static bool GreaterThanWithTolerance(double left, double right)
        {
            return left > right && !EqualWithinTolerance(left, right);
        }

        public static bool LesserThanWithTolerance(double left, double right)
        {
            return left < right && !EqualWithinTolerance(left, right);
        }
    }

    public static class Verifier
    {
        public static void VerifyArgumentIsNotNull(object argument, string argumentName)
        {
            if (argument == null)
            {
                throw new ArgumentNullException(argumentName);
            }
        }

        public static void VerifyValueIsNotNull(object value, string valueName)
        {
            if (value == null)
            {
                throw new InvalidOperationException(valueName + " is null.");
            }
        }
    }

    public static class EnumerableHelper
    {
        public static IEnumerable<T> ToEnumerable<T>(T item)
        {
            yield return item;
        }
    }

    public static class MathUtility
    {
        public static int CoerceIntoRange(int minimum, int maximum, int value)
        {
            return Math.Min(maximum, Math.Max(minimum, value));
        }
    }

    public static class ExceptionHelper
    {
        public static bool ShouldExceptionBeCaught(Exception exception)
        {
            return !(exception is OutOfMemoryException || exception is StackOverflowException || exception is AccessViolationException);
        }
    }
}

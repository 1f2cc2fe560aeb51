// Stand-in for the host application's general-purpose extension methods (collections, numbers, strings, JSON).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace NationalInstruments.InstrumentFramework
{
    public static class HostEnumerableExtensions
    {
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (T item in items.ToList())
            {
                collection.Add(item);
            }
        }

        public static double MaxOrDefault(this IEnumerable<double> values, double defaultValue)
        {
            return values.Any() ? values.Max() : defaultValue;
        }

        public static double MinOrDefault(this IEnumerable<double> values, double defaultValue)
        {
            return values.Any() ? values.Min() : defaultValue;
        }

        public static T MaxByOrDefault<T, TKey>(this IEnumerable<T> values, Func<T, TKey> keySelector)
        {
            return values.Any() ? values.MaxBy(keySelector) : default(T);
        }

        public static bool HasMoreThan<T>(this IEnumerable<T> values, int count)
        {
            return values.Skip(count).Any();
        }

        public static bool RemoveWhere<T>(this ICollection<T> collection, Func<T, bool> predicate)
        {
            var toRemove = collection.Where(predicate).ToList();
            foreach (T item in toRemove)
            {
                collection.Remove(item);
            }
            return toRemove.Count > 0;
        }

        public static void RemoveKeysWhere<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, Func<TKey, bool> predicate)
        {
            foreach (TKey key in dictionary.Keys.Where(predicate).ToList())
            {
                dictionary.Remove(key);
            }
        }
    }

    public static class HostValueExtensions
    {
        public static bool EqualWithinTolerance(this double value, double other, double tolerance = 1e-12)
        {
            return Math.Abs(value - other) <= tolerance * Math.Max(1.0, Math.Max(Math.Abs(value), Math.Abs(other)));
        }

        public static string NotLocalized(this string text)
        {
            return text;
        }

        public static bool IsPropertyPresent(this JObject jObject, string propertyName)
        {
            return jObject.Property(propertyName) != null;
        }
    }
}

/*
 * Reads and writes typed values in a string-to-object dictionary of extra fields. The static
 * extensions look up a key and convert its value, and they return null when the dictionary is
 * null, the key is absent or the conversion fails. ExtendedModelBase wraps these extensions for
 * subclasses, which supply the dictionary through ExtendedDataSource and read or write single keys
 * through protected helpers.
 */
using System;
using System.Collections.Generic;

namespace Pelberia.Data
{
    public static class ExtendedDataExtensions
    {
        public static string GetExtendedStringData(this IDictionary<string, object> dict, string key)
        {
            // A key that is present but holds null also yields null.
            if (dict.HasExtendedKey(key)) return dict[key]?.ToString();
            return null;
        }

        public static bool? GetExtendedBoolData(this IDictionary<string, object> dict, string key)
        {
            if (dict.HasExtendedKey(key))
            {
                // The value is read through ToString, so a stored true and the string "True" both
                // parse, while "1" or "yes" give null.
                if (bool.TryParse(dict[key]?.ToString(), out var value)) return value;
            }
            return null;
        }

        public static int? GetExtendedIntData(this IDictionary<string, object> dict, string key)
        {
            if (dict.HasExtendedKey(key))
            {
                // For example, "42" gives 42, while "4.5" or a number beyond the int range gives
                // null.
                if (int.TryParse(dict[key]?.ToString(), out var value)) return value;
            }
            return null;
        }

        public static bool HasExtendedKey(this IDictionary<string, object> dict, string key)
        {
            if (dict == null) return false;
            return dict.ContainsKey(key);
        }

        public static DateTime? GetExtendedDateTimeData(this IDictionary<string, object> dict, string key)
        {
            if (dict.HasExtendedKey(key))
            {
                // A stored DateTime is returned as it is, and a string is parsed with the current
                // culture. Any other type, such as a long holding ticks, gives null.
                if (dict[key] is DateTime date) return date;
                if (dict[key] is string value && DateTime.TryParse(value, out var parsedDate)) return parsedDate;
            }
            return null;
        }
    }


    public abstract class ExtendedModelBase
    {
        protected abstract IDictionary<string, object> ExtendedDataSource { get; }

        protected string GetExtendedStringData(string key)
        {
            return ExtendedDataSource?.GetExtendedStringData(key);
        }

        protected DateTime? GetExtendedDateTimeData(string key)
        {
            return ExtendedDataSource?.GetExtendedDateTimeData(key);
        }

        protected bool? GetExtendedBoolData(string key)
        {
            return ExtendedDataSource?.GetExtendedBoolData(key);
        }

        protected int? GetExtendedIntData(string key)
        {
            return ExtendedDataSource?.GetExtendedIntData(key);
        }

        protected bool HasExtendedKey(string key)
        {
            return ExtendedDataSource?.HasExtendedKey(key) ?? false;
        }

        /// <summary>
        /// The value is stored as object, and the readers turn it back through ToString or a
        /// DateTime type test.
        /// </summary>
        protected void SetExtendedData<T>(string key, T value)
        {
            // With no dictionary the write is dropped, so a later read of the same key returns
            // null.
            if (ExtendedDataSource == null) return;
            if (ExtendedDataSource.ContainsKey(key))
            {
                ExtendedDataSource[key] = value;
            }
            else
            {
                ExtendedDataSource.Add(key, value);
            }
        }
    }
}

/*
 * Reads optional launch parameters by name and converts them to string, uint, nullable uint, or
 * int and uint arrays. Every typed reader goes through GetConvertedParameter, which turns a
 * missing value or a failed parse into the type's default instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelvaRia.Core.Extensions
{
    public static class LaunchContextExtensions
    {
        public static bool HasAdditionalParameter(this LaunchContext launchContext, string parameterName) => launchContext.OptionalParams[parameterName] != null;

        /// <summary>
        /// Dispatches on typeof(T). The cast through object is needed because T is only known at
        /// run time. Any other T yields default.
        /// </summary>
        public static T GetAdditionalParameter<T>(this LaunchContext launchContext, string parameterName)
        {
            if (typeof(T) == typeof(string))
            {
                return (T)(object)launchContext.GetStringAdditionalParameter(parameterName);
            }

            if (typeof(T) == typeof(uint))
            {
                // A missing or unparsable value gives 0 here, which cannot be told apart from a
                // real 0. The uint? branch gives null instead.
                return (T)(object)GetUIntAdditionalParameter(launchContext, parameterName);
            }

            if (typeof(T) == typeof(uint?))
            {
                return (T)(object)GetNullableUIntAdditionalParameter(launchContext, parameterName);
            }

            if (typeof(T) == typeof(int[]))
            {
                return (T)(object)launchContext.GetArrayAdditionalParameter<int>(parameterName, paramStr => (int.TryParse(paramStr, out var result), result));
            }

            if (typeof(T) == typeof(uint[]))
            {
                return (T)(object)launchContext.GetArrayAdditionalParameter<uint>(parameterName, paramStr => (uint.TryParse(paramStr, out var result), result));
            }

            return default;
        }

        private static uint? GetNullableUIntAdditionalParameter(LaunchContext launchContext, string parameterName)
        {
            // The lambda's (bool, uint) result converts to (bool, uint?). On failure, default
            // makes the value null rather than the 0 that TryParse leaves.
            return launchContext.GetAdditionalParameter<uint?>(parameterName, paramStr => (uint.TryParse(paramStr, out var result), result));
        }

        private static uint GetUIntAdditionalParameter(LaunchContext launchContext, string parameterName)
        {
            return launchContext.GetAdditionalParameter<uint>(parameterName, paramStr => (uint.TryParse(paramStr, out var result), result));
        }

        public static string GetStringAdditionalParameter(this LaunchContext launchContext, string parameterName)
        {
            return launchContext.GetAdditionalParameter<string>(parameterName, paramStr => (true, paramStr));
        }

        public static T[] GetArrayAdditionalParameter<T>(this LaunchContext launchContext, string parameterName, Func<string, (bool success, T result)> convert)
        {
            var paramStr = launchContext.GetStringAdditionalParameter(parameterName);
            if (paramStr == null)
            {
                return null;
            }

            // Each comma-separated part is parsed on its own, and parts that fail are skipped, so
            // "1,x,3" gives [1, 3].
            var values = paramStr.Split(',');
            var list = new List<T>();
            foreach (var value in values)
            {
                var converted = launchContext.GetConvertedParameter(value, convert, out var isSuccess);
                if (isSuccess)
                {
                    list.Add(converted);
                }
            }

            // An empty result becomes null, so "x" or an empty string gives null rather than an
            // empty array.
            return list.Any() ? list.ToArray() : null;
        }

        private static T GetAdditionalParameter<T>(this LaunchContext launchContext, string parameterName, Func<string, (bool success, T result)> convert)
        {
            var paramStr = launchContext.OptionalParams[parameterName];
            return launchContext.GetConvertedParameter(paramStr, convert, out _);
        }

        private static T GetConvertedParameter<T>(this LaunchContext _, string parameterString, Func<string, (bool success, T result)> convert, out bool success)
        {
            // A null string is reported as a failure without calling convert, so converters never
            // receive null.
            if (parameterString == null)
            {
                success = false;
                return default;
            }

            var (convertSuccess, result) = convert(parameterString);
            success = convertSuccess;
            if (!convertSuccess)
            {
                return default;
            }

            return result;
        }
    }
}

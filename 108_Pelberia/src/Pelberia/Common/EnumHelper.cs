/*
 * Enum helpers for listing an enum's values, counting them with a per-type cache, and picking a
 * random value that can exclude some values.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Common
{
    public static class EnumHelper
    {
        /// <summary>
        /// Caches Count results per enum type, so an enum's values are enumerated only on the first
        /// call for that type.
        /// </summary>
        private static Dictionary<Type, int> _counts = new Dictionary<Type, int>();

        public static IEnumerable<TEnum> GetValues<TEnum>() where TEnum : struct
        {
            return Enum.GetValues(typeof(TEnum)).Cast<TEnum>();
        }

        public static int Count<TEnum>() where TEnum : struct
        {
            int count;

            if (!_counts.TryGetValue(typeof(TEnum), out count))
            {
                count = GetValues<TEnum>().Count();
                _counts.Add(typeof(TEnum), count);
            }

            return count;
        }

        public static TEnum Next<TEnum>(Random randomizer = null, params TEnum[] exceptValues) where TEnum : struct
        {
            randomizer = randomizer ?? new Random();

            // If every value is excluded, values is empty. Next(0, 0) then returns 0, and the
            // indexing throws IndexOutOfRangeException.
            var values = GetValues<TEnum>().Except(exceptValues).ToArray();
            var index = randomizer.Next(0, values.Length);
            
            return values[index];
        }
    }
}

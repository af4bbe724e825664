/*
 * Lists an enum's values for display, dropping None and ordering the rest by numeric value with
 * Unknown last.
 */
using System;
using System.Reflection;
using static System.Linq.Enumerable;
using Pelberia.Common;

namespace Pelberia.Baseball.UIModel
{
    public static class ModelEnumHelper
    {
        public static T[] GetEnumValuesForUI<T>() where T : struct, IComparable
        {
            var type = typeof(T);

            if (!type.GetTypeInfo().IsEnum)
            {
                throw new ArgumentException("T must be an enumerated type");
            }

            // For example, None=0, Unknown=1, Left=2, Right=3 gives Left, Right, Unknown.
            return EnumHelper.GetValues<T>()
                .Where(v => v.ToString() != "None")
                .OrderBy(v => v.ToString() == "Unknown" ? int.MaxValue : Convert.ToInt32(v)).ToArray();
        }
    }
}

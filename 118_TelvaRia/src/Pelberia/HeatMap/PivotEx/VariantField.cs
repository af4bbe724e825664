/*
 * Describes a field by display name, field name, type and schema; only internal code sets
 * FieldName and PropertyType.
 */
using System;

namespace Pelberia.HeatMap.PivotEx
{
    public class VariantField
    {
        public string DisplayName { get; }
        public string FieldName { get; internal set; }
        public Type PropertyType { get; internal set; }

        public virtual FieldSchema FieldSchema { get; }

    }
}

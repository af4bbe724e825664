/*
 * Attribute that attaches a Type, exposed as ConverterKeyOverride, to the element it marks.
 */
using System;

namespace TelvaRia.Model.DataFilters
{
    public class DataFilterConverterOverrideAttribute : Attribute
    {
        public DataFilterConverterOverrideAttribute(Type converterKeyOverride)
        {
            ConverterKeyOverride = converterKeyOverride;
        }

        public Type ConverterKeyOverride { get; }
    }
}

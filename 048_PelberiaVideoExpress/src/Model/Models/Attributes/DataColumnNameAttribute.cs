/*
 * Attribute for a property that stores, in Value, the name of the data column that property maps
 * to.
 */
using System;

namespace Pelberia.VideoExpress.Model.Models.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class DataColumnNameAttribute : Attribute
    {
        public string Value { get; set; }
        public DataColumnNameAttribute(string dataColumnName)
        {
            Value = dataColumnName;
        }
    }
}

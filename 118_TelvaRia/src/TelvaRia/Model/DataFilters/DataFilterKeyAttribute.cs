/*
 * Attribute that attaches a string key to the element it marks.
 */
using System;

namespace TelvaRia.Model.DataFilters
{
    public class DataFilterKeyAttribute : Attribute
    {
        public DataFilterKeyAttribute(string key)
        {
            Key = key;
        }

        public string Key { get; }
    }
}

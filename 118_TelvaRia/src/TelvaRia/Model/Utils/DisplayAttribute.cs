/*
 * Attribute that carries a display name set at construction.
 */
using System;

namespace TelvaRia.Model.Utils
{
    public sealed class DisplayAttribute : Attribute
    {
        public DisplayAttribute(string name)
        {
            Name = name;
        }
         

        public string Name { get; }
    }
}

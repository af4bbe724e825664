/*
 * Marker attribute with no data; MGSCFilterAttribute and PCLAFilterAttribute derive from it.
 */
using System;

namespace TelvaRia.Model.Utilities
{
    public class ComponentAttribute : Attribute
    {
        public ComponentAttribute()
        {
        }
    }
}

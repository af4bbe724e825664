/*
 * Abstract base whose subclasses turn a comparable field value into text.
 */
using System;

namespace Pelberia.HeatMap.PivotEx
{
    public abstract class FieldSchema
    {
        protected FieldSchema()
        {
           
        }

        public abstract string Serialize(IComparable value);

    }
}

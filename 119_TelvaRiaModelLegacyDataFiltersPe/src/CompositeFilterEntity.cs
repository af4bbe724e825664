/*
 * Groups child filter entities, possibly other composites, under one text operator; a new instance
 * starts with an empty list and operator "or".
 */
using System.Collections.Generic;

namespace TelvaRia.Model.Legacy.DataFilters.Persistance
{
    public class CompositeFilterEntity : BaseEntity
    {
        public List<IFilterEntity> Entities { get; set; }

        public string Operator { get; set; }

        public CompositeFilterEntity()
        {
            Entities = new List<IFilterEntity>();
            Operator = "or";
        }
    }
}

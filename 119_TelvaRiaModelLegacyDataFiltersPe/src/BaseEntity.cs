/*
 * Abstract IFilterEntity base with no members, which CompositeFilterEntity derives from.
 */
namespace TelvaRia.Model.Legacy.DataFilters.Persistance
{
    public abstract class BaseEntity : IFilterEntity
    {
        protected BaseEntity() { }
    }
}

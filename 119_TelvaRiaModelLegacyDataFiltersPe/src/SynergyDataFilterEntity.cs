/*
 * Abstract IFilterEntity base with no members, inherited by the single-criterion entry classes.
 */
namespace TelvaRia.Model.Legacy.DataFilters.Persistance
{
    public abstract class SynergyDataFilterEntity : IFilterEntity
    {
        protected SynergyDataFilterEntity() { }
    }
}

namespace TelvaRia.Model.Legacy.DataFilters.Persistance
{
    /// <summary>
    /// An entity of a filter as saved by the legacy app (read back by the legacy state converters).
    /// </summary>
    public interface IFilterEntity
    {
    }
}

/*
 * Contract for clearing the implementing object's state.
 */
namespace TelvaRia.Model.DataFilters;

public interface IClearable
{
    void Clear();
}

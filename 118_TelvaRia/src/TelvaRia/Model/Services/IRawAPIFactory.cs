/*
 * Returns a raw API object of whatever type the caller names.
 */
namespace TelvaRia.Model.Services;


public interface IRawAPIFactory
{
    T GetRawAPI<T>();
}

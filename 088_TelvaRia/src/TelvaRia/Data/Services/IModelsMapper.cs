/*
 * Declares a generic mapping of any object to a requested type T.
 */
namespace TelvaRia.Data.Services
{
    public interface IModelsMapper
    {
        T Map<T>(object obj);
    }
}

/*
 * Declares a generic mapping of any object to a requested type T.
 */
namespace Pelberia.Baseball.Data.Mapper
{
    public interface IDataMapper
    {
        T Map<T>(object o);
    }
}

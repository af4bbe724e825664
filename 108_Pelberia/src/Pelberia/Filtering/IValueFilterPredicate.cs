/*
 * Declares a test of an item against a value passed on each call.
 */
namespace Pelberia.Filtering
{
    public interface IValueFilterPredicate<T, TValue>
    {
        bool IsFiltered(T item, TValue value);
    }
}

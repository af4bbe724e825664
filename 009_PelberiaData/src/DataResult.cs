/*
 * Holds a result of type T, with two flags about its cache origin.
 */
namespace Pelberia.Data
{
    public class DataResult<T>
    {
        public bool IsFromCache { get; set; }

        public bool IncompleteCache { get;set; }

        public T Result { get; set; }
    }
}

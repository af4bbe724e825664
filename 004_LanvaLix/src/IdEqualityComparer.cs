/*
 * Treats two references as equal when their Id values match, so hashed collections deduplicate
 * them by identifier alone.
 */
namespace LanvaLix
{
    using System.Collections.Generic;

    public class IdEqualityComparer<T> : IEqualityComparer<T>
        where T : DocumentRef
    {
        public bool Equals(T x, T y)
        {
            return x.Id == y.Id;
        }

        public int GetHashCode(T obj)
        {
            return obj.Id.GetHashCode();
        }
    }
}

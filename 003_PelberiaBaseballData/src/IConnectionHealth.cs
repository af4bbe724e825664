/*
 * Declares an asynchronous connection check. When caller is omitted, the compiler fills in the
 * calling member's name.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Pelberia.Baseball.Data
{
    public interface IConnectionHealth
    {
        Task<bool> Check(TimeSpan? timeout = null, bool returnTrueWhenOffline = true, [CallerMemberName]string caller = null);
    }
}

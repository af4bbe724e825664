/*
 * Asynchronous paging contract: ReadAsync takes skip and take counts and returns a PagedResponse.
 */
using System.Threading.Tasks;

namespace LanvaLix
{
    public interface IPagedSource<T>
    {
        Task<PagedResponse<T>> ReadAsync(int skip, int take);
    }
}

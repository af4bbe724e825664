/*
 * Adds a refresh to the unseen-edit query and marks arrays of edit ids as seen or unseen
 * asynchronously.
 */
using System.Threading.Tasks;

namespace Pelberia.Editor.Infrastructure.Services.Media.Local
{
    public interface IUnseenEditsMarkerService : IUnseenEditsQuery
    {
        void Refresh();

        Task MarkAsUnseen(string[] editIds);
        Task MarkAsSeen(string[] editIds);
    }
}

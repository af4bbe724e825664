/*
 * Adds a refresh and the marking of batches of edit ids as seen or unseen to the unseen-edit
 * query.
 */
using System.Threading.Tasks;

namespace Pelberia.Editor.ViewModel.Interfaces
{
    public interface IUnseenEditsMarkerService : IUnseenEditsQuery
    {
        void Refresh();
        Task MarkAsUnseen(string[] editIds);
        Task MarkAsSeen(string[] editIds);
    }
}

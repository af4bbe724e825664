/*
 * Declares write operations on customer edits: creation and update, reordering within an edit
 * type, deletion and restore by id, and sharing either with chosen users and clips or through an
 * invite that yields a string. It also has separate updates for an edit's shared-with list,
 * segments and bookmarks.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Pelberia.Data.Queries;

namespace Pelberia.Data.Commands;

public interface IDataEditsCommands
{
    Task Create(CustomerEditState edit);

    Task Create(IEnumerable<CustomerEditState> edits);

    Task Update(IEnumerable<CustomerEditState> edits);

    Task Reorder(LanvaLix.Editor.EditType editType, IDictionary<string, uint> editsOrder);

    Task Delete(IEnumerable<string> editIds);

    Task Share(string editId,
        IEnumerable<string> clipIds,
        IEnumerable<LanvaLix.Security.UserRef> targetCustomers);

    Task<string> ShareWithInvite(string editId);

    Task SetSharedWith(CustomerEditState edit);

    Task UpdateSegments(CustomerEditState edit);

    Task UpdateBookmarks(CustomerEditState edit);

	Task Restore(ICollection<string> editIds);
}

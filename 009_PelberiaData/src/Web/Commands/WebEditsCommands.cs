/*
 * Sends customer edit changes to the editor service: creation, updates, reordering, deletion,
 * sharing, invites, access lists, segments, bookmarks and restoring. Most methods take a token
 * from _ctsFactory, build a client with it and pass the response to ServiceResponseChecker. Share
 * and ShareWithInvite use CancellationToken.None directly, and Share, SetSharedWith,
 * UpdateSegments, UpdateBookmarks and Restore return the service task without checking its
 * response. When _relyOnServiceGeneratedIds is set, creation methods write ids returned by the
 * service onto the sent edit data.
 */
using Pelberia.Client;
using LanvaLix.Editor;
using LanvaLix.Security;
using Pelberia.Api.Commands;
using Pelberia.Data.Commands;

namespace Pelberia.Data.Web.Commands;

public class WebEditsCommands : IDataEditsCommands
{
    private readonly Func<CancellationToken, ISynergyClient> _clientFactory;
    private readonly bool _relyOnServiceGeneratedIds;
    private readonly Func<CancellationToken, CancellationToken> _ctsFactory;

    public WebEditsCommands(Func<CancellationToken, ISynergyClient> clientFactory, bool relyOnServiceGeneratedIds, Func<CancellationToken, CancellationToken> ctsFactory)
    {
        _clientFactory = clientFactory;
        _relyOnServiceGeneratedIds = relyOnServiceGeneratedIds;
        _ctsFactory = ctsFactory;
    }

    public async Task Create(CustomerEditState edit)
    {
        var cancellation = _ctsFactory(CancellationToken.None);
        var result = await _clientFactory(cancellation).Editor.CustomerEdits.Create(edit.Data, cancellation);
        ServiceResponseChecker.ThrowIfFailedWhile(result, "creating customer edit");
        if (_relyOnServiceGeneratedIds)
        {
            edit.Data.Id = result.Result;
        }
    }

    public async Task Create(IEnumerable<CustomerEditState> edits)
    {
        if (edits == null || !edits.Any())
            return;

        var cancellation = _ctsFactory(CancellationToken.None);
        // The list is materialised so the same edit data entries are both sent and then given ids
        // by position.
        var newEdits = edits.Select(e => e.Data).ToList();
        var result = await _clientFactory(cancellation).Editor.CustomerEdits.Create(newEdits, cancellation);
        ServiceResponseChecker.ThrowIfFailedWhile(result, "creating customer edits");
        if (_relyOnServiceGeneratedIds)
        {
            var ids = result.Result.ToList();
            // Ids are copied only when the service returns at least one per edit: with two edits
            // and ids [x, y], edit 0 gets x and edit 1 gets y, while a single returned id leaves
            // both unchanged.
            if (newEdits.Count <= ids.Count)
            {
                for (int i = 0; i < newEdits.Count; i++)
                {
                    newEdits[i].Id = ids[i];
                }
            }
        }
    }

    public async Task Update(IEnumerable<CustomerEditState> edits)
    {
        if (edits == null || !edits.Any())
            return;

        var cancellation = _ctsFactory(CancellationToken.None);
        var result = await _clientFactory(cancellation).Editor.CustomerEdits.Update(
            edits.Select(e => e.Data), cancellation);
        ServiceResponseChecker.ThrowIfFailedWhile(result, "updating customer edits");
    }

    public async Task Reorder(EditType editType, IDictionary<string, uint> editsOrder)
    {
        if (editsOrder == null || !editsOrder.Any())
            return;

        var cancellation = _ctsFactory(CancellationToken.None);
        var result = await _clientFactory(cancellation).Editor.CustomerEdits.Reorder(editsOrder, cancellation);
        ServiceResponseChecker.ThrowIfFailedWhile(result, "reordering customer edit");
    }

    public async Task Delete(IEnumerable<string> editIds)
    {
        if (editIds == null || !editIds.Any())
            return;

        var cancellation = _ctsFactory(CancellationToken.None);
        // The ids are copied into a list before sending.
        var result = await _clientFactory(cancellation).Editor.CustomerEdits.Delete(editIds.ToList(), cancellation);
        ServiceResponseChecker.ThrowIfFailedWhile(result, "deleting customer edit(s)");
    }

    public Task Share(string editId, IEnumerable<string> clipIds, IEnumerable<UserRef> targetCustomers)
    {
        // Sharing needs an edit id and at least one target; otherwise a completed task is returned
        // with no request. A null clipIds yields a request whose Clips is null rather than an
        // empty list.
        if (string.IsNullOrEmpty(editId) || targetCustomers == null || !targetCustomers.Any())
            return Task.CompletedTask;

        var request = new SendEditRequest
        {
            Edit = new LanvaLix.DocumentRef { Id = editId },
            Clips = clipIds?.Select(id => new LanvaLix.DocumentRef { Id = id }).ToList(),
            TargetCustomers = targetCustomers.ToList()
        };

        // This uses CancellationToken.None directly instead of a token from _ctsFactory, and the
        // SendEdit task is returned as is, so its response never reaches the checker.
        var cancellation = CancellationToken.None;
        return _clientFactory(cancellation).Editor.CustomerEdits.SendEdit(request, cancellation);
    }

    public async Task<string> ShareWithInvite(string editId)
    {
        // A missing edit id yields null without contacting the service; otherwise the Result of
        // the invite response is returned.
        if (string.IsNullOrEmpty(editId))
            return null;

        var cancellation = CancellationToken.None;
        var response = await _clientFactory(cancellation).Editor.CustomerEdits.CreateInvite(editId, cancellation);
        ServiceResponseChecker.ThrowIfFailedWhile(response, "creating invite");
        return response.Result;
    }

    public Task SetSharedWith(CustomerEditState edit)
    {
        if (edit == null)
            return Task.CompletedTask;

        var request = new SetSharedWithRequest
        {
            EditId = edit.Data.Id,
            UsersReadOnly = edit.Data.SharedWithUsersReadOnly?.ToArray() ?? Array.Empty<string>(),
            UsersReadWrite = edit.Data.SharedWithUsersReadWrite?.ToArray() ?? Array.Empty<string>()
        };

        var cancellation = _ctsFactory(CancellationToken.None);
        return _clientFactory(cancellation).Editor.CustomerEdits.SetSharedWith(request, cancellation);
    }

    public Task UpdateSegments(CustomerEditState edit)
    {
        var cancellation = _ctsFactory(CancellationToken.None);
        // The segments are copied into an array at call time; edit, its Data and Segments are
        // dereferenced without a null check.
        return _clientFactory(cancellation).Editor.CustomerEdits.SetSegments(edit.Data.Id, edit.Data.Segments.ToArray(), cancellation);
    }

    public Task UpdateBookmarks(CustomerEditState edit)
    {
        var cancellation = _ctsFactory(CancellationToken.None);
        return _clientFactory(cancellation).Editor.CustomerEdits.SetBookmarks(edit.Data.Id, edit.Data.Bookmarks.ToArray(), cancellation);
    }

    public Task Restore(ICollection<string> editIds)
    {
        // A null or empty collection returns a completed task without a request.
        if (editIds == null || !editIds.Any())
            return Task.CompletedTask;

        var cancellation = _ctsFactory(CancellationToken.None);
        return _clientFactory(cancellation).Editor.CustomerEdits.RestoreMyEdits(editIds, cancellation);
    }
}

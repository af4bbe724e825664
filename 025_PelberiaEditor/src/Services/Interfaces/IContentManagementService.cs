/*
 * Resolves an edit reference into edit state plus its clips, appends event tags to clips and
 * processes a web query, all asynchronously.
 */
using Pelberia.Data;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Interfaces;

namespace Pelberia.Editor.Services.Interfaces;

public interface IContentManagementService
{
    Task<Tuple<CustomerEditState, IEnumerable<CustomerClipState>>>
        Resolve(EditReferenceBase editRef);

    Task<IEnumerable<CustomerClipState>> AppendEventTags(IEnumerable<CustomerClipState> clips);

    Task ProcessWebRequest(IWebQueryProvider webQuery);
}

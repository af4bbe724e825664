/*
 * Declares read access to edits folders: one folder by id, or all folders, each with optional
 * cancellation.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanvaLix.Editor;

namespace Pelberia.Data.Queries;

public interface IDataEditsFoldersProvider
{
    Task<EditsFolder> Get(string folderId, CancellationToken cancellation = default);
    Task<IEnumerable<EditsFolder>> GetAll(CancellationToken cancellation = default);
}

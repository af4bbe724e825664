/*
 * Declares the asynchronous read contract for customer edit states: by id, by a batch of ids, as a
 * filtered listing, as the sent copies of an edit, and as the deleted edits.
 */
using LanvaLix.Editor;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Data.Queries
{
    public interface IDataEditsProvider
    {
        Task<CustomerEditState> Get(string editId, CancellationToken cancellation = default);
        Task<IEnumerable<CustomerEditState>> Get(string[] editIds, CancellationToken cancellation = default);
        /// <summary>
        /// Both filters default to null, so a caller can leave out the edit type, the since time or
        /// both.
        /// </summary>
        Task<IEnumerable<CustomerEditState>> GetAll(
            EditType? type = default,
            DateTime? since = default,
            CancellationToken cancellation = default);
        Task<IEnumerable<CustomerEditState>> GetSentEdits(string originalEditId, CancellationToken cancellation = default);
        Task<IEnumerable<CustomerEditState>> GetDeletedEdits(CancellationToken cancellation = default);

        /// <summary>
        /// Reading Local or Remote throws NotImplementedException unless an implementation
        /// overrides them.
        /// </summary>
        IDataEditsProvider Local => throw new NotImplementedException();
        IDataEditsProvider Remote => throw new NotImplementedException();
    }
}

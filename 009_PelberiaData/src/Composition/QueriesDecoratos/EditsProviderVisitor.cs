/*
 * Runs an argument visitor over edit states as they come back from a wrapped edits provider, then
 * returns the same objects. Get by a single id, GetAll and GetSentEdits await the inner result and
 * visit it. Get by an id array and GetDeletedEdits return the inner task untouched, so their
 * results are not visited here. Local and Remote forward the inner provider's views, which bypass
 * the visitor.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Data.Composition.Decorators;
using Pelberia.Data.Queries;
using LanvaLix.Editor;

namespace Pelberia.Data.Composition.QueriesDecoratos
{
    internal class EditsProviderVisitor : IDataEditsProvider
    {
        private readonly IDataEditsProvider _editsProvider;
        private readonly IArgumentVisitor<CustomerEditState> _editVisitor;

        public EditsProviderVisitor(IDataEditsProvider editsProvider, IArgumentVisitor<CustomerEditState> editVisitor)
        {
            _editsProvider = editsProvider;
            _editVisitor = editVisitor;
        }

        public async Task<CustomerEditState?> Get(string editId, CancellationToken cancellation = new())
        {
            var edit = await _editsProvider.Get(editId, cancellation);
            // The visitor is called with the awaited value even when the provider returns null for
            // an unknown id.
            _editVisitor.Visit(edit);
            return edit;
        }

        public Task<IEnumerable<CustomerEditState>> Get(string[] editIds, CancellationToken cancellation = new())
        {
            return _editsProvider.Get(editIds, cancellation);
        }

        public async Task<IEnumerable<CustomerEditState>> GetAll(EditType? type = null, DateTime? since = null, CancellationToken cancellation = new())
        {
            // The awaited sequence is enumerated for the visits, and then the same sequence object
            // is returned, not a copy.
            var edits = await _editsProvider.GetAll(type, since, cancellation);
            foreach (var edit in edits)
                _editVisitor.Visit(edit);

            return edits;
        }

        public async Task<IEnumerable<CustomerEditState>> GetSentEdits(string originalEditId, CancellationToken cancellation = new())
        {
            var edits = await _editsProvider.GetSentEdits(originalEditId, cancellation);
            foreach (var edit in edits)
                _editVisitor.Visit(edit);

            return edits;
        }

        public Task<IEnumerable<CustomerEditState>> GetDeletedEdits(CancellationToken cancellation = new())
        {
            return _editsProvider.GetDeletedEdits(cancellation);
        }

        IDataEditsProvider IDataEditsProvider.Local => _editsProvider.Local;

        IDataEditsProvider IDataEditsProvider.Remote => _editsProvider.Remote;
    }
}

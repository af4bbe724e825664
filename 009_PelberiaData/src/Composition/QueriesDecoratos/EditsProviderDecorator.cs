/*
 * Applies a shared decorator to each edit query. Each method calls the wrapped edits provider with
 * the same arguments and returns the task produced by passing that call's task to
 * IDecorator.Decorate. The wrapped call has already started by the time the decorator sees its
 * task. Local and Remote forward the wrapped provider's views without decoration.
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
    internal class EditsProviderDecorator : IDataEditsProvider
    {
        private readonly IDataEditsProvider _editsProvider;
        private readonly IDecorator _decorator;

        public EditsProviderDecorator(IDataEditsProvider editsProvider, IDecorator decorator)
        {
            _editsProvider = editsProvider;
            _decorator = decorator;
        }

        public Task<CustomerEditState?> Get(string editId, CancellationToken cancellation = new())
        {
            return _decorator.Decorate(_editsProvider.Get(editId, cancellation));
        }

        /// <summary>
        /// The id array is forwarded as is, so an empty array reaches the wrapped provider
        /// unchanged.
        /// </summary>
        public Task<IEnumerable<CustomerEditState>> Get(string[] editIds, CancellationToken cancellation = new())
        {
            return _decorator.Decorate(_editsProvider.Get(editIds, cancellation));
        }

        /// <summary>
        /// Type and since default to null and are forwarded as null, leaving the meaning of an
        /// unfiltered query to the wrapped provider.
        /// </summary>
        public Task<IEnumerable<CustomerEditState>> GetAll(EditType? type = null, DateTime? since = null, CancellationToken cancellation = new())
        {
            return _decorator.Decorate(_editsProvider.GetAll(type, since, cancellation));
        }

        public Task<IEnumerable<CustomerEditState>> GetSentEdits(string originalEditId, CancellationToken cancellation = new())
        {
            return _decorator.Decorate(_editsProvider.GetSentEdits(originalEditId, cancellation));
        }

        public Task<IEnumerable<CustomerEditState>> GetDeletedEdits(CancellationToken cancellation = new())
        {
            return _decorator.Decorate(_editsProvider.GetDeletedEdits(cancellation));
        }

        IDataEditsProvider IDataEditsProvider.Local => _editsProvider.Local;

        IDataEditsProvider IDataEditsProvider.Remote => _editsProvider.Remote;
    }
}

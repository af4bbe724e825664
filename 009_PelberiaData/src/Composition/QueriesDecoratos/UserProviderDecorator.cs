/*
 * Applies a shared decorator to the two user queries, session details and the current user, by
 * passing each task from the wrapped provider to IDecorator.Decorate. Neither method takes an id;
 * both act on whichever user the wrapped provider resolves.
 */
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Data.Composition.Decorators;
using Pelberia.Data.Queries;
using LanvaLix.Security;

namespace Pelberia.Data.Composition.QueriesDecoratos
{
    internal class UserProviderDecorator : IDataUserProvider
    {
        private readonly IDataUserProvider _decoratedProvider;
        private readonly IDecorator _decorator;

        public UserProviderDecorator(IDataUserProvider decoratedProvider, IDecorator decorator)
        {
            _decoratedProvider = decoratedProvider;
            _decorator = decorator;
        }

        public Task<SessionAccess?> GetSessionDetails(CancellationToken cancellation = new())
        {
            return _decorator.Decorate(_decoratedProvider.GetSessionDetails(cancellation));
        }

        public Task<User?> GetUser(CancellationToken cancellation = new())
        {
            return _decorator.Decorate(_decoratedProvider.GetUser(cancellation));
        }
    }
}

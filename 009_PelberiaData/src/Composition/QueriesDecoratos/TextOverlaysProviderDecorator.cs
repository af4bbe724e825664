/*
 * Applies a shared decorator to text overlay queries. Get fetches an overlay by id and GetImage
 * fetches image bytes by id; each forwards to the wrapped provider and returns the task that
 * IDecorator.Decorate makes from that call's task.
 */
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Data.Composition.Decorators;
using Pelberia.Data.Queries;
using LanvaLix.Editor;

namespace Pelberia.Data.Composition.QueriesDecoratos
{
    internal class TextOverlaysProviderDecorator : IDataTextOverlaysProvider
    {
        private readonly IDataTextOverlaysProvider _decoratedProvider;
        private readonly IDecorator _decorator;

        public TextOverlaysProviderDecorator(IDataTextOverlaysProvider decoratedProvider, IDecorator decorator)
        {
            _decoratedProvider = decoratedProvider;
            _decorator = decorator;
        }

        public Task<TextOverlay?> Get(string textOverlayId, CancellationToken cancellation = new())
        {
            return _decorator.Decorate(_decoratedProvider.Get(textOverlayId, cancellation));
        }

        /// <summary>
        /// A null image result stays inside the task handed to the decorator; this class does not
        /// check it.
        /// </summary>
        public Task<byte[]?> GetImage(string imageId, CancellationToken cancellation = new())
        {
            return _decorator.Decorate(_decoratedProvider.GetImage(imageId, cancellation));
        }
    }
}

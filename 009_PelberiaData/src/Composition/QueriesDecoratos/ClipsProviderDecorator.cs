/*
 * Wraps the extended clips provider and passes the task of every query method through the
 * decorator, while Local and Remote expose the wrapped provider's views undecorated. Arguments are
 * forwarded unchanged, so the behaviour on null or unknown ids is that of the wrapped provider.
 */
using Pelberia.Data.Composition.Decorators;
using Pelberia.Data.Queries;
using LanvaLix.Editor;

namespace Pelberia.Data.Composition.QueriesDecoratos;

internal class ClipsProviderDecorator : IDataClipsProviderEx
{
    private readonly IDataClipsProviderEx _clipsProvider;
    private readonly IDecorator _decorator;

    public ClipsProviderDecorator(IDataClipsProviderEx clipsProvider, IDecorator decorator)
    {
        _clipsProvider = clipsProvider;
        _decorator = decorator;
    }
    
    /// <summary>
    /// Calls made through Local or Remote skip the decorator entirely.
    /// </summary>
    IDataClipsProvider IDataClipsProvider.Local => _clipsProvider.Local;

    IDataClipsProvider IDataClipsProvider.Remote => _clipsProvider.Remote;

    public Task<CustomerClip?> GetClip(string clipId, CancellationToken cancellation = default)
        => _decorator.Decorate(_clipsProvider.GetClip(clipId, cancellation));

    public Task<IEnumerable<CustomerClipState>> GetClips(string editId, CancellationToken cancellation = default)
        => _decorator.Decorate(_clipsProvider.GetClips(editId, cancellation));

    /// <summary>
    /// This overload keeps the DataResult wrapper, so the decorator receives the task of that
    /// wrapper and not of the bare sequence.
    /// </summary>
    public Task<DataResult<IEnumerable<CustomerClipState>>> GetClips(string editId, int expectedCount, CancellationToken cancellation = default)
        => _decorator.Decorate(_clipsProvider.GetClips(editId, expectedCount, cancellation));

    public Task<IEnumerable<CustomerClipState>> GetInvitationClips(string inviteId, CancellationToken cancellation = default)
        => _decorator.Decorate(_clipsProvider.GetInvitationClips(inviteId, cancellation));

    public Task<byte[]?> GetSlide(Guid imageId, CancellationToken cancellation = default)
        => _decorator.Decorate(_clipsProvider.GetSlide(imageId, cancellation));
}

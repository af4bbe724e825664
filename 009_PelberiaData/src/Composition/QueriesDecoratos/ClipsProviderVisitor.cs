/*
 * Wraps the extended clips provider and hands each CustomerClipState returned by the two GetClips
 * overloads to an argument visitor, then returns the same result object. GetClip,
 * GetInvitationClips, GetSlide and the Local and Remote views pass straight through, so their
 * results are not visited.
 */
using Pelberia.Data.Composition.Decorators;
using Pelberia.Data.Queries;
using LanvaLix.Editor;

namespace Pelberia.Data.Composition.QueriesDecoratos;

internal class ClipsProviderVisitor : IDataClipsProviderEx
{
    private readonly IDataClipsProviderEx _clipsProvider;
    private readonly IArgumentVisitor<CustomerClipState> _clipVisitor;

    public ClipsProviderVisitor(IDataClipsProviderEx clipsProvider, IArgumentVisitor<CustomerClipState> clipVisitor)
    {
        _clipsProvider = clipsProvider;
        _clipVisitor = clipVisitor;
    }
    
    IDataClipsProvider IDataClipsProvider.Local => _clipsProvider.Local;

    IDataClipsProvider IDataClipsProvider.Remote => _clipsProvider.Remote;

    public Task<CustomerClip?> GetClip(string clipId, CancellationToken cancellation = default)
        => _clipsProvider.GetClip(clipId, cancellation);

    public async Task<IEnumerable<CustomerClipState>> GetClips(string editId, CancellationToken cancellation = default)
    {
        // The visitor runs only after the wrapped query finishes, and an exception from that query
        // propagates before any state is visited.
        var result = await _clipsProvider.GetClips(editId, cancellation);
        foreach (var cliptState in result)
        {
            // States are visited in sequence order; if Visit throws, the remaining states are
            // skipped and the exception reaches the caller instead of the result.
            _clipVisitor.Visit(cliptState);
        }
        return result;
    }
    
    public async Task<DataResult<IEnumerable<CustomerClipState>>> GetClips(string editId, int expectedCount, CancellationToken cancellation = default)
    {
        var result = await _clipsProvider.GetClips(editId, expectedCount, cancellation);
        // Only the states inside Result are visited, and the DataResult itself is returned
        // unchanged.
        foreach (var cliptState in result.Result)
        {
            _clipVisitor.Visit(cliptState);
        }
        return result;
    }

    public Task<IEnumerable<CustomerClipState>> GetInvitationClips(string inviteId, CancellationToken cancellation = default)
        => _clipsProvider.GetInvitationClips(inviteId, cancellation);

    public Task<byte[]?> GetSlide(Guid imageId, CancellationToken cancellation = default)
        => _clipsProvider.GetSlide(imageId, cancellation);
}

/*
 * Sends customer clip changes to the editor service: single and batch creation, image slides,
 * updates, deletes, reordering and flagging. Each operation asks _ctsFactory for a token, builds a
 * client with it, issues one request and hands the response to ServiceResponseChecker with a
 * phrase naming the action. When _relyOnServiceGeneratedIds is set, the creation methods copy ids
 * returned by the service onto the CustomerClip data they sent; otherwise ids set before the call
 * stay as they are. Batch methods return without a request on null or empty input, except Delete.
 */
using Pelberia.Client;
using Pelberia.Api.Commands;
using LanvaLix.Editor;
using Pelberia.Data.Commands;

namespace Pelberia.Data.Web.Commands;

public class WebClipsCommands : IDataClipsCommands
{
    private readonly Func<CancellationToken, ISynergyClient> _clientFactory;
    /// <summary>
    /// When true, ids returned by create calls are written onto the sent clip data.
    /// </summary>
    private readonly bool _relyOnServiceGeneratedIds;
    private readonly Func<CancellationToken, CancellationToken> _ctsFactory;

    public WebClipsCommands(Func<CancellationToken, ISynergyClient> clientFactory, bool relyOnServiceGeneratedIds, Func<CancellationToken, CancellationToken> ctsFactory)
    {
        _clientFactory = clientFactory;
        _relyOnServiceGeneratedIds = relyOnServiceGeneratedIds;
        _ctsFactory = ctsFactory;
    }

    public async Task Create(CustomerClipState clip)
    {
        var cancellation = _ctsFactory(CancellationToken.None);
        var result = await _clientFactory(cancellation).Editor.CustomerClips.Create(clip.Data.CustomerClip, cancellation);
        ServiceResponseChecker.ThrowIfFailedWhile(result, "creating customer clip");
        if (_relyOnServiceGeneratedIds)
        {
            clip.Data.CustomerClip.Id = result.Result;
        }
    }

    public async Task Create(IEnumerable<CustomerClipState> clips)
    {
        if (clips == null || !clips.Any())
            return;

        // The list is built once so that the same CustomerClip entries are sent and then given ids
        // by position.
        var newClips = clips.Select(c => c.Data.CustomerClip).ToList();

        var cancellation = _ctsFactory(CancellationToken.None);
        var result = await _clientFactory(cancellation).Editor.CustomerClips.Create(newClips, cancellation);
        ServiceResponseChecker.ThrowIfFailedWhile(result, "creating customer clips");
        if (_relyOnServiceGeneratedIds)
        {
            var ids = result.Result.ToList();
            // Ids are assigned only when the service returns at least one id per clip: for three
            // clips and ids [a, b, c], clip 0 gets a, clip 1 gets b and clip 2 gets c, while only
            // two returned ids leave all three unchanged. Ids beyond the clip count are ignored.
            if (newClips.Count <= ids.Count)
            {
                for (int i = 0; i < newClips.Count; i++)
                {
                    newClips[i].Id = ids[i];
                }
            }
        }
    }

    public async Task CreateImageSlide(CustomerClipState clip, string fullName, Stream imageData)
    {
        var cancellation = _ctsFactory(CancellationToken.None);
        var result = await _clientFactory(cancellation).Editor.CustomerClips.AddSlideToEdit(
            clip.Data.CustomerClip, fullName, imageData, cancellation);
        ServiceResponseChecker.ThrowIfFailedWhile(result, "adding slide to edit");
        if (_relyOnServiceGeneratedIds)
        {
            // Both the clip id and the slide id are taken from the service result for the new
            // slide.
            clip.Data.CustomerClip.Id = result.Result.Id;
            clip.Data.CustomerClip.SlideID = result.Result.SlideId;
        }
    }

    public async Task Update(IEnumerable<CustomerClipState> clips)
    {
        if (clips == null || !clips.Any())
            return;

        var cancellation = _ctsFactory(CancellationToken.None);
        var result = await _clientFactory(cancellation).Editor.CustomerClips.Update(
            clips.Select(c => c.Data.CustomerClip), cancellation);
        ServiceResponseChecker.ThrowIfFailedWhile(result, "updating customer clips");
    }

    public async Task Delete(IEnumerable<string> clipIds)
    {
        var cancellation = _ctsFactory(CancellationToken.None);
        // The id sequence is forwarded as given, with no empty check.
        var result = await _clientFactory(cancellation).Editor.CustomerClips.Delete(clipIds, cancellation);
        ServiceResponseChecker.ThrowIfFailedWhile(result, "deleting customer clips");
    }

    public async Task Reorder(string editId, IDictionary<string, uint> clipsOrder)
    {
        // Nothing is sent when the edit id is missing or the order map is null or empty.
        if (string.IsNullOrEmpty(editId) || clipsOrder == null || !clipsOrder.Any())
            return;

        var cancellation = _ctsFactory(CancellationToken.None);
        var result = await _clientFactory(cancellation).Editor.CustomerClips.Reorder(editId, clipsOrder, cancellation);
        ServiceResponseChecker.ThrowIfFailedWhile(result, "reordering customer clips");
    }

    public async Task SetIsFlagged(IEnumerable<CustomerClipState> clips, bool isFlagged)
    {
        if (clips == null || !clips.Any())
            return;

        var cancellation = _ctsFactory(CancellationToken.None);
        // Only the clip ids are sent, together with one flag value applied to all of them.
        var result = await _clientFactory(cancellation).Editor.CustomerClips.SetIsFlagged(
            clips.Select(c => c.Data.CustomerClip.Id), isFlagged, cancellation);
        ServiceResponseChecker.ThrowIfFailedWhile(result, "setting clips isFlagged flag");
    }
}

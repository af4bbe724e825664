/*
 * Holds the text-overlay state for one clip: the overlay document, the working model, a
 * cancellation source and extra shape data keyed by shape id. It also keeps a set of transient
 * ids, and the clip counts as referenced while any id remains in that set.
 */
using Newtonsoft.Json.Linq;

using Pelberia.Client.Controls.TextOverlay.Legacy.GraphicLayer;
using Pelberia.Client.Controls.TextOverlay.Serialization.Persistence;
using LanvaLix;
using LanvaLix.Editor;

namespace Pelberia.Editor.ViewModel.Services;

public class ClipOverlayInfo
{
    private readonly Dictionary<Guid, IDictionary<string, JToken>> _shapeAdditionalData = new();

    public CancellationTokenSource CancellationTokenSource { get; } = new();

    public List<GraphicsElement> LegacyData => Model?.LegacyData;

    public TextOverlay TextOverlayData { get; }

    public ClipOverlayInfo(string clipId, TextOverlay model = null)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(clipId);
        // With no overlay passed, a new one points at clipId, so ClipId then returns clipId.
        TextOverlayData = model ?? new TextOverlay { Clip = new DocumentRef(clipId) };
        Model = new TextOverlayModel();
    }

    /// <summary>
    /// Stores extra data for a shape, keyed by the shape id,
    /// so it can be read later without calling UI thread code.
    /// </summary>
    public void AddExtraData(Guid key, IDictionary<string, JToken> data)
    {
        _shapeAdditionalData[key] = data;
    }

    public void Cancel()
    {
        CancellationTokenSource.Cancel();
    }

    public string ClipId => TextOverlayData.Clip?.Id;

    /// <summary>
    /// Returns null for a shape id with no stored data, and a later AddExtraData for the same id
    /// replaces the earlier data.
    /// </summary>
    public object GetExtraData(Guid shapeId)
    {
        _shapeAdditionalData.TryGetValue(shapeId, out var data);
        return data;
    }

    public TextOverlayModel Model { get; set; }

    /// <summary>
    /// Because this is a set, referencing the same id twice counts once, and a single DerefClip
    /// releases it.
    /// </summary>
    private readonly HashSet<string> _clipReferences = [];

    public ClipOverlayInfo RefClip(string transientId)
    {
        _clipReferences.Add(transientId);
        return this;
    }

    public ClipOverlayInfo DerefClip(string transientId)
    {
        _clipReferences.Remove(transientId);
        return this;
    }

    public bool IsReferenced()
    {
        return _clipReferences.Count > 0;
    }
}

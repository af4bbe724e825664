using Pelberia.Client.Skia.Shapes.Abstraction.ShotChart;
using Pelberia.Data;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Extensions;
using Pelberia.Editor.Model.Playback;
using Pelberia.Editor.ViewModel.Extensions;
using Pelberia.Editor.ViewModel.ViewModel.Panels.ShotChart.Adapters;
using LanvaLix;
using LanvaLix.Editor;
using LanvaLix.Sport;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.Services.Reporting;

/// <summary>
/// Adapts a ModelState&lt;EditorClip&gt; into an IShotChartContent for report rendering.
/// Shot data is stored as SportData metadata key-value pairs on the EditorClip.
/// Tag support is read-only: tags come from the clip's ModelState.
/// </summary>
internal sealed class ShotChartClipContent : IShotChartContent
{
    private readonly Pelberia.Data.CustomerClipState _clip;
    private readonly string _editId;

    public ShotChartClipContent(Pelberia.Data.CustomerClipState clip, string editId)
    {
        _clip = clip ?? throw new ArgumentNullException(nameof(clip));
        _editId = editId;
    }

    // IShotChartContent IDs: delegate to the clip
    public string EditId => _editId;
    public Guid TransientId => _clip.TransientId;

    // ITaggableContent
    public string TagId => _clip.TransientId.ToString();
    /// <summary>
    /// A clip with no tag list shows as an empty sequence rather than null.
    /// </summary>
    public IEnumerable<EventTag> Tags => _clip.Data.Tags ?? new List<EventTag>();
    /// <summary>
    /// Never raised, because tags cannot change through this adapter.
    /// </summary>
    public event Action<ITaggableContent>? EventTagsChanged;

    public string GetDescription() => _clip.ToString()!;

    // Read-only: tags are managed by the editor, not the report renderer
    public bool HasTagInstance(EventTag tag) => Tags.Any(t => t?.Id == tag?.Id);
    public void AddTag(EventTag tag) => throw new NotSupportedException();
    public void RemoveTagInstance(EventTag tag) => throw new NotSupportedException();
    public void RemoveTagById(string tagId) => throw new NotSupportedException();
    public void ClearTags() => throw new NotSupportedException();

    // IPlaybackContent — stub implementations; report rendering does not play content
    public GameRef? GameRef => null;
    public SportEventRef? EventRef => null;
    public string Title => string.Empty;
    public MediaContentType ContentType => MediaContentType.Shot;
    public bool CanTrim => false;
    public bool CanSwitchPlayerMode => false;
    public bool CanStartLate => false;
    public IEnumerable<TrimmingBase> GetTrimmings() => Array.Empty<TrimmingBase>();
    public bool SetTrimming(TrimmingBase trimming, double? sourceLength) => false;

    // IPlaybackRange
    public string Id => string.Empty;
    public ulong GetPlaybackStartTime() => 0UL;
    public ulong GetPlaybackEndTime() => 0UL;

    // IShotChartContent: shot location is read-only here
    public void SetShotLocation(ShotLocation point, ShotChartCourt? court) => throw new NotSupportedException();
    public void ClearShotLocation() => throw new NotSupportedException();

    // ISportsContextContent
    public ShotLocation? GetShotLocation()
    {
        var x = _clip.GetSportsData(global::Pelberia.Editor.Model.Constants.ClipMetaDataKeys.Common.PositionX);
        var y = _clip.GetSportsData(global::Pelberia.Editor.Model.Constants.ClipMetaDataKeys.Common.PositionY);
        // Both coordinates must be present; a single axis gives no location.
        if (x == null || y == null)
            return null;
        // Convert.ToInt32 rounds fractional values to the nearest even integer, for example 12.5
        // gives 12. Non-numeric metadata throws.
        return new ShotLocation(Convert.ToInt32(x), Convert.ToInt32(y));
    }

    public ShotChartCourt? GetCourtType()
    {
        // A missing, non-string or unknown court value gives null instead of throwing. Numeric
        // strings also parse, as the underlying enum value.
        if (!Enum.TryParse<ShotChartCourt>(_clip.GetSportsData(global::Pelberia.Editor.Model.Constants.ClipMetaDataKeys.Common.CourtType) as string, out var court))
            return null;
        return court;
    }

    public GameRef? GetGame() => _clip.Data.CustomerClip?.Game;
}

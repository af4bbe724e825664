/*
 * Presents one customer clip row as a timeline incident over that row's CustomerClipState model.
 * Its id, color and playback times are read straight from the row or its model. The
 * HasTextOverlay, HasTrimming and IsSlide flags are copied from the row by subscriptions made in
 * the constructor. The base class is given the static CreateTooltip, which passes the current
 * state to the injected delegate and stamps this incident's title and color onto the data it
 * returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ReactiveUI;
using Pelberia.Client.Controls.Timeline;
using Pelberia.Client.Controls.Timeline.Styles;
using Pelberia.Client.Skia.ViewModels;
using Pelberia.Data;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.ViewModel.Model;
using Pelberia.Editor.ViewModel.Panels.Timeline;
using Pelberia.Editor.ViewModel.Timeline;
using LanvaLix.Tagging;
using System.Reactive.Disposables;

namespace Pelberia.Editor.ViewModel.Panels;

public class CustomerClipIncidentViewModel
  : IncidentViewModel<CustomerClipState>
  , IEquatable<CustomerClipState>
  , IPlaybackTimings
  , IPlaybackRange
{
  private readonly Func<CustomerClipState, CustomerClipTooltipData?> GetToolTipData;

  public override string Id => Data.TransientId.ToString();
  public override string Title => $"{Index}";
  public override string ClipTitle => Data.Data.CustomerClip.Title;
  /// <summary>
  /// An empty or null clip color falls back by kind: slides get the slide color and all other clips
  /// get the undefined-event color, using the IsSlide flag copied from the row.
  /// </summary>
  public override string Color =>
    string.IsNullOrEmpty(Data.Data.CustomerClip.Color) ?
    (IsSlide ? TimelineStyles.SlideColor.ToString() : TimelineStyles.UndefinedEventColor.ToString())
    : Data.Data.CustomerClip.Color;
  public override bool IsGroup => Clip.IsGroup;

  public IEnumerable<EventTag> GetTags()
  {
    // Tags are filtered only when the group row implements IRowViewModel and the model has tags;
    // in every other case an empty sequence is returned, never null.
    if (GroupRow is IRowViewModel rowWithTags && Data.Data.Tags != null)
      return Data.Data.Tags.Where(t => rowWithTags.IsMatch(t));

    return Enumerable.Empty<EventTag>();
  }

  public RowViewModel? GroupRow { get; set; }

  /// <summary>
  /// Only incidents on a custom edit clips row can start a drag before they are selected.
  /// </summary>
  public override bool CanInitiateDragWhenUnselected =>
    GroupRow is CustomEditClipsRowViewModel;

  public CustomerClipRowBaseViewModel Clip { get; }
  public ulong? TrimInTime => Clip.TrimInTime;
  public ulong? TrimOutTime => Clip.TrimOutTime;
  public ulong? StartTime => Clip.StartTime;
  public ulong? EndTime => Clip.EndTime;

  /// <summary>
  /// ReactiveUI's WhenAnyValue emits the current value on subscribe, so the three flags are set at
  /// construction; the subscriptions are tied to the clip's Disposables, not to this incident.
  /// </summary>
  internal CustomerClipIncidentViewModel(
    CustomerClipRowBaseViewModel clip,
    RowViewModel? groupRow,
    Func<CustomerClipState, CustomerClipTooltipData?> getToolTipData)
    : base(clip.GetModel(), CreateTooltip)
  {
    Clip = clip;
    GroupRow = groupRow;
    GetToolTipData = getToolTipData;

    // Forward notifications
    Clip.WhenAnyValue(x => x.HasTextOverlay)
      .Subscribe(val => HasTextOverlay = val)
      .DisposeWith(clip.Disposables);
    Clip.WhenAnyValue(x => x.HasTrimming)
      .Subscribe(val => HasTrimming = val)
      .DisposeWith(clip.Disposables);
    Clip.WhenAnyValue(x => x.IsSlide)
      .Subscribe(val => IsSlide = val)
      .DisposeWith(clip.Disposables);
  }

  public ulong GetPlaybackStartTime() => Clip.GetPlaybackStartTime();
  public ulong GetPlaybackEndTime() => Clip.GetPlaybackEndTime();

  internal static ToolTipBaseViewModel? CreateTooltip(IncidentViewModel incident)
  {
    if (incident is CustomerClipIncidentViewModel clip)
    {
      // The delegate runs on every tooltip request with the current state; a null result gives no
      // tooltip.
      var data = clip.GetToolTipData.Invoke(clip.Data);
      if (data is not null)
      {
        data.IncidentTitle = clip.Title;
        data.IncidentColor = clip.Color;
        return new ToolTipIncidentViewModel(data);
      }
    }

    return default;
  }

  /// <summary>
  /// Equality compares TransientId only, so two states with the same id are equal even if their
  /// other data differs; null is never equal.
  /// </summary>
  public bool Equals(CustomerClipState? other) =>
    other != null && Data.TransientId == other.TransientId;

  public ulong GetPlaybackRangeStartTime() =>
    Clip.GetPlaybackRangeStartTime();

  public ulong GetPlaybackRangeEndTime() =>
    Clip.GetPlaybackRangeEndTime();
}

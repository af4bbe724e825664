/*
 * Adapters that let tagging work on different content kinds through ITaggingMediaSourceAdapter.
 * The generic base holds the content, panel and commander, and forwards tag adds and clip ends to
 * the commander. Each subclass decides whether it can operate in a playback mode and whether
 * switching content must complete operations in progress. Subclasses also decide how clips and
 * tags are created. Segment and stream adapters do not allow appending tags, while
 * taggable-content adapters tag by TagId, and the labels-only variant tags every item of an array
 * in one call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Editor.Infrastructure.Services.Tagging;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Services.Tagging;
using LanvaLix.Tagging;
using Pelberia.Editor.ViewModel.Dialogs;

namespace Pelberia.Editor.ViewModel.Panels;

internal class SegmentMediaTaggingAdapter : TaggingMediaSourceAdapterBase<ISegmentMediaSource>
{
  public SegmentMediaTaggingAdapter(ISegmentMediaSource content, PanelDescriptor contentPanel, ITaggingCommander tagCommander) : base(content, contentPanel, tagCommander)
  {
  }

  public override bool ShouldCompleteOperationsInProgress(object? content = null, bool keepVideoSource = false, StreamPlaybackMode? mediaPlayerMode = null)
  {
    // Operations complete when the new content is not a segment source or the video source is not
    // kept; otherwise only when the location differs.
    if (content is not ISegmentMediaSource newContent || !keepVideoSource)
    {
      return true;
    }

    return !newContent.Location.Equals(Content.Location);
  }

  public override void CreateClips(IEnumerable<CreateClipData> clipDatas, string usedTemplateId)
  {
    // The as-cast yields null for segment sources that are not resources, and CanOperateOnContent
    // returns false for such content.
    TagCommander.CreateClips(clipDatas, ContentPanel, Content as IResourceContent, usedTemplateId);
  }

  public override bool CanOperateOnContent(StreamPlaybackMode playerMode)
  {
    return Content is IResourceContent;
  }

  public override bool CanAppendTags() => false;
}

internal class StreamMediaTaggingAdapter : TaggingMediaSourceAdapterBase<IStreamMediaContent>
{
  public StreamMediaTaggingAdapter(IStreamMediaContent content, PanelDescriptor contentPanel, ITaggingCommander tagCommander) : base(content, contentPanel, tagCommander)
  {
  }

  public override bool CanOperateOnContent(StreamPlaybackMode playerMode)
  {
    // Decided by the content's own mode; the playerMode argument is not consulted.
    return Content.MediaMode == StreamPlaybackMode.Stream;
  }

  public override bool ShouldCompleteOperationsInProgress(object? content = null, bool keepVideoSource = false, StreamPlaybackMode? mediaPlayerMode = null)
  {
    if (content is not IStreamMediaContent newContent || !keepVideoSource)
    {
      return true;
    }

    // With a kept source in stream mode, work completes only if the asset changes; in any other
    // mode it always completes.
    if (mediaPlayerMode == StreamPlaybackMode.Stream)
    {
      return !newContent.GetMediaSource().AssetRef.Equals(Content.GetMediaSource().AssetRef);
    }

    return true;
  }

  public override void CreateClips(IEnumerable<CreateClipData> clipDatas, string usedTemplateId)
  {
    TagCommander.CreateClips(clipDatas, ContentPanel, Content, usedTemplateId);
  }

  public override bool CanAppendTags() => false;
}

internal class TaggableContentTaggingAdapter : TaggingMediaSourceAdapterBase<ITaggableContent>, ITaggingMediaSourceAdapterContext
{
  /// <summary>
  /// Only CustomerClipRowBaseViewModel content yields an edit id; other content gives null.
  /// </summary>
  public string? EditId => (Content as CustomerClipRowBaseViewModel)?.EditId;

  public TaggableContentTaggingAdapter(ITaggableContent content, PanelDescriptor contentPanel, ITaggingCommander tagCommander) : base(content, contentPanel, tagCommander)
  {
  }

  public override bool CanUseContent()
  {
    // Besides being non-null, the content must be tied to an event or a game.
    return base.CanUseContent() && (Content.EventRef != null || Content.GameRef != null);
  }

  public override bool CanOperateOnContent(StreamPlaybackMode playerMode)
  {
    return playerMode == StreamPlaybackMode.Stream;
  }

  public override bool ShouldCompleteOperationsInProgress(object? content = null, bool keepVideoSource = false, StreamPlaybackMode? mediaPlayerMode = null)
  {
    // Both the current and the new content must be stream media for the asset comparison below;
    // otherwise operations complete.
    if (Content is not IStreamMediaContent currentContent ||
      content is not IStreamMediaContent newContent || !keepVideoSource)
    {
      return true;
    }

    if (mediaPlayerMode == StreamPlaybackMode.Stream)
    {
      // operation should be completed if asset is changed
      return !newContent.GetMediaSource().AssetRef.Equals(currentContent.GetMediaSource().AssetRef);
    }

    return true;
  }

  public override void AddTag(IEnumerable<EventTag> tags, string usedTemplateId)
  {
    TagCommander.Add(Content.TagId, tags, ContentPanel, usedTemplateId);
  }

  public override void CreateClips(IEnumerable<CreateClipData> clipDatas, string usedTemplateId)
  {
    // Taggable content that is not stream media creates no clips, and the call does nothing.
    if (Content is IStreamMediaContent streamMediaContent)
    {
      TagCommander.CreateClips(clipDatas, ContentPanel, streamMediaContent, usedTemplateId);
    }
  }

  public override bool CanAppendTags() => true;
}

internal class TaggableContentTaggingAdapterForLabelsOnly : TaggableContentTaggingAdapter
{
  /// <summary>
  /// The array must be non-empty, because the base constructor receives its first item through
  /// First.
  /// </summary>
  public ITaggableContent[] _fullContent;

  public TaggableContentTaggingAdapterForLabelsOnly(ITaggableContent[] content, PanelDescriptor contentPanel, ITaggingCommander tagCommander) : base(content.First(), contentPanel, tagCommander)
  {
    _fullContent = content;
  }

  public override void AddTag(IEnumerable<EventTag> tags, string usedTemplateId)
  {
    // Tags all items by their TagIds in a single commander call, instead of only the first item's
    // TagId.
    TagCommander.Add(_fullContent.Select(t => t.TagId).ToArray(), tags, ContentPanel, usedTemplateId);
  }

  public override bool CanAppendTags() => true;
}

internal abstract class TaggingMediaSourceAdapterBase<TContent> : ITaggingMediaSourceAdapter where TContent : class
{
  protected TaggingMediaSourceAdapterBase(TContent content, PanelDescriptor contentPanel, ITaggingCommander tagCommander)
  {
    Content = content;
    ContentPanel = contentPanel;
    TagCommander = tagCommander;
  }

  public bool IsSame(object content)
  {
    // Uses Content's Equals, so reference or overridden equality decides whether this adapter
    // already covers the given content.
    return Content.Equals(content);
  }

  protected ITaggingCommander TagCommander { get; private set; }

  protected TContent Content { get; private set; }

  public PanelDescriptor ContentPanel { get; set; }

  public abstract bool ShouldCompleteOperationsInProgress(object? content = null, bool keepVideoSource = false, StreamPlaybackMode? mediaPlayerMode = null);

  public abstract bool CanAppendTags();

  public abstract bool CanOperateOnContent(StreamPlaybackMode playerMode);

  public virtual bool CanUseContent() => Content != null;

  public virtual void AddTag(IEnumerable<EventTag> tags, string usedTemplateId)
  {
    // The base tags with an empty id; taggable-content adapters override this to pass their TagId.
    TagCommander.Add(String.Empty, tags, ContentPanel, usedTemplateId);
  }

  public void EndClip(string requesterId, double position, IEnumerable<EventTag> addedTags)
  {
    // Passes straight through to the commander without using Content or ContentPanel.
    TagCommander.EndClip(requesterId, position, addedTags);
  }

  public abstract void CreateClips(IEnumerable<CreateClipData> clipDatas, string usedTemplateId);
}

using Pelberia.Editor.Infrastructure.Services.Tagging;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Interfaces;
using LanvaLix.Tagging;
using System;
using System.Collections.Generic;

namespace Pelberia.Editor.Services.Tagging
{
    /// <summary>
    /// Coordinates tagging on panels: adding, removing and clearing tags, creating clips and ending
    /// clips. Progress is tracked per requester id, and TaggingStatusChanged reports any change for
    /// one or several tag tracks. The single-id and multi-id overloads of Add, Remove and Clear
    /// take the same actions, so callers can target one pipeline or many. CreateClips has two
    /// overloads that differ only in the media content type, so overload resolution picks the
    /// stream variant when an IStreamMediaContent is passed; both accept null media content.
    /// usedTemplateId records which template drove the operation.
    /// </summary>
    public interface ITaggingCommander
    {
        /// <summary>
        /// Indicates that any tagging operations are currently in progress
        /// </summary>
        /// <returns></returns>
        bool IsAnyTaggingInProgress();

        /// <summary>
        /// Indicates that a tagging operation for a specific tagging ID is currently in progress
        /// </summary>
        bool IsTaggingInProgress(string requesterId);
       
        /// <summary>
        /// Adds a tag for a specified pipeline
        /// </summary>
        void Add(string tagContentId, IEnumerable<EventTag> tags, PanelDescriptor targetPanel, string usedTemplateId);

        /// <summary>
        /// Adds the specified tag to the specified pipelines
        /// </summary>
        void Add(IEnumerable<string> tagContentIds, IEnumerable<EventTag> tags, PanelDescriptor targetPanel, string usedTemplateId);

        /// <summary>
        /// Removes the specified tag to the specified pipeline
        /// </summary>
        /// <param name="tagContentId"></param>
        /// <param name="Tag"></param>
        void Remove(string tagContentId, EventTag Tag);

        /// <summary>
        /// Removes the specified tag to the specified pipelines
        /// </summary>
        /// <param name="tagContentIds"></param>
        /// <param name="Tag"></param>
        void Remove(IEnumerable<string> tagContentIds, EventTag Tag);

        /// <summary>
        /// Removes the tags for the specified pipeline
        /// </summary>
        void Clear(string tagContentId);

        /// <summary>
        /// Removes the tags for the specified pipelines
        /// </summary>
        void Clear(IEnumerable<string> tagContentIds);

        /// <summary>
        /// Creates a single or multiple clips utilizing the passed data. If no content panel is passed, will target default MediaPanel.
        /// </summary>
        /// <param name="clipDatas">The data to populate the clip with.</param>
        /// <param name="contentPanel">The panel to create the clips on. Will be MediaPanel for all TimelinePanel related operations.</param>
        /// <param name="mediaResourceContent">The resource content for the clips - will typically be an IMediaResourceContent or IStreamMediaResource content. Can be null.</param>
        /// <param name="usedTemplateId">The template id passed used in a template tagging operation.</param>
        public void CreateClips(IEnumerable<CreateClipData> clipDatas, PanelDescriptor contentPanel, IResourceContent mediaResourceContent, string usedTemplateId);

        /// <summary>
        /// Creates a single or multiple clips utilizing the passed data. If no content panel is passed, will target default MediaPanel.
        /// </summary>
        /// <param name="clipDatas">The data to populate the clip with.</param>
        /// <param name="contentPanel">The panel to create the clips on. Will be MediaPanel for all TimelinePanel related operations.</param>
        /// <param name="mediaResourceContent">The resource content for the clips - will typically be an IStreamMediaResourceContent.Can be null.</param>
        /// <param name="usedTemplateId">The template id passed used in a template tagging operation.</param>
        public void CreateClips(IEnumerable<CreateClipData> clipDatas, PanelDescriptor contentPanel, IStreamMediaContent mediaResourceContent, string usedTemplateId);

        /// <summary>
        /// Ends the clip with the passed resource from the passed timeline at the specified position.
        /// </summary>
        void EndClip(string requesterId, double position, IEnumerable<EventTag> addedTags);


        #region Events

        /// <summary>
        /// Occurs when a tagging status is changed for either a single or multiple tag tracks.
        /// </summary>
        event EventHandler<TaggingStatusChangedEventArgs> TaggingStatusChanged;

        #endregion
    }   
}

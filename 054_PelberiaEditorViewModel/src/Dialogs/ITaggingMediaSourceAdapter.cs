/*
 * Declares what a tagging dialog needs from the media source it tags. It exposes the panel that
 * holds the content and answers capability checks. It forwards new tags, clip creation and clip
 * ending to that source.
 */
namespace Pelberia.Editor.ViewModel.Dialogs
{
    internal interface ITaggingMediaSourceAdapter
    {
        Editor.Model.PanelDescriptor ContentPanel { get; }

        bool IsSame(object content);

        bool CanUseContent();

        bool CanOperateOnContent(Editor.Model.StreamPlaybackMode playerMode);

        bool CanAppendTags();

        /// <summary>
        /// Every argument is optional, so a caller can ask this without naming any content or
        /// player mode.
        /// </summary>
        bool ShouldCompleteOperationsInProgress(object content = null, bool keepVideoSource = false, Editor.Model.StreamPlaybackMode? mediaPlayerMode = null);

        void AddTag(IEnumerable<LanvaLix.Tagging.EventTag> tags, string usedTemplateId);

        void CreateClips(IEnumerable<Infrastructure.Services.Tagging.CreateClipData> clipDatas, string usedTemplateId);

        void EndClip(string requesterId, double position, IEnumerable<LanvaLix.Tagging.EventTag> addedTags);
    }
}

/*
 * Describes one media sync job: the content to sync, its sync id and priority, and an optional
 * group id.
 */
namespace Pelberia.Editor.Infrastructure
{
    using Pelberia.Client.Media;
    using Pelberia.Editor.Model;
    using Pelberia.Editor.Model.Content.Interfaces;

    public class MediaSyncRequest
    {
        public string SyncId { get; set; }

        public SyncJobPriority Priority { get; set; }

        /// <summary>
        /// Read through Content on each access, so it is not a stored snapshot.
        /// </summary>
        public MediaContentType ContentType => Content.Content.ContentType;

        public ISyncableContent Content { get; }

        public string GroupId { get; set; }

        /// <summary>
        /// Takes the content's SyncId at construction; later changes to the content's id are not
        /// reflected here.
        /// </summary>
        public MediaSyncRequest(ISyncableContent content, SyncJobPriority priority = SyncJobPriority.Normal)
            : this(content, content.SyncId, priority)
        {
        }

        public MediaSyncRequest(ISyncableContent content, string syncId, SyncJobPriority priority = SyncJobPriority.Normal)
        {
            this.SyncId = syncId;
            this.Priority = priority;
            this.Content = content;
        }
    }
}

using LanvaLix.Security;
using LanvaLix.Assets;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace LanvaLix.Editor
{
    /// <summary>
    /// Customer edit: a user's clip list with sharing, folder, stats and soft delete.
    /// </summary>
    public class CustomerEdit : MediaEntity
    {
        /// <summary>
        /// the Edit Type
        /// </summary>
        public EditType? EditType { get; set; }

        /// <summary>
        /// the title of the customer edit.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// the amount of SportVUCustomerClips that are in the customer edit.
        /// </summary>
        public int ClipCount { get; set; }

        /// <summary>
        /// Timestamp when the customer edit was created
        /// </summary>
        public DateTime Created { get; set; }

        /// <summary>
        /// the order of the customer edit when displayed in a list.
        /// </summary>
        public int Order { get; set; }

        /// <summary>
        /// User that has the customer edit.
        /// </summary>
        public UserRef User { get; set; }

        /// <summary>
        /// User that created the customer edit.
        /// </summary>
        public BasicMonikerRef Creator { get; set; }

        /// <summary>
        /// Indicates if the customer edit is subscribed to/has updates.
        /// </summary>
        public bool Subscribed { get; set; }

        /// <summary>
        /// Indicates if the customer edit is public.
        /// </summary>
        public bool Public { get; set; }

        /// <summary>
        /// Sport the edit belongs to.
        /// </summary>
        public DocumentRef Sport { get; set; }

        /// <summary>
        /// Soft-delete flag; Deleted holds when it was set.
        /// </summary>
        public bool IsDeleted { get; set; }

        /// <summary>
        /// Null while the edit is not deleted.
        /// </summary>
        public DateTime? Deleted { get; set; }

        /// <summary>
        /// Last user who changed the edit, by id and name.
        /// </summary>
        public string LastModifiedUserId { get; set; }

        public string LastModifiedUserName { get; set; }

        /// <summary>
        /// Open set of extra fields with values of any type.
        /// </summary>
        public IDictionary<string, object> Extended { get; set; }

        /// <summary>
        /// Indicates the folder that the edit belongs to.
        /// </summary>
        public DocumentRef Folder { get; set; }

        /// <summary>
        /// default textoverlay to use.
        /// </summary>
        public string BulkTextOverlayTemplate { get; set; }

        /// <summary>
        /// List of user Ids that favorited the CustomerEdit.
        /// </summary>
        public List<Highlight> Favorites { get; set; }

        /// <summary>
        /// Stats for the clips in the CustomerEdit.
        /// </summary>
        public ClipStats ClipStats { get; set; }

        /// <summary>
        /// Segments for the clips in the CustomerEdit.
        /// </summary>
        public List<Segment> Segments { get; set; }

        /// <summary>
        /// Bookmarks for the clips in the CustomerEdit.
        /// </summary>
        public List<Bookmark> Bookmarks { get; set; }

        /// <summary>
        /// Marks an edit sent to the user and not yet seen.
        /// </summary>
        public bool IsNewSentToUser { get; set; }

        /// <summary>
        /// Users who can view the edit but not change it.
        /// </summary>
        public List<string> SharedWithUsersReadOnly { get; set; }

        /// <summary>
        /// Users who can view and change the edit.
        /// </summary>
        public List<string> SharedWithUsersReadWrite { get; set; }
    }
}

/*
 * A chat message linked by id to an edit and a clip, with its creation time and flags for hidden,
 * edited and read by the current user.
 */
using System;

namespace LanvaLix.Editor
{
    public class ChatMessage : ApiEntity
    {
        public string Text { get; set; }
        public DateTime Created { get; set; }
        public bool IsHidden { get; set; }
        public bool IsEdited { get; set; }
        public bool IsReadByCurrentUser { get; set; }
        public string EditId { get; set; }
        public string ClipId { get; set; }
    }
}

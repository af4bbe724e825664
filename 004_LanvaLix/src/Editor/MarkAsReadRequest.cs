/*
 * Lists chat message ids to mark as read and ids to mark as unread.
 */
using System.Collections.Generic;

namespace LanvaLix.Editor {

    public class MarkAsReadRequest {
        public IEnumerable<string> ReadChatMessageIds { get; set; }

        public IEnumerable<string> UnreadChatMessageIds { get; set; }
    }

}

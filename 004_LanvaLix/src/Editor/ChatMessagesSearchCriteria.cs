/*
 * Paging and time filters for a chat message search, where each field is nullable and may be left
 * unset.
 */
using System;

namespace LanvaLix.Editor {

    public class ChatMessagesSearchCriteria {
        public int? Skip { get; set; }

        public int? Take { get; set; }

        public DateTime? CreatedSince { get; set; }

        public DateTime? ModifiedSince { get; set; }
    }

}

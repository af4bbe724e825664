/*
 * Query for listing customer edits: optional paging, type, created and modified cut-offs, sport
 * and user, and whether read-only shared edits are included.
 */
using System;
namespace LanvaLix.Editor
{
    public class CustomerEditsRequest
    {
        public int? Skip { get; set; }
        public int? Take { get; set; }
        public EditType? Type { get; set; }
        public DateTime? CreatedSince { get; set; }
        public DateTime? ModifiedSince { get; set; }
        public string SportID { get; set; }
        public string UserId { get; set; }
        public bool IncludeSharedWithMeReadOnly { get; set; }
    }
}

/*
 * Requests user edit summaries filtered by sport and user, with optional paging.
 */
namespace LanvaLix.Editor {

    public class UsersWithEditSummaryRequest {
        public string SportId { get; set; }

        public string UserId { get; set; }

        public int? Skip { get; set; }

        public int? Take { get; set; }
    }

}

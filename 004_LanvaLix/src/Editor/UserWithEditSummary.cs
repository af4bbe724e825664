/*
 * Summary row for one user: names, username, team id and team name, and the total counts of their
 * edits and clips.
 */
namespace LanvaLix.Editor {

    public class UserWithEditSummary {
        public string UserId { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Username { get; set; }

        public string TeamId { get; set; }

        public string TeamName { get; set; }

        public int TotalEditCount { get; set; }

        public int TotalClipCount { get; set; }
    }

}

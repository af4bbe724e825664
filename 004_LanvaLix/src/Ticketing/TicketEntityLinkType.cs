/*
 * Entity kinds a ticket can link to, numbered 1 to 12; zero names no member.
 */
namespace LanvaLix.Ticketing
{
    public enum TicketEntityLinkType
    {
        Game = 1,
        Sport = 2,
        League = 3,
        Conference = 4,
        Division = 5,
        Team = 6,
        Player = 7,
        Season = 8,
        Competition = 9,
        Venue = 10,
        Job = 11,
        UploadJob = 12
    }
}

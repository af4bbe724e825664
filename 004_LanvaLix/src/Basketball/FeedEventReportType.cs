/*
 * Lists feed event report scopes, player or team, offensive or defensive.
 */
namespace LanvaLix.Basketball
{
    public enum FeedEventReportType
    {
        None = 0,
        PlayerOffensive,
        PlayerDefensive,
        TeamOffensive,
        TeamDefensive,
    }
}

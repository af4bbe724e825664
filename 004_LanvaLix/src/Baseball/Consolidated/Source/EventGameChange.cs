/*
 * Lists kinds of in-game change; the values are explicit, so declaration order differs from
 * numeric order.
 */
namespace LanvaLix.Baseball.Consolidated.Source
{
    public enum EventGameChange
    {
        Ejection = 1,
        Environmental = 4,
        Field = 6,
        GameAdvisory = 2,
        Lighting = 5,
        PlayerInjured = 3
    }
}

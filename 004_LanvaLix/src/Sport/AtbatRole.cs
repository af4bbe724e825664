/*
 * At-bat roles with implicit values 0 to 4 in declaration order.
 */
namespace LanvaLix.Sport
{
    public enum AtbatRole
    {
        Pitcher,
        Batter,
        Fielder,
        BaseRunner,
        Catcher,
    }
}

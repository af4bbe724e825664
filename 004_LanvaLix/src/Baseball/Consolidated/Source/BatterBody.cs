/*
 * Lists batter body postures; zero is Unknown, so an unset field reads Unknown.
 */
namespace LanvaLix.Baseball.Consolidated.Source
{
    public enum BatterBody
    {
        Unknown = 0,
        None = 1,
        Crouched = 2,
        Normal = 3,
        Upright = 4,
    }
}

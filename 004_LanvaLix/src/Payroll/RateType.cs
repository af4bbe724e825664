/*
 * Rate units where Unknown is -1, so PerHour takes 0 and is the default.
 */
namespace LanvaLix.Payroll
{
    public enum RateType
    {
        Unknown = -1,
        PerHour,
        PerGame,
        PerPitch,
        PerHalfInning,
        TrainingBonus,
    }
}

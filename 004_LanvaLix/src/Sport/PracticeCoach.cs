/*
 * Treats a practice coach as a baseball player, with no fields of its own.
 */
namespace LanvaLix.Sport
{
    public class PracticeCoach: BaseballPlayer
    {
       
    }
}

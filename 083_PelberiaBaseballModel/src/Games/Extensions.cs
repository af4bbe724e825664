/*
 * Decides whether a shift can start or substitute: bullpen practice allows only a catcher with bat
 * order zero, batting practice allows only bat order zero, and any other type, including null,
 * allows all.
 */
using Pelberia.Baseball.Model.Practice;

namespace Pelberia.Baseball.Model.Games
{
    public static partial class Extensions
    {
        public static bool CanBeStartingOrSubstitution(this IGamePlayerShiftInfo @this, PracticeSessionType? practiceType)
        {
            return practiceType switch
            {
                PracticeSessionType.Bullpen => @this.BatOrder == 0 && @this.Position == FieldPosition.Catcher,
                PracticeSessionType.BattingPractice => @this.BatOrder == 0,
                _ => true,
            };
        }
    }
}

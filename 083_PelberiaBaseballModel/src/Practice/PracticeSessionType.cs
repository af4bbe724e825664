using System.ComponentModel.DataAnnotations;

namespace Pelberia.Baseball.Model.Practice
{
    /// <summary>
    /// Unknown is the zero default, used when the session type is not set.
    /// </summary>
    public enum PracticeSessionType
    {
        Unknown,
        SimGame,
        Bullpen,
        BattingPractice,
        TrainingWorkout,
        InfieldPitchers,
        OutfieldCatchers
    }
}

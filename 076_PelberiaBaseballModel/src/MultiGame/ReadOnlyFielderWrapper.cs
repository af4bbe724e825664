/*
 * Turns one fielder action into a read-only fielder view whose values are all read once in the
 * constructor. These are the player, the throw and fielding flags, the throw target as a runner
 * location, and the roster positions of the neighbouring actions.
 */
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.MultiGame
{
    public class ReadOnlyFielderWrapper : IReadOnlyFielder
    {
        public ReadOnlyFielderWrapper(
            FielderAction fielderAction, int fielderIndex, FielderAction prevFielderAction,
            FielderAction nextFielderAction)
        {
            Fielder = fielderAction.FielderShift.GamePlayer;
            // Makes the order one-based, so the action at index 0 has TouchOrder 1.
            TouchOrder = fielderIndex + 1;
            // With no previous action, or no next one on the line below, the position falls back
            // to the FieldPosition value 0.
            PreviousFielderPosition = prevFielderAction?.FielderShift.GamePlayer.RosterPosition ?? 0;
            NextFielderPosition = nextFielderAction?.FielderShift.GamePlayer.RosterPosition ?? 0;
            ThrowToBase = fielderAction.ThrowToBase.ToRunnerLocation();
            ThrowAccuracies = fielderAction.ThrowAccuracies;
            ThrowTypes = fielderAction.ThrowTypes;
            FieldingType = fielderAction.FieldingType;
            FieldingDirections = fielderAction.FielderMovements;
            FieldingExtraEfforts = fielderAction.FielderExtraEfforts;
        }


        public IReadOnlyGamePlayer Fielder { get; }

        public int TouchOrder { get; }

        public FieldPosition PreviousFielderPosition { get; }

        public FieldPosition NextFielderPosition { get; }

        public RunnerLocation ThrowToBase { get; }

        public ThrowAccuracy ThrowAccuracies { get; }
        public ThrowType ThrowTypes { get; }
        public FieldingType FieldingType { get; }
        public FieldingDirections FieldingDirections { get; }
        public FieldingExtraEfforts FieldingExtraEfforts { get; }
    }
}

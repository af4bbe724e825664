/*
 * Describes one fielding play: its movement, extra effort, type, error flag, modifier and cutoff.
 */
namespace LanvaLix.Baseball.Consolidated.Source
{
    public class Fielded
    {
        public FieldedMovement Movement { get; set; }

        public FieldedExtraEffort ExtraEffort { get; set; }

        public FieldingType Type { get; set; }

        public bool Error { get; set; }

        public FieldingModifier Modifier { get; set; }

        /// <summary>
        /// Cutoff is nullable, so null, true and false are three distinct states, and
        /// CutoffPosition is set separately.
        /// </summary>
        public bool? Cutoff { get; set; }

        public Position CutoffPosition { get; set; }
    }
}

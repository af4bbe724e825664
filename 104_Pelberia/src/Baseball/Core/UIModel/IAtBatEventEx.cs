/*
 * Extends at-bat event wrappers with what a chart needs to draw them. Each event carries a pitch
 * position and a hit fall position with its start, each as a Point paired with a RelativePoint
 * visual counterpart. Flags say whether each position exists, and there are hit and out markers.
 * The game variant lets callers set the visual positions and the pitch group; the practice variant
 * exposes them read-only, with a practice pitch group.
 */
using Avalonia;
using Pelberia.Baseball.Model.MultiGame;

namespace Pelberia.Baseball.Core.UIModel {
    public interface IAtBatEventEx : IAtBatEventWrapper {
        public Point Position { get; }

        public RelativePoint VisualPosition { get; set; }

        public bool HasPosition { get; }

        public Point HitFallPosition { get; }

        public RelativePoint VisualHitFallPosition { get; set; }

        public Point HitFallPositionStart { get; }

        public RelativePoint VisualHitFallPositionStart { get; set; }

        public bool HasHitFallPosition { get; }

        public bool IsHit { get; }

        /// <summary>
        /// Indicate if action ended up with any type of out
        /// </summary>
        public bool IsOut { get; }

        public PitchGroup Group { get; set; }

    }

    public interface IPracticeAtBatEventEx : IPracticeAtBatEventWrapper {
        public Point Position { get; }

        public RelativePoint VisualPosition { get; }

        public bool HasPosition { get; }

        public Point HitFallPosition { get; }

        public RelativePoint VisualHitFallPosition { get; }

        public Point HitFallPositionStart { get; }

        public RelativePoint VisualHitFallPositionStart { get; }

        public bool HasHitFallPosition { get; }

        public bool IsHit { get; }

        public PracticePitchGroup Group { get; }

    }
}

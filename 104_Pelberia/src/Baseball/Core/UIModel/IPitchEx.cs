/*
 * Extends the pitch wrapper with read-only location data, each point given both as an Avalonia
 * Point and as a RelativePoint, plus hit and out flags and a PitchGroup.
 */
using Avalonia;
using ReactiveUI;
using Pelberia.Baseball.Model.MultiGame;

namespace Pelberia.Baseball.Core.UIModel {
    public interface IPitchEx : IPitchWrapper {
        Point Position { get; }
        RelativePoint VisualPosition { get; }
        bool HasPosition { get; }

        Point HitFallPosition { get; }
        RelativePoint VisualHitFallPosition { get; }
        Point HitFallPositionStart { get; }
        RelativePoint VisualHitFallPositionStart { get; }
        /// <summary>
        /// Availability flag for the four hit-fall members above, as HasPosition is for Position.
        /// </summary>
        bool HasHitFallPosition { get; }

        bool IsHit { get; }
        bool IsOut { get; }

        PitchGroup Group { get; }
    }
}

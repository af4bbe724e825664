/*
 * Practice counterpart of IPitchEx, built on IPracticePitchWrapper: it has the same position and
 * hit-fall members, but a PracticePitchGroup and no IsOut.
 */
using Avalonia;
using ReactiveUI;
using Pelberia.Baseball.Model.MultiGame;

namespace Pelberia.Baseball.Core.UIModel {
    public interface IPracticePitchEx : IPracticePitchWrapper {
        Point Position { get; }
        RelativePoint VisualPosition { get; }
        bool HasPosition { get; }

        Point HitFallPosition { get; }
        RelativePoint VisualHitFallPosition { get; }
        Point HitFallPositionStart { get; }
        RelativePoint VisualHitFallPositionStart { get; }
        bool HasHitFallPosition { get; }

        /// <summary>
        /// Only the hit outcome is exposed here, with no out flag.
        /// </summary>
        bool IsHit { get; }

        PracticePitchGroup Group { get; }
    }
}

/*
 * Wraps a single practice pitch for display. It takes the pitch's position and, when the swing
 * produced a hit with a recorded session landing point, that landing point. These values are fixed
 * at construction; visibility, selection, visual positions, disabled state and group are plain
 * settable UI state.
 */
using Avalonia;
using ReactiveUI;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;

namespace Pelberia.Baseball.Core.UIModel
{
    public class PracticeAtBatEventEx : ReactiveObject, IPracticeAtBatEventEx
    {
        #region IsVisible

        /// <summary>
        /// Starts visible so a new wrapper appears in its group's visible view.
        /// </summary>
        public bool IsVisible { get; set; } = true;
        #endregion

        private PracticeAtBatEventEx(IReadOnlyPitch pitch)
        {
            Pitch = pitch;

            HasPosition = pitch.HasPosition;
            if (HasPosition)
            {
                Position = new Point(pitch.PositionX, pitch.PositionY);
            }

            // Both flags are true only for a hit swing that also has a session landing point;
            // otherwise HitFallPosition stays at the default point.
            HasHitFallPosition = IsHit = PracticeSwingResultMapper.IsHit(pitch.SwingResult) && pitch.HasSessionHitFallPosition;
            if (IsHit)
            {
                HitFallPosition = new Point(pitch.SessionHitFallPositionX, pitch.SessionHitFallPositionY);
            }
        }
        #region Pitch
        public IReadOnlyPitch Pitch { get; }
        #endregion
        public Point Position { get; }
        #region VisualPosition
        public RelativePoint VisualPosition { get; set; }
        #endregion
        #region HasPosition
        public bool HasPosition { get; }
        #endregion

        public Point HitFallPosition { get; }
        #region VisualHitFallPosition
        public RelativePoint VisualHitFallPosition { get; set; }
        #endregion
        public Point HitFallPositionStart { get; }
        #region VisualHitFallPositionStart
        public RelativePoint VisualHitFallPositionStart { get; set; }
        #endregion
        #region HasHitFallPosition
        public bool HasHitFallPosition { get; }
        #endregion
        #region IsHit

        public bool IsHit { get; }
        #endregion
        #region IsDisabledProperty
        /// <summary>
        /// Any state other than None disables the pitch.
        /// </summary>
        public bool IsDisabled => DisabledState != AtBatEventDisabledState.None;
        #endregion
        #region IsSelected

        public bool IsSelected { get; set; }
        #endregion
        public PracticePitchGroup Group { get; set; }

        public bool IsOldFieldPositionFormat => false;

        #region DisabledState

        public AtBatEventDisabledState DisabledState { get; set; }
        #endregion

        /// <summary>
        /// The only way to build one, since the constructor is private.
        /// </summary>
        public static PracticeAtBatEventEx Create(IReadOnlyPitch pitch)
        {
            return new PracticeAtBatEventEx(pitch);
        }
    }
}

/*
 * Wraps one multi-game pitch for display on a plot. The private constructor, reached through
 * Create, derives the pitch location, a hit's start and landing points and the hit/out flags once
 * from the pitch and its at-bat. The view fills in the settable visual positions, visibility,
 * selection, group and disabled state afterwards. Clone rebuilds a fresh wrapper from the same
 * pitch, so the derived values are recomputed, then copies that view state across.
 */
using Avalonia;
using ReactiveUI;
using Pelberia.Baseball.Model.MultiGame;

// ReSharper disable once CheckNamespace
namespace Pelberia.Baseball.Core.UIModel
{
    public class PitchEx : ReactiveObject, IPitchEx
    {
        private PitchEx(IMultiGamePitch pitch)
        {
            // Pitch has to be assigned first, because IsOldFieldPositionFormat, read further down,
            // looks at Pitch.AtBat.
            Pitch = pitch;
            HasPosition = pitch.HasPosition;
            if (HasPosition)
            {
                Position = new Point(pitch.PositionX, pitch.PositionY);
            }
            
            // Both points stay at (0,0) when the pitch result is not a hit, so a non-hit ends with
            // its start and landing at the origin.
            var hitFallPosition = Model.Games.PitchResultMapper.IsHit(pitch.Result)
                ? new Point(pitch.AtBat.HitFallPositionX, pitch.AtBat.HitFallPositionY)
                : new Point();
            var hitPosition = Model.Games.PitchResultMapper.IsHit(pitch.Result)
                ? new Point(pitch.AtBat.FieldPositionX, pitch.AtBat.FieldPositionY)
                : new Point();
            // Old-format fly-outs draw a segment. With field (0,0) it runs from the origin to the
            // fall point; with fall (40,120) and field (30,90) it starts at (40,120) and ends at
            // (30,90).
            if (IsOldFieldPositionFormat && pitch.AtBat.HitTrajectory == Model.Games.HitTrajectory.FliedOut)
            {
                if (hitPosition == new Point())
                {
                    HitFallPositionStart = hitPosition;
                    HitFallPosition = hitFallPosition;
                }
                else
                {
                    HitFallPositionStart = hitFallPosition;
                    HitFallPosition = hitPosition;
                }
            }
            else
            {
                HitFallPositionStart = new Point(0, 0);
                // Other cases start at the origin and use the field position only when the fall
                // point is empty but the field position is set.
                if(hitFallPosition == new Point() && hitPosition != new Point())
                {
                    HitFallPosition = hitPosition;
                }
                else
                {
                    HitFallPosition = hitFallPosition;
                }
            }
            HasHitFallPosition = Model.Games.PitchResultMapper.IsHit(pitch.Result);
            // IsHit and IsOut come from the at-bat's result, while HasHitFallPosition uses this
            // pitch's own result, so the two can differ.
            IsHit = pitch.AtBat.Result.IsHit();
            IsOut = pitch.AtBat.Result.IsOut();
        }
        
        public IMultiGamePitch Pitch { get; }
        public Point Position { get; }
        public RelativePoint VisualPosition { get; set; }
        public bool IsVisible { get; set; }
        public bool HasPosition { get; }
        public Point HitFallPosition { get; }
        public RelativePoint VisualHitFallPosition { get; set; }
        public Point HitFallPositionStart { get; }
        public RelativePoint VisualHitFallPositionStart { get; set; }
        public bool HasHitFallPosition { get; }
        public bool IsHit { get; }
        public bool IsOut { get; }
        /// <summary>
        /// Any state other than Regular counts as disabled.
        /// </summary>
        public bool IsDisabled => DisabledState != PitchDisabledState.Regular;
        public bool IsSelected { get; set; }
        public PitchGroup Group { get; set; }
        public bool IsOldFieldPositionFormat => Model.Games.AtBat.CheckIsOldFieldPositionFormat(Pitch.AtBat);
        public PitchDisabledState DisabledState { get; set; }

        public static PitchEx Create(IMultiGamePitch pitch)
        {
            return new PitchEx(pitch);
        }

        public IPitchWrapper Clone()
        {
            var pitchEx = new PitchEx(Pitch);
            
            pitchEx.IsVisible = IsVisible;
            pitchEx.DisabledState = DisabledState;
            pitchEx.VisualHitFallPosition = VisualHitFallPosition;
            pitchEx.VisualHitFallPositionStart = VisualHitFallPositionStart;
            pitchEx.VisualPosition = VisualPosition;
            pitchEx.IsSelected = IsSelected;
            pitchEx.DisabledState = DisabledState;
            pitchEx.Group = Group;

            return pitchEx;
        }
    }
}

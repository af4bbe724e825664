/*
 * Mirrors PitchEx for a practice pitch. The constructor, reached through Create, takes the landing
 * point and trajectory from the pitch's session fields and the field position from its at-bat,
 * then derives a single hit flag from the swing result. The view sets the visual positions,
 * visibility, selection, group and disabled state later. Clone rebuilds from the same pitch and
 * then copies that state.
 */
using Avalonia;
using ReactiveUI;
using Pelberia.Baseball.Model.MultiGame;


// ReSharper disable once CheckNamespace
namespace Pelberia.Baseball.Core.UIModel
{
    public class PracticePitchEx : ReactiveObject, IPracticePitchEx
    {
        private PracticePitchEx(Model.Games.Pitch pitch)
        {
            // Assigned first because IsOldFieldPositionFormat, used below, reads Pitch.AtBat.
            Pitch = pitch;
            HasPosition = pitch.HasPosition;
            if (HasPosition)
            {
                Position = new Point(pitch.PositionX, pitch.PositionY);
            }
            
            // The landing point comes from the session fields and the field point from the at-bat;
            // both are (0,0) unless the swing result maps to a hit.
            var hitFallPosition = Model.Games.PracticeSwingResultMapper.IsHit(pitch.SwingResult)
                ? new Point(pitch.SessionHitFallPositionX, pitch.SessionHitFallPositionY)
                : new Point();
            var hitPosition = Model.Games.PracticeSwingResultMapper.IsHit(pitch.SwingResult)
                ? new Point(pitch.AtBat.FieldPositionX, pitch.AtBat.FieldPositionY)
                : new Point();
            // The format check uses the at-bat, but the trajectory tested is the session's. For a
            // fly-out with field (0,0) the segment runs from the origin to the fall point;
            // otherwise the fall point becomes the start and the field point the end.
            if (IsOldFieldPositionFormat && pitch.SessionHitTrajectory == Model.Games.HitTrajectory.FliedOut)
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
                // Example: fall (0,0) and field (25,80) give a start of (0,0) and an end of
                // (25,80); a set fall point is kept as the end.
                if(hitFallPosition == new Point() && hitPosition != new Point())
                {
                    HitFallPosition = hitPosition;
                }
                else
                {
                    HitFallPosition = hitFallPosition;
                }
            }
            HasHitFallPosition = Model.Games.PracticeSwingResultMapper.IsHit(pitch.SwingResult);
            // Both flags use the same swing-result test, so they always agree; there is no out
            // flag here.
            IsHit = Model.Games.PracticeSwingResultMapper.IsHit(pitch.SwingResult);
        }
        
        public Model.Games.Pitch Pitch { get; }
        public Point Position { get; }
        public RelativePoint VisualPosition { get; set; }
        /// <summary>
        /// Starts visible, whereas PitchEx leaves IsVisible false until it is set.
        /// </summary>
        public bool IsVisible { get; set; } = true;
        public bool HasPosition { get; }
        public Point HitFallPosition { get; }
        public RelativePoint VisualHitFallPosition { get; set; }
        public Point HitFallPositionStart { get; }
        public RelativePoint VisualHitFallPositionStart { get; set; }
        public bool HasHitFallPosition { get; }
        public bool IsHit { get; }
        public bool IsDisabled => DisabledState != PitchDisabledState.Regular;
        public bool IsSelected { get; set; }
        public PracticePitchGroup Group { get; set; }
        public bool IsOldFieldPositionFormat => Model.Games.AtBat.CheckIsOldFieldPositionFormat(Pitch.AtBat);
        public PitchDisabledState DisabledState { get; set; }

        public static PracticePitchEx Create(Model.Games.Pitch pitch)
        {
            return new PracticePitchEx(pitch);
        }
        
        public IPracticePitchWrapper Clone()
        {
            // The new instance recomputes the derived positions from Pitch, so only the settable
            // view state needs copying below.
            var practicePitchEx = new PracticePitchEx(Pitch);
            
            practicePitchEx.IsVisible = IsVisible;
            practicePitchEx.DisabledState = DisabledState;
            practicePitchEx.VisualHitFallPosition = VisualHitFallPosition;
            practicePitchEx.VisualHitFallPositionStart = VisualHitFallPositionStart;
            practicePitchEx.VisualPosition = VisualPosition;
            practicePitchEx.IsSelected = IsSelected;
            practicePitchEx.DisabledState = DisabledState;
            practicePitchEx.Group = Group;

            return practicePitchEx;
        }
    }
}

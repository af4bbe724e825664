/*
 * Wraps a multi-game at-bat event for display. At construction it computes the pitch position and,
 * for pitch events, where a batted ball landed and whether the at-bat was a hit or an out. Where
 * those values come from depends on the game's session type: video-logged kinds use the event's
 * result and the at-bat's stored points, while Swing sessions use the swing result and the session
 * landing point. Visual positions, visibility, selection, disabled state and group are mutable UI
 * state that Clone copies onto a fresh wrapper.
 */
using Avalonia;
using ReactiveUI;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using static Pelberia.Baseball.Model.Games.ModelExtensions;

namespace Pelberia.Baseball.Core.UIModel
{
    public class MultiPracticeAtBatEventEx : ReactiveObject, IAtBatEventEx
    {
        /// <summary>
        /// The constructor is private, so Create and Clone are the only ways to build one.
        /// </summary>
        private MultiPracticeAtBatEventEx(IMultiGameAtBatEvent atBatEvent)
        {
            AtBatEvent = atBatEvent;

            // Without a position, Position stays at the default point (0,0).
            if (HasPosition)
            {
                Position = new Point(atBatEvent.PositionX, atBatEvent.PositionY);
            }

            // Non-pitch events, and session types not listed below, leave every hit flag false and
            // every hit point at the default.
            if (atBatEvent.AtBatEventType == AtBatEventType.Pitch)
            {
                switch (atBatEvent.AtBat.InningHalf.Inning.Game.SessionType)
                {
                    // The practice screen's kinds are logged from video, their pitches carrying
                    // game results and their batted balls the at-bat's landing point.
                    case Model.Practice.PracticeSessionType.SimGame:
                    case Model.Practice.PracticeSessionType.BattingPractice:
                    case Model.Practice.PracticeSessionType.Bullpen:
                    case Model.Practice.PracticeSessionType.TrainingWorkout:
                    case Model.Practice.PracticeSessionType.Video:
                        {
                            var hasHitFallPosition = PitchResultMapper.IsHit(atBatEvent.Result);
                            var fallPostion = hasHitFallPosition ? new Point(atBatEvent.AtBat.HitFallPositionX, atBatEvent.AtBat.HitFallPositionY) : new Point();
                            var fieldPosition = hasHitFallPosition ? new Point(atBatEvent.AtBat.FieldPositionX, atBatEvent.AtBat.FieldPositionY) : new Point();

                            // An unset landing point falls back to the field position: a hit with
                            // landing point (0,0) and field position (120,80) uses (120,80), and
                            // when both are set the landing point wins.
                            HitFallPosition = fallPostion == new Point() && fieldPosition != new Point() ? fieldPosition : fallPostion;
                            // HasHitFallPosition follows the event's own result, while IsHit and
                            // IsOut come from the result of the whole at-bat.
                            HasHitFallPosition = hasHitFallPosition;
                            IsHit = atBatEvent.AtBat.Result.IsHit();
                            IsOut = atBatEvent.AtBat.Result.IsOut();
                            break;
                        }
                    case Model.Practice.PracticeSessionType.Swing:
                        // A swing counts as a hit only when it also has a recorded session landing
                        // point, so HasHitFallPosition and IsHit are always equal here.
                        HasHitFallPosition =  IsHit = PracticeSwingResultMapper.IsHit(atBatEvent.SwingResult) && atBatEvent.HasSessionHitFallPosition;
                        if (IsHit)
                        {
                            HitFallPosition = new Point(atBatEvent.SessionHitFallPositionX, atBatEvent.SessionHitFallPositionY);
                        }
                        break;
                }
            }

        }
        #region AtBatEvent

        public IMultiGameAtBatEvent AtBatEvent { get; }

        #endregion
        public Point Position { get; }
        #region VisualPosition

        public RelativePoint VisualPosition { get; set; }
        #endregion
        #region IsVisible

        public bool IsVisible { get; set; }
        #endregion
        #region HasPosition
        public bool HasPosition => AtBatEvent.HasPosition;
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
        public bool IsOut { get; }
        #region IsDisabledProperty

        public bool IsDisabled => DisabledState != AtBatEventDisabledState.None;
        #endregion
        #region IsSelected

        public bool IsSelected { get; set; }
        #endregion
        public PitchGroup Group { get; set; }

        public bool IsOldFieldPositionFormat => false;

        #region DisabledState

        public AtBatEventDisabledState DisabledState { get; set; }
        #endregion

        public static IAtBatEventEx Create(IMultiGameAtBatEvent atBatEvent)
        {
            return new MultiPracticeAtBatEventEx(atBatEvent);
        }

        public IAtBatEventWrapper Clone()
        {
            // Goes through the constructor so derived values are recomputed from the same event;
            // only the settable UI state is copied, and Group is shared by reference.
            var clone = new MultiPracticeAtBatEventEx(AtBatEvent)
            {
                IsVisible = IsVisible,
                DisabledState = DisabledState,
                VisualHitFallPosition = VisualHitFallPosition,
                VisualHitFallPositionStart = VisualHitFallPositionStart,
                VisualPosition = VisualPosition,
                IsSelected = IsSelected,
                Group = Group
            };
            return clone;
        }
    }
}

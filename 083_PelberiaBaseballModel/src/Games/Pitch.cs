/*
 * Models one pitch inside an at bat, holding raw tracking measurements such as release,
 * trajectory, spin, contact, hit and catcher-throw data as plain properties, plus game state
 * derived from its neighbours. It locates neighbouring pitches through AtBat.Pitches using a
 * zero-based index that it exposes as the one-based DisplayIndex. UpdateFromPreviousEvents carries
 * the ball/strike count, outs, runners, pitcher pitch totals, advanced tags, hands and alignments
 * forward from earlier events, and CalculateCountAfter and CalculateOutsCountAfter derive the
 * after-state from the result. ValidateIntegrity walks the game in order with a shared per-pitcher
 * dictionary, reporting and correcting a wrong DisplayIndex or pitch total.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ReactiveUI;

namespace Pelberia.Baseball.Model.Games
{
    /// <summary>
    /// One pitch, even if it results in a base on balls or strike out.
    /// </summary>
    public sealed class Pitch : PitchEventBase, IReadOnlyPitch, IComparable<IReadOnlyPitch>, IComparable<Pitch>, IAlignmentsEvent, IHandsEvent, ITrackManPitch
    {
        /// <summary>
        /// The base class's AdvancedTags, cast once to the concrete type so CopyFrom can be called
        /// on it when tags are carried over from neighbouring pitches.
        /// </summary>
        private readonly AtBatEventAdvancedTags _advancedTags;
        /// <summary>
        /// Zero-based position of this pitch in AtBat.Pitches; DisplayIndex reads and writes it
        /// one-based.
        /// </summary>
        private int _pitchIndex;

        internal Pitch(AtBat atBat, int atBatEventIndex, int pitchEventIndex, int pitchIndex, IGamePlayerShift pitcherShift, IGamePlayerShift batterShift) : base(atBat, atBatEventIndex, pitchEventIndex, pitcherShift, batterShift)
        {
            _pitchIndex = pitchIndex;
            // The cast throws InvalidCastException during construction if the base supplies any
            // other tag type.
            _advancedTags = (AtBatEventAdvancedTags)base.AdvancedTags;
        }

        /// <summary>
        /// Fixed discriminator that marks this at-bat event as a pitch.
        /// </summary>
        public override AtBatEventType AtBatEventType => AtBatEventType.Pitch;

        public override PitchEventType PitchEventType => PitchEventType.Pitch;

        /// <summary>
        /// For the third pitch this gives the at bat's abbreviation followed by ".P3".
        /// </summary>
        public override string Abbreviation => $"{AtBat.Abbreviation}.P{DisplayIndex}";

        /// <summary>
        /// The pitch count within this at bat. For example "1" for the first pitch.
        /// </summary>
        public int DisplayIndex
        {
            get => _pitchIndex + 1;
            // The setter takes a one-based value and stores it minus one, so setting 3 stores 2;
            // RaiseAndSetIfChanged notifies only when the stored index actually changes.
            internal set => this.RaiseAndSetIfChanged(ref _pitchIndex, value - 1);
        }

        public EntityId AnnotationId { get; set; }

        /// <summary>
        /// Running total of pitches this pitcher has thrown in the game after this one, set in
        /// UpdateFromPreviousEvents and rewritten by ValidateIntegrity when it disagrees with the
        /// game order.
        /// </summary>
        public int TotalPitcherPitchesAfter { get; set; }

        /// <summary>
        /// Derived backwards from the after total: a pitch whose modifier is ignored for counts
        /// leaves the total unchanged, otherwise it added one, so an after total of 45 gives 44.
        /// </summary>
        public int TotalPitcherPitchesBefore
            => (PitchResultMapper.ShouldIgnoreForCounts(Modifier)) ? (TotalPitcherPitchesAfter) : (TotalPitcherPitchesAfter - 1);

        /// <summary>
        /// Only relevant for 2017. (New rule.)
        /// </summary>
        public bool CheckedSwing { get; set; }

        public BuntType BuntType { get; set; }

        public SwingType SwingType { get; set; }

        //"Break"
        public double Break { get; set; }

        /// <summary>
        /// Normally ball spin rotation in RPM.
        /// </summary>
        public double SpinRate { get; set; }

        //"PositionX"
        public double PositionX { get; set; }

        //"PositionZ"
        public double PositionY { get; set; }

        public CatcherAction CatcherAction { get; set; }

        public HitQuality HitQuality { get; set; }

        /// <summary>
        /// The zone that this pitch passed through when it passed the strike zone.
        /// </summary>
        public int Zone { get; set; }

        public PitchZoneGroup PitchZoneGroup { get; set; }

        public PitchResult Result { get; set; }

        public PitchResultModifier Modifier { get; set; }

        //"Speed"
        //"Velocity(MPH)"
        public double Speed { get; set; }

        public double ReleaseSpeedMph { get; set; }

        //"Type"
        //"PitchType"
        public PitchType PitchType { get; set; }

        public PitchType PitchTypeAuto { get; set; }

        //"Extension(feet)"

        public double ExtensionFeet { get; set; }

        /// <summary>
        /// Deprecated by Tilt.
        /// </summary>
        [Obsolete("Deprecated by Tilt.")]
        public double SpinTilt { get; set; }

        public TimeSpan? Tilt { get; set; }

        /// <summary>
        /// Effective velocity. Is any VelocityThreader metric.
        /// (e.g. "EffectiveVel")
        /// </summary>
        public double EffectiveSpeed { get; set; }

        //"ExitSpeed"
        public double ExitSpeedMph { get; set; }

        /// <summary>
        /// Exit direction angle in degrees, from the point of contact.
        /// </summary>
        //"Angle"
        //"ExitDirection"
        public double ExitDirectionAngle { get; set; }

        public double BreakInchesHorizontal { get; set; }

        public double BreakInchesVertical { get; set; }

        /// <summary>
        /// Time from when the ball leaves the pitcher's hand to when it reaches the front of the plate.
        /// </summary>
        public TimeSpan TimeToPlate { get; set; }

        //"UtcDateTime"
        public DateTime PitchReleaseTimeUtc { get; set; }

        //"RelSide"
        //"ReleasePositionX"
        public double ReleasePositionInchesHorizontal { get; set; }

        //"RelHeight"
        //"ReleasePositionZ"
        public double ReleasePositionInchesVertical { get; set; }

        public double ReleaseVerticalAngle { get; set; }

        public double ReleaseHorizontalAngle { get; set; }

        public double BreakInchesVerticalInduced { get; set; }

        public double VerticalApproachAngle { get; set; }

        public double HorizontalApproachAngle { get; set; }

        //"LastTrackedDistance"
        public double PitchLastMeasuredX { get; set; }

        public double PitchLastMeasuredY { get; set; }

        public double PitchLastMeasuredZ { get; set; }

        public double PitchTrajectoryXc0 { get; set; }

        public double PitchTrajectoryXc1 { get; set; }

        public double PitchTrajectoryXc2 { get; set; }

        public double PitchTrajectoryYc0 { get; set; }

        public double PitchTrajectoryYc1 { get; set; }

        public double PitchTrajectoryYc2 { get; set; }

        public double PitchTrajectoryZc0 { get; set; }

        public double PitchTrajectoryZc1 { get; set; }

        public double PitchTrajectoryZc2 { get; set; }

        //"VelocityDrop"
        public double PitchSpeedDrop { get; set; }

        //"SpinAxis"
        public double SpinAxis { get; set; }

        public double PlateSpeedMph { get; set; }

        public double Pfxx { get; set; }

        public double Pfxz { get; set; }

        public double X0 { get; set; }

        public double Y0 { get; set; }

        public double Z0 { get; set; }

        public double Vx0 { get; set; }

        public double Vy0 { get; set; }

        public double Vz0 { get; set; }

        public double Ax { get; set; }

        public double Ay { get; set; }

        public double Az { get; set; }

        //"SpinAxis3dTransverseAngle"
        public double SpinAxis3dTransverseAngle { get; set; }

        //"SpinAxis3dLongitudinalAngle"
        public double SpinAxis3dLongitudinalAngle { get; set; }

        //"SpinAxis3dActiveSpinRate"
        public double SpinAxis3dActiveSpinRate { get; set; }

        //"SpinAxis3dSpinEfficiency"
        public double SpinAxis3dSpinEfficiency { get; set; }

        //"SpinAxis3dTilt"
        public TimeSpan? SpinAxis3dTilt { get; set; }

        /// <summary>
        /// True, if the bat is considered broken.
        /// </summary>
        //"isBroken"
        public bool BrokenBat { get; set; }

        //"TrajectoryLaunchAngleDegrees"
        public double LaunchAngleDegrees { get; set; }

        //"ContactDistance"
        public double ContactDistanceFeet { get; set; }

        //"HangTime"
        public TimeSpan BallHangTime { get; set; }

        public TimeSpan ZoneTime { get; set; }

        public TimeSpan GroundBallTime { get; set; }

        public double PositionAt110X { get; set; }

        public double PositionAt110Y { get; set; }

        public double PositionAt110Z { get; set; }

        //"DistanceLastTracked"
        public double DistanceLastTracked { get; set; }

        //"ContactPositionX"
        public double ContactPositionX { get; set; }

        //"ContactPositionY"
        public double ContactPositionY { get; set; }

        //"ContactPositionZ"
        public double ContactPositionZ { get; set; }

        //"SpinAxisRelativeToTrajectory"
        public double HitSpinAxis { get; set; }

        public double HitTrajectoryXc0 { get; set; }

        public double HitTrajectoryXc1 { get; set; }

        public double HitTrajectoryXc2 { get; set; }

        public double HitTrajectoryXc3 { get; set; }

        public double HitTrajectoryXc4 { get; set; }

        public double HitTrajectoryXc5 { get; set; }

        public double HitTrajectoryXc6 { get; set; }

        public double HitTrajectoryXc7 { get; set; }

        public double HitTrajectoryXc8 { get; set; }

        public double HitTrajectoryYc0 { get; set; }

        public double HitTrajectoryYc1 { get; set; }

        public double HitTrajectoryYc2 { get; set; }

        public double HitTrajectoryYc3 { get; set; }

        public double HitTrajectoryYc4 { get; set; }

        public double HitTrajectoryYc5 { get; set; }

        public double HitTrajectoryYc6 { get; set; } 

        public double HitTrajectoryYc7 { get; set; }

        public double HitTrajectoryYc8 { get; set; }

        public double HitTrajectoryZc0 { get; set; }

        public double HitTrajectoryZc1 { get; set; }

        public double HitTrajectoryZc2 { get; set; }

        public double HitTrajectoryZc3 { get; set; }

        public double HitTrajectoryZc4 { get; set; }

        public double HitTrajectoryZc5 { get; set; }

        public double HitTrajectoryZc6 { get; set; } 

        public double HitTrajectoryZc7 { get; set; }

        public double HitTrajectoryZc8 { get; set; }

        //"MaxHeight"
        public double MaxHeight { get; set; }

        public long MeasuredDuration { get; set; }

        public double ContactSpinRpm { get; set; }

        public double BearingFeetHorizontal { get; set; }

        public TimeSpan CatcherPopTime { get; set; }

        public double CatcherBasePositionX { get; set; }

        public double CatcherBasePositionY { get; set; }

        public double CatcherBasePositionZ { get; set; }

        public double CatcherCatchPositionX { get; set; }

        public double CatcherCatchPositionY { get; set; }

        public double CatcherCatchPositionZ { get; set; }

        public long CatcherExchangeTime { get; set; }

        public double CatcherThrowPositionX { get; set; }

        public double CatcherThrowPositionY { get; set; }

        public double CatcherThrowPositionZ { get; set; }

        public double CatcherReleaseSpeedMph { get; set; }

        public double CatcherThrowTrajectoryXc0 { get; set; }

        public double CatcherThrowTrajectoryXc1 { get; set; }

        public double CatcherThrowTrajectoryXc2 { get; set; }

        public double CatcherThrowTrajectoryYc0 { get; set; }

        public double CatcherThrowTrajectoryYc1 { get; set; }

        public double CatcherThrowTrajectoryYc2 { get; set; }

        public double CatcherThrowTrajectoryZc0 { get; set; }

        public double CatcherThrowTrajectoryZc1 { get; set; }

        public double CatcherThrowTrajectoryZc2 { get; set; }

        public long CatcherTimeToBaseMillis { get; set; }

        /// <summary>
        /// True if this pitch is the first pitch in the at bat.
        /// </summary>
        public bool IsFirst => DisplayIndex == 1;

        /// <summary>
        /// DisplayIndex is one-based, so the previous pitch sits at zero-based DisplayIndex - 2;
        /// DisplayIndex 3 gives Pitches[1]. The first pitch returns null.
        /// </summary>
        public override Pitch PreviousPitchInAtBat => (DisplayIndex == 1) ? (null) : (AtBat.Pitches[DisplayIndex - 2]);

        /// <summary>
        /// The one-based DisplayIndex is already the zero-based index of the following pitch; the
        /// last pitch in the list returns null.
        /// </summary>
        public override Pitch NextPitchInAtBat => (DisplayIndex == AtBat.Pitches.Count) ? (null) : (AtBat.Pitches[DisplayIndex]);

        [Obsolete("Use PreviousPitchesInAtBat instead in BC UI.", true)]
        public IEnumerable<Pitch> PreviousPitches => PreviousPitchesInAtBat;

        /// <summary>
        /// Takes the pitches ahead of this one in their stored order, oldest first.
        /// </summary>
        public override IEnumerable<Pitch> PreviousPitchesInAtBat => AtBat.Pitches.Take(DisplayIndex - 1);

        public override IEnumerable<Pitch> PreviousPitchesInAtBatReversed
        {
            get
            {
                // Walks from the slot just before this pitch down to zero, so the nearest earlier
                // pitch is yielded first; the first pitch yields nothing.
                for (int i = DisplayIndex - 2; i >= 0; i--)
                {
                    yield return AtBat.Pitches[i];
                }
            }
        }

        /// <summary>
        /// Re-enumerates all earlier pitches in the game on each read, so the cost grows with the
        /// length of the game.
        /// </summary>
        public int PitchNumberInGame => PreviousPitchesInGame.Count() + 1;

        /// <summary>
        /// <c>true</c> if the given pitch has a location, otherwise <c>false</c>.
        /// </summary>
        /// <param name="pitch">The pitch</param>
        /// <returns><c>true</c> if the given pitch has a location, otherwise <c>false</c>.</returns>
        public static bool CheckHasPosition(IReadOnlyPitch pitch) => !(double.IsNaN(pitch.PositionX) || double.IsNaN(pitch.PositionY));

        /// <summary>
        /// <c>true</c> if this pitch has a valid location, otherwise <c>false</c>.
        /// </summary>
        public bool HasPosition => CheckHasPosition(this);

        /// <summary>
        /// Returns only a valid value if the given pitch results in a hit.
        /// </summary>
        private static double GetLandingPosition(IReadOnlyPitch pitch, Func<IReadOnlyAtBat, double> selector)
        {
            // Landing and field positions are stored on the at bat, not the pitch, so only a pitch
            // whose result is a hit reports them; every other pitch of that at bat reads 0.
            if (PitchResultMapper.IsHit(pitch.Result))
            {
                return selector(pitch.AtBat);
            }
            return 0;
        }

        #region IReadOnlyPitch

        /// <summary>
        /// All four landing properties route through GetLandingPosition and share its hit-only
        /// rule.
        /// </summary>
        public double HitFallPositionX => GetLandingPosition(this, ab => ab.HitFallPositionX);

        public double HitFallPositionY => GetLandingPosition(this, ab => ab.HitFallPositionY);

        public double FieldPositionX => GetLandingPosition(this, ab => ab.FieldPositionX);

        public double FieldPositionY => GetLandingPosition(this, ab => ab.FieldPositionY);

        #endregion

        public IAdvancedTags AdvancedTags => _advancedTags;

        /// <summary>
        /// Reference comparison with the at bat's last pitch.
        /// </summary>
        public bool IsLastPitchInAtBat => this == AtBat.LastPitch;

        public bool IsCatcherPickOffEvent { get; set; }

        /// <summary>
        /// The short form is just the result's abbreviation, without the at-bat prefix that
        /// Abbreviation adds.
        /// </summary>
        public override string ShortAbbreviation => Result.GetAbbreviation();

        public bool SavePitchResultForPhase3 { get; set; }

        public PitchExecution PitchExecution { get; set; }

        public int[] IntendedPitchZones { get; set; }

        public PracticeSwingResult SwingResult { get; set; }
        
        #region Interface Implementations

        /// <summary>
        /// The explicit alignment setters write straight to the inherited properties, letting the
        /// alignment update code assign them through the interface.
        /// </summary>
        void IAlignmentsEvent.SetInfieldDepth(InfieldDepth value) => InfieldDepth = value;

        void IAlignmentsEvent.SetInfieldAlignment(InfieldAlignment value) => InfieldAlignment = value;

        void IAlignmentsEvent.SetOutfieldDepth(OutfieldDepth value) => OutfieldDepth = value;

        void IAlignmentsEvent.SetOutfieldAlignment(OutfieldAlignment value) => OutfieldAlignment = value;

        /// <summary>
        /// Default hands come from the player record on the shift; a missing shift or player yields
        /// default(Hand).
        /// </summary>
        Hand IHandsEvent.PitcherDefaultHand => PitcherShift?.Player?.PitchHand ?? default;

        Hand IHandsEvent.BatterDefaultHand => BatterShift?.Player?.BatHand ?? default;

        void IHandsEvent.SetPitchHand(Hand value) => PitchHand = value;

        void IHandsEvent.SetBatHand(Hand value) => BatHand = value;

        /// <summary>
        /// Scans earlier pitches of the same inning-half kind newest first and takes the pitch hand
        /// of the most recent one thrown by the same game player, or default(Hand) if there is
        /// none.
        /// </summary>
        Hand IHandsEvent.GetLastPitcherHand() => PreviousPitchesOfSameInningHalfKindReversed
            .Where(p => p.PitcherShift.GamePlayer == PitcherShift.GamePlayer)
            .Select(p => p.PitchHand)
            .FirstOrDefault();

        /// <summary>
        /// Same newest-first scan, matching the batter's game player and taking the recorded bat
        /// hand.
        /// </summary>
        Hand IHandsEvent.GetLastBatterHand() => PreviousPitchesOfSameInningHalfKindReversed
            .Where(p => p.BatterShift.GamePlayer == BatterShift.GamePlayer)
            .Select(p => p.BatHand)
            .FirstOrDefault();

        /// <summary>
        /// After the base adjusts the pickoff count, the ball/strike count is rebuilt because it
        /// depends on that state.
        /// </summary>
        public override void CalculatePickOffEventCount(bool isCatcherPickOffAttempt)
        {
            base.CalculatePickOffEventCount(isCatcherPickOffAttempt);

            CalculateCountAfter();
        }

        /// <summary>
        /// Rebuilds the after count from CountBefore and applies at most one increment, chosen in
        /// this order: ball, strike, foul while under two strikes, then the automatic ball,
        /// automatic strike and illegal pitch modifiers. A foul at 1-2 leaves strikes at 2 and
        /// falls through to the modifier checks. Nothing here caps balls or strikes.
        /// </summary>
        public void CalculateCountAfter()
        {
            // Calculate count after.
            CountAfter.Balls = CountBefore.Balls;
            CountAfter.Strikes = CountBefore.Strikes;

            if (PitchResultMapper.IsBall(Result))
            {
                CountAfter.Balls++;
            }
            else if (PitchResultMapper.IsStrike(Result))
            {
                CountAfter.Strikes++;
            }
            else if (PitchResultMapper.IsFoul(Result) && CountAfter.Strikes < 2)
            {
                CountAfter.Strikes++;
            }
            else if (Modifier == PitchResultModifier.AutomaticBall)
            {
                CountAfter.Balls++;
            }
            else if (Modifier == PitchResultModifier.AutomaticStrike)
            {
                CountAfter.Strikes++;
            }
            else if (Modifier == PitchResultModifier.IllegalPitch)
            {
                CountAfter.Balls++;
            }
        }

        /// <summary>
        /// Outs after equal outs before plus each base running marked out, plus one for the batter
        /// when this is the last pitch event of an at bat recorded as a strikeout whose second
        /// result is not strikeout-safe.
        /// </summary>
        public void CalculateOutsCountAfter()
        {
            int outs = OutsCountBefore;

            outs += BaseRunnings.Count(br => br.IsOut);

            if (IsLastPitchEventInAtBat && AtBat.Result.IsStrikeout() && !AtBat.Result2.IsStrikeoutSafe())
            {
                outs++;
            }

            // Capped at three: two outs before, one runner out and a strikeout sum to 4 and are
            // stored as 3.
            OutsCountAfter = Math.Min(3, outs);
        }

        #endregion

        #region IComparable

        /// <summary>
        /// Both comparisons defer to the shared Comparer so pitches order the same way whether
        /// typed as Pitch or IReadOnlyPitch.
        /// </summary>
        public int CompareTo(IReadOnlyPitch other) => Comparer.Compare(this, other);

        public int CompareTo(Pitch other) => Comparer.Compare(this, other);

        #endregion IComparable

        /// <summary>
        /// The null-conditional chains let a pitch with no shift or player still print, with an
        /// empty name in its place.
        /// </summary>
        public override string ToString()
            => $"{Abbreviation}. {PitcherShift?.Player?.LastName} vs {BatterShift?.Player?.LastName} / {Result}";

        /// <summary>
        /// NaN is the marker for no location; CheckHasPosition and HasPosition test for it.
        /// </summary>
        public void ClearPosition()
        {
            PositionX = double.NaN;
            PositionY = double.NaN;
        }

        /// <summary>
        /// Reads after-values from earlier events, so those events need to be updated before this
        /// one or stale counts, outs, runners and totals are copied in.
        /// </summary>
        internal void UpdateFromPreviousEvents()
        {
            var previousInAtBat = PreviousPitchEventInAtBat;
            if (previousInAtBat != null)
            {
                // The count before is the previous event's count after, and the count after starts
                // equal to it.
                CountBefore.CopyFrom(previousInAtBat.CountAfter);
                CountAfter.CopyFrom(previousInAtBat.CountAfter);

                // Copy advanced tags from this or any previous event in at bat.
                var previousEventInAtBatWithAdvancedTags = PreviousPitchInAtBat;
                // Advanced tags are taken from the previous pitch, which is not always the same
                // event as the previous pitch event above.
                if (previousEventInAtBatWithAdvancedTags != null)
                {
                    _advancedTags.CopyFrom(previousEventInAtBatWithAdvancedTags.AdvancedTags);
                }
            }
            else
            {
                // This is the first event in at bat.
                // Advanced tags are often set in the event of the event on which the hit occured.
                var nextInAtBat = NextPitchInAtBat;
                // With no earlier event, tags are borrowed from the following pitch instead, since
                // they tend to be set on the event where the hit happened.
                if (nextInAtBat != null)
                {
                    _advancedTags.CopyFrom(nextInAtBat.AdvancedTags);
                }
            }

            var previousInningHalf = PreviousPitchEventInInningHalf;
            if (previousInningHalf != null)
            {
                // Outs and runners carry across the whole inning half, not just the at bat: the
                // previous event's end state becomes this event's start, and the end state starts
                // as a copy of the start.
                OutsCountBefore = previousInningHalf.OutsCountAfter;
                OutsCountAfter = OutsCountBefore;

                previousInningHalf.EndRunnersOnBase.CopyTo(StartRunnersOnBase, false);
                StartRunnersOnBase.CopyTo(EndRunnersOnBase, false);
            }

            // Finds the most recent earlier pitch in the game by the same player and takes its
            // after total, or 0 if none exists. Example: a previous total of 30 gives 31 here, or
            // stays 30 when the modifier is ignored for counts.
            var totalPitcherPitchesBefore =
                PreviousPitchesInGameReversed
                .Where(p => Equals(p.PitcherShift.Player, PitcherShift.Player))
                .Select(p => p.TotalPitcherPitchesAfter)
                .FirstOrDefault();

            TotalPitcherPitchesAfter = (PitchResultMapper.ShouldIgnoreForCounts(Modifier)) ? (totalPitcherPitchesBefore) : (totalPitcherPitchesBefore + 1);

            // Hands are refreshed after the counts, using the rules in the IHandsEvent members
            // above.
            this.UpdateHands();

            // The reference event for alignments is the nearest pitch event going back through
            // this inning half, then through earlier halves of the same kind, newest at bat and
            // newest event first.
            var lastDefinedPitchEvent =
                PreviousPitchEventsInInningHalfReversed
                .Concat(AtBat.InningHalf.PreviousInningHalvesOfSameKindReversed.SelectMany(h => h.AtBats.Reverse()).SelectMany(ab => ab.PitchEvents.Reverse()))
                .FirstOrDefault();
            // With nothing earlier, the search runs forward through this half and later halves of
            // the same kind, so the first recorded event can still inherit alignments.
            if (lastDefinedPitchEvent == null)
            {
                lastDefinedPitchEvent =
                    NextPitchEventsInInningHalf
                    .Concat(AtBat.InningHalf.NextInningHalvesOfSameKind.SelectMany(h => h.AtBats).SelectMany(ab => ab.PitchEvents))
                    .FirstOrDefault();
            }

            // Numbers pitch events sequentially across the game, starting at 1 for the first
            // event.
            var previousPitchEventInGame = PreviousPitchEventInGame;
            if (previousPitchEventInGame != null)
            {
                PitchEventNumberInGame = previousPitchEventInGame.PitchEventNumberInGame + 1;
            }
            else
            {
                PitchEventNumberInGame = 1;
            }

            // Call this at the very end. 
            Alignments.UpdateAlignments(this, lastDefinedPitchEvent);
        }

        /// <summary>
        /// Replaces the player on offence with a new player - usually a pinch runner.
        /// </summary>
        /// <param name="oldPlayer">The player in the line-up at the moment.</param>
        /// <param name="newPlayerShift">The new player that runs instead of the old player.</param>
        public void ReplaceOffencePlayer(GamePlayer oldPlayer, IGamePlayerShift newPlayerShift)
        {
            // Only the new shift is checked here; oldPlayer is passed through to ReplacePlayer
            // unchecked.
            if (newPlayerShift == null)
            {
                throw new ArgumentNullException(nameof(newPlayerShift));
            }

            bool updated;
            // The updated flag from ReplacePlayer is not used here.
            ReplacePlayer(oldPlayer, newPlayerShift, true, false, out updated);

            // Hands are recomputed because the default hands depend on the players on the shifts,
            // which may have just changed.
            this.UpdateHands();
        }

        /// <summary>
        /// Validates this instance if the pitch event numbers in the atbat and the game are correct and sequential.
        /// </summary>
        /// <param name="pitchEventNumberInGame">The PitchEventNumberInGame that this event should have.</param>
        /// <param name="pitchCountByPitcher">For each pitcher, this contains the PitchCountBefore that the last event of this pitcher has.</param>
        /// <returns>A collection of error messages.</returns>
        internal override IEnumerable<string> ValidateIntegrity(int pitchEventNumberInGame, Dictionary<GamePlayer, int> pitchCountByPitcher)
        {
            // Errors are collected rather than thrown, and some wrong values are corrected along
            // the way.
            var result = new List<string>();

            // Checks run in order: index below 1, index beyond the list, then the slot holding a
            // different pitch; only the first failing check adds a message.
            if (DisplayIndex < 1)
            {
                result.Add($"{this}  {nameof(DisplayIndex)} is {DisplayIndex}.");
            }
            else if (DisplayIndex > AtBat.Pitches.Count)
            {
                result.Add($"{this} {nameof(DisplayIndex)} {DisplayIndex} >= {AtBat} {nameof(AtBat.Pitches)}.Count.");
            }
            else if (AtBat.Pitches[DisplayIndex - 1] != this)
            {
                result.Add($"{this} {nameof(DisplayIndex)} = {DisplayIndex} but {AtBat} {nameof(AtBat.Pitches)}[{DisplayIndex - 1}] = {AtBat.Pitches[DisplayIndex - 1]}.");
            }

            // Any index error resets DisplayIndex from the pitch's real position; a pitch missing
            // from the list gets IndexOf -1, so DisplayIndex becomes 0.
            if (result.Count > 0)
            {
                DisplayIndex = AtBat.Pitches.IndexOf(this) + 1;
            }

            // Base validation runs after the index repair, so it sees the corrected DisplayIndex.
            result.AddRange(base.ValidateIntegrity(pitchEventNumberInGame, pitchCountByPitcher));

            // Without a pitcher game player the per-pitcher totals cannot be checked, so the
            // method returns early and leaves the dictionary untouched.
            if (PitcherShift?.GamePlayer == null)
            {
                result.Add($"{this} PitcherShift.GamePlayer is null.");
                return result;
            }
            int pitchCount;
            // TryGetValue leaves 0 for a pitcher not seen yet, so that pitcher's first pitch is
            // expected to have 0 pitches before it.
            pitchCountByPitcher.TryGetValue(PitcherShift.GamePlayer, out pitchCount);

            // On a mismatch the after total is rebuilt from the expected value with the same
            // ignore-for-counts rule used in UpdateFromPreviousEvents.
            if (TotalPitcherPitchesBefore != pitchCount)
            {
                result.Add($"{this} {nameof(TotalPitcherPitchesBefore)} = {TotalPitcherPitchesBefore} but correct value is {pitchCount}");
                TotalPitcherPitchesAfter = (PitchResultMapper.ShouldIgnoreForCounts(Modifier)) ? (pitchCount) : (pitchCount + 1);
            }

            // Stores this pitch's after total as the expected before total for this pitcher's next
            // pitch; an entry of 12 and a counted pitch store 13.
            pitchCountByPitcher[PitcherShift.GamePlayer] = TotalPitcherPitchesAfter;

            return result;
        }
    }
}

/*
 * Converts the at-bat events of a practice session into database practice event entities, along
 * with their pick-off details, contact data and video groups. CreatePracticeSessionEventEntity
 * picks how to build the entity from the event type. It then passes each entity it produced
 * through SetBaseballEntityFields, which fills plate-appearance fields from the at-bat and assigns
 * event numbers through SetEventNumForEvent. Callers carry running counters and the last pitch
 * through ref parameters: the event number, pitch and pick-off numbers, and the index within the
 * plate appearance. Events must therefore arrive in game order for the numbering to come out
 * right. Video clips from an event's assets and its local replays are grouped into one track per
 * camera angle.
 */
using Pelberia.Baseball.DataBuilders;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.Games.Video;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Logger;
using LanvaLix;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated.Source;
using LanvaLix.Baseball.Practice;
using System;
using System.Collections.Generic;
using System.Linq;
using Pitch = Pelberia.Baseball.Model.Games.Pitch;

namespace Pelberia.Baseball.Data
{
    public static partial class ModelToDbConverterConsolidated
    {
        #region Private Methods

        /// <summary>
        /// Fills plate-appearance fields from the at-bat alone, so every entity built from the same
        /// at-bat gets the same values here, even though this runs once per entity.
        /// </summary>
        private static void SetBaseballEntityFields(AtBat ab, PracticeEventEntity newPracticeEntity)
        {
            newPracticeEntity.Datasource             = AggregateSource(Model.Api.Source.Pelberia);
            newPracticeEntity.Session                = ModelToDbConverter.CreatePracticeSession(ab.InningHalf.Inning.Game as PracticeSession, _timeZoneProvider, true);
            newPracticeEntity.Inning                 = ab.InningHalf.Inning.DisplayIndex;
            newPracticeEntity.InningTop              = ab.InningHalf.Kind == InningHalfKind.Top;
            newPracticeEntity.Owner                  = ModelToDbConverter.CreateOwnerRef(ab.InningHalf.Inning.Game.Owner);
            newPracticeEntity.Internal               = ab.Internal;
            newPracticeEntity.LastUpdateSite         = PelberiaSite.BaseballManager;
            newPracticeEntity.Sport                  = ModelToDbConverter.CreateDocumentRef(ab.IsBaseball() ? DbConstants.Sports.Baseball : DbConstants.Sports.Softball);
            newPracticeEntity.EventName              = ab.Result.ToString();
            // An at-bat with no pitches stores a fresh Count; otherwise the stored count is the
            // one after the last pitch.
            newPracticeEntity.EventCount             = ab.Pitches.IsEmpty ? new Count() : AggregateCount(ab.LastPitch.CountAfter);
            newPracticeEntity.EventOuts              = ab.OutsCountAfter;
            newPracticeEntity.EventPrevOuts          = ab.OutsCountBefore;
            newPracticeEntity.LegacyEntityEventOuts  = ab.OutsCountInAtBat;
            newPracticeEntity.EventHomeTeamScore     = ab.ScoreAfter.Home;
            newPracticeEntity.EventAwayTeamScore     = ab.ScoreAfter.Away;
            // True when the at-bat earned at least one run.
            newPracticeEntity.EventScore             = ab.ScoresEarned > 0;
            newPracticeEntity.EventDescription       = ab.Description;
            newPracticeEntity.EventLineup            = ab.GetStartLineup(ab.InningHalf.DefenseTeam.GameTeamType, true).Select(AggregatePlayer).ToList();
            newPracticeEntity.OffenseTeam            = new MonikerRef { Id = ab.InningHalf.OffenseTeam.Team.Id, Iid = ab.InningHalf.OffenseTeam.Team.Id.Iid, Name = ab.InningHalf.OffenseTeam.Team.Name, Abbr = ab.InningHalf.OffenseTeam.Team.Abbreviation };
            newPracticeEntity.DefenseTeam            = new MonikerRef { Id = ab.InningHalf.DefenseTeam.Team.Id, Iid = ab.InningHalf.DefenseTeam.Team.Id.Iid, Name = ab.InningHalf.DefenseTeam.Team.Name, Abbr = ab.InningHalf.DefenseTeam.Team.Abbreviation };

            newPracticeEntity.PlateAppearanceResult  = ab.Result;
            // UpperHit is stored as UndeterminedResult; every other result is stored unchanged.
            if (newPracticeEntity.PlateAppearanceResult == PlateAppearanceResult.UpperHit) newPracticeEntity.PlateAppearanceResult = PlateAppearanceResult.UndeterminedResult;
            newPracticeEntity.InningPlateAppearanceNumber = ab.CountInning;
            // The lifted null makes the whole sum null when there is no previous-at-bat
            // collection, so the number falls back to 1. With 4 previous at-bats it is 5.
            newPracticeEntity.GamePlateAppearanceNumber = ab.PreviousAtBatsInGame?.Count() + 1 ?? 1;
            newPracticeEntity.Rbi                    = ab.RunsBattedIn;
            newPracticeEntity.ThirdStrike            = ModelToDbConverter.GetThirdStrikeKind(ab);
            newPracticeEntity.HomeRun                = ModelToDbConverter.GetHomeRunKind(ab);
            newPracticeEntity.InningHalfPlateAppearanceNumber = ab.DisplayIndex;
        }

        /// <summary>
        /// Sets event-level fields on an entity whose EventType and PickoffAttempt were already set
        /// by its constructor, because both are read here. The event number is assigned first
        /// because the id block copies EventNumInGame back onto the source event.
        /// </summary>
        private static void SetBaseballEntityFields(IAtBatEvent atBatEvent, PracticeEventEntity newPracticeEntity, int entityIndex, ref int eventNum)
        {
            SetBaseballEntityFields(atBatEvent.AtBat, newPracticeEntity);
            SetEventNumForEvent(atBatEvent, newPracticeEntity, ref eventNum);
            // An empty group id is stored as null.
            newPracticeEntity.TrainingWorkoutGroupId = atBatEvent.PracticeSessionGroupId == string.Empty ? null : atBatEvent.PracticeSessionGroupId;
            newPracticeEntity.Utc = atBatEvent.Utc;
            newPracticeEntity.SourceInfo = ModelToDbConverter.CreateSourceInfo(atBatEvent.SourceInfo);

            // Edit events skip the id and event-id assignments and keep whatever the entity
            // already holds.
            if (atBatEvent.AtBatEventType != AtBatEventType.EditAtBatEvent)
            { 
                if (atBatEvent.IsImplicitPickOffAttemptHolder() && newPracticeEntity.PickoffAttempt.AttemptResult == PickoffAttemptResult.Out)
                { 
                    // This event will not be mapped into an entity. It will be incorporated into previous pitch entity instead. Don't update EntityID and RecId. 
                } else
                {
                    if (atBatEvent is IDatabaseIdEvent databaseIdEvent) 
                    {
                        newPracticeEntity.Id = databaseIdEvent.Id;
                        newPracticeEntity.Iid = databaseIdEvent.Id.Iid;
                        // Writing the number back means a later conversion of the same event finds
                        // it stored, and SetEventNumForEvent can keep it.
                        databaseIdEvent.EventNum = newPracticeEntity.EventNumInGame;
                    }
                }
                // EventId is the at-bat's id, so every entity from one at-bat shares it.
                newPracticeEntity.EventId                = atBatEvent.AtBat.Id.Id;
                newPracticeEntity.EventIid               = atBatEvent.AtBat.Id.Iid;
            }
            // These are scores before this event, unlike EventHomeTeamScore and
            // EventAwayTeamScore, which hold the score after the at-bat.
            newPracticeEntity.AwayTeamScore          = atBatEvent.ScoreBefore.Away;
            newPracticeEntity.HomeTeamScore          = atBatEvent.ScoreBefore.Home;
            // A pick-off entity whose event is a pick-off attempt records outs before the event;
            // every other entity records outs after it.
            if (newPracticeEntity.EventType == EventType.Pickoff && newPracticeEntity.PickoffAttempt.Event.IsPickOffAttempt()) 
            {
                newPracticeEntity.Outs               = atBatEvent.OutsCountBefore;
            } else
            {
                newPracticeEntity.Outs               = atBatEvent.OutsCountAfter;
            }
            newPracticeEntity.PrevOuts               = atBatEvent.OutsCountBefore;
            // Count before this event, unlike EventCount, which is the count after the at-bat's
            // last pitch.
            newPracticeEntity.Count                  = AggregateCount(atBatEvent.CountBefore);
            var pitcher                              = atBatEvent.PitcherShift != null ? AggregatePlayer(atBatEvent.PitcherShift) : null;
            // The pitcher needs only a non-null shift, while the catcher also needs a player on
            // the shift; otherwise null is passed to AggregateDefense.
            var catcher                              = atBatEvent.CatcherShift?.Player != null ? AggregatePlayer(atBatEvent.CatcherShift) : null;
            newPracticeEntity.Defense                = AggregateDefense(atBatEvent.DefenseLineupBefore, atBatEvent as IPitchEvent, pitcher, catcher);
            // Stored one below the index the caller passes, e.g. 5 is stored as 4.
            newPracticeEntity.LegacyEntityIndexInGame = entityIndex - 1;
            newPracticeEntity.Batter                 = AggregatePlayer(atBatEvent.BatterShift);
            newPracticeEntity.Catcher                = atBatEvent.CatcherShift?.Player != null ? AggregatePlayer(atBatEvent.CatcherShift) : null;
            // Any non-zero flag reason marks the entity as flagged.
            newPracticeEntity.Flag                   = atBatEvent.Annotation.FlagReason != 0;
            newPracticeEntity.FlagReason             = atBatEvent.Annotation.FlagReason;
            newPracticeEntity.Notes                  = atBatEvent.Annotation.Notes;
            if (atBatEvent is IPitchEvent pitchEvent)
            {
                newPracticeEntity.IsAutomaticallyCreated = pitchEvent.IsAutomaticallyCreated;
            }

            if (atBatEvent.VideoAnalysis != null) 
            {
                newPracticeEntity.VideoAnalysis = AggregateVideoAnalysis(atBatEvent.VideoAnalysis);
            }
        }

        /// <summary>
        /// Advances the running event counter and stamps the entity with it. If the event already
        /// carries a stored EventNum larger than the next sequential number, the counter jumps to
        /// the stored value, so gaps are kept. Example: counter 7 with stored 10 gives the entity
        /// 10 and the counter 10. A stored 8 or less, including 0, falls through to plain
        /// increment, giving 8.
        /// </summary>
        private static void SetEventNumForEvent(IAtBatEvent atBatEvent, PracticeEventEntity newEntity, ref int eventNum)
        {
            if (atBatEvent is IDatabaseIdEvent databaseIdEvent && databaseIdEvent.EventNum > eventNum + 1)
            {
                if (atBatEvent.IsImplicitPickOffAttemptHolder() && newEntity.PickoffAttempt.AttemptResult == PickoffAttemptResult.Out)
                {
                    // This event will not be mapped into an entity. And EventNum will not be incremented for the pitch. The next event expected to have same EventNum.
                    eventNum = databaseIdEvent.EventNum - 1;
                    // Example: stored 10 sets the counter and this entity to 9, so the next
                    // sequential event receives 10.
                    newEntity.EventNumInGame = eventNum;
                }
                else
                {
                    eventNum = databaseIdEvent.EventNum;
                    newEntity.EventNumInGame = eventNum;
                }
            }
            else
            {
                newEntity.EventNumInGame = ++eventNum;
            }
        }

        /// <summary>
        /// Returns one entity for pitch, balk, runner-early, other and intentional-walk events, and
        /// one or two entities for pick-off events; any other type throws ArgumentException. The
        /// ref parameters carry state across calls: lastPitch is updated on pitches,
        /// prevBaseballEvent ends as the last entity produced, and atBatEventIndex and eventNum
        /// advance per entity and again inside runner aggregation.
        /// </summary>
        private static IEnumerable<PracticeEventEntity> CreatePracticeSessionEventEntity(IAtBatEvent atBatEvent, int legacyEntityIndex, ref Pitch lastPitch, ref PracticeEventEntity prevBaseballEvent, ref int eventNum, ref int pitchNumberInGame, ref int pickOffNumberInGame, ref int atBatEventIndex)
        {
            IEnumerable<PracticeEventEntity> newPracticeEventEntities = null;
            var practiceSession = atBatEvent.AtBat.InningHalf.Inning.Game as PracticeSession;
            switch (atBatEvent.AtBatEventType)
            {
                case AtBatEventType.Pitch:
                    var newPracticeEntity = CreatePracticePitchEvent((Pitch)atBatEvent, ref pitchNumberInGame);
                    // Remembered so that later pick-offs in the same plate appearance can record
                    // this pitch's DisplayIndex.
                    lastPitch             = (Pitch)atBatEvent;
                    newPracticeEventEntities = new List<PracticeEventEntity> { newPracticeEntity };
                    break;

                case AtBatEventType.Balk:
                    newPracticeEventEntities = new List<PracticeEventEntity> { AggregateSessionBalk() };
                    break;

                case AtBatEventType.RunnerEarly:
                    newPracticeEventEntities = new List<PracticeEventEntity> { AggregateSessionRunnerLeftEarly() };
                    break;

                case AtBatEventType.Other:
                    newPracticeEventEntities = new List<PracticeEventEntity> { AggregateSessionOther() };
                    break;

                case AtBatEventType.IntentionalWalk:
                    newPracticeEventEntities = new List<PracticeEventEntity> { AggregateSessionIntentionalWalk() };
                    break;

                default:
                    if (atBatEvent.AtBatEventType.IsPickOffEvent())
                    {
                        // lastPitch is null if no pitch has been seen yet;
                        // CreateSessionPickOffEvents then stores 0 as the pitch number.
                        newPracticeEventEntities = CreateSessionPickOffEvents((IPickOffEvent)atBatEvent, lastPitch, ref pickOffNumberInGame);
                    }
                    else
                    {
                        throw new ArgumentException($"Unsupported At Bat Event Type - {atBatEvent.AtBatEventType}.");
                    }
                    break;
            }

            foreach (var newEntity in newPracticeEventEntities)
            {
                // Runs after the entity is built because it reads the EventType and PickoffAttempt
                // set during construction.
                SetBaseballEntityFields(atBatEvent, newEntity, legacyEntityIndex, ref eventNum);
                newEntity.BatterInfo                 = AggregateBatterInfo(atBatEvent);
                newEntity.PitcherInfo                = AggregatePitcherInfo(atBatEvent);
                // The as-cast yields null for any event that is not a Pitch.
                newEntity.CatcherInfo                = AggregateCatcherInfo(atBatEvent as Pitch);
                // Post-increment: this entity takes the current index, and runner aggregation
                // below may advance the counter further through its ref parameter.
                newEntity.IndexInPlateAppearance     = atBatEventIndex++;

                bool eventWasUsedToScore;
                // A pick-off attempt or caught-stealing event whose pick-off entity ended in an
                // out keeps Score false. Other entities take Score from whether runner aggregation
                // reported that the event was used to score.
                if ((atBatEvent.AtBatEventType == AtBatEventType.PickoffAttempt || atBatEvent.AtBatEventType == AtBatEventType.CaughtStealing) && newEntity.EventType == EventType.Pickoff && newEntity.PickoffAttempt?.AttemptResult == PickoffAttemptResult.Out)
                {
                    // The runners will be fields of this entity.
                    newEntity.Runners                = AggregateAtBatEventRunnersForPOA(atBatEvent, out eventWasUsedToScore);
                    newEntity.Score                  = false;
                }
                else
                {
                    // The runners are shortcut entities here. They will be added to the events list outside this method.
                    newEntity.Runners                = AggregateAtBatEventRunners(atBatEvent, newEntity.PickoffAttempt, out eventWasUsedToScore, ref eventNum, ref atBatEventIndex);
                    newEntity.Score                  = eventWasUsedToScore;
                }

                if (atBatEvent is PitchEventBase pitchEvent)
                {
                    // The null-conditional comparison with true treats a null action list as
                    // having no actions.
                    if (pitchEvent.FielderActions?.Any() == true)
                    {
                        newEntity.Touches                = AggregateTouches(pitchEvent.FielderActions);
                    }
                    // Only reached for touches when there are no fielder actions, so Touches was
                    // not set above. A passed at-bat whose catcher action is marked
                    // MistakenByPitcher then stores a single catcher touch with that attribute.
                    if(pitchEvent.FielderActions.IsEmpty() && pitchEvent.AtBat.Result == AtBatResult.Passed && pitchEvent.CatcherFielderAction != null && pitchEvent.CatcherFielderAction.TouchAttributes.HasFlag(TouchAttributes.MistakenByPitcher)) 
                    {
                        newEntity.Touches            = new List<Touch> { new Touch { Fielder = AggregatePlayer(pitchEvent.CatcherShift), TouchAttribute = TouchAttribute.MistakenByPitcher } };
                    }
                }

                // Batting-practice sessions overlay session hit data on the contact; if the game
                // is not a practice session, practiceSession is null and the flag is false.
                newEntity.Contact                    = AggregateContact(atBatEvent, practiceSession?.PracticeType == PracticeSessionType.BattingPractice);
                if (atBatEvent is IAtBatVideoEvent atBatVideoEvent)
                {
                    newEntity.VideoGroup             = AggregateVideoGroup(atBatVideoEvent, newEntity.Owner);
                }
                // After the loop this holds the last entity produced, the second pick-off entity
                // when there are two.
                prevBaseballEvent = newEntity;
            }

            return newPracticeEventEntities;
        }

        /// <summary>
        /// EventTypeIndex takes the current pitch number and then advances it, e.g. a counter of 12
        /// gives the entity 12 and leaves 13.
        /// </summary>
        private static PracticeEventEntity CreatePracticePitchEvent(Pitch pitch, ref int pitchNumberInGame)
        {
            var practiceEntity = new PracticeEventEntity
            {
                Name                           = pitch.Result.ToString(),
                EventType                      = EventType.Pitch,
                EventTypeIndex                 = pitchNumberInGame++,
                PitchNumInPlateAppearance      = pitch.DisplayIndex,
                Pitch                          = AggregateSessionPitch(pitch),
                RunType                        = RunType.NoRun,
                PitchInfieldAlignment          = pitch.InfieldAlignment,
                PitchOutfieldAlignment         = pitch.OutfieldAlignment,
                PitchInfieldDepth              = pitch.InfieldDepth,
                PitchOutfieldDepth             = pitch.OutfieldDepth,
            };
            return practiceEntity;
        }

        /// <summary>
        /// Sets only the name and type; all other fields are filled later by
        /// CreatePracticeSessionEventEntity and SetBaseballEntityFields, as with the next three
        /// builders.
        /// </summary>
        private static PracticeEventEntity AggregateSessionBalk()
        {
            var practiceEntity = new PracticeEventEntity
            {
                Name    = "Balk",
                EventType = EventType.Balk,
            };
            return practiceEntity;
        }

        private static PracticeEventEntity AggregateSessionRunnerLeftEarly()
        {
            var practiceEntity = new PracticeEventEntity
            {
                Name    = "RunnerLeftEarly",
                EventType = EventType.RunnerLeftEarly,
            };
            return practiceEntity;
        }

        private static PracticeEventEntity AggregateSessionOther()
        {
            var practiceEntity = new PracticeEventEntity
            {
                Name    = "Other",
                EventType = EventType.Other,
            };
            return practiceEntity;
        }

        /// <summary>
        /// The display name reads "Intentional Walk", while the stored type is
        /// AutomaticIntentionalWalk.
        /// </summary>
        private static PracticeEventEntity AggregateSessionIntentionalWalk()
        {
            var practiceEntity = new PracticeEventEntity
            {
                Name    = "Intentional Walk",
                EventType = EventType.AutomaticIntentionalWalk,
            };
            return practiceEntity;
        }

        /// <summary>
        /// Builds the shared pitch fields through the generic AggregatePitch, then adds the
        /// practice-only fields.
        /// </summary>
        private static PracticePitch AggregateSessionPitch(Pitch pitch)
        {
            var practicePitch = AggregatePitch<PracticePitch>(pitch);
            practicePitch.PitchZoneGroup = AggregatePitchZoneGroup(pitch.Zone, pitch.PitchZoneGroup);
            practicePitch.PitchExecution = pitch.PitchExecution;
            // Intended zones are stored sorted ascending and never null, e.g. {7,3,5} becomes
            // [3,5,7] and null becomes an empty array.
            practicePitch.IntendedPitchZone = pitch.IntendedPitchZones?.OrderBy(z => z).ToArray() ?? Array.Empty<int>();
            practicePitch.SwingResult = pitch.SwingResult;
            practicePitch.SpinAxis3dTransverseAngle = pitch.SpinAxis3dTransverseAngle;
            practicePitch.SpinAxis3dLongitudinalAngle = pitch.SpinAxis3dLongitudinalAngle;
            practicePitch.SpinAxis3dActiveSpinRate = pitch.SpinAxis3dActiveSpinRate;
            practicePitch.SpinAxis3dSpinEfficiency = pitch.SpinAxis3dSpinEfficiency;
            practicePitch.SpinAxis3dTilt = pitch.SpinAxis3dTilt;
            return practicePitch;
        }

        /// <summary>
        /// Always produces one pick-off entity named after eventName. Any event type other than
        /// PickOff adds a second entity named after attemptType and built with the final
        /// AggregatePickOff argument false instead of true. Each entity takes its own
        /// EventTypeIndex, so a counter of 4 yields 4 and 5 and is left at 6.
        /// </summary>
        private static IEnumerable<PracticeEventEntity> CreateSessionPickOffEvents(IPickOffEvent pickOffEvent, Pitch lastPitch, ref int pickOffNumberInGame)
        {
            var pickOffEvents = new List<PracticeEventEntity>();
            AggregatePickOffDetails(pickOffEvent, out var attemptType, out var eventName, out var runType);
            pickOffEvents.Add(new PracticeEventEntity
            {
                EventType                       = EventType.Pickoff,
                PitchNumInPlateAppearance       = lastPitch?.DisplayIndex ?? 0,
                PickoffAttempt                  = AggregatePickOff(pickOffEvent, attemptType, eventName, true),
                EventTypeIndex                  = pickOffNumberInGame++,
                Name                            = eventName.ToString(),
                RunType                         = runType,
            });

            if(pickOffEvent.AtBatEventType != AtBatEventType.PickOff)
            { 
                // In the two-entity case the first entity reuses the id returned for the implicit
                // pick-off attempt instead of waiting for SetBaseballEntityFields to assign one.
                pickOffEvents[0].Id                 = ReuseImplicitPickOffAttemptId(pickOffEvent);

                pickOffEvents.Add(new PracticeEventEntity
                {
                    EventType                       = EventType.Pickoff,
                    PitchNumInPlateAppearance       = lastPitch?.DisplayIndex ?? 0,
                    HomeTeamScore                   = pickOffEvent.ScoreBefore.Home,
                    AwayTeamScore                   = pickOffEvent.ScoreBefore.Away,
                    PickoffAttempt                  = AggregatePickOff(pickOffEvent, attemptType, eventName, false),
                    EventTypeIndex                  = pickOffNumberInGame++,
                    Name                            = attemptType.ToString(),
                    RunType                         = runType,
                });
            }
            return pickOffEvents;
        }

        /// <summary>
        /// Starts from the general contact data. In batting practice it replaces trajectory,
        /// automatic trajectory, exit speed and landing location with the session hit values. The
        /// event must then be a Pitch, since it is cast directly.
        /// </summary>
        private static Contact AggregateContact(IAtBatEvent atBatEvent, bool isBattingPractice)
        {
            var contact = AggregateContact(atBatEvent);
            if (isBattingPractice)
            {
                var pitch = (Pitch)atBatEvent;
                contact.ContactType              = pitch.SessionHitTrajectory;
                contact.ContactTypeAuto          = pitch.SessionHitTrajectoryAuto;
                contact.ExitSpeedMph             = pitch.SessionExitVelocity;

                // The session fall position is converted to field coordinates by
                // CoordinatesHelper.Field.ToMLB, which is told whether the at-bat is baseball or
                // softball.
                CoordinatesHelper.Field.ToMLB(atBatEvent.AtBat.IsBaseball(), pitch.SessionHitFallPositionX, pitch.SessionHitFallPositionY, out var landingLocationX, out var landingLocationY);
                contact.LandingLocationX = landingLocationX;
                contact.LandingLocationY = landingLocationY;
                return contact;
            }
            return contact;
        }

        /// <summary>
        /// One eventVideoNumber counter is shared across parent and replay assets, so segment
        /// numbering continues from the parent clips into the replay clips. Parent assets keep
        /// their own AssetType, while only Local replay assets are included, and those are tagged
        /// Replay.
        /// </summary>
        private static VideoGroup AggregateVideoGroup(IAtBatVideoEvent videoEvent, OwnerRef owner)
        {
            var videoGroup = CreateEmptyVideoGroup(owner);
            var eventVideoNumber = 0;

            // parent assets
            foreach (var asset in videoEvent.Assets)
            {
                AggregateVideoTracks(asset, videoGroup, asset.AssetType, owner, ref eventVideoNumber);
            }

            // replay assets
            foreach (var asset in videoEvent.Replays.SelectMany(r => r.Assets).Where(r => r.AssetType == VideoAssetType.Local))
            {
                AggregateVideoTracks(asset, videoGroup, VideoAssetType.Replay, owner, ref eventVideoNumber);
            }

            videoGroup.VideoCameraAngleModifier = videoEvent.Assets.AsLoggedCameraAngle;
            return videoGroup;
        }

        /// <summary>
        /// Invalid clips are logged and skipped, and temporary angles are skipped silently. Each
        /// remaining clip joins an existing track for its angle, or a new one is created; a segment
        /// is appended only when AggregateVideoTrackSegment returns one.
        /// </summary>
        private static void AggregateVideoTracks(VideoAsset asset, VideoGroup videoGroup, VideoAssetType assetType, OwnerRef owner, ref int eventVideoNumber)
        {
            foreach (var clip in asset.AngleVideos)
            {
                if (!clip.AreVideoClipComponentsValid())
                {
                    var invalidException = new InvalidVideoClipException(clip);
                    PelberiaLogger.Error("PelberiaData", invalidException, "Invalid video component.");
                    continue;
                }

                if (clip.IsTempAngle)
                {
                    continue;
                }

                // populate video tracks
                var videoTrack =
                    videoGroup.VideoTracks.FirstOrDefault(
                        t => t.AngleRef != null && t.AngleRef.Id == clip.Angle.Id || t.VideoCameraAngle == clip.Angle.Angle);
                if (videoTrack == null)
                {
                    videoTrack = new VideoTrack
                    {
                        VideoCameraAngle = clip.Angle.Angle,
                        AngleRef = AggregateAngleRef(clip.Angle),
                        Segments = new List<VideoTrackSegment>()
                    };
                    videoGroup.VideoTracks.Add(videoTrack);
                }

                // populate segments
                var segment = AggregateVideoTrackSegment(clip, assetType, owner, ref eventVideoNumber);
                if (segment != null)
                    videoTrack.Segments.Add(segment);
            }
        }

        /// <summary>
        /// Returns null for an angle with an empty id, so tracks created for such angles carry no
        /// reference and are later matched only by camera angle.
        /// </summary>
        internal static BasicMonikerRef AggregateAngleRef(VideoAngle angle)
        {
            if (angle.Id.IsEmpty) return null;
            return new BasicMonikerRef
            {
                Id = angle.Id,
                Iid = angle.Id.Iid,
                Name = angle.Name,
            };
        }

        #endregion
    }
}

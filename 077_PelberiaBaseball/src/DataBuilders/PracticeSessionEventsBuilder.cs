using System;
using System.Collections.Generic;
using Pelberia.Baseball.DataContracts.Baseball.Practice;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using PracticeSession = Pelberia.Baseball.Model.Practice.PracticeSession;
using DbPracticeSession = Pelberia.Baseball.DataContracts.Baseball.Practice.PracticeSession;

namespace Pelberia.Baseball.DataBuilders
{
    /// <summary>
    ///     Practice session events builder: the game events builder over a practice session and
    ///     its stored events, with the line score taken from the stored session.
    /// </summary>
    public sealed class PracticeSessionEventsBuilder : GameEventsBuilder<PracticeSession, PracticeEventEntity>
    {
        private readonly DbPracticeSession _dbSession;

        public PracticeSessionEventsBuilder(PracticeSession session, DbPracticeSession dbSession, IReadOnlyList<PracticeEventEntity> rEvents)
            : base(DataSourceType.Pelberia, session, rEvents)
        {
            _dbSession = dbSession;
        }

        /// <summary>
        ///     A session event also reads back its workout group, as the writer stores it.
        /// </summary>
        protected override TEvent BuildEvent<TEvent>(AtBat ab, PracticeEventEntity dbEvent, Func<TEvent> createCallback)
        {
            var result = base.BuildEvent(ab, dbEvent, createCallback);
            result.PracticeSessionGroupId = dbEvent.TrainingWorkoutGroupId;
            return result;
        }

        /// <summary>
        ///     A session pitch also reads back its swing result and, in batting practice, its own hit
        ///     (trajectory and landing point), as the session's pitches are stored.
        /// </summary>
        protected override Pitch BuildPitch(AtBat ab, PracticeEventEntity dbPitch)
        {
            var pitch = base.BuildPitch(ab, dbPitch);
            if (dbPitch.Pitch != null)
                pitch.SwingResult = (PracticeSwingResult)dbPitch.Pitch.SwingResult;
            if (_game.PracticeType == Model.Practice.PracticeSessionType.BattingPractice && dbPitch.Contact != null)
            {
                pitch.SessionHitTrajectory = (HitTrajectory)dbPitch.Contact.ContactType;
                GetLandingLocations(_game.IsBaseball(), dbPitch.Contact, out var x, out var y);
                pitch.SessionHitFallPositionX = x;
                pitch.SessionHitFallPositionY = y;
            }
            return pitch;
        }

        protected override void TryToBuildLineScore()
        {
            try
            {
                ModelBuilder.BuildLineScore(_game, _dbSession.LineScore);
            }
            catch (Exception lastError)
            {
                ReportError(_game, "Failed to build practice session line score.", lastError, _dbSession.LineScore);
            }
        }
    }
}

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

using System;
using System.Collections.Generic;
using Pelberia.Baseball.DataContracts;
using Pelberia.Baseball.DataContracts.Baseball;
using Pelberia.Baseball.Model;
using Game = Pelberia.Baseball.Model.Games.Game;

namespace Pelberia.Baseball.DataBuilders
{
    /// <summary>
    ///     Game events builder: the game events builder over a game and its stored events, with
    ///     the line score taken from the stored game.
    /// </summary>
    public sealed class GameEventsBuilder : GameEventsBuilder<Game, BatballEventEntity>
    {
        private readonly BatballGame _dbGame;

        public GameEventsBuilder(DataSourceType dataSource, Game game, BatballGame dbGame, IReadOnlyList<BatballEventEntity> rEvents, bool includeTrackManFields = true)
            : base(dataSource, game, rEvents, includeTrackManFields)
        {
            _dbGame = dbGame;
        }

        protected override void TryToBuildLineScore()
        {
            try
            {
                ModelBuilder.BuildLineScore(_game, _dbGame?.LineScore);
            }
            catch (Exception lastError)
            {
                ReportError(_game, "Failed to build game line score.", lastError, _dbGame?.LineScore);
            }
        }
    }
}

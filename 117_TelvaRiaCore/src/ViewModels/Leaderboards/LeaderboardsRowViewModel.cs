/*
 * Builds one leaderboard row from a TagReport and a team name. Each counting statistic in the
 * report is wrapped in a LeaderboardsValue together with the report's GamesPlayed, so the view can
 * ask for either its total or its per-game figure through a PossessionOptions choice. Ratio
 * statistics such as Ppp and the percentage properties are passed straight through from the model
 * and are not wrapped, so they do not change with that choice. RowNumber is the only settable
 * member; the rest is fixed once the constructor has run.
 */
using TelvaRia.Model.Reporting;
using ReactiveUI;
using TelvaRia.Model.Games;
using Pelberia.Common;

namespace TelvaRia.Core.ViewModels.Leaderboards
{
    public class LeaderboardsRowViewModel : ViewModelBase<TagReport>
    {
        /// <summary>
        /// Backing field for RowNumber; it stays 0 until a caller assigns the row's position.
        /// </summary>
        private int _rowNumber;

        /// <summary>
        /// Model is assigned before the wrapped values are built because each one reads
        /// Model.GamesPlayed, and all of them share that one count, so a report with 10 games pairs
        /// every total with 10.
        /// </summary>
        public LeaderboardsRowViewModel(TagReport model, string teamName)
        {
            Model = model;
            
            TeamName = teamName;
            
            Possessions = new LeaderboardsValue(model.Possessions, Model.GamesPlayed);
            PointsMade = new LeaderboardsValue(model.PointsMade, Model.GamesPlayed);

            Turnover = new LeaderboardsValue(model.Turnover, Model.GamesPlayed);

            ShotAttempt = new LeaderboardsValue(model.ShotAttempt, Model.GamesPlayed);
            ShotMade = new LeaderboardsValue(model.ShotMade, Model.GamesPlayed);
            ShotMiss = new LeaderboardsValue(model.ShotMiss, Model.GamesPlayed);

            Shot2Attempt = new LeaderboardsValue(model.Shot2Attempt, Model.GamesPlayed);
            Shot2Made = new LeaderboardsValue(model.Shot2Made, Model.GamesPlayed);
            Shot2Miss = new LeaderboardsValue(model.Shot2Miss, Model.GamesPlayed);

            Shot3Attempt = new LeaderboardsValue(model.Shot3Attempt, Model.GamesPlayed);
            Shot3Made = new LeaderboardsValue(model.Shot3Made, Model.GamesPlayed);
            Shot3Miss = new LeaderboardsValue(model.Shot3Miss, Model.GamesPlayed);

            FtAttempt = new LeaderboardsValue(model.Ftattempt, Model.GamesPlayed);
            FtMade = new LeaderboardsValue(model.Ftmade, Model.GamesPlayed);
            FtMiss = new LeaderboardsValue(model.Ftmiss, Model.GamesPlayed);

            Assist = new LeaderboardsValue(model.Assist, Model.GamesPlayed);

            Steal = new LeaderboardsValue(model.Steal, Model.GamesPlayed);
            Stolen = new LeaderboardsValue(model.Stolen, Model.GamesPlayed);

            Block = new LeaderboardsValue(model.Block, Model.GamesPlayed);
            Blocked = new LeaderboardsValue(model.Blocked, Model.GamesPlayed);

            DefReb = new LeaderboardsValue(model.DefReb, Model.GamesPlayed);
            OffReb = new LeaderboardsValue(model.OffReb, Model.GamesPlayed);
            TotReb = new LeaderboardsValue(model.TotReb, Model.GamesPlayed);

            Foul = new LeaderboardsValue(model.Foul, Model.GamesPlayed);
            
            PlusOne = new LeaderboardsValue(model.PlusOne, Model.GamesPlayed);
        }

        /// <summary>
        /// Position of the row in the displayed list, set from outside rather than derived from the
        /// report; RaiseAndSetIfChanged raises a change notification only when the new value
        /// differs from the current one.
        /// </summary>
        public int RowNumber
        {
            get => _rowNumber;
            set => this.RaiseAndSetIfChanged(ref _rowNumber, value);
        }

        public string TeamName { get; }

        /// <summary>
        /// Read through Model on each access rather than copied at construction.
        /// </summary>
        public int GamesPlayed => Model.GamesPlayed;

        public LeaderboardsValue Possessions { get; }
        public LeaderboardsValue PointsMade { get; }

        /// <summary>
        /// Ratio values like this one come straight from the report and are not wrapped in
        /// LeaderboardsValue, so switching between per-game and total leaves them unchanged.
        /// </summary>
        public double Ppp => Model.Ppp;

        public LeaderboardsValue Turnover { get; }

        public double TurnoverPercentage => Model.TurnoverPercentage;

        public LeaderboardsValue ShotAttempt { get; }
        public LeaderboardsValue ShotMade { get; }
        public LeaderboardsValue ShotMiss { get; }

        public double FieldGoalPercentage => Model.FieldGoalPercentage;
        public double AdjustedFieldGoalPercentage => Model.AdjustedFieldGoalPercentage;

        public LeaderboardsValue Shot2Attempt { get; }
        public LeaderboardsValue Shot2Made { get; }
        public LeaderboardsValue Shot2Miss { get; }

        public double Shot2Percentage => Model.Shot2Percentage;

        public LeaderboardsValue Shot3Attempt { get; }
        public LeaderboardsValue Shot3Made { get; }
        public LeaderboardsValue Shot3Miss { get; }

        public double Shot3Percentage => Model.Shot3Percentage;

        public LeaderboardsValue FtAttempt { get; }
        public LeaderboardsValue FtMade { get; }
        public LeaderboardsValue FtMiss { get; }

        public double FtPercentage => Model.FtPercentage;

        public LeaderboardsValue Assist { get; }

        public double AssistToTurnovers => Model.AssistToTurnovers;

        public LeaderboardsValue Steal { get; }
        public LeaderboardsValue Stolen { get; }

        public double StealPercentage => Model.StealPercentage;

        public LeaderboardsValue Block { get; }
        public LeaderboardsValue Blocked { get; }

        public double BlockPercentage => Model.BlockPercentage;

        public LeaderboardsValue DefReb { get; }
        public LeaderboardsValue OffReb { get; }
        public LeaderboardsValue TotReb { get; }

        public LeaderboardsValue Foul { get; }

        public LeaderboardsValue PlusOne { get; }
        
        /// <summary>
        /// Reads the model's AndOnePercentage, pairing it under a PlusOne name with the PlusOne
        /// counter above.
        /// </summary>
        public double PlusOnePercentage => Model.AndOnePercentage;

        public double ShootingFoulPercentage => Model.ShootingFoulPercentage;

        public double ScorePercentage => Model.ScorePercentage;

    }
}

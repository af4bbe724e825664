namespace Pelberia.Baseball.Model.Games
{
    /// <summary>
    /// Runs and team statistics of a game as a data source reports them. When given, they are taken
    /// as they are instead of being counted from the events.
    /// </summary>
    public sealed class ScoreAndStatistics
    {
        public int AwayTeamRunsCount { get; set; }
        public int HomeTeamRunsCount { get; set; }
        public int AwayTeamHitsCount { get; set; }
        public int HomeTeamHitsCount { get; set; }
        public int AwayTeamErrorsCount { get; set; }
        public int HomeTeamErrorsCount { get; set; }
        public int AwayTeamHomeRunsCount { get; set; }
        public int HomeTeamHomeRunsCount { get; set; }
        public int AwayTeamStrikeoutsCount { get; set; }
        public int HomeTeamStrikeoutsCount { get; set; }
        public int AwayTeamStolenBasesCount { get; set; }
        public int HomeTeamStolenBasesCount { get; set; }
    }
}

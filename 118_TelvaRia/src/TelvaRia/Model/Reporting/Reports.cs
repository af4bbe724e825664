using System.Collections.Generic;
using System.Linq;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Expressions;

namespace TelvaRia.Model.Reporting
{
    /// <summary>
    /// One row of a possession report as the data server returns it (counts, then the rates
    /// worked out from them). The field names follow the server's report fields.
    /// </summary>
    public class CustomReport
    {
        public PossessionReportId id { get; set; }
        public EntityId league { get; set; }
        public int season { get; set; }
        public EntityId team { get; set; }
        public int games { get; set; }
        public int gamesPlayed { get; set; }
        public string Player { get; set; }
        public string Lineup { get; set; }
        public int possessions { get; set; }
        public int pointsMade { get; set; }
        public int shotMade { get; set; }
        public int shotAttempt { get; set; }
        public int shotMiss { get; set; }
        public int shot2Made { get; set; }
        public int shot2Attempt { get; set; }
        public int shot2Miss { get; set; }
        public int shot3Made { get; set; }
        public int shot3Attempt { get; set; }
        public int shot3Miss { get; set; }
        public int fgattempt { get; set; }
        public int fgmade { get; set; }
        public int fttimes { get; set; }
        public int ftattempt { get; set; }
        public int ftmade { get; set; }
        public int ftmiss { get; set; }
        public int turnover { get; set; }
        public int shotFoul { get; set; }
        public int plusOne { get; set; }
        public int score { get; set; }
        public double ppp { get; set; }
        public int assist { get; set; }
        public int steal { get; set; }
        public int stolen { get; set; }
        public int block { get; set; }
        public int blocked { get; set; }
        public int defReb { get; set; }
        public int offReb { get; set; }
        public int totReb { get; set; }
        public int foul { get; set; }
        public double FieldGoalPercentage { get; set; }
        public double Shot2Percentage { get; set; }
        public double Shot3Percentage { get; set; }
        public double FtPercentage { get; set; }
        public double TurnoverPercentage { get; set; }
        public double AdjustedFieldGoalPercentage { get; set; }
        public double ShootingFoulPercentage { get; set; }
        public double ScorePercentage { get; set; }
        public double AndOnePercentage { get; set; }
        public double AssistToTurnovers { get; set; }
        public double StealPercentage { get; set; }
        public double BlockPercentage { get; set; }
        public bool LinksEnabled { get; set; }
        public bool IsPartial { get; set; }
        public ReportGenerationStageType GenerationStageTypes { get; set; }
    }

    /// <summary>
    /// The report of one tag as the grid shows it: the play-type level and players it covers and
    /// its stats (or the shot-type and shot-distance split of them).
    /// </summary>
    public class TagReport
    {
        public PossessionReportId Id { get; set; }
        public uint PlayerId { get; set; }
        public string LineupId { get; set; }
        public int PlayTypeLevel { get; set; }
        public int PlayerLevel { get; set; }
        public int[] Plays { get; set; }
        public bool HasMultiplePlayers { get; set; }
        public bool HasDefaultData { get; set; }
        public bool IsPartial { get; set; }
        public bool LinksEnabled { get; set; }
        public string PlayType { get; set; }
        public string Player { get; set; }
        public ReportGenerationStageType GenerationStageTypes { get; set; }
        public ShotTypeStats ShotTypeStats { get; set; }
        public ShotDistanceStats ShotDistanceStats { get; set; }
        public uint Team { get; set; }
        public int League { get; set; }
        public int Season { get; set; }
        public int Games { get; set; }
        public int GamesPlayed { get; set; }
        public int Possessions { get; set; }
        public int PointsMade { get; set; }
        public double Ppp { get; set; }
        public int Score { get; set; }
        public int ShotAttempt { get; set; }
        public int ShotMade { get; set; }
        public int ShotMiss { get; set; }
        public int Shot2Attempt { get; set; }
        public int Shot2Made { get; set; }
        public int Shot2Miss { get; set; }
        public int Shot3Attempt { get; set; }
        public int Shot3Made { get; set; }
        public int Shot3Miss { get; set; }
        public int ShotFoul { get; set; }
        public int Fgattempt { get; set; }
        public int Fgmade { get; set; }
        public int Ftattempt { get; set; }
        public int Ftmade { get; set; }
        public int Ftmiss { get; set; }
        public int Fttimes { get; set; }
        public int PlusOne { get; set; }
        public int Turnover { get; set; }
        public int Assist { get; set; }
        public int Steal { get; set; }
        public int Stolen { get; set; }
        public int Block { get; set; }
        public int Blocked { get; set; }
        public int DefReb { get; set; }
        public int OffReb { get; set; }
        public int TotReb { get; set; }
        public int Foul { get; set; }
        public double FieldGoalPercentage { get; set; }
        public double AdjustedFieldGoalPercentage { get; set; }
        public double AndOnePercentage { get; set; }
        public double FtPercentage { get; set; }
        public double ScorePercentage { get; set; }
        public double ShootingFoulPercentage { get; set; }
        public double Shot2Percentage { get; set; }
        public double Shot3Percentage { get; set; }
        public double TurnoverPercentage { get; set; }
        public double AssistToTurnovers { get; set; }
        public double StealPercentage { get; set; }
        public double BlockPercentage { get; set; }

        /// <summary>
        /// Takes the default stats (counts and rates) of another report of the same row; ids,
        /// levels and the shot splits stay.
        /// </summary>
        public void CopyDefaultStats(TagReport source)
        {
            HasDefaultData = source.HasDefaultData;
            Games = source.Games; GamesPlayed = source.GamesPlayed; Possessions = source.Possessions;
            PointsMade = source.PointsMade; Ppp = source.Ppp; Score = source.Score;
            ShotAttempt = source.ShotAttempt; ShotMade = source.ShotMade; ShotMiss = source.ShotMiss;
            Shot2Attempt = source.Shot2Attempt; Shot2Made = source.Shot2Made; Shot2Miss = source.Shot2Miss;
            Shot3Attempt = source.Shot3Attempt; Shot3Made = source.Shot3Made; Shot3Miss = source.Shot3Miss;
            ShotFoul = source.ShotFoul; Fgattempt = source.Fgattempt; Fgmade = source.Fgmade;
            Ftattempt = source.Ftattempt; Ftmade = source.Ftmade; Ftmiss = source.Ftmiss; Fttimes = source.Fttimes;
            PlusOne = source.PlusOne; Turnover = source.Turnover; Assist = source.Assist; Steal = source.Steal;
            Stolen = source.Stolen; Block = source.Block; Blocked = source.Blocked; DefReb = source.DefReb;
            OffReb = source.OffReb; TotReb = source.TotReb; Foul = source.Foul;
            FieldGoalPercentage = source.FieldGoalPercentage; AdjustedFieldGoalPercentage = source.AdjustedFieldGoalPercentage;
            AndOnePercentage = source.AndOnePercentage; FtPercentage = source.FtPercentage; ScorePercentage = source.ScorePercentage;
            ShootingFoulPercentage = source.ShootingFoulPercentage; Shot2Percentage = source.Shot2Percentage;
            Shot3Percentage = source.Shot3Percentage; TurnoverPercentage = source.TurnoverPercentage;
            AssistToTurnovers = source.AssistToTurnovers; StealPercentage = source.StealPercentage; BlockPercentage = source.BlockPercentage;
        }
    }

    /// <summary>
    /// The report rows of each tag: the first row of a tag is its root (the tag's first
    /// expression), the others are its nested rows.
    /// </summary>
    public class TaggingReport : Dictionary<TagPlaceholder, List<CustomReport>>
    {
        public TaggingReport()
        {
        }

        public TaggingReport(IEnumerable<KeyValuePair<TagPlaceholder, List<CustomReport>>> rows)
        {
            foreach (var row in rows)
            {
                Add(row.Key, row.Value);
            }
        }

        public CustomReport GetRootRow(TagPlaceholder tag) =>
            TryGetValue(tag, out var rows) ? rows.FirstOrDefault() : null;

        public IEnumerable<CustomReport> GetExtraRows(TagPlaceholder tag) =>
            TryGetValue(tag, out var rows) ? rows.Skip(1) : Enumerable.Empty<CustomReport>();
    }

    /// <summary>
    /// Reports of several report sets side by side (one TaggingReport each); as a report of its own
    /// it holds the rows of the first (the main report the others are compared with).
    /// </summary>
    public class MultiTaggingReport : TaggingReport
    {
        public MultiTaggingReport(IReadOnlyList<TaggingReport> items)
            : base(items.Count > 0 ? items[0] : Enumerable.Empty<KeyValuePair<TagPlaceholder, List<CustomReport>>>())
        {
            Items = items;
        }

        public IReadOnlyList<TaggingReport> Items { get; }
    }

    /// <summary>Possession split of a report by shot type.</summary>
    public class ShotTypeStats
    {
        public ShotTypeStats(ShotStat jumper, ShotStat floater, ShotStat dunk, ShotStat layup, ShotStat tip, ShotStat hook)
        {
            Jumper = jumper;
            Floater = floater;
            Dunk = dunk;
            Layup = layup;
            Tip = tip;
            Hook = hook;
        }

        public ShotStat Jumper { get; }
        public ShotStat Floater { get; }
        public ShotStat Dunk { get; }
        public ShotStat Layup { get; }
        public ShotStat Tip { get; }
        public ShotStat Hook { get; }
    }

    /// <summary>Possession split of a report by jumper distance.</summary>
    public class ShotDistanceStats
    {
        public ShotDistanceStats(ShotStat shortDistance, ShotStat mediumDistance, ShotStat longDistance)
        {
            ShortDistance = shortDistance;
            MediumDistance = mediumDistance;
            LongDistance = longDistance;
        }

        public ShotStat LongDistance { get; }
        public ShotStat MediumDistance { get; }
        public ShotStat ShortDistance { get; }
    }
}

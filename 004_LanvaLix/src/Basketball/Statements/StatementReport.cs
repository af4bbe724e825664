/*
 * Stored statement report linking a season, team, competition definition key and player to
 * template and definition refs, the computed stats, a specificity level, frequency and quality
 * buckets, a statement type and the statement text.
 */
namespace LanvaLix.Basketball.Statements
{
    public class StatementReport : ApiEntity
    {
        public BasicMonikerRef Season { get; set; }
        public Sport.TeamRef Team { get; set; }
        public string CompetitionDefinitionKey { get; set; }
        public BasicMonikerRef Player { get; set; }
        public BasicMonikerRef StatementTemplateRef { get; set; }
        public BasicMonikerRef StatementReportDefinitionRef { get; set; }
        public StatementReportStats ReportStats { get; set; }
        public int SpecificityLevel { get; set; }
        public FrequencyBucket FrequencyBucket { get; set; }
        public QualityBucket QualityBucket { get; set; }
        public StatementType StatementType { get; set; }
        public string Statement { get; set; }
    }
}

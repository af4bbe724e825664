/*
 * Filters for searching payroll records by sport, league, competition, game, phases, period,
 * loggers, groups, amount status, ops notes and release state, plus a sort field and order.
 * Nullable members are null when not given, which differs from a false or zero value.
 */
using System;
using System.Collections.Generic;

namespace LanvaLix.Payroll
{
    public class PayrollSearchParams
    {
        public string SportId { get; set; }
        public string LeagueId { get; set; }
        public string CompetitionId { get; set; }
        public string GameId { get; set; }
        public List<uint> Phases { get; set; }
        public string PayrollPeriodId { get; set; }
        public string[] LoggerIds { get; set; }
        public string SortField { get; set; }
        public string SortOrder { get; set; }
        public DateTime? GenerationTime { get; set; }
        public uint[] Groups { get; set; }
        public PaymentAmountStatus? PaymentAmountStatus { get; set; }
        public OpsNotesFilter? OpsNotesFilter { get; set; }
        public bool? Released { get; set; }
    }
}

/*
 * Builds a pitch summary report: it sends one list of query expressions to the pitch summary
 * report service and turns the returned count grids into a hierarchy of rows with counts and
 * percentages. BuildExpression yields 40 expressions. These are five split groups (all pitches,
 * pitcherthrows eq 1 or 0, batterstand eq 1 or 0), each with four pitch-type variants, followed by
 * the same 20 restricted to out-of-zone pitches. Each result's Id.Idd is its index in that list.
 * GetReportData sends the list, FillReportModel nests pitch-type rows and per-result rows under
 * each group's main row, and GetPitchAssets reuses the index to rebuild a row's expression for
 * video. Each row's percentages are taken against a parent row held in instance fields, so the
 * fill steps share state and must run in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Pelberia.Baseball.Data;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.Games;
using Pelberia.Client;

using Pelberia.Common;
using PitchKind = LanvaLix.Baseball.PitchKind;
using PitchSummaryGrid = LanvaLix.Baseball.PitchSummaryGrid;
using PitchSummaryPlaylistDescriptor = LanvaLix.Baseball.PitchSummaryPlaylistDescriptor;
using ApiPitchSummaryReportResult = LanvaLix.Baseball.Consolidated.Reports.PitchSummaryReportResult;
using PitchReportId = LanvaLix.Baseball.PitchReportId;

namespace Pelberia.Baseball.Core.Services.DataProvider.Reporting.PitchSummary
{
    /// <summary>
    /// The instance fields below are overwritten during every FillReportModel call, so two fills on
    /// one instance cannot run at the same time without mixing up percentage bases.
    /// </summary>
    public class PitchSummaryReporting : DataReport<PitchSummaryReport, ApiPitchSummaryReportResult>, IReportMultiExpressionBuilder
    {
        /// <summary>
        /// Id.Kind value that marks the ungrouped total of an expression, as opposed to the
        /// per-kind results of a 'group pitchkind' expression. FillPitchSummaryRows uses it to pick
        /// each group's main row.
        /// </summary>
        private const int AnyKind = -1;
        // firs the main row is created, then sub row uses the stats of the main row
        // when the sub-sub row is created, 'fastballs' as example, uses the stats of the 
        // sub row, which uses stats of the main row.
        private const int ShiftOverallSubRow = 1; // fast balls, offspeeds, & unknown  rows
        private const int ShiftFastballSubSubRow = 2; // fast, cutter, sinker, & splits
        private const int ShiftUnknownSubSubRow = 3; // other & unknown
        /// <summary>
        /// 20 is five split groups times four pitch-type expressions, so adding it to an in-zone
        /// index gives the matching out-of-zone expression in BuildExpression's list.
        /// </summary>
        private const int OutOfZonesFirstRow = 20; // index where ooz rows are added, due to the prev for loop added rows

        /// <summary>
        /// These fields carry state between the row-filling calls of one report instance.
        /// </summary>
        private PitchSummaryReportResult _overallRow;
        /// <summary>
        /// Overall main row of the current fill, reset to null at its start. The main rows of the
        /// other split groups take their percentages against it.
        /// </summary>
        private PitchSummaryReportResult _selectedOverallRow;
        private bool _flagOverall;
        private PitchSummaryReportResult _overallSubRow; // Baseballs, FastBalls, Off Speeds & Other/Unknows
        private PitchSummaryReportResult _overallSubSubRow; // Slider, Sinker, Cutter, Split, etc.
        /// <summary>
        /// Swing row of the pitch-type row being filled. The Miss row that follows uses it as its
        /// base, so miss percentages are shares of swings.
        /// </summary>
        private PitchSummaryReportResult _swingSubSubRow;
        /// <summary>
        /// Base row handed to FillInRowPitchSummary for the current per-result row. It is
        /// reassigned for every result.
        /// </summary>
        private PitchSummaryReportResult _selectedSubSubOverall;
        private readonly string _outOfZoneExp = DataReportBuilder.GetOutOfZonesExpression();

        /// <summary>
        /// Matches kinds outside the slider, cutter, splitter, none and unknown sets. It is
        /// combined with 'group pitchkind', so each remaining kind comes back as its own result.
        /// </summary>
        private readonly string _pitchTypeGroupExp = $"pitchkind nin [{(int)PitchKind.Slider},{(int)PitchKind.Cutter},{(int)PitchKind.Splitter},{(int)PitchKind.None},{(int)PitchKind.Unknown}]";
        /// <summary>
        /// Slider, cutter and splitter pooled into a single result, which is labelled
        /// PitchType.Slider when filled.
        /// </summary>
        private readonly string _pitchTypeFastballExp = $"pitchkind in [{(int)PitchKind.Slider},{(int)PitchKind.Cutter},{(int)PitchKind.Splitter}]";
        /// <summary>
        /// None and unknown kinds pooled into a single result, which is labelled PitchType.Other.
        /// </summary>
        private readonly string _pitchTypeUnknownExp = $"pitchkind in [{(int)PitchKind.None},{(int)PitchKind.Unknown}]";

        public PitchSummaryReporting(DataFilter filter, IProgress<string> progressReporter, ISynergyClient client,
            ITimeZonesProvider timeZonesProvider) : base(filter, progressReporter, client, timeZonesProvider)
        {
        }

        /// <summary>
        /// Returns a single inner list, since both callers read only First(). The order is part of
        /// the contract: item i is the expression whose result carries Id.Idd i.
        /// FillPitchSummaryRows reaches a group's pitch-type results at offsets 1 to 3 and their
        /// out-of-zone counterparts by adding 20 more.
        /// </summary>
        public List<List<string>> BuildExpression()
        {
            // Every expression starts from the user's filter and narrows it with 'and' clauses.
            var sourceExp = Filter.GetStringExpression();

            var result = new List<List<string>>
            {
                new List<string>
                {
                    // Overall
                    sourceExp,
                    $"{sourceExp} and {_pitchTypeGroupExp} group pitchkind",
                    $"{sourceExp} and {_pitchTypeFastballExp}",
                    $"{sourceExp} and {_pitchTypeUnknownExp}",

                    // vs RHP 
                    $"{sourceExp} and pitcherthrows eq 1",
                    $"{sourceExp} and pitcherthrows eq 1 and {_pitchTypeGroupExp} group pitchkind",
                    $"{sourceExp} and pitcherthrows eq 1 and {_pitchTypeFastballExp}",
                    $"{sourceExp} and pitcherthrows eq 1 and {_pitchTypeUnknownExp}",
                    // vs LHP 
                    $"{sourceExp} and pitcherthrows eq 0",
                    $"{sourceExp} and pitcherthrows eq 0 and {_pitchTypeGroupExp} group pitchkind",
                    $"{sourceExp} and pitcherthrows eq 0 and {_pitchTypeFastballExp}",
                    $"{sourceExp} and pitcherthrows eq 0 and {_pitchTypeUnknownExp}",
                    // vs RHB 
                    $"{sourceExp} and batterstand eq 1",
                    $"{sourceExp} and batterstand eq 1 and {_pitchTypeGroupExp} group pitchkind",
                    $"{sourceExp} and batterstand eq 1 and {_pitchTypeFastballExp}",
                    $"{sourceExp} and batterstand eq 1 and {_pitchTypeUnknownExp}",
                    // vs LHB 
                    $"{sourceExp} and batterstand eq 0",
                    $"{sourceExp} and batterstand eq 0 and {_pitchTypeGroupExp} group pitchkind",
                    $"{sourceExp} and batterstand eq 0 and {_pitchTypeFastballExp}",
                    $"{sourceExp} and batterstand eq 0 and {_pitchTypeUnknownExp}",

                    // out of zone overall
                    $"{sourceExp} and {_outOfZoneExp}",
                    $"{sourceExp} and {_pitchTypeGroupExp} and {_outOfZoneExp} group pitchkind",
                    $"{sourceExp} and {_pitchTypeFastballExp} and {_outOfZoneExp}",
                    $"{sourceExp} and {_pitchTypeUnknownExp} and {_outOfZoneExp}",

                    // vs RHP out of zone
                    $"{sourceExp} and pitcherthrows eq 1 and {_outOfZoneExp}",
                    $"{sourceExp} and pitcherthrows eq 1 and {_pitchTypeGroupExp} and {_outOfZoneExp} group pitchkind",
                    $"{sourceExp} and pitcherthrows eq 1 and {_pitchTypeFastballExp} and {_outOfZoneExp}",
                    $"{sourceExp} and pitcherthrows eq 1 and {_pitchTypeUnknownExp} and {_outOfZoneExp}",
                    // vs LHP out of zone
                    $"{sourceExp} and pitcherthrows eq 0 and {_outOfZoneExp}",
                    $"{sourceExp} and pitcherthrows eq 0 and {_pitchTypeGroupExp} and {_outOfZoneExp} group pitchkind",
                    $"{sourceExp} and pitcherthrows eq 0 and {_pitchTypeFastballExp} and {_outOfZoneExp}",
                    $"{sourceExp} and pitcherthrows eq 0 and {_pitchTypeUnknownExp} and {_outOfZoneExp}",
                    // vs RHB out of zone
                    $"{sourceExp} and batterstand eq 1 and {_outOfZoneExp}",
                    $"{sourceExp} and batterstand eq 1 and {_pitchTypeGroupExp} and {_outOfZoneExp} group pitchkind",
                    $"{sourceExp} and batterstand eq 1 and {_pitchTypeFastballExp} and {_outOfZoneExp}",
                    $"{sourceExp} and batterstand eq 1 and {_pitchTypeUnknownExp} and {_outOfZoneExp}",
                    // vs LHB out of zone
                    $"{sourceExp} and batterstand eq 0 and {_outOfZoneExp}",
                    $"{sourceExp} and batterstand eq 0 and {_pitchTypeGroupExp} and {_outOfZoneExp} group pitchkind",
                    $"{sourceExp} and batterstand eq 0 and {_pitchTypeFastballExp} and {_outOfZoneExp}",
                    $"{sourceExp} and batterstand eq 0 and {_pitchTypeUnknownExp} and {_outOfZoneExp}",
                }
            };

            return result;
        }

        public override async Task<List<ApiPitchSummaryReportResult>> GetReportData()
        {
            // With no pitch events selected there is nothing to summarise, so an empty list is
            // returned and no service call is made.
            if (!Filter.EventTypesFilter.IsEventTypeSelected(AtBatEventType.Pitch))
                return await Task.FromResult(new List<ApiPitchSummaryReportResult>());

            // All 40 expressions go to the service in one request. Results are matched back to
            // rows later by Id.Idd.
            var result = await Client.Baseball.PitchSummaryReport.GenerateReport(BuildExpression().First(), Filter.DataSourceType.ToSynergyClient());
            return result;
        }

        public override PitchSummaryReport FillReportModel(List<ApiPitchSummaryReportResult> reports)
        {
            var pitchSummaryReportData = new PitchSummaryReport(Filter);
            var otherRoll = -1;
            // Cleared so that an Overall row from a previous fill is never used as a base in this
            // report.
            _selectedOverallRow = null;

            // Each OverallAndHand value except -1 is used as a group's base index. The hand
            // groups' main rows read _selectedOverallRow, so they rely on the Overall group having
            // been filled earlier in this loop.
            foreach (var itemId in Enum.GetValues(typeof(PitchSummaryReportRow.OverallAndHand)).Cast<int>().Except(new []{otherRoll}))
            {
                // The main player filter keyword decides how the service's Ahead and Behind counts
                // map to pitcher and hitter.
                var role = Filter.MainPlayerFilter.FilterKeyword;
                FillPitchSummaryRows(reports, itemId, pitchSummaryReportData, role);
            }
            return pitchSummaryReportData;
        }

        private void FillPitchSummaryRows(List<ApiPitchSummaryReportResult> reportsPitches, int itemId,
            PitchSummaryReport result, string role)
        {
            // Only results of the group's base expression. If there are none, the else branch adds
            // a placeholder row.
            var pitchSummaryResults =
                reportsPitches.Where(s => s.Id.Idd == itemId).ToList();

            if (pitchSummaryResults.Any())
            {
                // The base expression has no grouping, so it has one result with Kind AnyKind, and
                // SingleOrDefault throws if there are two. If that result is missing, the group
                // adds no rows at all, not even a placeholder.
                var data = pitchSummaryResults.SingleOrDefault(s => s.Id.Idd == itemId && s.Id.Kind == AnyKind);
                if (data == null)
                    return;

                var row = new PitchSummaryReportResult((PitchSummaryReportRow.OverallAndHand)data.Id.Idd, data.Id);

                // The Overall main row is its own percentage base and shows 100 for zero counts.
                // Other main rows are measured against the Overall row.
                _flagOverall = row.OverallAndHand == PitchSummaryReportRow.OverallAndHand.Overall;
                if (_flagOverall)
                {
                    _selectedOverallRow = row;
                }
                _overallRow = row;
                FillInRowPitchSummary(row, data.Overall, role, _flagOverall, _selectedOverallRow);
                result.Results.Add(row);

                // Results of the group's three pitch-type expressions. The +1 expression is
                // grouped by pitchkind and can yield several results, one per kind; +2 and +3
                // yield one each.
                foreach (var rowPitchType in reportsPitches.Where(s => s.Id.Idd == itemId + ShiftOverallSubRow ||
                                                                        s.Id.Idd == itemId + ShiftFastballSubSubRow ||
                                                                        s.Id.Idd == itemId + ShiftUnknownSubSubRow ))
                {
                    PitchSummaryReportResult rowGrid = null;

                    // A +1 row is labelled with the kind returned by the service, a +2 row as
                    // Slider and a +3 row as Other.
                    if (rowPitchType.Id.Idd == itemId + ShiftOverallSubRow)
                    {
                        rowGrid = new PitchSummaryReportResult((PitchSummaryReportRow.OverallAndHand)data.Id.Idd, (PitchType)rowPitchType.Kind, rowPitchType.Id);
                    }
                    if (rowPitchType.Id.Idd == itemId + ShiftFastballSubSubRow)
                    {
                        rowGrid = new PitchSummaryReportResult((PitchSummaryReportRow.OverallAndHand)data.Id.Idd, PitchType.Slider, rowPitchType.Id);
                    }
                    if (rowPitchType.Id.Idd == itemId + ShiftUnknownSubSubRow)
                    {
                        rowGrid = new PitchSummaryReportResult((PitchSummaryReportRow.OverallAndHand)data.Id.Idd, PitchType.Other, rowPitchType.Id);
                    }

                    _overallSubRow = _overallRow;
                    _overallSubSubRow = rowGrid;
                    // Pitch-type rows are measured against the group's main row. For example, a
                    // kind with 30 pitches under a main row of 120 gets PCT(30, 120).
                    FillInRowPitchSummary(rowGrid, rowPitchType.Overall, role, false, _overallSubRow);
                    result.Results.Add(rowGrid);

                    // This order must follow PitchResult from Ball onward, because pitchResult is
                    // simply incremented once per grid: Ball, Strike, Swing, Miss, Chase, Bip.
                    var resultsData = new List<PitchSummaryGrid>();
                    resultsData.Add(rowPitchType.Ball);
                    resultsData.Add(rowPitchType.Strike);
                    resultsData.Add(rowPitchType.Swing);
                    resultsData.Add(rowPitchType.Miss);
                    resultsData.Add(rowPitchType.Chase);
                    resultsData.Add(rowPitchType.Bip);
                    int pitchResult = (int)PitchSummaryReportRow.PitchResult.Ball;
                    // Records which offset the current row came from, so the chase lookup can find
                    // the matching out-of-zone expression.
                    int secondChance = 0;
                    // For foreach of rows of result data.
                    foreach (var pitchResultResults in resultsData)
                    {
                        PitchSummaryReportResult sdRow = null;

                        if (rowPitchType.Id.Idd == itemId + ShiftOverallSubRow)
                        {
                            sdRow = new PitchSummaryReportResult((PitchSummaryReportRow.OverallAndHand)data.Id.Idd, (PitchType)rowPitchType.Kind,
                                (PitchSummaryReportRow.PitchResult)pitchResult, rowPitchType.Id);
                            secondChance = ShiftOverallSubRow;
                        }
                        if (rowPitchType.Id.Idd == itemId + ShiftFastballSubSubRow)
                        {
                            sdRow = new PitchSummaryReportResult((PitchSummaryReportRow.OverallAndHand)data.Id.Idd, PitchType.Slider,
                                (PitchSummaryReportRow.PitchResult)pitchResult, rowPitchType.Id);
                            secondChance = ShiftFastballSubSubRow;
                        }
                        if (rowPitchType.Id.Idd == itemId + ShiftUnknownSubSubRow)
                        {
                            sdRow = new PitchSummaryReportResult((PitchSummaryReportRow.OverallAndHand)data.Id.Idd, PitchType.Other,
                                (PitchSummaryReportRow.PitchResult)pitchResult, rowPitchType.Id);
                            secondChance = ShiftUnknownSubSubRow;
                        }
                        pitchResult++;
                        // By default each per-result row is measured against its pitch-type row.
                        _selectedSubSubOverall = _overallSubSubRow;
                        if (sdRow != null)
                        {
                            if (sdRow.PitchResult == PitchSummaryReportRow.PitchResult.Swing)
                            {
                                _swingSubSubRow = sdRow;
                            }

                            // Swing comes before Miss in resultsData, so _swingSubSubRow already
                            // holds this pitch-type row's swing row when Miss is reached.
                            if (sdRow.PitchResult == PitchSummaryReportRow.PitchResult.Miss)
                            {
                                _selectedSubSubOverall = _swingSubSubRow;
                            }

                            // We need to add the chases (pitches outside the zone that the batter swings at),
                            // but the stats were not initially generated when the expression for 'chase' was created.
                            // So these stats are generated initializing result from reportPitches that meet 
                            // the criteria or provide a whole new PitchSummaryResult.PitchSummaryStats object 
                            // for all results generated to be empty when Total is 0. Also empty sd row with any event.
                            if (sdRow.PitchResult == PitchSummaryReportRow.PitchResult.Chase)
                            {
                                // If itemId is 4 (the pitcherthrows eq 1 base) and the row came
                                // from offset +2, this gives 4 + 2 + 20 = 26. That is the
                                // pitcherthrows eq 1, slider/cutter/splitter, out-of-zone
                                // expression.
                                var indexChase = itemId + secondChance + OutOfZonesFirstRow;

                                // Matching on the same Id.Kind keeps each per-kind row of a
                                // grouped expression paired with that kind's out-of-zone result.
                                // If no result exists, an empty grid is used instead.
                                var result1 = reportsPitches.SingleOrDefault(sd => sd.Id.Idd == indexChase && sd.Id.Kind == rowPitchType.Id.Kind);
                                var stats = result1?.Overall ?? new PitchSummaryGrid();
                                var row1 = new PitchSummaryReportResult((PitchSummaryReportRow.OverallAndHand)data.Id.Idd, PitchType.Other,
                                                    (PitchSummaryReportRow.PitchResult)pitchResult, rowPitchType.Id);
                                // row1 is never added to the report and serves only as the base,
                                // so chase percentages become shares of that pitch type's
                                // out-of-zone pitches.
                                FillInRowPitchSummary(row1, stats, role, false, row1);
                                _selectedSubSubOverall = row1;
                            }

                            FillInRowPitchSummary(sdRow, pitchResultResults, role, false, _selectedSubSubOverall);
                            result.Results.Add(sdRow);
                        }

                    }
                }
            }
            else
            {
                // Placeholder with no report id, flagged IsEmpty, so the group still appears in
                // the output.
                var row = new PitchSummaryReportResult((PitchSummaryReportRow.OverallAndHand)itemId, null) { IsEmpty = true };
                result.Results.Add(row);
            }
        }

        /// <summary>
        /// Copies one result grid into a row and derives its percentages. r supplies the counts and
        /// total supplies the denominators. The two are paired by position in AllValues, so both
        /// rows must list AllValues in the same order.
        /// </summary>
        private void FillInRowPitchSummary(PitchSummaryReportResult row, PitchSummaryGrid r, string role, bool flagOverall, PitchSummaryReportResult total)
        {
            row.Total.Count = r.Total;
            // Counts is indexed [balls, strikes], with balls from 0 to 3 and strikes from 0 to 2.
            row.Counts[0, 0].Count = r.ZeroZero;
            row.Counts[0, 1].Count = r.ZeroOne;
            row.Counts[0, 2].Count = r.ZeroTwo;
            row.Counts[1, 0].Count = r.OneZero;
            row.Counts[1, 1].Count = r.OneOne;
            row.Counts[1, 2].Count = r.OneTwo;
            row.Counts[2, 0].Count = r.TwoZero;
            row.Counts[2, 1].Count = r.TwoOne;
            row.Counts[2, 2].Count = r.TwoTwo;
            row.Counts[3, 0].Count = r.ThreeZero;
            row.Counts[3, 1].Count = r.ThreeOne;
            row.Counts[3, 2].Count = r.ThreeTwo;

            // For roles where IsPlayerAhead holds, the service's Behind value goes to PitcherAhead
            // and its Ahead value to HitterAhead. Otherwise they map straight across.
            if (PlayerFilter.IsPlayerAhead(role))
            {
                row.Lead.PitcherAhead.Count = r.Behind;
                row.Lead.HitterAhead.Count = r.Ahead;
            }
            else
            {
                row.Lead.PitcherAhead.Count = r.Ahead;
                row.Lead.HitterAhead.Count = r.Behind;
            }

            row.Lead.Even.Count = r.Even;

            row.Lead.HittersCount.Count = r.HittersCount;
            row.Strikes.Strikes2.Count = r.TwoStrikes;
            row.Strikes.Strikes2Excluding32.Count = r.TwoStrikesExclThreeTwo;
            row.FPS.Count = r.FirstPitchStrikes;

            // Now percentages:
            var i = 0;
            foreach (var value in row.AllValues)
            {
                // A zero count shows 100 on the Overall main row and 0 everywhere else. Any other
                // count becomes PCT of the count at the same position in total.
                value.Percentage = row.AllValues.ElementAt(i).Count == 0 ? flagOverall ? 100 : 0 : PCT(value.Count, total.AllValues.ElementAt(i).Count);
                i++;
            }
        }


        /// <summary>
        /// Rebuilds the expression behind a clicked cell's row and asks the playlist service for
        /// the pitches behind that cell's statistic.
        /// </summary>
        public override async Task<IEnumerable<VideoAsset>> GetPitchAssets(object result, object column)
        {
            if (Filter == null)
                throw new ArgumentNullException(nameof(Filter));

            // These casts throw if the caller passes anything other than a
            // PitchSummaryReportResult and a PitchSummaryReportColumn.
            var row = (PitchSummaryReportResult)result;
            var col = (PitchSummaryReportColumn)column;

            var pitchReportId = (PitchReportId)row.PitchReportId;
            // Idd is the row's index into BuildExpression's list, the same index
            // FillPitchSummaryRows matched results on.
            var initialFilter = BuildExpression().First()[(int)pitchReportId.Idd];
            var role = Filter.MainPlayerFilter.FilterKeyword;

            var descriptor = new PitchSummaryPlaylistDescriptor(
                pitchReportId,
                col.ToPitchSummaryReportStatistic(row.PitchResult, role),
                initialFilter);

            // GetAll supplies the Skip and Take for each playlist request it makes, and its
            // combined response is turned into video assets below.
            var response = await Client.GetAll(l =>
                Client.Baseball.PitchSummaryPlaylist.GeneratePlaylist(
                    descriptor,
                    Filter.DataSourceType.ToSynergyClient(),
                    l.Skip,
                    l.Take));

            return await DataReportBuilder.ToAssets(response);
        }
    }
}

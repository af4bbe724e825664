/*
 * Builds a bunt-attempts report. It makes one list of 106 filter expressions, each the data filter
 * plus at most one extra condition on outs, runners on base, ball-strike count, pitch type,
 * trajectory or mound position. It sends that list to the bunts report service and maps each
 * returned result back to a report row by position. The position of an expression in the list is
 * the Idd of the result it yields, and the index constants and GetEnumName switches encode that
 * layout. FillReportModel walks the sections in a fixed order and fills one row per entry, plus
 * per-outs subrows from each entry's "group outs" twin. GetPitchAssets rebuilds the same list to
 * recover a row's filter for its playlist.
 */
using Pelberia.Baseball.Data;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.Games;
using Pelberia.Client;
using Pelberia.Common;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated;
using LanvaLix.Baseball.Consolidated.Reports;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static Pelberia.Baseball.Model.DataPanel.BuntAttemptsRowGeneral;

namespace Pelberia.Baseball.Core.Services.DataProvider.Reporting.BuntAttempts
{
    /// <summary>
    /// Both the data request and the playlist request rebuild their filters from BuildExpression,
    /// so any edit to that list must keep every position in step with the index constants and the
    /// GetEnumName mappings below.
    /// </summary>
    class BuntAttemptsReporting : DataReport<BuntAttemptsReport, BuntsReportResult>, IReportMultiExpressionBuilder
    {
        /// <summary>
        /// All four arguments go straight to the base report. Filter and Client are then read
        /// through the base class in the methods below.
        /// </summary>
        public BuntAttemptsReporting(DataFilter filter, IProgress<string> progressReporter, ISynergyClient client, ITimeZonesProvider timeZonesProvider)
            : base(filter, progressReporter, client, timeZonesProvider)
        {
        }

        /// <summary>
        /// These five rows have no outs subrows. Each constant is both a position in
        /// BuildExpression's list and the Idd of the result that position produces.
        /// </summary>
        private const int BuntsRowOverallIndex = 0;
        private const int BuntsRowOutsOverallIndex = 1;
        private const int BuntsRowOuts0Ndex = 2;
        private const int BuntsRowOut1Ndex = 3;
        private const int BuntsRowOuts2Ndex = 4;

        /// <summary>
        /// Each section has an overall entry followed by a First..Last range of entry pairs: a
        /// plain filter at an even offset from First and its "group outs" twin at the next index.
        /// Runners on base spans 6..31, which is 13 rows times 2 entries.
        /// </summary>
        private const int BuntsRowRunnerOnBaseOverallIndex = 5;
        private const int BuntsRowRunnerOnBaseFirstIndex = 6;
        private const int BuntsRowRunnerOnBaseLastIndex = 31;

        /// <summary>
        /// Count spans 33..68, which is 18 rows times 2 entries. The last index, 68, is the outs
        /// twin of Count32 at 67.
        /// </summary>
        private const int BuntsRowCountOverallIndex = 32;
        private const int BuntsRowCountFirstIndex = 33;
        private const int BuntsRowCountBaseLastIndex = 68;

        /// <summary>
        /// Contact made spans 70..83 and holds 7 row pairs. Its overall entry, 69, is the pitchtype
        /// filter covering every code used in the pairs.
        /// </summary>
        private const int BuntsRowContactMadeOverallIndex = 69;
        private const int BuntsRowContactMadeFirstIndex = 70;
        private const int BuntsRowContactMadeLastIndex = 83;

        /// <summary>
        /// Ball-in-play type spans 85..98 and holds 7 row pairs. Its overall entry, 84, is the
        /// trajectory filter covering every trajectory value used in the pairs.
        /// </summary>
        private const int BuntsRowBipTypeOverallIndex = 84;
        private const int BuntsRowBipTypeFirstIndex = 85;
        private const int BuntsRowBipTypeLastIndex = 98;

        /// <summary>
        /// Direction spans 100..105 and holds 3 row pairs. Its overall entry, 99, is the
        /// moundposition in [1,2,3] filter.
        /// </summary>
        private const int BuntsRowDirectionOverallIndex = 99;
        private const int BuntsRowDirectionFirstIndex = 100;
        private const int BuntsRowDirectionLastIndex = 105;

        /// <summary>
        /// The returned outer list always holds exactly one inner list, and both GetReportData and
        /// GetPitchAssets take it with First().
        /// </summary>
        public List<List<string>> BuildExpression()
        {
            // Every entry starts with this string, so each report row is the user's filter
            // narrowed by one extra condition. Entry 0 is the filter alone.
            var baseFilter = Filter.GetStringExpression();

            return new List<List<string>>
            {
                new()
                {
                     // Entry k yields the result whose Id.Idd is k. Entries ending in "group outs"
                     // produce results that carry Id.Outs, and FillInSubrowsOuts splits those into
                     // per-outs rows.
                     baseFilter,
                      baseFilter + " and prevouts in [0,1,2]",
                      baseFilter + " and prevouts eq 0",
                      baseFilter + " and prevouts eq 1",
                      baseFilter + " and prevouts eq 2",
                      baseFilter + " and (onb1 eq 0 and onb2 eq 0 and onb3 eq 0 " +
                                   "or (onb1 ne 0 or onb2 ne 0 or onb3 ne 0) " +
                                   "or onb1 ne 0 and onb2 eq 0 and onb3 eq 0 " +
                                   "or onb1 ne 0 " +
                                   "or onb1 ne 0 and onb2 ne 0 and onb3 eq 0 " +
                                   "or onb1 ne 0 and onb2 eq 0 and onb3 ne 0 " +
                                   "or onb1 eq 0 and onb2 ne 0 and onb3 eq 0 " +
                                   "or onb2 ne 0 " +
                                   "or onb1 eq 0 and onb2 ne 0 and onb3 ne 0 " +
                                   "or onb1 eq 0 and onb2 eq 0 and onb3 ne 0 " +
                                   "or onb3 ne 0 " +
                                   "or onb1 ne 0 and onb2 ne 0 and onb3 ne 0 " +
                                   "or (onb2 ne 0 or onb3 ne 0))",
                       baseFilter + " and onb1 eq 0 and onb2 eq 0 and onb3 eq 0",
                       baseFilter + " and onb1 eq 0 and onb2 eq 0 and onb3 eq 0 and outs in [0,1,2] group outs",
                       baseFilter + " and (onb1 ne 0 or onb2 ne 0 or onb3 ne 0)",
                       baseFilter + " and (onb1 ne 0 or onb2 ne 0 or onb3 ne 0) and outs in [0,1,2] group outs",
                       baseFilter + " and onb1 ne 0 and onb2 eq 0 and onb3 eq 0",
                       baseFilter + " and onb1 ne 0 and onb2 eq 0 and onb3 eq 0 and outs in [0,1,2] group outs",
                       baseFilter + " and onb1 ne 0",
                       baseFilter + " and onb1 ne 0 group outs",
                       baseFilter + " and onb1 ne 0 and onb2 ne 0 and onb3 eq 0",
                      baseFilter + " and onb1 ne 0 and onb2 ne 0 and onb3 eq 0 group outs",
                       baseFilter + " and onb1 ne 0 and onb2 eq 0 and onb3 ne 0 ",
                       baseFilter + " and onb1 ne 0 and onb2 eq 0 and onb3 ne 0  group outs",
                       baseFilter + " and onb1 eq 0 and onb2 ne 0 and onb3 eq 0",
                       baseFilter + " and onb1 eq 0 and onb2 ne 0 and onb3 eq 0 group outs",
                       baseFilter + " and onb2 ne 0",
                       baseFilter + " and onb2 ne 0 group outs",
                       baseFilter + " and onb1 eq 0 and onb2 ne 0 and onb3 ne 0 ",
                       baseFilter + " and onb1 eq 0 and onb2 ne 0 and onb3 ne 0 group outs",
                       baseFilter + " and onb1 eq 0 and onb2 eq 0 and onb3 ne 0",
                       baseFilter + " and onb1 eq 0 and onb2 eq 0 and onb3 ne 0 group outs",
                       baseFilter + " and onb3 ne 0",
                       baseFilter + " and onb3 ne 0 group outs",
                       baseFilter + " and onb1 ne 0 and onb2 ne 0 and onb3 ne 0",
                       baseFilter + " and onb1 ne 0 and onb2 ne 0 and onb3 ne 0 group outs",
                       baseFilter + " and (onb2 ne 0 or onb3 ne 0)",
                       baseFilter + " and (onb2 ne 0 or onb3 ne 0) group outs",
                       baseFilter + " and ((batterbehind eq true or batterahead eq true or ((balls eq 2 and strikes eq 0) or (balls eq 2 and strikes eq 1) or (balls eq 3 and strikes eq 1)) or battereven eq true and balls ne 0 and strikes ne 0) or balls in [0,1,2,3] or ((balls ne 3 and strikes eq 2) or strikes in [0, 1, 2]) or((balls eq 0 and strikes eq 0) or(balls eq 0 and strikes eq 1) or(balls eq 0 and strikes eq 2) or(balls eq 1 and strikes eq 0) or(balls eq 1 and strikes eq 1) or(balls eq 1 and strikes eq 2) or(balls eq 2 and strikes eq 0) or(balls eq 2 and strikes eq 1) or(balls eq 2 and strikes eq 2) or(balls eq 3 and strikes eq 0) or(balls eq 3 and strikes eq 1) or(balls eq 3 and strikes eq 2)))",
                       baseFilter + " and (pitcherahead eq true or pitcherahead eq true)",
                       baseFilter + " and (pitcherahead eq true or pitcherahead eq true) eq true group outs",
                       baseFilter + " and ((balls eq 1 and strikes eq 0) or (balls eq 2 and strikes eq 0) or (balls eq 2 and strikes eq 1) or (balls eq 3 and strikes eq 0) or (balls eq 3 and strikes eq 1))",
                       baseFilter + " and ((balls eq 1 and strikes eq 0) or (balls eq 2 and strikes eq 0) or (balls eq 2 and strikes eq 1) or (balls eq 3 and strikes eq 0) or (balls eq 3 and strikes eq 1)) group outs",
                       baseFilter + " and ((balls eq 2 and strikes eq 0) or (balls eq 2 and strikes eq 1) or (balls eq 3 and strikes eq 1))",
                       baseFilter + " and ((balls eq 2 and strikes eq 0) or (balls eq 2 and strikes eq 1) or (balls eq 3 and strikes eq 1)) group outs",
                       baseFilter + " and strikes eq 2",
                       baseFilter + " and strikes eq 2 group outs",
                       baseFilter + " and strikes eq 2 and balls ne 3",
                       baseFilter + " and strikes eq 2 and balls ne 3 group outs",
                       baseFilter + " and ((balls eq 1 and strikes eq 1) or (balls eq 2 and strikes eq 2))",
                       baseFilter + " and ((balls eq 1 and strikes eq 1) or (balls eq 2 and strikes eq 2)) group outs",
                       baseFilter + " and strikes eq 0 and balls eq 0",
                       baseFilter + " and strikes eq 0 and balls eq 0 group outs",
                       baseFilter + " and balls eq 0 and strikes eq 1",
                       baseFilter + " and balls eq 0 and strikes eq 1 group outs",
                       baseFilter + " and balls eq 0 and strikes eq 2",
                       baseFilter + " and balls eq 0 and strikes eq 2 group outs",
                       baseFilter + " and balls eq 1 and strikes eq 0",
                       baseFilter + " and balls eq 1 and strikes eq 0 group outs",
                       baseFilter + " and balls eq 1 and strikes eq 1",
                       baseFilter + " and balls eq 1 and strikes eq 1 group outs",
                       baseFilter + " and balls eq 1 and strikes eq 2",
                       baseFilter + " and balls eq 1 and strikes eq 2 group outs",
                       baseFilter + " and balls eq 2 and strikes eq 0",
                       baseFilter + " and balls eq 2 and strikes eq 0 group outs",
                       baseFilter + " and balls eq 2 and strikes eq 1",
                       baseFilter + " and balls eq 2 and strikes eq 1 group outs",
                       baseFilter + " and balls eq 2 and strikes eq 2",
                       baseFilter + " and balls eq 2 and strikes eq 2 group outs",
                       baseFilter + " and balls eq 3 and strikes eq 0",
                       baseFilter + " and balls eq 3 and strikes eq 0 group outs",
                       baseFilter + " and balls eq 3 and strikes eq 1",
                       baseFilter + " and balls eq 3 and strikes eq 1 group outs",
                       baseFilter + " and balls eq 3 and strikes eq 2",
                       baseFilter + " and balls eq 3 and strikes eq 2 group outs",
                       baseFilter + " and pitchtype in [13,14,7,8,2,3,4,17,5,6,19,21,10,11,20,16]",
                       baseFilter + " and pitchtype in [13,14,7,8]",
                       baseFilter + " and pitchtype in [13,14,7,8] group outs",
                       baseFilter + " and pitchtype in [13,14]",
                       baseFilter + " and pitchtype in [13,14] group outs",
                       baseFilter + " and pitchtype in [7,8]",
                       baseFilter + " and pitchtype in [7,8] group outs",
                       baseFilter + " and pitchtype in [2,3,4,17,5,6,19,21,10,11,20,16]",
                       baseFilter + " and pitchtype in [2,3,4,17,5,6,19,21,10,11,20,16] group outs",
                       baseFilter + " and pitchtype in [2,3,4,15]",
                       baseFilter + " and pitchtype in [2,3,4,15] group outs",
                       baseFilter + " and pitchtype in [5,6,19]",
                       baseFilter + " and pitchtype in [5,6,19] group outs",
                       baseFilter + " and pitchtype in [21,10,11,20,16]",
                       baseFilter + " and pitchtype in [21,10,11,20,16] group outs",
                       baseFilter + " and trajectory in [8,7,9,10,11,2,3,4,5,6,12]",
                       baseFilter + " and trajectory eq 8",
                       baseFilter + " and trajectory eq 8 group outs",
                       baseFilter + " and trajectory in [2,3,4,5,6,12]",
                       baseFilter + " and trajectory in [2,3,4,5,6,12] group outs",
                        baseFilter + " and trajectory in [7,9,10,11]",
                       baseFilter + " and trajectory in [7,9,10,11] group outs",
                       baseFilter + " and trajectory eq 9",
                       baseFilter + " and trajectory eq 9 group outs",
                       baseFilter + " and trajectory eq 7",
                       baseFilter + " and trajectory eq 7 group outs",
                       baseFilter + " and trajectory eq 11",
                       baseFilter + " and trajectory eq 11 group outs",
                       baseFilter + " and trajectory eq 10",
                       baseFilter + " and trajectory eq 10 group outs",
                       baseFilter + " and moundposition in [1,2,3]",
                       baseFilter + " and moundposition eq 1",
                       baseFilter + " and moundposition eq 1 group outs",
                       baseFilter + " and moundposition eq 2",
                       baseFilter + " and moundposition eq 2 group outs",
                       baseFilter + " and moundposition eq 3",
                       baseFilter + " and moundposition eq 3 group outs"
                },
            };
        }

        /// <summary>
        /// The order of this array sets the order in which runner rows and their outs subrows are
        /// appended to the report. Every element must have a case in GetEnumNameRowRunnersOnBase,
        /// or filling throws NotSupportedException.
        /// </summary>
        private static readonly BuntAttemptsRow[] RunnersOnBaseRows =
        {
            BuntAttemptsRow.FirstBaseAll,
            BuntAttemptsRow.RunnerOnBase1stOuts0,
            BuntAttemptsRow.RunnerOnBase1stOuts1,
            BuntAttemptsRow.RunnerOnBase1stOuts2,
            BuntAttemptsRow.SecondBaseAll,
            BuntAttemptsRow.RunnerOnBase2ndOuts0,
            BuntAttemptsRow.RunnerOnBase2ndOuts1,
            BuntAttemptsRow.RunnerOnBase2ndOuts2,
            BuntAttemptsRow.ThirdBaseAll,
            BuntAttemptsRow.RunnerOnBase3rdOuts0,
            BuntAttemptsRow.RunnerOnBase3rdOuts1,
            BuntAttemptsRow.RunnerOnBase3rdOuts2,
            BuntAttemptsRow.BasesLoaded
        };

        /// <summary>
        /// Count rows are appended in this order. Each element must be handled by
        /// GetEnumNameRowCount, which maps them to even offsets from 33 up to 67.
        /// </summary>
        private static readonly BuntAttemptsRow[] CountRows =
        {
            BuntAttemptsRow.PitcherAhead,
            BuntAttemptsRow.HittersCount,
            BuntAttemptsRow.HitterAhead,
            BuntAttemptsRow.TwoStrikes,
            BuntAttemptsRow.TwoStrikesExcluding32,
            BuntAttemptsRow.Even,
            BuntAttemptsRow.FirstPitch,
            BuntAttemptsRow.Count01,
            BuntAttemptsRow.Count02,
            BuntAttemptsRow.Count10,
            BuntAttemptsRow.Count11,
            BuntAttemptsRow.Count12,
            BuntAttemptsRow.Count20,
            BuntAttemptsRow.Count21,
            BuntAttemptsRow.Count22,
            BuntAttemptsRow.Count30,
            BuntAttemptsRow.Count31,
            BuntAttemptsRow.Count32
        };

        /// <summary>
        /// Contact-made rows are appended in this order. Each element must be handled by
        /// GetEnumNameRowContactMade.
        /// </summary>
        private static readonly BuntAttemptsRow[] ContactMadeRows =
        {
            BuntAttemptsRow.Yes,
            BuntAttemptsRow.ContactMade_1b,
            BuntAttemptsRow.ContactMade_2b,
            BuntAttemptsRow.ContactMade_3b,
            BuntAttemptsRow.ContactMade_ss,
            BuntAttemptsRow.ContactMade_c,
            BuntAttemptsRow.ContactMade_p
        };

        /// <summary>
        /// Ball-in-play type rows are appended in this order. Each element must be handled by
        /// GetEnumNameRowBipType.
        /// </summary>
        private static readonly BuntAttemptsRow[] BipTypeRows =
        {
            BuntAttemptsRow.BipType,
            BuntAttemptsRow.BipType_p,
            BuntAttemptsRow.BipType_in,
            BuntAttemptsRow.BipType_bn,
            BuntAttemptsRow.BipType_im,
            BuntAttemptsRow.BipType_bl,
            BuntAttemptsRow.BipType_f
        };

        /// <summary>
        /// Direction rows are appended in this order. Each element must be handled by
        /// GetEnumNameRowDirection.
        /// </summary>
        private static readonly BuntAttemptsRow[] DirectionRows =
        {
            BuntAttemptsRow.Direction,
            BuntAttemptsRow.Direction_left,
            BuntAttemptsRow.Direction_right
        };

        /// <summary>
        /// Results are appended to the report strictly in call order, so the sequence of calls here
        /// is the sequence of rows in BuntAttemptsReport.Results. An empty list, such as
        /// GetReportData returns when pitches are not selected, still yields every row, each with
        /// no id and untouched counts.
        /// </summary>
        public override BuntAttemptsReport FillReportModel(List<BuntsReportResult> reports)
        {
            // The report is built from the current Filter so that it carries the filter alongside
            // its rows.
            var result = new BuntAttemptsReport(Filter);

            // These single rows look up their result by Idd in the full list and get no outs
            // breakdown.
            FillInRows(reports, result, BuntAttemptsRow.OVERALL, BuntsRowOverallIndex);
            FillInRows(reports, result, BuntAttemptsRow.OUTS, BuntsRowOutsOverallIndex);
            FillInRows(reports, result, BuntAttemptsRow.Outs0, BuntsRowOuts0Ndex);
            FillInRows(reports, result, BuntAttemptsRow.Out1, BuntsRowOut1Ndex);
            FillInRows(reports, result, BuntAttemptsRow.Outs2, BuntsRowOuts2Ndex);
            FillInRows(reports, result, BuntAttemptsRow.RUNNERSONBASE, BuntsRowRunnerOnBaseOverallIndex);
            // The Where keeps only results inside the section's range before rows are matched. The
            // range covers every index the mapping yields and its twin; for example, BasesLoaded
            // maps to 30 and its outs subrows come from 31.
            FillInRowAndSubRows(result, reports.Where(w => w.Id.Idd >= BuntsRowRunnerOnBaseFirstIndex && w.Id.Idd <= BuntsRowRunnerOnBaseLastIndex).ToList(), GetEnumNameRowRunnersOnBase, RunnersOnBaseRows);

            FillInRows(reports, result, BuntAttemptsRow.COUNT, BuntsRowCountOverallIndex);
            // The count section uses range 33..68. Its first row, PitcherAhead, reads entry 33 and
            // splits entry 34 by outs.
            FillInRowAndSubRows(result, reports.Where(w => w.Id.Idd >= BuntsRowCountFirstIndex && w.Id.Idd <= BuntsRowCountBaseLastIndex).ToList(), GetEnumNameRowCount, CountRows);

            FillInRows(reports, result, BuntAttemptsRow.CONTACTMADE, BuntsRowContactMadeOverallIndex);
            // The contact-made section uses range 70..83. ContactMade_p is its last row and reads
            // entries 82 and 83.
            FillInRowAndSubRows(result, reports.Where(w => w.Id.Idd >= BuntsRowContactMadeFirstIndex && w.Id.Idd <= BuntsRowContactMadeLastIndex).ToList(), GetEnumNameRowContactMade, ContactMadeRows);

            FillInRows(reports, result, BuntAttemptsRow.BIPTYPE, BuntsRowBipTypeOverallIndex);
            // The ball-in-play section uses range 85..98. BipType_f is its last row and reads
            // entries 97 and 98.
            FillInRowAndSubRows(result, reports.Where(w => w.Id.Idd >= BuntsRowBipTypeFirstIndex && w.Id.Idd <= BuntsRowBipTypeLastIndex).ToList(), GetEnumNameRowBipType, BipTypeRows);

            FillInRows(reports, result, BuntAttemptsRow.DIRECTION, BuntsRowDirectionOverallIndex);
            // The direction section uses range 100..105. Direction_right reads entries 104 and
            // 105.
            FillInRowAndSubRows(result, reports.Where(w => w.Id.Idd >= BuntsRowDirectionFirstIndex && w.Id.Idd <= BuntsRowDirectionLastIndex).ToList(), GetEnumNameRowDirection, DirectionRows);

            return result;
        }

        /// <summary>
        /// The runnersOnBase parameter receives each section's row array, not only the runner rows.
        /// getEnum turns a row into its plain-filter index, and the outs twin is assumed to sit at
        /// that index plus one.
        /// </summary>
        private void FillInRowAndSubRows(BuntAttemptsReport result, IReadOnlyCollection<BuntsReportResult> cutReports, Func<BuntAttemptsRowGeneral.BuntAttemptsRow, int> getEnum, BuntAttemptsRowGeneral.BuntAttemptsRow[] runnersOnBase)
        {
            foreach (var item in runnersOnBase)
            {
                // The summary row is appended before its outs subrows, so each section reads as
                // row, its outs rows, next row, and so on.
                FillInRows(cutReports, result, item, getEnum(item));
                FillInSubrowsOuts(cutReports, result, item, getEnum(item));
            }
        }


        /// <summary>
        /// This always appends exactly one row, even when no result matches, so the row count of
        /// the report does not depend on what the service returned.
        /// </summary>
        private void FillInRows(IEnumerable<BuntsReportResult> reports, BuntAttemptsReport result, BuntAttemptsRowGeneral.BuntAttemptsRow rowName, int index)
        {
            // SingleOrDefault returns null when nothing matches, but throws if two results share
            // the same Idd. The service must therefore return at most one ungrouped result per
            // index.
            var item = reports.SingleOrDefault(w => w.Id.Idd == index);

            // A missing result leaves the row's report id null. GetPitchAssets later treats a null
            // id as having no video.
            var resultSummary = new BuntAttemptsReportResult(rowName, item?.Id);

            if (item != null)
            {
                FillBuntsAttemptsRows(resultSummary, item);
            }

            result.Results.Add(resultSummary);
        }

        /// <summary>
        /// The outs breakdown for a row comes from the results of its "group outs" twin at index +
        /// 1. There is one such result per outs value.
        /// </summary>
        private void FillInSubrowsOuts(IEnumerable<BuntsReportResult> reports, BuntAttemptsReport result, BuntAttemptsRowGeneral.BuntAttemptsRow rowName, int index)
        {
            // The twin's results are collected once, and each outs value is then matched against
            // this list.
            var outs = reports.Where(w => w.Id.Idd == index + 1).ToList();
            // Enum value 0 of OutsRow is skipped, and each remaining value adds one subrow even if
            // no result matches it. Except also drops duplicate values.
            foreach (var itemOut in Enum.GetValues(typeof(BuntAttemptsRowGeneral.OutsRow)).Cast<int>().Except(new[] { 0 }))
            {
                // An OutsRow value is one more than the Outs value it matches. For example, value
                // 1 picks the result with Outs 0 and value 3 picks Outs 2. Two results with the
                // same Outs would make SingleOrDefault throw.
                var item = outs.SingleOrDefault(sd => sd.Id.Outs == itemOut - 1);
                // The subrow keeps the parent row name and adds the outs value, so the two
                // together identify it. Its id stays null when nothing matched.
                var resultSummary = new BuntAttemptsReportResult(rowName, (BuntAttemptsRowGeneral.OutsRow)itemOut, item?.Id);

                if (item != null)
                {
                    FillBuntsAttemptsRows(resultSummary, item);
                }

                result.Results.Add(resultSummary);
            }
        }

        /// <summary>
        /// This copies every counter from the service result into the row's matching cells, grouped
        /// as overall, sacrifice bunt variants and hit bunt variants. It then fills percentages
        /// from those counts.
        /// </summary>
        private void FillBuntsAttemptsRows(BuntAttemptsReportResult row, BuntsReportData r)
        {
            row.Overall.ShowingBunt.Count = r.Overall.ShowingBunt;
            row.Overall.Offer.Count = r.Overall.Offer;
            row.Overall.Result.Count = r.Overall.Result;
            row.Overall.BIP.Count = r.Overall.Bip;

            row.SacrificeBuntAttemptAll.ShowingBunt.Count = r.SacrificeBuntAttemptAll.ShowingBunt;
            row.SacrificeBuntAttemptAll.Attempt.Count = r.SacrificeBuntAttemptAll.Attempt;
            row.SacrificeBuntAttemptAll.BIP.Count = r.SacrificeBuntAttemptAll.Bip;
            row.SacrificeBuntAttemptAll.Success.Count = r.SacrificeBuntAttemptAll.Success;
            row.SacrificeBuntAttemptAll.Other.Count = r.SacrificeBuntAttemptAll.Other;

            row.SacrificeBuntAttemptNormal.ShowingBunt.Count = r.SacrificeBuntAttemptNormal.ShowingBunt;
            row.SacrificeBuntAttemptNormal.Attempt.Count = r.SacrificeBuntAttemptNormal.Attempt;
            row.SacrificeBuntAttemptNormal.BIP.Count = r.SacrificeBuntAttemptNormal.Bip;
            row.SacrificeBuntAttemptNormal.Success.Count = r.SacrificeBuntAttemptNormal.Success;
            row.SacrificeBuntAttemptNormal.Other.Count = r.SacrificeBuntAttemptNormal.Other;

            row.SacrificeBuntAttemptSafety.ShowingBunt.Count = r.SacrificeBuntAttemptSafety.ShowingBunt;
            row.SacrificeBuntAttemptSafety.Attempt.Count = r.SacrificeBuntAttemptSafety.Attempt;
            row.SacrificeBuntAttemptSafety.BIP.Count = r.SacrificeBuntAttemptSafety.Bip;
            row.SacrificeBuntAttemptSafety.Success.Count = r.SacrificeBuntAttemptSafety.Success;
            row.SacrificeBuntAttemptSafety.Other.Count = r.SacrificeBuntAttemptSafety.Other;

            row.SacrificeBuntAttemptSuicide.ShowingBunt.Count = r.SacrificeBuntAttemptSuicide.ShowingBunt;
            row.SacrificeBuntAttemptSuicide.Attempt.Count = r.SacrificeBuntAttemptSuicide.Attempt;
            row.SacrificeBuntAttemptSuicide.BIP.Count = r.SacrificeBuntAttemptSuicide.Bip;
            row.SacrificeBuntAttemptSuicide.Success.Count = r.SacrificeBuntAttemptSuicide.Success;
            row.SacrificeBuntAttemptSuicide.Other.Count = r.SacrificeBuntAttemptSuicide.Other;

            row.HitBuntAttemptAll.ShowingBunt.Count = r.HitBuntAttemptAll.ShowingBunt;
            row.HitBuntAttemptAll.Attempt.Count = r.HitBuntAttemptAll.Attempt;
            row.HitBuntAttemptAll.BIP.Count = r.HitBuntAttemptAll.Bip;
            row.HitBuntAttemptAll.Hit.Count = r.HitBuntAttemptAll.Hit;
            row.HitBuntAttemptAll.Other.Count = r.HitBuntAttemptAll.Other;

            row.HitBuntAttemptStandard.ShowingBunt.Count = r.HitBuntAttemptStandard.ShowingBunt;
            row.HitBuntAttemptStandard.Attempt.Count = r.HitBuntAttemptStandard.Attempt;
            row.HitBuntAttemptStandard.BIP.Count = r.HitBuntAttemptStandard.Bip;
            row.HitBuntAttemptStandard.Hit.Count = r.HitBuntAttemptStandard.Hit;
            row.HitBuntAttemptStandard.Other.Count = r.HitBuntAttemptStandard.Other;

            row.HitBuntAttemptDrag.ShowingBunt.Count = r.HitBuntAttemptDrag.ShowingBunt;
            row.HitBuntAttemptDrag.Attempt.Count = r.HitBuntAttemptDrag.Attempt;
            row.HitBuntAttemptDrag.BIP.Count = r.HitBuntAttemptDrag.Bip;
            row.HitBuntAttemptDrag.Hit.Count = r.HitBuntAttemptDrag.Hit;
            row.HitBuntAttemptDrag.Other.Count = r.HitBuntAttemptDrag.Other;

            row.HitBuntAttemptPush.ShowingBunt.Count = r.HitBuntAttemptPush.ShowingBunt;
            row.HitBuntAttemptPush.Attempt.Count = r.HitBuntAttemptPush.Attempt;
            row.HitBuntAttemptPush.BIP.Count = r.HitBuntAttemptPush.Bip;
            row.HitBuntAttemptPush.Hit.Count = r.HitBuntAttemptPush.Hit;
            row.HitBuntAttemptPush.Other.Count = r.HitBuntAttemptPush.Other;

            // Percentages are filled only when the row's own Overall.ShowingBunt is positive. At
            // zero, every Percentage keeps its prior value and PCT is never called with a zero
            // base.
            if (r.Overall.ShowingBunt > 0)
            {
                foreach (var item in row.AllValues)
                {
                    // Every cell, including Overall.ShowingBunt itself, is taken relative to this
                    // row's ShowingBunt count, not to a report-wide total.
                    item.Percentage = PCT(item.Count, r.Overall.ShowingBunt);
                }
            }
        }

        /// <summary>
        /// Maps each runner row to its plain-filter index at an even offset from 6. For example,
        /// RunnerOnBase1stOuts0 gets 6 + 2 = 8 and its outs twin is 9, while BasesLoaded gets 30.
        /// Rows from other sections fall to the discard arm and throw.
        /// </summary>
        private static int GetEnumNameRowRunnersOnBase(BuntAttemptsRowGeneral.BuntAttemptsRow value)
        {
            return value switch
            {
                BuntAttemptsRowGeneral.BuntAttemptsRow.FirstBaseAll => BuntsRowRunnerOnBaseFirstIndex,
                BuntAttemptsRowGeneral.BuntAttemptsRow.RunnerOnBase1stOuts0 => BuntsRowRunnerOnBaseFirstIndex + 2,
                BuntAttemptsRowGeneral.BuntAttemptsRow.RunnerOnBase1stOuts1 => BuntsRowRunnerOnBaseFirstIndex + 4,
                BuntAttemptsRowGeneral.BuntAttemptsRow.RunnerOnBase1stOuts2 => BuntsRowRunnerOnBaseFirstIndex + 6,
                BuntAttemptsRowGeneral.BuntAttemptsRow.SecondBaseAll => BuntsRowRunnerOnBaseFirstIndex + 8,
                BuntAttemptsRowGeneral.BuntAttemptsRow.RunnerOnBase2ndOuts0 => BuntsRowRunnerOnBaseFirstIndex + 10,
                BuntAttemptsRowGeneral.BuntAttemptsRow.RunnerOnBase2ndOuts1 => BuntsRowRunnerOnBaseFirstIndex + 12,
                BuntAttemptsRowGeneral.BuntAttemptsRow.RunnerOnBase2ndOuts2 => BuntsRowRunnerOnBaseFirstIndex + 14,
                BuntAttemptsRowGeneral.BuntAttemptsRow.ThirdBaseAll => BuntsRowRunnerOnBaseFirstIndex + 16,
                BuntAttemptsRowGeneral.BuntAttemptsRow.RunnerOnBase3rdOuts0 => BuntsRowRunnerOnBaseFirstIndex + 18,
                BuntAttemptsRowGeneral.BuntAttemptsRow.RunnerOnBase3rdOuts1 => BuntsRowRunnerOnBaseFirstIndex + 20,
                BuntAttemptsRowGeneral.BuntAttemptsRow.RunnerOnBase3rdOuts2 => BuntsRowRunnerOnBaseFirstIndex + 22,
                BuntAttemptsRowGeneral.BuntAttemptsRow.BasesLoaded => BuntsRowRunnerOnBaseFirstIndex + 24,
                _ => throw new NotSupportedException<BuntAttemptsRowGeneral.BuntAttemptsRow>(value)
            };
        }

        /// <summary>
        /// Count rows map to 33 plus 0, 2, ..., 34, following the order of CountRows. Count32 gets
        /// 33 + 34 = 67, whose twin 68 is the last count index.
        /// </summary>
        private static int GetEnumNameRowCount(BuntAttemptsRowGeneral.BuntAttemptsRow value)
        {
            return value switch
            {
                BuntAttemptsRowGeneral.BuntAttemptsRow.PitcherAhead => BuntsRowCountFirstIndex,
                BuntAttemptsRowGeneral.BuntAttemptsRow.HittersCount => BuntsRowCountFirstIndex + 2,
                BuntAttemptsRowGeneral.BuntAttemptsRow.HitterAhead => BuntsRowCountFirstIndex + 4,
                BuntAttemptsRowGeneral.BuntAttemptsRow.TwoStrikes => BuntsRowCountFirstIndex + 6,
                BuntAttemptsRowGeneral.BuntAttemptsRow.TwoStrikesExcluding32 => BuntsRowCountFirstIndex + 8,
                BuntAttemptsRowGeneral.BuntAttemptsRow.Even => BuntsRowCountFirstIndex + 10,
                BuntAttemptsRowGeneral.BuntAttemptsRow.FirstPitch => BuntsRowCountFirstIndex + 12,
                BuntAttemptsRowGeneral.BuntAttemptsRow.Count01 => BuntsRowCountFirstIndex + 14,
                BuntAttemptsRowGeneral.BuntAttemptsRow.Count02 => BuntsRowCountFirstIndex + 16,
                BuntAttemptsRowGeneral.BuntAttemptsRow.Count10 => BuntsRowCountFirstIndex + 18,
                BuntAttemptsRowGeneral.BuntAttemptsRow.Count11 => BuntsRowCountFirstIndex + 20,
                BuntAttemptsRowGeneral.BuntAttemptsRow.Count12 => BuntsRowCountFirstIndex + 22,
                BuntAttemptsRowGeneral.BuntAttemptsRow.Count20 => BuntsRowCountFirstIndex + 24,
                BuntAttemptsRowGeneral.BuntAttemptsRow.Count21 => BuntsRowCountFirstIndex + 26,
                BuntAttemptsRowGeneral.BuntAttemptsRow.Count22 => BuntsRowCountFirstIndex + 28,
                BuntAttemptsRowGeneral.BuntAttemptsRow.Count30 => BuntsRowCountFirstIndex + 30,
                BuntAttemptsRowGeneral.BuntAttemptsRow.Count31 => BuntsRowCountFirstIndex + 32,
                BuntAttemptsRowGeneral.BuntAttemptsRow.Count32 => BuntsRowCountFirstIndex + 34,
                _ => throw new NotSupportedException<BuntAttemptsRowGeneral.BuntAttemptsRow>(value)
            };
        }

        /// <summary>
        /// Contact-made rows map to 70 plus 0 through 12 in steps of 2. ContactMade_p gets 82, and
        /// its twin 83 is the section's last index.
        /// </summary>
        private static int GetEnumNameRowContactMade(BuntAttemptsRowGeneral.BuntAttemptsRow value)
        {
            return value switch
            {
                BuntAttemptsRowGeneral.BuntAttemptsRow.Yes => BuntsRowContactMadeFirstIndex,
                BuntAttemptsRowGeneral.BuntAttemptsRow.ContactMade_1b => BuntsRowContactMadeFirstIndex + 2,
                BuntAttemptsRowGeneral.BuntAttemptsRow.ContactMade_2b => BuntsRowContactMadeFirstIndex + 4,
                BuntAttemptsRowGeneral.BuntAttemptsRow.ContactMade_3b => BuntsRowContactMadeFirstIndex + 6,
                BuntAttemptsRowGeneral.BuntAttemptsRow.ContactMade_ss => BuntsRowContactMadeFirstIndex + 8,
                BuntAttemptsRowGeneral.BuntAttemptsRow.ContactMade_c => BuntsRowContactMadeFirstIndex + 10,
                BuntAttemptsRowGeneral.BuntAttemptsRow.ContactMade_p => BuntsRowContactMadeFirstIndex + 12,
                _ => throw new NotSupportedException<BuntAttemptsRowGeneral.BuntAttemptsRow>(value)
            };
        }

        /// <summary>
        /// Ball-in-play rows map to 85 plus 0 through 12 in steps of 2. BipType_f gets 97, and its
        /// twin 98 closes the section.
        /// </summary>
        private static int GetEnumNameRowBipType(BuntAttemptsRowGeneral.BuntAttemptsRow value)
        {
            return value switch
            {
                BuntAttemptsRowGeneral.BuntAttemptsRow.BipType => BuntsRowBipTypeFirstIndex,
                BuntAttemptsRowGeneral.BuntAttemptsRow.BipType_p => BuntsRowBipTypeFirstIndex + 2,
                BuntAttemptsRowGeneral.BuntAttemptsRow.BipType_in => BuntsRowBipTypeFirstIndex + 4,
                BuntAttemptsRowGeneral.BuntAttemptsRow.BipType_bn => BuntsRowBipTypeFirstIndex + 6,
                BuntAttemptsRowGeneral.BuntAttemptsRow.BipType_im => BuntsRowBipTypeFirstIndex + 8,
                BuntAttemptsRowGeneral.BuntAttemptsRow.BipType_bl => BuntsRowBipTypeFirstIndex + 10,
                BuntAttemptsRowGeneral.BuntAttemptsRow.BipType_f => BuntsRowBipTypeFirstIndex + 12,
                _ => throw new NotSupportedException<BuntAttemptsRowGeneral.BuntAttemptsRow>(value)
            };
        }

        /// <summary>
        /// Direction rows map to 100, 102 and 104. Their twins are 101, 103 and 105.
        /// </summary>
        private static int GetEnumNameRowDirection(BuntAttemptsRowGeneral.BuntAttemptsRow value)
        {
            return value switch
            {
                BuntAttemptsRowGeneral.BuntAttemptsRow.Direction => BuntsRowDirectionFirstIndex,
                BuntAttemptsRowGeneral.BuntAttemptsRow.Direction_left => BuntsRowDirectionFirstIndex + 2,
                BuntAttemptsRowGeneral.BuntAttemptsRow.Direction_right => BuntsRowDirectionFirstIndex + 4,
                _ => throw new NotSupportedException<BuntAttemptsRowGeneral.BuntAttemptsRow>(value)
            };
        }

        /// <summary>
        /// The service receives all 106 expressions in one call and returns results whose Id.Idd
        /// gives the position of the expression that produced each one.
        /// </summary>
        public override async Task<List<BuntsReportResult>> GetReportData()
        {
            // When pitch events are not selected, the service is not called and an empty list is
            // returned. FillReportModel then still produces every row, with no data.
            if (!Filter.EventTypesFilter.IsEventTypeSelected(AtBatEventType.Pitch))
                return await Task.FromResult(new List<BuntsReportResult>());

            var expression = BuildExpression();

            // Only the single inner list is sent. The data source type is converted for the client
            // before the call.
            return await Client.Baseball.BuntsReport.GenerateReport(expression.First(), Filter.DataSourceType.ToSynergyClient());
        }

        /// <summary>
        /// Finds the video for one cell. The row's report id locates both the filter expression and
        /// the result, and the column picks the statistic.
        /// </summary>
        public override async Task<IEnumerable<VideoAsset>> GetPitchAssets(object result, object column)
        {
            // Filter is checked before the expression is rebuilt, because BuildExpression reads
            // it.
            if (Filter is null)
                throw new ArgumentNullException(nameof(Filter));

            if (result is null)
                throw new ArgumentNullException(nameof(result));

            // A result or column of another type makes these casts throw. Callers must pass the
            // row and column types this report creates.
            var outResult = (BuntAttemptsReportResult)result;
            var outColumn = (BuntAttemptsReportColumn)column;

            // Rows that got no matching result have no BuntsReportId, so they have no video and
            // return an empty sequence instead of calling the service.
            if (outResult.PitchReportId is not BuntsReportId id)
                return Enumerable.Empty<VideoAsset>();
            var expression = BuildExpression();
            // The filter is recovered by position: Idd indexes the same list GetReportData sent.
            // An outs subrow carries its twin's Idd, so it gets that twin's "group outs"
            // expression.
            string expressionById = expression.First()[(int)id.Idd];

            // The descriptor pairs the row's id, the column's statistic and the exact expression
            // that produced the row. The playlist therefore matches the counted data.
            var descriptor = new BuntsReportPlaylistDescriptor(
                (BuntsReportId)outResult.PitchReportId!,
                outColumn.ToBuntsAttemptsReportStatistic(),
                expressionById);

            // GetAll supplies successive Skip and Take values to the playlist call, so the whole
            // playlist is fetched page by page rather than in one request.
            var assets = await Client.GetAll(l => Client.Baseball.BuntsPlaylist.GeneratePlaylist(descriptor, Filter.DataSourceType.ToSynergyClient(), l.Skip, l.Take));

            // The collected playlist entries are turned into video assets by the shared report
            // builder.
            return await DataReportBuilder.ToAssets(assets);
        }
    }
}

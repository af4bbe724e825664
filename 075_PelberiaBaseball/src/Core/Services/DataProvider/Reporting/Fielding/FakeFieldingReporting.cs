/*
 * Builds a FieldingReport filled with placeholder rows whose layout comes only from the
 * FieldingRowGeneral enums, not from any pitch data. GetReportFakeData creates one report for the
 * filter and calls one AddRows overload per section, in the fixed order overall, fielding type,
 * direction and extra effort. Each section adds a header row, then one row per sub-row enum value,
 * and under each of those a row per batted-ball quality. The quality rows come from the
 * AddSubRowsBipQuality overloads, or for direction from an inline loop. All rows go into the
 * single Results list of the report passed in, so the list order follows the call order.
 */
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Core.Services.DataProvider.Reporting.Fielding
{
    /// <summary>
    /// Takes the same filter, pitches and opponent selector as its base FakeDataReport, but the
    /// row-building code here reads only Filter.
    /// </summary>
    public class FakeFieldingReporting : FakeDataReport<FieldingReport>
    {
        public FakeFieldingReporting(DataFilter filter, Pitch[] pitches, Func<Pitch, Player> opponentSelector) : base(
            filter, pitches, opponentSelector)
        {
        }

        /// <summary>
        ///     Get Report Fake Data
        /// </summary>
        /// <returns></returns>
        public override FieldingReport GetReportFakeData()
        {
            // Every row built below is appended to the Results of this one report.
            var fieldingReport = new FieldingReport(Filter);

            // OVERALL has no sub-row enum, so it gets only its header row plus one row per BIP
            // quality.
            AddRows(FieldingRowGeneral.FieldingRow.OVERALL, fieldingReport);
            // The None value of each sub-row enum is passed in as the value to leave out, so no
            // sub-row is built for it.
            AddRows(FieldingRowGeneral.FieldingRow.FIELDINGTYPE, typeof(FieldingRowGeneral.FieldingTypeRow),
                FieldingRowGeneral.FieldingTypeRow.None, fieldingReport);
            // For direction, the None argument only selects the overload. The body leaves out -1
            // instead and picks values by number.
            AddRows(FieldingRowGeneral.FieldingRow.FIELDINGDIRECTION, typeof(FieldingRowGeneral.FieldingDirectionRow),
                FieldingRowGeneral.FieldingDirectionRow.None, fieldingReport);
            AddRows(FieldingRowGeneral.FieldingRow.FIELDINGEXTRAEFFORT, typeof(FieldingRowGeneral.FieldingExtraEffortRow),
                FieldingRowGeneral.FieldingExtraEffortRow.None, fieldingReport);

            return fieldingReport;
        }

        /// <summary>
        /// Adds the section header row, followed directly by its BIP-quality rows, with no sub-row
        /// level.
        /// </summary>
        private static void AddRows(FieldingRowGeneral.FieldingRow fieldingRow,
            FieldingReport result)
        {
            var fieldingFRowResult = new FieldingReportResult(fieldingRow);
            result.Results.Add(fieldingFRowResult);
            AddSubRowsBipQuality(fieldingRow, result);
        }

        /// <summary>
        /// Adds the section header, then, for each fielding type other than the excluded one, a
        /// type row followed by that type's BIP-quality rows. Example: with 3 types besides None
        /// and 4 BIP qualities besides None, the section adds 1 + 3 × (1 + 4) = 16 rows.
        /// </summary>
        private static void AddRows(FieldingRowGeneral.FieldingRow fieldingRow, Type subRow,
            FieldingRowGeneral.FieldingTypeRow fieldingTypeRowExcept,
            FieldingReport result)
        {
            var fieldingFRowResult = new FieldingReportResult(fieldingRow);
            result.Results.Add(fieldingFRowResult);

            // Enum.GetValues returns values sorted by their unsigned binary value rather than by
            // declaration order, so the type rows follow that numeric order.
            foreach (FieldingRowGeneral.FieldingTypeRow fieldingType in
                     Helpers.Except(Enum.GetValues(subRow).Cast<FieldingRowGeneral.FieldingTypeRow>(),
                         [fieldingTypeRowExcept]))
            {
                var fieldingFRowResult2 = new FieldingReportResult(fieldingRow, fieldingType);
                result.Results.Add(fieldingFRowResult2);
                AddSubRowsBipQuality(fieldingRow, fieldingType, result);
            }
        }

        /// <summary>
        /// Treats the direction enum as plain integers. -1 is left out, and a value gets a
        /// direction row and BIP-quality rows only if it is at most 5 or exactly 6, 7, 8 or 9.
        /// </summary>
        private static void AddRows(FieldingRowGeneral.FieldingRow fieldingRow, Type subRow,
            FieldingRowGeneral.FieldingDirectionRow fieldingDirectionRowExcept,
            FieldingReport result)
        {
            var fieldingFRowResult = new FieldingReportResult(fieldingRow);
            result.Results.Add(fieldingFRowResult);
            // Each value reaches at most one of the branches below, since their conditions do not
            // overlap.
            foreach (var fieldingDirection in Helpers.Except(Enum.GetValues(subRow).Cast<int>(), [-1]))
            {
                // Values of 5 and below share this branch, including 0 and any negative value
                // other than -1.
                if (fieldingDirection <= 5)
                {
                    var fieldingFRowResult2 =
                        new FieldingReportResult(fieldingRow, (FieldingRowGeneral.FieldingDirectionRow)fieldingDirection);
                    result.Results.Add(fieldingFRowResult2);
                    // Here BIPQuality values -1 and 3 are both left out, which is a different
                    // exclusion set from the other sections, where only BIPQuality.None is left
                    // out.
                    foreach (var bipQuality in Helpers.Except(
                                 Enum.GetValues(typeof(FieldingRowGeneral.BIPQuality)).Cast<int>(), [-1, 3]))
                    {
                        var fieldingFRowResult3 = new FieldingReportResult(fieldingRow,
                            (FieldingRowGeneral.FieldingDirectionRow)fieldingDirection,
                            (FieldingRowGeneral.BIPQuality)bipQuality);
                        result.Results.Add(fieldingFRowResult3);
                    }
                }

                // Values 6, 7, 8 and 9 each have their own branch with the same body as the one
                // above.
                if (fieldingDirection == 6)
                {
                    var fieldingFRowResult2 =
                        new FieldingReportResult(fieldingRow,
                            (FieldingRowGeneral.FieldingDirectionRow)fieldingDirection);
                    result.Results.Add(fieldingFRowResult2);
                    foreach (var bipQuality in Helpers.Except(
                                 Enum.GetValues(typeof(FieldingRowGeneral.BIPQuality)).Cast<int>(), [-1, 3]))
                    {
                        var fieldingFRowResult3 = new FieldingReportResult(fieldingRow,
                            (FieldingRowGeneral.FieldingDirectionRow)fieldingDirection,
                            (FieldingRowGeneral.BIPQuality)bipQuality);
                        result.Results.Add(fieldingFRowResult3);
                    }
                }

                if (fieldingDirection == 7)
                {
                    var fieldingFRowResult2 =
                        new FieldingReportResult(fieldingRow,
                            (FieldingRowGeneral.FieldingDirectionRow)fieldingDirection);
                    result.Results.Add(fieldingFRowResult2);
                    foreach (var bipQuality in Helpers.Except(
                                 Enum.GetValues(typeof(FieldingRowGeneral.BIPQuality)).Cast<int>(), [-1, 3]))
                    {
                        var fieldingFRowResult3 = new FieldingReportResult(fieldingRow,
                            (FieldingRowGeneral.FieldingDirectionRow)fieldingDirection,
                            (FieldingRowGeneral.BIPQuality)bipQuality);
                        result.Results.Add(fieldingFRowResult3);
                    }
                }

                if (fieldingDirection == 8)
                {
                    var fieldingFRowResult2 =
                        new FieldingReportResult(fieldingRow, (FieldingRowGeneral.FieldingDirectionRow)fieldingDirection);
                    result.Results.Add(fieldingFRowResult2);
                    foreach (var bipQuality in Helpers.Except(
                                 Enum.GetValues(typeof(FieldingRowGeneral.BIPQuality)).Cast<int>(), [-1, 3]))
                    {
                        var fieldingFRowResult3 = new FieldingReportResult(fieldingRow,
                            (FieldingRowGeneral.FieldingDirectionRow)fieldingDirection,
                            (FieldingRowGeneral.BIPQuality)bipQuality);
                        result.Results.Add(fieldingFRowResult3);
                    }
                }

                // A value above 9 matches no branch and produces no rows at all.
                if (fieldingDirection == 9)
                {
                    var fieldingFRowResult2 =
                        new FieldingReportResult(fieldingRow, (FieldingRowGeneral.FieldingDirectionRow)fieldingDirection);
                    result.Results.Add(fieldingFRowResult2);
                    foreach (var bipQuality in Helpers.Except(
                                 Enum.GetValues(typeof(FieldingRowGeneral.BIPQuality)).Cast<int>(), [-1, 3]))
                    {
                        var fieldingFRowResult3 = new FieldingReportResult(fieldingRow,
                            (FieldingRowGeneral.FieldingDirectionRow)fieldingDirection,
                            (FieldingRowGeneral.BIPQuality)bipQuality);
                        result.Results.Add(fieldingFRowResult3);
                    }
                }
            }
        }

        /// <summary>
        /// Same shape as the fielding-type overload, for extra-effort values: a header, then for
        /// each value a row and its BIP-quality rows.
        /// </summary>
        private static void AddRows(FieldingRowGeneral.FieldingRow fieldingRow, Type subRow,
            FieldingRowGeneral.FieldingExtraEffortRow fieldingExtraEffortRowExcept,
            FieldingReport result)
        {
            var fieldingFRowResult = new FieldingReportResult(fieldingRow);
            result.Results.Add(fieldingFRowResult);

            foreach (FieldingRowGeneral.FieldingExtraEffortRow fieldingExtraEffort in
                     Helpers.Except(Enum.GetValues(subRow).Cast<FieldingRowGeneral.FieldingExtraEffortRow>(),
                         [fieldingExtraEffortRowExcept]))
            {
                var fieldingFRowResult2 = new FieldingReportResult(fieldingRow, fieldingExtraEffort);
                result.Results.Add(fieldingFRowResult2);
                AddSubRowsBipQuality(fieldingRow, fieldingExtraEffort, result);
            }
        }

        /// <summary>
        /// Adds one row per BIPQuality except None, keyed only by section and quality. Used for the
        /// OVERALL section.
        /// </summary>
        private static void AddSubRowsBipQuality(FieldingRowGeneral.FieldingRow fieldingRow,
            FieldingReport result)
        {
            foreach (FieldingRowGeneral.BIPQuality bipQuality2 in
                     Helpers.Except(Enum.GetValues(typeof(FieldingRowGeneral.BIPQuality)).Cast<FieldingRowGeneral.BIPQuality>(),
                         [FieldingRowGeneral.BIPQuality.None]))
            {
                var fieldingFRowResult3 = new FieldingReportResult(fieldingRow, bipQuality2);
                result.Results.Add(fieldingFRowResult3);
            }
        }

        /// <summary>
        /// Keys quality rows by section, fielding type and quality. Each row lands directly after
        /// the type row its caller just added.
        /// </summary>
        private static void AddSubRowsBipQuality(FieldingRowGeneral.FieldingRow fieldingRow,
            FieldingRowGeneral.FieldingTypeRow subFieldingTypeRow, FieldingReport result)
        {
            foreach (FieldingRowGeneral.BIPQuality bipQuality2 in
                     Helpers.Except(Enum.GetValues(typeof(FieldingRowGeneral.BIPQuality)).Cast<FieldingRowGeneral.BIPQuality>(),
                         [FieldingRowGeneral.BIPQuality.None]))
            {
                var fieldingFRowResult3 = new FieldingReportResult(fieldingRow, subFieldingTypeRow, bipQuality2);
                result.Results.Add(fieldingFRowResult3);
            }
        }

        /// <summary>
        /// Keys quality rows by section, direction and quality, leaving out only BIPQuality.None.
        /// </summary>
        private static void AddSubRowsBipQuality(FieldingRowGeneral.FieldingRow fieldingRow,
            FieldingRowGeneral.FieldingDirectionRow subFieldingDirectionRow, FieldingReport result)
        {
            foreach (FieldingRowGeneral.BIPQuality bipQuality2 in
                     Helpers.Except(Enum.GetValues(typeof(FieldingRowGeneral.BIPQuality)).Cast<FieldingRowGeneral.BIPQuality>(),
                         [FieldingRowGeneral.BIPQuality.None]))
            {
                var fieldingFRowResult3 =
                    new FieldingReportResult(fieldingRow, subFieldingDirectionRow, bipQuality2);
                result.Results.Add(fieldingFRowResult3);
            }
        }

        /// <summary>
        /// Extra-effort counterpart. Its rows land directly after the extra-effort row the caller
        /// just added.
        /// </summary>
        private static void AddSubRowsBipQuality(FieldingRowGeneral.FieldingRow fieldingRow,
            FieldingRowGeneral.FieldingExtraEffortRow subFieldingExtraEffortRow, FieldingReport result)
        {
            foreach (FieldingRowGeneral.BIPQuality bipQuality2 in
                     Helpers.Except(Enum.GetValues(typeof(FieldingRowGeneral.BIPQuality)).Cast<FieldingRowGeneral.BIPQuality>(),
                         [FieldingRowGeneral.BIPQuality.None]))
            {
                var fieldingFRowResult3 = new FieldingReportResult(fieldingRow,
                    subFieldingExtraEffortRow, bipQuality2);
                result.Results.Add(fieldingFRowResult3);
            }
        }
    }
}

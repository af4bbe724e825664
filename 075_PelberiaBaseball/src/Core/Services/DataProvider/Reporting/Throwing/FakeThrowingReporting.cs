/*
 * Builds a placeholder throwing report from the enum values alone. It adds one entry for each row,
 * one for each row and ball-in-play type, and one for each row, type and sub-column combination.
 * Every None value is skipped.
 */
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.Games;
using System;
using System.Linq;
using static Pelberia.Baseball.Model.DataPanel.ThrowingRowGeneraL;

namespace Pelberia.Baseball.Core.Services.DataProvider.Reporting.Throwing
{
    internal class FakeThrowingReporting : FakeDataReport<ThrowingReport>
    {
        public FakeThrowingReporting(DataFilter filter, Pitch[] pitches, Func<Pitch, Player> opponentSelector)
            : base(filter, pitches, opponentSelector)
        {
        }

        public override ThrowingReport GetReportFakeData()
        {
            var report = new ThrowingReport(Filter);

            // Enum.GetNames returns names in value order and each name is parsed back to its
            // value. The added results therefore run row by row, each row entry followed by its
            // columns and their sub-columns.
            foreach (var rowName in Enum.GetNames(typeof(ThrowingRow)).Except(new [] { ThrowingRow.None.ToString() }))
            {
                var rowData = new ThrowingReportResult((ThrowingRow)Enum.Parse(typeof(ThrowingRow), rowName));
                report.Results.Add(rowData);

                foreach (var colName in Enum.GetNames(typeof(BipType)).Except(new [] { BipType.None.ToString() }))
                {
                    var result = new ThrowingReportResult(
                        (ThrowingRow)Enum.Parse(typeof(ThrowingRow), rowName), 
                        (BipType)Enum.Parse(typeof(BipType), colName));
                    report.Results.Add(result);

                    // Unassisted gets no sub-column entries. Example: with R rows, B types and S
                    // sub-columns, this method adds R × (1 + B + (B − 1) × S) results.
                    if (!colName.Equals(BipType.Unassisted.ToString()))
                    {
                        foreach (var subColName in Enum.GetNames(typeof(AllBuntAndFlyBalls)).Except(new [] { AllBuntAndFlyBalls.None.ToString() }))
                        {
                            var deepResult = new ThrowingReportResult(
                                (ThrowingRow)Enum.Parse(typeof(ThrowingRow), rowName),
                                (BipType)Enum.Parse(typeof(BipType), colName),
                                (AllBuntAndFlyBalls)Enum.Parse(typeof(AllBuntAndFlyBalls), subColName));
                            report.Results.Add(deepResult);
                        }
                    }
                }
            }

            return report;
        }
    }
}

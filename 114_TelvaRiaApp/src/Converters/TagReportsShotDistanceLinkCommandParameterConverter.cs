/*
 * Resolves jumper distance stat names to the row's short, medium or long distance ShotStat, and
 * tags links with the Distance column type.
 */
using TelvaRia.Core.ViewModels.DataPanel;
using TelvaRia.Core.ViewModels.ReportGrid;
using TelvaRia.Model.DataFilters;

namespace TelvaRia.App.Converters
{
    public class TagReportsShotDistanceLinkCommandParameterConverter : TagReportsGameLinkCommandParameterConverterBase
    {
        protected override TagReportColumnType ColumnType => TagReportColumnType.Distance;

        protected override ShotStat? GetStat(IGameReportRow row, string statName)
        {
            var stats = row.ShotDistanceStats;
            // Rows without distance stats yield null, so the base Convert returns no parameter.
            if(stats is null)
            {
                return null;
            }

            // Names must match exactly; any name other than these three yields null.
            switch (statName)
            {
                case "JumperShort":
                    return stats.ShortDistance;
                case "JumperMedium":
                    return stats.MediumDistance; 
                case "JumperLong":
                    return stats.LongDistance;
            }

            return null;
        }
    }
}

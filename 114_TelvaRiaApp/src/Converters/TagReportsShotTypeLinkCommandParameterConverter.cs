/*
 * Resolves shot type stat names such as "Dunk" or "Layup" to the matching ShotStat in the row's
 * shot type statistics, and tags links with the ShotType column type.
 */
using TelvaRia.Core.ViewModels.DataPanel;
using TelvaRia.Core.ViewModels.ReportGrid;
using TelvaRia.Model.DataFilters;

namespace TelvaRia.App.Converters
{
    public class TagReportsShotTypeLinkCommandParameterConverter : TagReportsGameLinkCommandParameterConverterBase
    {
        protected override TagReportColumnType ColumnType => TagReportColumnType.ShotType;

        protected override ShotStat? GetStat(IGameReportRow row, string statName)
        {
            var stats = row.ShotTypeStats;
            // Without shot type stats no name resolves, so the base Convert returns null.
            if (stats is null)
            {
                return null;
            }

            // Six exact, case-sensitive names are recognised; any other name, including a distance
            // name like "JumperShort", yields null.
            switch (statName)
            {
                case "Jumper":
                    return stats.Jumper;
                case "Floater":
                    return stats.Floater;
                case "Dunk":
                    return stats.Dunk;
                case "Layup":
                    return stats.Layup;
                case "Tip":
                    return stats.Tip;
                case "Hook":
                    return stats.Hook;
            }

            return null;
        }
    }
}

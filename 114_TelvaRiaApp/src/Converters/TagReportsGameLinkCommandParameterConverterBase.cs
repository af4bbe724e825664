/*
 * Builds link command parameters for game report rows. Subclasses supply the column type and
 * decide how a stat name selects a ShotStat. Convert returns null for rows that are not
 * IGameReportRow, or when no stat matches.
 */
using TelvaRia.Core.ViewModels.DataPanel;
using TelvaRia.Core.ViewModels.ReportGrid;
using TelvaRia.Model.DataFilters;

namespace TelvaRia.App.Converters
{
    public abstract class TagReportsGameLinkCommandParameterConverterBase : ITagLinkCommandParameterConverter
    {
        protected abstract TagReportColumnType ColumnType { get; }

        protected abstract ShotStat? GetStat(IGameReportRow row, string statName);

        public TagReportLineLinkCommandParameter? Convert(IReportRow row, string statName)
        {   
            if (row is not IGameReportRow gameReportRow)
            {
                return null;
            }

            ShotStat? stat = GetStat(gameReportRow, statName);
            if(stat is null)
            {
                return null;
            }

            // The column is always FGMA; the last argument is true only when the stat has at least
            // one possession.
            return new TagReportLineLinkCommandParameter(
            row,
            TagReportsColumn.FGMA,
            stat.Id,
            ColumnType,
            stat.Possessions > 0);
        }
    }
}

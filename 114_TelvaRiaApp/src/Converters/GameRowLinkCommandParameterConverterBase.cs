/*
 * Builds a GameRowLinkCommandParameter for one cell of a per-game stats group. Convert asks the
 * subclass's GetStat for the stat named by the converter parameter. It then picks the target-team
 * or opponent total according to IsForTargetTeam and has GetPossessionReportId turn that total
 * into a report id. The result always uses FiltrationStatistic.Year together with the subclass's
 * ColumnType.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using TelvaRia.Core.ViewModels.Filters.Games;
using TelvaRia.Core.ViewModels.ReportGrid;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.DataFilters.Games;
using TelvaRia.Model.Reporting;

namespace TelvaRia.App.Converters;

public abstract class GameRowLinkCommandParameterConverterBase<TGameStat, TStat, TStatsGroup> : IValueConverter
            where TGameStat : GameValue<TStat>
{
    public bool IsForTargetTeam { get; set; }

    protected abstract TagReportColumnType ColumnType { get; }

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is not TStatsGroup statsGroup)
        {
            return null;
        }

        var stat = GetStat(statsGroup, parameter?.ToString()!);

        // An unknown stat name, or a stat the group returns as null, gives null, so the link gets
        // no parameter.
        if (stat == null)
        {
            return null;
        }

        var total = IsForTargetTeam ? stat.TargetTeamTotal : stat.OpponentTeamTotal;
        var possessionReportId = GetPossessionReportId(total);

        return new GameRowLinkCommandParameter(FiltrationStatistic.Year, possessionReportId, ColumnType);
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }

    protected abstract GameValue<TStat>? GetStat(TStatsGroup statsGroup, string statName);

    protected abstract PossessionReportId? GetPossessionReportId(TStat stat);
}

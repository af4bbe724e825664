namespace TelvaRia.Core.Services.Reporting.Games;

/// <summary>Game stats with no grouping (one line per game).</summary>
public interface IGameStatsNoGroupingService : IGameStatsServiceBase
{
}

/// <summary>Game stats grouped by play type.</summary>
public interface IGameStatsByPlayTypesService : IGameStatsServiceBase
{
}

/// <summary>Game stats grouped by shot type.</summary>
public interface IGameStatsByShotTypesService : IGameStatsServiceBase
{
}

/// <summary>Game stats grouped by shot distance.</summary>
public interface IGameStatsByShotDistancesService : IGameStatsServiceBase
{
}

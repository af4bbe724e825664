using System;
using TelvaRia.Model;
using TelvaRia.Model.Games;

namespace TelvaRia.Core.ViewModels;

/// <summary>
/// One game of the Tags + Data / Games list: the game's teams and date, how many of the chosen
/// tags fall in it and how many tags the team has in that game altogether.
/// </summary>
public class TagsPerGameGroupViewModel
{
    public TagsPerGameGroupViewModel(EntityId gameId, Team homeTeam, Team awayTeam, DateTime gameDate, int tagsCount, int allTagsCount)
    {
        GameId = gameId;
        HomeTeam = homeTeam;
        AwayTeam = awayTeam;
        GameDate = gameDate;
        TagsCount = tagsCount;
        AllTagsCount = allTagsCount;
    }

    public EntityId GameId { get; }

    public Team HomeTeam { get; }

    public Team AwayTeam { get; }

    public DateTime GameDate { get; }

    public int TagsCount { get; }

    public int AllTagsCount { get; }
}

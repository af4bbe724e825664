/*
 * Reports one baseball player's repair run: the lineup games and events affected, and the time the
 * operation took.
 */
using System;
using LanvaLix.Sport;

namespace LanvaLix.Operations.Baseball;

public class BaseballPlayerRepairStats : ApiEntity
{
    public BaseballPlayer Player { get; set; }
    
    public long NumberOfLineupGamesAffected { get; set; }

    public EventRepairStats EventsAffected { get; set; }

    public TimeSpan OperationPerfStats { get; set; }
}

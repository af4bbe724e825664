namespace Pelberia.Baseball.Model.DataFilters;

/// <summary>
/// The days of the week a game filter can choose: the seven days in the order and with the numbers
/// of <see cref="DayOfWeek"/>, then the midweek and weekend groups.
/// </summary>
public enum GameDayOfTheWeekFilterOption
{
    Sunday,
    Monday,
    Tuesday,
    Wednesday,
    Thursday,
    Friday,
    Saturday,
    Midweek,
    Weekend
}

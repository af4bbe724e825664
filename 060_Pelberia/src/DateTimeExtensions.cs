namespace Pelberia;

/// <summary>
/// Extensions to the date time class.
/// </summary>
public static class DateTimeExtensions
{
    /// <summary>
    /// Determines if the source <paramref name="source" /> is between the start date and end
    /// date.
    /// </summary>
    /// <param name="source">The source.</param>
    /// <param name="startDate">The start date.</param>
    /// <param name="endDate">The end date.</param>
    /// <returns>
    ///   <c>true</c> if the source date is between the start and end date; otherwise, <c>false</c>.
    /// </returns>
    public static bool DateBetween(this DateTime source, DateTime startDate, DateTime endDate) => startDate <= source.Date && source.Date <= endDate;

    /// <summary>
    /// Always moves to the next boundary, even from an exact one, and drops seconds. With 15, 10:37
    /// and 10:30 both give 10:45, and 10:50 rolls over to 11:00.
    /// </summary>
    public static DateTime RoundUpToNearestMinutes(this DateTime datetime, int roundToMinutes)
    {
        // For example, 37 / 15 = 2.47, floored to 2, so the minutes become 15 * 3 = 45.
        var inMinutes = Math.Floor(datetime.Minute / ((double)roundToMinutes));
        var roundMinutes = Math.Ceiling(roundToMinutes * (inMinutes + 1));

        return new DateTime(
            datetime.Year,
            datetime.Month,
            datetime.Day,
            datetime.Hour, 0, 0, datetime.Kind).AddMinutes(roundMinutes);
    }
}

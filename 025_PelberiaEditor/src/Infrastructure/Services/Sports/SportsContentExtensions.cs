/*
 * Reads the result text of sports content that implements IResultSportsContent. A clip counts as
 * P1 when that text is empty, null or "N/A", and content without that interface has no result and
 * is never a P1 clip.
 */
using Pelberia.Editor.Services.Sport;

namespace Pelberia.Editor.Infrastructure.Services.Sports;

public static class SportsContentExtensions
{
    public static bool IsP1Clip(this ISportsContent sportsContent)
    {
        return sportsContent is IResultSportsContent resultSportsContent &&
               (resultSportsContent.Result == "N/A" || string.IsNullOrEmpty(resultSportsContent.Result));
    }

    public static string TryGetResult(this ISportsContent sportsContent)
    {
        if(sportsContent is IResultSportsContent resultSportsContent)
            return resultSportsContent.Result;
        return null;
    }
}

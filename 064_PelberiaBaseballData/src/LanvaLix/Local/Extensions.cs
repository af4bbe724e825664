/*
 * Turns an offline state entity type into text in the given casing: PracticeSession is spelled
 * "practice" and every other value uses Humanizer's enum wording.
 */
using Humanizer;

namespace LanvaLix.Local
{
    public static class Extensions
    {
        public static string Humanize(this OfflineStateEntityType value, LetterCasing casing) => value switch
        {
            OfflineStateEntityType.PracticeSession => "practice".Humanize(casing),
            _ => EnumHumanizeExtensions.Humanize(value, casing)
        };
    }
}

/*
 * Removes every character that char.IsWhiteSpace matches from a string, including tabs and line
 * breaks.
 */
using System.Linq;

namespace Pelberia.Editor
{
    public static class SystemClassesExtensions
    {
        public static string RemoveAllWhiteSpace(this string s)
        {
            return string.Concat(s.Where(c => !char.IsWhiteSpace(c)));
        }
    }
}

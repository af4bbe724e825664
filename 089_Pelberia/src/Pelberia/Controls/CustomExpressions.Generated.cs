using System.Text.RegularExpressions;

namespace Pelberia.Controls
{
    internal static partial class CustomExpressions
    {
        /// <summary>Matches a single-quoted value surrounded by optional whitespace and captures the text between the quotes.</summary>
        [GeneratedRegex("^\\s*'(.+)'\\s*$", RegexOptions.IgnoreCase, 30000)]
        internal static partial Regex QuotedValue();
    }
}

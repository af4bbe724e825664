using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Editor.ViewModel.Extensions
{
    /// <summary>
    /// Create or parse name of a user tag defined with a prefix as <c>Category &gt; Name</c>.
    /// </summary>
    public static class UserTagPrefixedName
    {
        /// <summary>
        /// Compose writes the spaced form, but parsing splits on a bare '&gt;' and trims. "A&gt;B"
        /// and "A &gt; B" therefore parse alike.
        /// </summary>
        private const string Separator = " > ";

        /// <summary>
        /// Lets the strict and optional-name parsers share one GetDistinctCategories.
        /// </summary>
        private delegate bool TryParseCategory(string fullName, out string category, out string name);

        /// <summary>
        /// Compose a name that can be persisted.
        /// </summary>
        public static string Compose(string category, string name)
        {
            var n = name?.Trim() ?? string.Empty;
            var c = category?.Trim() ?? string.Empty;

            // A blank category gives just the name: (" ", "Apples") gives "Apples", and both blank
            // gives "".
            if (string.IsNullOrEmpty(c))
            {
                return n;
            }

            if (string.IsNullOrEmpty(n))
            {
                // A blank name gives "Fruits >". TryGetCategoryAndName rejects that, while
                // TryGetCategoryAndOptionalName accepts it.
                return c + Separator.TrimEnd();
            }

            return c + Separator + n;
        }

        /// <summary>
        /// Try to parse name and category from a user tag name composed with <see cref="Compose"/>.
        /// </summary>
        /// <param name="fullName">Full user tag's name.</param>
        /// <param name="category">User tag's category extracted from the name.</param>
        /// <param name="name">User tag's name without its category.</param>
        public static bool TryGetCategoryAndName(string fullName, out string category, out string name)
        {
            category = null;
            name = null;

            if (string.IsNullOrWhiteSpace(fullName))
            {
                return false;
            }

            // No '>' or more than one fails; "A > B > C" gives false.
            if (!TrySplitOnce(fullName, out var leftPart, out var rightPart))
            {
                return false;
            }

            // Both trimmed parts must be non-empty, so "> Apples" and "Fruits >" fail.
            if (string.IsNullOrEmpty(leftPart) || string.IsNullOrEmpty(rightPart))
            {
                return false;
            }

            category = leftPart;
            name = rightPart;
            return true;
        }

        /// <summary>
        /// Same as <see cref="TryGetCategoryAndName"/>, except that an empty name after "Category &gt;" is not rejected.
        /// </summary>
        public static bool TryGetCategoryAndOptionalName(string fullName, out string category, out string name)
        {
            category = null;
            name = null;

            if (string.IsNullOrWhiteSpace(fullName))
            {
                return false;
            }

            if (!TrySplitOnce(fullName, out var leftPart, out var rightPart) || string.IsNullOrEmpty(leftPart))
            {
                return false;
            }

            category = leftPart;
            name = rightPart;
            return true;
        }

        /// <summary>
        /// Produces a trimmed, consistent string: leading/trailing whitespace removed around <c>></c> and parts. Invalid input is returned trimmed.
        /// </summary>
        public static string Normalize(string fullName)
        {
            if (string.IsNullOrWhiteSpace(fullName))
            {
                return string.Empty;
            }

            // "  Fruits>Apples " becomes "Fruits > Apples", and "Fruits>" becomes "Fruits >".
            if (TryGetCategoryAndOptionalName(fullName, out var category, out var name))
            {
                return Compose(category, name);
            }

            // Input with several '>' is only trimmed.
            return fullName.Trim();
        }

        /// <summary>
        /// Non-empty text with at most one <c>></c> in valid <c>Category</c> / <c>Name</c> form when a separator is present.
        /// </summary>
        public static string GetFullNameValidationError(string fullName)
        {
            if (string.IsNullOrWhiteSpace(fullName))
            {
                return "Required";
            }

            // This counts bare '>' characters, with or without surrounding spaces.
            if (CountSeparators(fullName) > 1)
            {
                return "Only one category level is allowed (Category > Name)";
            }

            // With exactly one '>', the category must be non-empty. "Fruits >" passes here, while
            // "> Apples" fails.
            if (CountSeparators(fullName) == 1
                && (!TrySplitOnce(fullName, out var category, out _) || string.IsNullOrEmpty(category)))
            {
                return "Invalid format. Use Category > Name";
            }

            // Null means the name is valid.
            return null;
        }

        /// <summary>
        /// Unique category names from the given full names (names with one <c>></c> are split; other names are skipped),
        /// in alphabetical order (case-insensitive).
        /// </summary>
        public static string[] GetDistinctCategories(IEnumerable<string> fullNames)
        {
            return GetDistinctCategories(fullNames, TryGetCategoryAndName);
        }

        /// <summary>
        /// Like <see cref="GetDistinctCategories(IEnumerable{string})"/>, but names with a category and an empty name (<c>Category &gt;</c>) are included too.
        /// </summary>
        public static string[] GetDistinctCategoriesIncludingCategoryOnly(IEnumerable<string> fullNames)
        {
            return GetDistinctCategories(fullNames, TryGetCategoryAndOptionalName);
        }

        private static string[] GetDistinctCategories(IEnumerable<string> fullNames, TryParseCategory tryParse)
        {
            if (fullNames == null)
            {
                return Array.Empty<string>();
            }

            // Categories differing only in case collapse into one entry.
            return fullNames
                .Select(fullName => tryParse(fullName, out var category, out _) ? category : null)
                .Where(category => !string.IsNullOrEmpty(category))
                .Distinct(StringComparer.CurrentCultureIgnoreCase)
                .OrderBy(category => category, StringComparer.CurrentCultureIgnoreCase)
                .ToArray();
        }

        private static bool TrySplitOnce(string value, out string left, out string right)
        {
            left = null;
            right = null;

            int firstSeparator = value.IndexOf('>', StringComparison.Ordinal);
            if (firstSeparator < 0)
            {
                return false;
            }

            // A second '>' anywhere rejects the whole value.
            if (value.IndexOf('>', firstSeparator + 1) >= 0)
            {
                return false;
            }

            // Parts are trimmed and may be empty; callers decide whether that is allowed.
            left = value.Substring(0, firstSeparator).Trim();
            right = value[(firstSeparator + 1)..].Trim();
            return true;
        }

        private static int CountSeparators(string value)
        {
            return value.Count(x => x == '>');
        }
    }
}

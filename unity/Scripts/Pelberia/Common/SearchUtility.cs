using System;
using System.Linq;
using System.Text.RegularExpressions;
using TMPro;

namespace Pelberia.Common
{
    /// <summary>
    /// Search terms and their highlighting: a term is split into words, and each hit of a word in
    /// a text is wrapped in a TextMeshPro mark tag, which the clear methods take out again.
    /// </summary>
    public static class SearchUtility
    {
        private static readonly Regex MarkTags = new Regex("</?mark[^>]*>", RegexOptions.IgnoreCase);

        /// <summary>The words of a search term, lower case, without empty ones; none for an empty term.</summary>
        public static string[] GetActualSearchWords(string searchTerm)
        {
            if (string.IsNullOrWhiteSpace(searchTerm))
            {
                return Array.Empty<string>();
            }
            return searchTerm.ToLowerInvariant()
                .Split(new[] { ' ', '\t', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Distinct()
                .ToArray();
        }

        /// <summary>
        /// Marks every hit of the words (ignoring case) in the text, e.g. color "=#ffff00ff" gives
        /// "&lt;mark=#ffff00ff&gt;word&lt;/mark&gt;". The original text is the one to mark; by
        /// default the text's own, without earlier marks.
        /// </summary>
        public static void HighlightWordsInTMP(TMP_Text text, string[] searchWords, string highlightColor, string originalText)
        {
            if (text == null)
            {
                return;
            }
            text.text = Highlight(originalText ?? StripHighlight(text.text), searchWords, highlightColor);
        }

        /// <summary>Marks the hits on the field's shown text; the field's value is left as it is.</summary>
        public static void HighlightWordsInInput(TMP_InputField input, string[] searchWords, string highlightColor)
        {
            if (input?.textComponent == null)
            {
                return;
            }
            input.textComponent.text = Highlight(input.text, searchWords, highlightColor);
        }

        public static void ClearTMPOfHighlight(TMP_Text text)
        {
            if (text != null)
            {
                text.text = StripHighlight(text.text);
            }
        }

        public static void ClearInputFieldOfHighlight(this TMP_InputField input)
        {
            if (input?.textComponent != null)
            {
                input.textComponent.text = StripHighlight(input.textComponent.text);
            }
        }

        private static string StripHighlight(string text) => text == null ? null : MarkTags.Replace(text, "");

        private static string Highlight(string text, string[] searchWords, string highlightColor)
        {
            if (string.IsNullOrEmpty(text) || searchWords == null || searchWords.Length == 0)
            {
                return text;
            }
            var pattern = string.Join("|", searchWords.Where(word => word.Length > 0).Select(Regex.Escape));
            if (pattern.Length == 0)
            {
                return text;
            }
            return Regex.Replace(text, pattern, match => $"<mark{highlightColor}>{match.Value}</mark>", RegexOptions.IgnoreCase);
        }
    }
}

/*
 * Repairs tag nesting in XML-like text with one regex pass and a stack of open element names. Text
 * between tags is copied unchanged, a closing tag with no open match is dropped, a closing tag
 * first closes every element opened after its match, and elements still open at the end are closed
 * in reverse order. Example: "<a><b>x</a>" becomes "<a><b>x</b></a>", and "<a>x</b>" becomes
 * "<a>x</a>".
 */
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace Pelberia.Editor.Infrastructure.Services.Content.Import;

internal partial class XmlHelper
{
    /// <summary>
    /// Private constructor: the class is used only through its static method.
    /// </summary>
    private XmlHelper()
    {
    }

    /// <summary>
    /// Matches opening, closing and self-closing tags whose name starts right after "&lt;" or
    /// "&lt;/"; the last argument is a 30000 ms match timeout.
    /// </summary>
    [GeneratedRegex("</?([A-Za-z0-9_:-]+)[^>]*>", RegexOptions.CultureInvariant, 30000)]
    private static partial Regex TagPattern();

    public static string FixMalformedXml(string input)
    {
        var stack = new Stack<string>();
        var result = new StringBuilder();
        var lastIndex = 0;

        foreach (Match m in TagPattern().Matches(input))
        {
            result.Append(input[lastIndex..m.Index]);
            var name = m.Groups[1].Value;

            if (m.Value.StartsWith("</", StringComparison.Ordinal))
            {
                // A closing tag for an element that is not open is skipped entirely, neither
                // copied nor pushed.
                if (!stack.Contains(name))
                {
                    lastIndex = m.Index + m.Length;
                    continue;
                }

                // Emits closing tags for inner elements left open, so the matching element is on
                // top when popped.
                while (stack.Count > 0 && stack.Peek() != name)
                {
                    result.Append($"</{stack.Pop()}>");
                }

                if (stack.Count > 0 && stack.Peek() == name)
                {
                    stack.Pop();
                }
            }
            else if (!m.Value.EndsWith("/>", StringComparison.Ordinal))
            {
                // Self-closing tags never reach this push, so they need no closing tag later.
                stack.Push(name);
            }

            result.Append(m.Value);
            lastIndex = m.Index + m.Length;
        }

        result.Append(input[lastIndex..]);

        // Closes whatever is still open after the last tag, innermost first.
        while (stack.Count > 0)
        {
            result.Append($"</{stack.Pop()}>");
        }

        return result.ToString();
    }
}

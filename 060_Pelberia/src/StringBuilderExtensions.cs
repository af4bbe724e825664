/*
 * Conditional StringBuilder appends that return a builder for chaining: text is appended, or a
 * callback run, only when the string is non-null and non-empty or the flag is true; otherwise the
 * same builder comes back unchanged.
 */
using System.Text;

namespace Pelberia;

public static class StringBuilderExtensions
{
    public static StringBuilder AppendIfNotEmpty(this StringBuilder stringBuilder, string value) => !string.IsNullOrEmpty(value)
                ? stringBuilder.Append(value)
                : stringBuilder;

    /// <summary>
    /// The callback receives the builder and the value, and whatever builder it returns is passed
    /// on.
    /// </summary>
    public static StringBuilder IfNotEmpty(this StringBuilder stringBuilder, string value, Func<StringBuilder, string, StringBuilder> func) => !string.IsNullOrEmpty(value)
                ? func(stringBuilder, value)
                : stringBuilder;

    public static StringBuilder AppendLineIfNotEmpty(this StringBuilder stringBuilder, string value) => !string.IsNullOrEmpty(value)
                ? stringBuilder.AppendLine(value)
                : stringBuilder;

    public static StringBuilder When(this StringBuilder stringBuilder, bool predicate, Func<StringBuilder, StringBuilder> func) => predicate
                ? func(stringBuilder)
                : stringBuilder;
}

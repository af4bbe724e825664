/*
 * Lowercases the first character and keeps the rest. Null stays null, and a one-character string
 * is lowercased whole.
 */
using System.Text;

namespace System;

public static class StringExt
{
    public static string? ToCamelCase(this string the_string)
    {
        if (the_string == null || the_string.Length < 2)
        {
            return the_string?.ToLower();
        }

        var result = new StringBuilder(the_string);
        result.Remove(0, 1);
        result.Insert(0, the_string.Substring(0, 1).ToLower());
        return result.ToString();
    }
}

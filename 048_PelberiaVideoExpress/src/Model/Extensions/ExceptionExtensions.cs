/*
 * Renders an exception and its inner exceptions as indented text, with message, stack trace and
 * Data entries, recursing at most MaxDepth levels.
 */
using System;
using System.Collections;

namespace Pelberia.VideoExpress.Model.Extensions
{
    public static class ExceptionExtensions
    {
        static int MaxDepth = 5;

        public static string FullDetails(this Exception e, string newline = null, int depth = 0)
        {
            if (e == null) return "";

            newline = newline ?? Environment.NewLine;

            // Depth 0 gives "00 " and depth 2 gives "02   ", so each nested exception is labelled
            // and indented one more space per level.
            var pad = (depth + "").PadLeft(2, '0').PadRight(2 + depth + 1, ' ');

            var s = pad + e.Message + newline + pad + e.StackTrace?.Replace(Environment.NewLine, newline + pad) + newline;

            if (e.Data != null)
                foreach (DictionaryEntry k in e.Data)
                    s += pad + string.Format("     {0} = {1}", k.Key, k.Value) + newline;

            if (depth < MaxDepth)
            {
                // For an AggregateException only InnerExceptions is walked, because InnerException
                // is its first member and would otherwise print twice.
                if (e.InnerException != null && !(e is AggregateException))
                    s += e.InnerException.FullDetails(newline, depth + 1);

                if (e is AggregateException agg)
                    foreach (var x in agg.InnerExceptions)
                        s += x.FullDetails(newline, depth + 1);
            }

            return s;
        }
    }
}

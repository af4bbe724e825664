/*
 * Adds Invert for SortOrder, which swaps Ascending and Descending.
 */
using System.Linq.Expressions;

namespace Pelberia.Common
{
    public static class Extensions
    {
        public static SortOrder Invert(this SortOrder value)
        {
            switch (value)
            {
                case SortOrder.Ascending:
                    return SortOrder.Descending;

                case SortOrder.Descending:
                    return SortOrder.Ascending;
            }

            // None, and any value other than the two directions, maps to None.
            return SortOrder.None;
        }
    }
}

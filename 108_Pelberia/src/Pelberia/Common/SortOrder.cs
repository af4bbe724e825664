/*
 * Sort direction; None comes first, so it is the default zero value.
 */
namespace Pelberia.Common
{
    public enum SortOrder
    {
        None,
        Ascending,
        Descending
    }
}

/*
 * Immutable flag recording whether an ordering by values runs ascending or descending.
 */
namespace Pelberia.Client.Controls.Timeline.Primitives;

public class OrderByValuesDescriptor(bool isAscending)
{
    public bool IsAscending { get; } = isAscending;
}

/*
 * Mutable pair of a property name and a sort direction, where true means ascending.
 */
namespace Pelberia.Controls;

public class ListProxySortDescription
{
    public ListProxySortDescription(string propertyName, bool ascending)
    {
        PropertyName = propertyName;
        Ascending = ascending;
    }

    public string PropertyName { get; set; }
    public bool Ascending { get; set; }
}

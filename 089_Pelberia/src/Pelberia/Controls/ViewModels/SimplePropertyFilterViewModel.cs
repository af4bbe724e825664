using System.Collections;
using System.Reflection;
using System.Text.RegularExpressions;
using Pelberia.Client;

namespace Pelberia.Controls.ViewModels;

public partial class SimplePropertyFilterViewModel : PropertyFilterViewModel
{
    public SimplePropertyFilterViewModel(IEnumerable source, string propertyName, IFilterOptionsProvider filterOptionsProvider) :
        base(source, propertyName, filterOptionsProvider)
    {
    }

    protected override bool ItemConforms(object item, IList<CollectionFilterValue> filterValues, FilterOperatorOption option)
    {
        var value = item.GetPropertyValue(PropertyName);
        return filterValues.Conforms(option, fv => fv.HasSameValue(value, true));
    }

    protected override object?[] GetValuesForItem(object item)
    {
        return [item.GetPropertyValue(PropertyName)];
    }

    protected override IEnumerable GetDistinctValues()
    {
        // Up to two attempts; if both throw, no values are returned, so IsEmpty is true apart from
        // values added when a filter is restored.
        return GetDistinctValues(2);
    }

    protected IEnumerable GetDistinctValues(int retryCount)
    {
        if (retryCount == 0)
            return Enumerable.Empty<object>();
        try
        {
            return GetDistinctValuesInternal();
        }
        catch (TargetInvocationException)
        {
            // When a grid filter is applied while the view is merely cancelled, the UI temporarily becomes disabled.
            // This causes values in PropertyFilters to temporarily become empty. For reasons unknown to me,
            // this sometimes causes problems enumerating the source (throwing a TargetInvocationException),
            // which we can effectively circumvent by retrying until we get lucky :)
            return GetDistinctValues(retryCount - 1);
        }
        catch (InvalidOperationException)
        {
            // Might have to do with the same problem outlined above.
            return GetDistinctValues(retryCount - 1);
        }
    }

    protected virtual IEnumerable GetDistinctValuesInternal()
    {
        var values = new List<object>();

        // Every item in Source is read, and a null property value is kept as a value of its own.
        var enumerator = Source.GetEnumerator();
        while (enumerator.MoveNext())
        {
            var value = enumerator.Current.GetPropertyValue(PropertyName);
            values.Add(value);
        }
        // All values are collected before returning, so enumeration errors are raised inside the
        // try of GetDistinctValues; Distinct uses default equality, so all nulls collapse into one
        // entry.
        return values.Distinct().ToList();
    }

    [GeneratedRegex("^\\s*'(.+)'\\s*$", RegexOptions.IgnoreCase, 30000)]
    private static partial Regex FilterStringRegex();
}

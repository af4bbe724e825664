/*
 * Filter value that shows fixed text given at construction and keeps the wrapped value separately
 * for matching.
 */
namespace Pelberia.Controls.ViewModels;

public class CustomDisplayCollectionFilterValue : CollectionFilterValue
{
    private readonly string _displayValue;

    public override string DisplayValue => _displayValue;

    public CustomDisplayCollectionFilterValue(object? value, string displayValue)
        : base(value)
    {
        _displayValue = displayValue;
    }
}

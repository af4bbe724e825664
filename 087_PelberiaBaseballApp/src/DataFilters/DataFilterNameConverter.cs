using System;
using System.Globalization;
using System.Resources;
using Avalonia.Data.Converters;
using Pelberia.Baseball.Resources.Core;

namespace Pelberia.Baseball.App.DataFilters;

/// <summary>
/// Labels a data filter facet: an enum value becomes its "Type_Value" string of the Enumerations
/// resources, else its own name; any other value its text.
/// </summary>
public class DataFilterNameConverter : IValueConverter
{
    public static DataFilterNameConverter Instance { get; } = new();

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
        value is Enum e ? Name(e) : value?.ToString();

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
        throw new NotSupportedException();

    internal static string Name(Enum value, string prefix = null)
    {
        string name = value.ToString();
        try
        {
            return (prefix == null ? null : DataFilter.ResourceManager.GetString($"{prefix}_{name}", DataFilter.Culture))
                ?? Enumerations.ResourceManager.GetString($"{value.GetType().Name}_{name}", Enumerations.Culture)
                ?? name;
        }
        catch (MissingManifestResourceException)
        {
            return name;
        }
    }
}

/// <summary>
/// Labels the facets of one named filter: the filter's own "Filter_Value" string of the DataFilter
/// resources first, then the Enumerations name of the value.
/// </summary>
public sealed class BaseballFacetNameConverter : IValueConverter
{
    private readonly string _filterName;

    public BaseballFacetNameConverter(string filterName) => _filterName = filterName;

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
        value is Enum e ? DataFilterNameConverter.Name(e, _filterName) : value?.ToString();

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}

/// <summary>Names the options of the fielder result filters (extra effort, direction).</summary>
public sealed class FielderResultConverter : DataFilterNameConverter
{
}

/// <summary>
/// Makes a facet label converter of type T that reads the named member of the bound value (a facet
/// view model's Model) when it has one, else takes the value itself.
/// </summary>
public static class OptionConverter
{
    public static IValueConverter Create<T>(string memberName) where T : IValueConverter, new()
    {
        var converter = new T();
        return new FuncValueConverter<object, object>(value =>
        {
            object option = value?.GetType().GetProperty(memberName)?.GetValue(value) ?? value;
            return converter.Convert(option, typeof(string), null, CultureInfo.CurrentCulture);
        });
    }
}

/// <summary>Names the options of the batter stride filter.</summary>
public sealed class BatterStrideNameValueConverter : DataFilterNameConverter
{
}

/// <summary>Names the safe outcomes of the baserunner movement filter.</summary>
public sealed class BaserunnerMovementSafeConverter : DataFilterNameConverter
{
}

/// <summary>Names the out outcomes of the baserunner movement filter.</summary>
public sealed class BaserunnerMovementOutConverter : DataFilterNameConverter
{
}

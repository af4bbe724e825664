/*
 * Holds one link of a property chain: the target, its runtime type and the named public property.
 * A null target leaves all of them null and IsValid false.
 */
namespace Pelberia.Client;

public class PropertyData
{
    private readonly System.Reflection.PropertyInfo? _property;

    public PropertyData(object? obj, string propertyName)
    {
        if (obj != null)
        {
            Target = obj;
            TargetType = obj.GetType();
            PropertyName = propertyName;
            _property = TargetType.GetProperty(propertyName);
        }
    }

    public object? Target { get; }

    public Type? TargetType { get; }

    public string? PropertyName { get; }

    public bool IsValid => _property != null;

    public object? GetValue() => Target.GetPropertyValue(PropertyName);
}

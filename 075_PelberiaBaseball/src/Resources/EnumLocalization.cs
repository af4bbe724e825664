using System.Resources;
using Pelberia.Baseball.Resources.Core;

namespace Pelberia.Baseball.Resources;

/// <summary>
/// The display name of an enum value: the string "Type_Value" of the Enumerations resources
/// (as their designer names them), else the value's own name.
/// </summary>
public static class EnumLocalization
{
    public static string GetName<T>(T value) where T : struct, Enum
    {
        string name = value.ToString();
        try
        {
            return Enumerations.ResourceManager.GetString($"{typeof(T).Name}_{name}", Enumerations.Culture) ?? name;
        }
        catch (MissingManifestResourceException)
        {
            return name;
        }
    }
}

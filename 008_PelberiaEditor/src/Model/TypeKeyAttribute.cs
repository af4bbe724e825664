/*
 * Attribute that holds a string key, placed on the playlist types in this model.
 */
namespace Pelberia.Editor.Model;

public class TypeKeyAttribute : Attribute
{
    public string? TypeKey { get; set; }
}

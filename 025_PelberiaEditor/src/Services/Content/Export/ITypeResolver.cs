/*
 * Maps objects to string type keys and creates new instances from those keys.
 */
namespace Pelberia.Editor.Services.Content.Export;

public interface ITypeResolver
{
  string TypeToKey(object value);
  object CreateInstance(string key);
}

/*
 * Returns the types of an assembly. If some types fail to load, it returns the types that did load
 * instead of throwing.
 */
using System.Reflection;

namespace Pelberia.Editor.ViewModel;

public static class AssemblyExtensions
{
    public static IEnumerable<Type> GetLoadableTypes(this Assembly assembly)
    {
        if (assembly == null)
        {
            throw new ArgumentNullException(nameof(assembly));
        }

        try
        {
            return assembly.GetTypes();
        }
        catch (ReflectionTypeLoadException e)
        {
            return e.Types.Where(t => t != null);
        }
    }
}

/*
 * Uses reflection to find public static const fields of type T, inherited ones included, and reads
 * their compile-time values; the IsLiteral check leaves out static readonly fields.
 */
using System.Reflection;

namespace Pelberia.Client.Extensions;

public static class TypeExtensions
{
    public static IEnumerable<FieldInfo> GetAllPublicReadonlyFields<T>(this Type type) =>
        type.GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)
            .Where(fi => fi.IsLiteral && !fi.IsInitOnly && fi.FieldType == typeof(T));

    public static IEnumerable<T> GetAllPublicReadonlyFieldValues<T>(this Type type) =>
        type.GetAllPublicReadonlyFields<T>().Select(x => (T)x.GetRawConstantValue()!);
}

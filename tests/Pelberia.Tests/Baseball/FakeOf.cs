/*
 * Implements any interface through DispatchProxy for tests. Create splits each dotted path at its
 * first dot, stores plain values by property name and builds a nested fake for the rest. Invoke
 * serves getters from those stores and creates and keeps a fresh fake for each unset
 * interface-typed getter.
 */
using System.Reflection;

namespace Pelberia.Tests.Baseball;

// An interface stand-in for the tests: properties read the values given by dotted path
// ("AtBat.InningHalf.Inning.Game.Date"), interface-typed properties not given are stand-ins of
// their own, everything else reads its default.
public class FakeOf : DispatchProxy
{
    private readonly Dictionary<string, object?> _values = new();
    private readonly Dictionary<string, object> _children = new();

    public static T Create<T>(params (string Path, object? Value)[] values) where T : class
        => (T)Create(typeof(T), values);

    private static object Create(Type type, IEnumerable<(string Path, object? Value)> values)
    {
        var proxy = DispatchProxy.Create(type, typeof(FakeOf));
        var fake = (FakeOf)proxy;
        // In a group that holds both forms, entries without a dot are dropped. Among plain
        // entries, the last given value wins.
        foreach (var group in values.GroupBy(v => v.Path.Split('.')[0]))
        {
            var nested = group.Where(v => v.Path.Contains('.')).Select(v => (v.Path[(v.Path.IndexOf('.') + 1)..], v.Value)).ToArray();
            if (nested.Length == 0)
                fake._values[group.Key] = group.Last().Value;
            else
            {
                var prop = FindProperty(type, group.Key)!;
                fake._children[group.Key] = Create(prop.PropertyType, nested);
            }
        }
        return proxy;
    }

    private static PropertyInfo? FindProperty(Type type, string name)
        => new[] { type }.Concat(type.GetInterfaces()).Select(t => t.GetProperty(name)).FirstOrDefault(p => p != null);

    protected override object? Invoke(MethodInfo? targetMethod, object?[]? args)
    {
        var name = targetMethod!.Name.StartsWith("get_") ? targetMethod.Name[4..] : targetMethod.Name;
        if (_values.TryGetValue(name, out var value)) return value;
        if (_children.TryGetValue(name, out var child)) return child;
        var type = targetMethod.ReturnType;
        if (type == typeof(void)) return null;
        // Generic interfaces such as IEnumerable<T> read null rather than a fake.
        if (type.IsInterface && targetMethod.Name.StartsWith("get_") && !type.IsGenericType)
            return _children[name] = Create(type, Array.Empty<(string, object?)>());
        return type.IsValueType ? Activator.CreateInstance(type) : null;
    }
}

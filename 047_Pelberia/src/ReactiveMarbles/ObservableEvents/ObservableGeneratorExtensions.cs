/*
 * Defines an assembly-level attribute that stores a Type, plus Events extensions that wrap an
 * ItemsRepeater or return a default value for any other host.
 */
namespace ReactiveMarbles.ObservableEvents;

using System;
using Avalonia.Controls;

[AttributeUsage(AttributeTargets.Assembly)]
internal class GenerateStaticEventObservablesAttribute : Attribute
{
    public GenerateStaticEventObservablesAttribute(Type type)
    {
        Type = type;
    }

    public Type Type { get; }
}

internal static class ObservableGeneratorExtensions
{
    public static NullEvents Events<T>(this T eventHost) => default;

    /// <summary>
    /// When the argument's static type is exactly ItemsRepeater, C# picks this non-generic overload
    /// over Events&lt;T&gt;; for a subclass, the generic overload is the better match.
    /// </summary>
    public static RxItemsRepeaterEvents Events(this ItemsRepeater item) => new(item);
}

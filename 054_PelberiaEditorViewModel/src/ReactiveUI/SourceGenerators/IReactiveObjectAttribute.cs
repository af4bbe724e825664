using System.CodeDom.Compiler;

// ReSharper disable once CheckNamespace
namespace ReactiveUI.SourceGenerators;

/// <summary>
/// Allows for generating a Reactive interface for the given target.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
[GeneratedCode("ReactiveUI.SourceGenerators.ReactiveObjectGenerator", "3.0.0.0")]
internal sealed class IReactiveObjectAttribute : Attribute
{
    /// <summary>
    /// Initializes a new instance of the <see cref="IReactiveObjectAttribute"/> class.
    /// </summary>
    public IReactiveObjectAttribute()
    {
    }
}

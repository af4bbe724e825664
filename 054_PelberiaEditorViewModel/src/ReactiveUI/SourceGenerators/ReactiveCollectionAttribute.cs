using System.CodeDom.Compiler;

// ReSharper disable once CheckNamespace
namespace ReactiveUI.SourceGenerators;

/// <summary>
/// Allows for generating a ReactiveList for the given target.
/// </summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
[GeneratedCode("ReactiveUI.SourceGenerators.ReactiveGenerator", "3.0.0.0")]
internal sealed class ReactiveCollectionAttribute : Attribute
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ReactiveCollectionAttribute"/> class.
    /// </summary>
    public ReactiveCollectionAttribute()
    {
    }
}

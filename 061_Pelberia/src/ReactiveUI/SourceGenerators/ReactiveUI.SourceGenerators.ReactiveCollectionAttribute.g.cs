#nullable enable
namespace ReactiveUI.SourceGenerators
{
    /// <summary>
    /// Indicates a collection property for a field will be automatically generated.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("ReactiveUI.SourceGenerators.ReactiveGenerator", "3.0.0.0")]
    [global::System.AttributeUsageAttribute(global::System.AttributeTargets.Property | global::System.AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    internal sealed class ReactiveCollectionAttribute : global::System.Attribute
    {
    }
}

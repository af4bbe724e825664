namespace ReactiveUI.SourceGenerators;

/// <summary>
/// Defines a source generated observable property to be used to have an easier time constructing properties that use WhenAnyValue.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCode("ReactiveUI.SourceGenerators.ReactiveGenerator", "3.0.0.0")]
[global::System.AttributeUsage(global::System.AttributeTargets.Property | global::System.AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
internal sealed class ReactiveCollectionAttribute : System.Attribute
{
}

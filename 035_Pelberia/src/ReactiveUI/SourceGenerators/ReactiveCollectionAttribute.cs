namespace ReactiveUI.SourceGenerators;

/// <summary>
/// Extended Attribute for adding collection semantics to reactive fields.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ReactiveUI.SourceGenerators.ReactiveGenerator", "3.0.0.0")]
[global::System.AttributeUsageAttribute(global::System.AttributeTargets.Property | global::System.AttributeTargets.Field, AllowMultiple=false, Inherited=false)]
internal sealed class ReactiveCollectionAttribute : global::System.Attribute
{
}

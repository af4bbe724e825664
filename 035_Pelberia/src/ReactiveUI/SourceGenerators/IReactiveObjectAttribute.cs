namespace ReactiveUI.SourceGenerators;

/// <summary>
/// Attribute added to view models to automatically implement IReactiveObject.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ReactiveUI.SourceGenerators.ReactiveObjectGenerator", "3.0.0.0")]
[global::System.AttributeUsageAttribute(global::System.AttributeTargets.Class, AllowMultiple=false, Inherited=false)]
internal sealed class IReactiveObjectAttribute : global::System.Attribute
{
}

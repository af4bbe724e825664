#nullable enable
namespace ReactiveUI.SourceGenerators
{
    /// <summary>
    /// Indicates <see cref="IReactiveObject"/> should be implemented on a field.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("ReactiveUI.SourceGenerators.ReactiveObjectGenerator", "3.0.0.0")]
    [global::System.AttributeUsageAttribute(global::System.AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    internal sealed class IReactiveObjectAttribute : global::System.Attribute
    {
    }
}

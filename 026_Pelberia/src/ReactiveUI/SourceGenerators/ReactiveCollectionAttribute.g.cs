#pragma warning disable
namespace ReactiveUI.SourceGenerators
{
    using System;

    /// <summary>
    /// Marks a <see langword="field"/> as a reactive collection property.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("ReactiveUI.SourceGenerators.ReactiveGenerator", "3.0.0.0")]
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    sealed class ReactiveCollectionAttribute : Attribute
    {
    }
}

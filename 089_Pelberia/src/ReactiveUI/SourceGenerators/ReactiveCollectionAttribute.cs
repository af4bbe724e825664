namespace ReactiveUI.SourceGenerators
{
    using System;
    using System.CodeDom.Compiler;

    /// <summary>
    /// Marks a property as a reactive collection.
    /// </summary>
    [GeneratedCode("ReactiveUI.SourceGenerators.ReactiveGenerator", "3.0.0.0")]
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    internal sealed class ReactiveCollectionAttribute : Attribute
    {
    }
}

#pragma warning disable
namespace ReactiveUI.SourceGenerators
{
    using System;

    /// <summary>
    /// Enables automatic implementation of ReactiveObject for partial class without having to actually use the base class.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("ReactiveUI.SourceGenerators.ReactiveObjectGenerator", "3.0.0.0")]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    sealed class IReactiveObjectAttribute : Attribute
    {
    }
}

namespace ReactiveUI.SourceGenerators
{
    using System;
    using System.CodeDom.Compiler;

    /// <summary>
    /// Marks a method as an InterfaceReactiveObject.
    /// </summary>
    [GeneratedCode("ReactiveUI.SourceGenerators.ReactiveObjectGenerator", "3.0.0.0")]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    internal sealed class IReactiveObjectAttribute : Attribute
    {
    }
}

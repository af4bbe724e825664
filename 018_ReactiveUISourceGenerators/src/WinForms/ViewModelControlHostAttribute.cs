using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;

namespace ReactiveUI.SourceGenerators.WinForms;

/// <summary>
/// Source generator attribute to mark a class for IViewFor implementation.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCode("ReactiveUI.SourceGenerators.ViewModelControlHostGenerator", "3.0.0.0")]
[global::System.AttributeUsage(global::System.AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
internal sealed class ViewModelControlHostAttribute(string baseType) : Attribute
{
}

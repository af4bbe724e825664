namespace ReactiveUI.SourceGenerators.WinForms;

using System.CodeDom.Compiler;

[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
[GeneratedCode("ReactiveUI.SourceGenerators.RoutedControlHostGenerator", "3.0.0.0")]
internal sealed class RoutedControlHostAttribute(string baseType) : Attribute;

[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
[GeneratedCode("ReactiveUI.SourceGenerators.ViewModelControlHostGenerator", "3.0.0.0")]
internal sealed class ViewModelControlHostAttribute(string baseType) : Attribute;

using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Microsoft.CodeAnalysis;

namespace ReactiveUI.SourceGenerators.WinForms;

/// <summary>
/// Code generation attribute for <c>IViewFor</c> support for WinForms controls.
/// </summary>
[GeneratedCode("ReactiveUI.SourceGenerators.RoutedControlHostGenerator", "3.0.0.0")]
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
[SuppressMessage("Microsoft.Performance", "CA1813:AvoidUnsealedAttributes", Justification = "The attribute is not intended to be sealed.")]
internal sealed class RoutedControlHostAttribute(string baseType) : Attribute;

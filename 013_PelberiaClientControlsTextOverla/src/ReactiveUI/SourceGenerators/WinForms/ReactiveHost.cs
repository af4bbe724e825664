using System;
using System.CodeDom.Compiler;

namespace ReactiveUI.SourceGenerators.WinForms
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    [GeneratedCode("ReactiveUI.SourceGenerators.RoutedControlHostGenerator", "3.0.0.0")]
    sealed class RoutedControlHostAttribute : Attribute
    {
        public RoutedControlHostAttribute(string baseType)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    [GeneratedCode("ReactiveUI.SourceGenerators.ViewModelControlHostGenerator", "3.0.0.0")]
    sealed class ViewModelControlHostAttribute : Attribute
    {
        public ViewModelControlHostAttribute(string baseType)
        {
        }
    }
}

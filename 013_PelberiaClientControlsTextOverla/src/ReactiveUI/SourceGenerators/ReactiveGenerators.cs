using System;
using System.CodeDom.Compiler;

namespace ReactiveUI.SourceGenerators
{
   [AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
   [GeneratedCode("ReactiveUI.SourceGenerators.ReactiveGenerator", "3.0.0.0")]
   sealed class BindableDerivedListAttribute : Attribute
   {
      public PropertyAccessModifier AccessModifier { get; init; }
   }

   [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
   [GeneratedCode("ReactiveUI.SourceGenerators.IViewForGenerator", "3.0.0.0")]
   sealed class IViewForAttribute<T> : Attribute
   {
      public SplatRegistrationType RegistrationType { get; init; }

      public SplatRegistrationType ViewModelRegistrationType { get; init; }
   }

   [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
   [GeneratedCode("ReactiveUI.SourceGenerators.IViewForGenerator", "3.0.0.0")]
   sealed class IViewForAttribute : Attribute
   {
      public IViewForAttribute(string viewModelType)
      {
      }

      public SplatRegistrationType RegistrationType { get; init; }

      public SplatRegistrationType ViewModelRegistrationType { get; init; }
   }
}

namespace ReactiveUI.SourceGenerators
{
   static class ReactiveUISourceGeneratorsExtensions
   {
      [GeneratedCode("ReactiveUI.SourceGenerators.IViewForGenerator", "3.0.0.0")]
      public static void RegisterViewsForViewModelsSourceGenerated(this Splat.IMutableDependencyResolver resolver)
      {
         if (resolver == null)
         {
            throw new ArgumentNullException(nameof(resolver));
         }
      }
   }
}

namespace ReactiveUI.SourceGenerators
{
   [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
   [GeneratedCode("ReactiveUI.SourceGenerators.ObservableAsPropertyGenerator", "3.0.0.0")]
   sealed class ObservableAsPropertyAttribute : Attribute
   {
      public string PropertyName { get; init; }

      public bool ReadOnly { get; init; } = true;

      public bool UseProtected { get; init; }

      public InheritanceModifier Inheritance { get; init; }

      public string InitialValue { get; init; }
   }

   [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
   [GeneratedCode("ReactiveUI.SourceGenerators.ReactiveGenerator", "3.0.0.0")]
   sealed class ReactiveCollectionAttribute : Attribute
   {
   }
}

namespace ReactiveUI.SourceGenerators
{
   [AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
   [GeneratedCode("ReactiveUI.SourceGenerators.ReactiveCommandGenerator", "3.0.0.0")]
   sealed class ReactiveCommandAttribute : Attribute
   {
      public string CanExecute { get; init; }

      public string OutputScheduler { get; init; }

      public bool RunInBackground { get; init; }

      public PropertyAccessModifier AccessModifier { get; init; }
   }
}

namespace ReactiveUI.SourceGenerators
{
   [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
   [GeneratedCode("ReactiveUI.SourceGenerators.ReactiveGenerator", "3.0.0.0")]
   sealed class ReactiveAttribute : Attribute
   {
      public ReactiveAttribute(params string[] alsoNotify)
      {
         AlsoNotify = alsoNotify;
      }

      public AccessModifier SetModifier { get; init; }

      public InheritanceModifier Inheritance { get; init; }

      public bool UseRequired { get; init; }

      public string[] AlsoNotify { get; }
   }
}

namespace ReactiveUI.SourceGenerators
{
   [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
   [GeneratedCode("ReactiveUI.SourceGenerators.ReactiveObjectGenerator", "3.0.0.0")]
   sealed class IReactiveObjectAttribute : Attribute
   {
   }
}

namespace ReactiveUI.SourceGenerators;

using System.CodeDom.Compiler;

[AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
[GeneratedCode("ReactiveUI.SourceGenerators.ReactiveGenerator", "3.0.0.0")]
internal sealed class BindableDerivedListAttribute() : Attribute
{
    public PropertyAccessModifier AccessModifier { get; init; }
}

[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
[GeneratedCode("ReactiveUI.SourceGenerators.IViewForGenerator", "3.0.0.0")]
internal sealed class IViewForAttribute<T>() : Attribute
{
    public SplatRegistrationType RegistrationType { get; init; }

    public SplatRegistrationType ViewModelRegistrationType { get; init; }
}

[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
[GeneratedCode("ReactiveUI.SourceGenerators.IViewForGenerator", "3.0.0.0")]
internal sealed class IViewForAttribute(string viewModelType) : Attribute
{
    public SplatRegistrationType RegistrationType { get; init; }

    public SplatRegistrationType ViewModelRegistrationType { get; init; }
}

internal static class ReactiveUISourceGeneratorsExtensions
{
    [GeneratedCode("ReactiveUI.SourceGenerators.IViewForGenerator", "3.0.0.0")]
    public static void RegisterViewsForViewModelsSourceGenerated(this global::Splat.IMutableDependencyResolver resolver)
    {
        if (resolver is null)
        {
            throw new global::System.ArgumentNullException(nameof(resolver));
        }
    }
}

[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
[GeneratedCode("ReactiveUI.SourceGenerators.ObservableAsPropertyGenerator", "3.0.0.0")]
internal sealed class ObservableAsPropertyAttribute() : Attribute
{
    public string? PropertyName { get; init; }

    public bool ReadOnly { get; init; } = true;

    public bool UseProtected { get; init; }

    public InheritanceModifier Inheritance { get; init; }

    public string? InitialValue { get; init; }
}

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
[GeneratedCode("ReactiveUI.SourceGenerators.ReactiveGenerator", "3.0.0.0")]
internal sealed class ReactiveCollectionAttribute() : Attribute;

[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
[GeneratedCode("ReactiveUI.SourceGenerators.ReactiveCommandGenerator", "3.0.0.0")]
internal sealed class ReactiveCommandAttribute() : Attribute
{
    public string? CanExecute { get; init; }

    public string? OutputScheduler { get; init; }

    public bool RunInBackground { get; init; }

    public PropertyAccessModifier AccessModifier { get; init; }
}

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
[GeneratedCode("ReactiveUI.SourceGenerators.ReactiveGenerator", "3.0.0.0")]
internal sealed class ReactiveAttribute(params string[] alsoNotify) : Attribute
{
    public string[] AlsoNotify { get; } = alsoNotify;

    public AccessModifier SetModifier { get; init; }

    public InheritanceModifier Inheritance { get; init; }

    public bool UseRequired { get; init; }
}

[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
[GeneratedCode("ReactiveUI.SourceGenerators.ReactiveObjectGenerator", "3.0.0.0")]
internal sealed class IReactiveObjectAttribute() : Attribute;

namespace ReactiveUI.SourceGenerators;

/// <summary>
/// An automatically generated helper for <code>ReactiveNotifyPropertyChanged</code>.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("ReactiveUI.SourceGenerators.ReactiveCommandGenerator", "3.0.0.0")]
[global::System.AttributeUsageAttribute(global::System.AttributeTargets.Method, AllowMultiple=false, Inherited=false)]
internal sealed class ReactiveCommandAttribute : global::System.Attribute
{
    /// <summary>
    /// Gets the name of the can execute.
    /// </summary>
    public string CanExecute { get; init; }

    /// <summary>
    /// Gets the scheduler where subscriptions should occur.
    /// </summary>
    public string OutputScheduler { get; init; }

    /// <summary>
    /// Gets a value indicating whether run async method in background thread.
    /// </summary>
    public bool RunInBackground { get; init; }

    /// <summary>
    /// Gets the access modifier to be applied on the property's generated setter (default: Public).
    /// </summary>
    public PropertyAccessModifier AccessModifier { get; init; }
}

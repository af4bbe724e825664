#nullable enable
namespace ReactiveUI.SourceGenerators
{
    /// <summary>
    /// Indicates an <see cref="System.IObservable{T}"> should be bound to a property.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("ReactiveUI.SourceGenerators.ObservableAsPropertyGenerator", "3.0.0.0")]
    [global::System.AttributeUsageAttribute(global::System.AttributeTargets.Method | global::System.AttributeTargets.Property | global::System.AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    internal sealed class ObservableAsPropertyAttribute : global::System.Attribute
    {
        /// <summary>
        /// Gets or sets a value indicating whether the generated property has both get and set accessors.
        /// </summary>
        public bool ReadOnly { get; init; } = true;

        /// <summary>
        /// Gets the custom property name to use for the generated property.
        /// </summary>
        public string? PropertyName { get; init; }

        /// <summary>
        /// Gets a value indicating whether the generated property should have a protected setter.
        /// </summary>
        public bool UseProtected { get; init; }

        /// <summary>
        /// Gets the inheritance modifier to set for the property.
        /// </summary>
        public InheritanceModifier Inheritance { get; init; }

        /// <summary>
        /// Gets the initial value of the generated property.
        /// </summary>
        public string? InitialValue { get; init; }
    }
}

#pragma warning disable
namespace ReactiveUI.SourceGenerators
{
    using System;
    /// <summary>
    /// Marks a method as an observable observable as property source. The source for observable as prop property will
    /// be the observable as method.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("ReactiveUI.SourceGenerators.ObservableAsPropertyGenerator", "3.0.0.0")]
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    sealed class ObservableAsPropertyAttribute : Attribute
    {
        /// <summary>
        /// Gets the name to set for the Observable as a proeprty for the property. By default will
        /// just regex remove the Observable and have it as camel cased.
        /// </summary>
        public string? PropertyName { get; init; }

        /// <summary>
        /// Gets a value indicating whether to use a protected set style. Defaults to false.
        /// </summary>
        public bool UseProtected { get; init; }

        /// <summary>
        /// Gets a value indicating whether if set to true the exposed OAEL will be readonly.
        /// </summary>
        public bool ReadOnly { get; init; } = true;

        /// <summary>
        /// Gets the <see cref="InheritanceModifier"/> to use for the property. It is set to <see cref="InheritanceModifier.Virtual"/> by default,
        /// which will have the override specified in the property signature, with <see cref="InheritanceModifier.New"/> it will use new instead.
        /// The latter means that if you declare the field in an overriden class it will use it, since the read/write Reactive attributes
        /// respects this attribute.
        /// </summary>
        public InheritanceModifier Inheritance { get; init; }

        /// <summary>
        /// Gets optional initial value for the observable.
        /// </summary>
        public string? InitialValue { get; init; }
    }
}

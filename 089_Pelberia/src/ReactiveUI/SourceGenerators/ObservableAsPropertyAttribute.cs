namespace ReactiveUI.SourceGenerators
{
    using System;
    using System.CodeDom.Compiler;

    /// <summary>
    /// Marks a property or method as an ObservableAsPropertyHelper.
    /// </summary>
    [GeneratedCode("ReactiveUI.SourceGenerators.ObservableAsPropertyGenerator", "3.0.0.0")]
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    internal sealed class ObservableAsPropertyAttribute : Attribute
    {
        /// <summary>
        /// Gets a value indicating whether the property will be read only.
        /// </summary>
        public bool ReadOnly { get; init; } = true;

        /// <summary>
        /// Gets the name of the property.
        /// </summary>
        public string? PropertyName { get; init; }

        /// <summary>
        /// Gets a value indicating whether to use protected or public.
        /// </summary>
        public bool UseProtected { get; init; }

        /// <summary>
        /// Gets a value indicating whether to use inheritance rules.
        /// </summary>
        public InheritanceModifier Inheritance { get; init; }

        /// <summary>
        /// Gets the initial value.
        /// </summary>
        public string? InitialValue { get; init; }
    }
}

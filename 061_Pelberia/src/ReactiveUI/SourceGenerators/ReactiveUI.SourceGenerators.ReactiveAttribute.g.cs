#nullable enable
namespace ReactiveUI.SourceGenerators
{
    /// <summary>
    /// Indicates a property for a field will be automatically generated.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("ReactiveUI.SourceGenerators.ReactiveGenerator", "3.0.0.0")]
    [global::System.AttributeUsageAttribute(global::System.AttributeTargets.Property | global::System.AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    internal sealed class ReactiveAttribute : global::System.Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReactiveAttribute"/> class.
        /// </summary>
        /// <param name="alsoNotify">Gets an array of property names to also raise property changed notification for.</param>
        public ReactiveAttribute(params string[] alsoNotify)
        {
            AlsoNotify = alsoNotify;
        }

        /// <summary>
        /// Gets the access modifier to set for the property.
        /// </summary>
        public global::ReactiveUI.SourceGenerators.AccessModifier SetModifier { get; init; }

        /// <summary>
        /// Gets the inheritance modifier to set for the property.
        /// </summary>
        public global::ReactiveUI.SourceGenerators.InheritanceModifier Inheritance { get; init; }

        /// <summary>
        /// Gets a value indicating whether the generated property should be decorated with <see langword="required"/>.
        /// </summary>
        public bool UseRequired { get; init; }

        /// <summary>
        /// Gets an array of property names to also raise property changed notification for.
        /// </summary>
        public string[] AlsoNotify { get; }
    }
}

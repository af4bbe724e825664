#pragma warning disable
namespace ReactiveUI.SourceGenerators
{
    using System;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Marks a <see langword="field"/> as a reactive property.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("ReactiveUI.SourceGenerators.ReactiveGenerator", "3.0.0.0")]
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    sealed class ReactiveAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReactiveAttribute"/> class.
        /// </summary>
        /// <param name="alsoNotify">A list of strings of properties to notify for this reactive property.</param>
        public ReactiveAttribute(params string[] alsoNotify)
        {
            AlsoNotify = alsoNotify;
        }

        /// <summary>
        /// Gets the <see cref="AccessModifier"/> for the set value. Valid values are <see cref="AccessModifier.Public"/>,
        /// <see cref="AccessModifier.Private"/> and <see cref="AccessModifier.Public"/>.
        /// If not set, the default value is always <see cref="AccessModifier.Public"/>.
        /// </summary>
        public AccessModifier SetModifier { get; init; }

        /// <summary>
        /// Gets the <see cref="InheritanceModifier"/> to use for the property. It is set to <see cref="InheritanceModifier.Virtual"/> by default,
        /// which will have the override specified in the property signature, with <see cref="InheritanceModifier.New"/> it will use new instead.
        /// The latter means that if you declare the field in an overriden class it will use it, since the read/write Reactive attributes
        /// respects this attribute.
        /// </summary>
        public InheritanceModifier Inheritance { get; init; }

        /// <summary>
        /// Gets a value indicating whether [use the required annotation].
        /// </summary>
        public bool UseRequired { get; init; }

        /// <summary>
        /// Gets a list of strings of properties to notify for this reactive property.
        /// </summary>
        public string[] AlsoNotify { get; }
    }
}

namespace ReactiveUI.SourceGenerators
{
    using System;
    using System.CodeDom.Compiler;

    /// <summary>
    /// Marks a property as a reactive property.
    /// </summary>
    [GeneratedCode("ReactiveUI.SourceGenerators.ReactiveGenerator", "3.0.0.0")]
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    internal sealed class ReactiveAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReactiveAttribute"/> class.
        /// </summary>
        /// <param name="alsoNotify">A list of other properties that have their changes computed based on this property.</param>
        public ReactiveAttribute(params string[] alsoNotify) => AlsoNotify = alsoNotify;

        /// <summary>
        /// Gets the access of the generated property. The default is <see cref="AccessModifier.Public"/>.
        /// </summary>
        public AccessModifier SetModifier { get; init; }

        /// <summary>
        /// Gets the inheritance status of a generated property. The default is <see cref="InheritanceModifier.None"/>.
        /// </summary>
        public InheritanceModifier Inheritance { get; init; }

        /// <summary>
        /// Gets a boolean indicating whether or not an attribute member can be set even if it's never initialized in a constructor. The default is <see langword="false"/>.
        /// </summary>
        public bool UseRequired { get; init; }

        /// <summary>
        /// Gets the list of other properties that have their changes computed based on this property.
        /// </summary>
        public string[] AlsoNotify { get; }
    }
}

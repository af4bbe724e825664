#pragma warning disable
namespace ReactiveUI.SourceGenerators
{
    using System;

    /// <summary>
    /// Marks a <see langword="method"/> as a generated reactive command.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("ReactiveUI.SourceGenerators.ReactiveCommandGenerator", "3.0.0.0")]
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
    sealed class ReactiveCommandAttribute : Attribute
    {
        /// <summary>
        /// Gets the name of the "canExecute" property or method.
        /// </summary>
        public string? CanExecute { get; init; }

        /// <summary>
        /// Gets the name of the "outputScheduler" property or method.
        /// </summary>
        public string? OutputScheduler { get; init; }

        /// <summary>
        /// Gets a value indicating whether the execution of the command should
        /// be offloaded onto the ThreadPool (implicitly calling ObserveOn).
        /// The default value is <see langword="false"/>.
        /// </summary>
        public bool RunInBackground { get; init; }

        /// <summary>
        /// Gets the access modifier for the generated command property.
        /// The default value is <see cref="PropertyAccessModifier.Public"/>.
        /// </summary>
        public PropertyAccessModifier AccessModifier { get; init; }
    }
}

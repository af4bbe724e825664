namespace ReactiveUI.SourceGenerators
{
    using System;
    using System.CodeDom.Compiler;

    /// <summary>
    /// Marks a method as a reactive command.
    /// </summary>
    [GeneratedCode("ReactiveUI.SourceGenerators.ReactiveCommandGenerator", "3.0.0.0")]
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
    internal sealed class ReactiveCommandAttribute : Attribute
    {
        /// <summary>
        /// Gets the name of the method or property to retrieve the IObservable{bool} can execute value from.
        /// If not provided, the command will not declare a can execute value.
        /// </summary>
        public string? CanExecute { get; init; }

        /// <summary>
        /// Gets the scheduler to return the command results on.
        /// If not provided, the command will not declare an output scheduler and ReactiveUI will fallback to RxApp.MainThreadScheduler.
        /// </summary>
        public string? OutputScheduler { get; init; }

        /// <summary>
        /// Gets a value indicating whether the command will run on a background thread by default.
        /// If not provided, the command will run on the calling thread.
        /// </summary>
        public bool RunInBackground { get; init; }

        /// <summary>
        /// Gets the access of the generated property. The default is <see cref="AccessModifier.Public"/>.
        /// </summary>
        public PropertyAccessModifier AccessModifier { get; init; }
    }
}

#nullable enable
namespace ReactiveUI.SourceGenerators
{
    /// <summary>
    /// Indicates a new <see cref="ReactiveCommand"/> should be generated.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("ReactiveUI.SourceGenerators.ReactiveCommandGenerator", "3.0.0.0")]
    [global::System.AttributeUsageAttribute(global::System.AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
    internal sealed class ReactiveCommandAttribute : global::System.Attribute
    {
        /// <summary>
        /// Gets the name of the <see cref="bool"/>-returning property used as an optional can execute predicate.
        /// </summary>
        public string? CanExecute { get; init; }

        /// <summary>
        /// Gets the name of the <see cref="global::System.Reactive.Concurrency.IScheduler"/> property used to schedule command output. 
        /// If omitted, the <see cref="ReactiveCommand"/> will schedule on <see cref="RxSchedulers.MainThreadScheduler"/>.
        /// </summary>
        public string? OutputScheduler { get; init; }

        /// <summary>
        /// Gets a value indicating whether commands should run on background threads.
        /// </summary>
        /// <remarks>
        /// If run in the background, each command will use the <see cref="global::System.Reactive.Disposables.SerialDisposable"/> field as the schedule. 
        /// If run in the background, subscription will be set up via <see cref="RxSchedulers.TaskPoolScheduler"/>.
        /// </remarks>
        public bool RunInBackground { get; init; }

        /// <summary>
        /// Gets the access modifier to set for the property.
        /// </summary>
        public PropertyAccessModifier AccessModifier { get; init; }
    }
}

/*
 * A style setter that applies its value or binding as soon as an instance starts and ignores the
 * style's activation state. Instance creates one SetterInstance per target; Start calls Apply and
 * keeps the returned disposable, and Dispose releases it.
 */
using System;
using Avalonia.Styling;
using System.Reactive.Disposables;
using Avalonia;
using Avalonia.Data;
using Avalonia.Metadata;

namespace Avalonia.Markup.Xaml; 

public class DirectSetter : ISetter
{
    public AvaloniaProperty Property { get; set; }

    [AssignBinding]
    [Content]
    public object Value { get; set; }

    public ISetterInstance Instance(IStyleable target)
    {
        return new SetterInstance(this, target);
    }

    private class SetterInstance : ISetterInstance
    {
        private readonly DirectSetter _setter;
        private readonly IStyleable _target;
        private IDisposable _start;

        public SetterInstance(DirectSetter setter, IStyleable target)
        {
            _setter = setter;
            _target = target;
        }

        /// <summary>
        /// Empty, so activator changes neither apply nor remove the value.
        /// </summary>
        public void Activate()
        {
        }

        public void Deactivate()
        {
        }

        public void Dispose()
        {
            _start?.Dispose();
            _start = null;
        }

        public void Start(bool hasActivator)
        {
            _start = _setter.Apply(_target);
        }
    }

    private IDisposable Apply(IStyleable control)
    {
        if (Property == null)
            throw new ArgumentException(string.Format("The event {0} was not found on {1}.",
                Property, control.GetType()));

        // A binding value is bound and its subscription is kept for Dispose; any other value is
        // set once and an empty disposable is returned, so disposing leaves it in place.
        if (Value is IBinding binding)
            return control.Bind(Property, binding);

        control.SetValue(Property, Value);

        return Disposable.Empty;
    }
}

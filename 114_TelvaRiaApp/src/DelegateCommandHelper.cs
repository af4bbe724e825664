using System;
using Avalonia;
using Avalonia.Controls;
using TelvaRia.Core.Extensions;

namespace TelvaRia.App
{
    /// <summary>
    /// Attached property that makes a Button re-query its IDelegateCommand CanExecute whenever
    /// CommandParameter changes.
    /// </summary>
    public class DelegateCommandHelper : AvaloniaObject
    {
        public static readonly AttachedProperty<bool> RequeryOnCommandParameterChangedProperty =
            AvaloniaProperty.RegisterAttached<DelegateCommandHelper, Button, bool>(
                "RequeryOnCommandParameterChanged",
                false);

        static DelegateCommandHelper()
        {
            // A subscription is added on every change of the attached value, including back to
            // false, and never removed.
            RequeryOnCommandParameterChangedProperty
                .Changed.AddClassHandler<Button>(new System.Action<Button, AvaloniaPropertyChangedEventArgs>(
                    (sender, e) =>
                    {
                        sender
                            .GetPropertyChangedObservable(Button.CommandParameterProperty)
                            .Subscribe(OnCommandParameterChanged);
                    })
            );
        }
    
        /// <summary>
        /// Handles when the CommandParameter property value has been changed.
        /// </summary>
        /// <param name="args">The event args.</param>
        public static void OnCommandParameterChanged(AvaloniaPropertyChangedEventArgs args)
        {
            if ((args.Sender as Button)?.Command is IDelegateCommand command)
            {
                // Reference comparison, so equal boxed values still trigger a requery.
                if (args.OldValue != args.NewValue)
                {
                    command.RaiseCanExecuteChanged();
                }
            }
        }

        public static bool GetRequeryOnCommandParameterChanged(Button host)
        {
            return host.GetValue(RequeryOnCommandParameterChangedProperty);
        }
        public static void SetRequeryOnCommandParameterChanged(Button host, bool value)
        {
            host.SetValue(RequeryOnCommandParameterChangedProperty, value);
        }
    }
}

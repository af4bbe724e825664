/*
 * Adds an attached bool property to Button that, while true, makes each change of CommandParameter
 * re-evaluate the button's command. The class handler keeps one subscription per button in a
 * ConditionalWeakTable, which does not keep buttons alive. A parameter change to a different value
 * calls RaiseCanExecuteChanged when the command is an IDelegateCommand.
 */
using System;
using System.Runtime.CompilerServices;
using Avalonia;
using Avalonia.Controls;
using TelvaRia.Core.Extensions;

namespace TelvaRia.App
{
    public class DelegateCommandHelper : AvaloniaObject
    {
        public static readonly AttachedProperty<bool> RequeryOnCommandParameterChangedProperty =
            AvaloniaProperty.RegisterAttached<DelegateCommandHelper, Button, bool>(
                "RequeryOnCommandParameterChanged",
                false);

        private static readonly ConditionalWeakTable<Button, IDisposable> Subscriptions =
            new ConditionalWeakTable<Button, IDisposable>();

        static DelegateCommandHelper()
        {
            // A subscription is kept per button while the attached value is true, and removed
            // when it changes back to false.
            RequeryOnCommandParameterChangedProperty
                .Changed.AddClassHandler<Button>(new System.Action<Button, AvaloniaPropertyChangedEventArgs>(
                    (sender, e) =>
                    {
                        // Any existing subscription is disposed first, so setting true twice
                        // leaves only one, and setting false just removes it.
                        if (Subscriptions.TryGetValue(sender, out var existing))
                        {
                            existing.Dispose();
                            Subscriptions.Remove(sender);
                        }
                        // NewValue is a boxed object, and the is true pattern matches only a boxed
                        // true.
                        if (e.NewValue is true)
                        {
                            Subscriptions.Add(sender, sender
                                .GetPropertyChangedObservable(Button.CommandParameterProperty)
                                .Subscribe(OnCommandParameterChanged));
                        }
                    })
            );
        }
    
        /// <summary>
        /// Handles when the CommandParameter property value has been changed.
        /// </summary>
        /// <param name="args">The event args.</param>
        public static void OnCommandParameterChanged(AvaloniaPropertyChangedEventArgs args)
        {
            // A sender that is not a Button, or a command that is not an IDelegateCommand, is
            // ignored.
            if ((args.Sender as Button)?.Command is IDelegateCommand command)
            {
                // Setting the parameter to the same object raises nothing.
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

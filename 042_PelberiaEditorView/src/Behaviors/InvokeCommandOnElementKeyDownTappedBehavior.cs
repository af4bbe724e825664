/*
 * Runs a bound command when the attached element receives a key-down for the configured Key.
 * Key-downs whose source lies in or under a text box, button or scroll bar are ignored, so those
 * controls keep their own keyboard handling. The parameter is CommandParameter or, when
 * UseSourceDataContextForCommandParameter is set, the source element's data context. The handler
 * is added when the element enters the visual tree and removed when it leaves.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.VisualTree;
using Avalonia.Xaml.Interactivity;
using System.Linq;
using System.Windows.Input;

namespace Pelberia.Editor.View.Behaviors
{
    public class InvokeCommandOnElementKeyDownTappedBehavior : Behavior<InputElement>
    {
        public static readonly DirectProperty<InvokeCommandOnElementKeyDownTappedBehavior, ICommand> CommandProperty =
            AvaloniaProperty.RegisterDirect<InvokeCommandOnElementKeyDownTappedBehavior, ICommand>(
                nameof(Command),
                o => o.Command,
                (o, v) => o.Command = v);

        private ICommand _command;
        public ICommand Command
        {
            get => _command;
            set => SetAndRaise(CommandProperty, ref _command, value);
        }

        public static readonly DirectProperty<InvokeCommandOnElementKeyDownTappedBehavior, object> CommandParameterProperty =
            AvaloniaProperty.RegisterDirect<InvokeCommandOnElementKeyDownTappedBehavior, object>(
                nameof(CommandParameter),
                o => o.CommandParameter,
                (o, v) => o.CommandParameter = v);

        private object _commandParameter;
        public object CommandParameter
        {
            get => _commandParameter;
            set => SetAndRaise(CommandParameterProperty, ref _commandParameter, value);
        }

        public static readonly DirectProperty<InvokeCommandOnElementKeyDownTappedBehavior, Key> KeyProperty =
            AvaloniaProperty.RegisterDirect<InvokeCommandOnElementKeyDownTappedBehavior, Key>(
                nameof(Key),
                o => o.Key,
                (o, v) => o.Key = v);

        /// <summary>
        /// Holds Key.None until a value is set.
        /// </summary>
        private Key _key;
        public Key Key
        {
            get => _key;
            set => SetAndRaise(KeyProperty, ref _key, value);
        }

        public bool UseSourceDataContextForCommandParameter { get; set; }

        protected override void OnAttachedToVisualTree()
        {
            AssociatedObject.KeyDown += AssociatedObject_KeyDown;

            base.OnAttachedToVisualTree();
        }

        protected override void OnDetachedFromVisualTree()
        {
            AssociatedObject.KeyDown -= AssociatedObject_KeyDown;

            base.OnDetachedFromVisualTree();
        }

        private void AssociatedObject_KeyDown(object sender, KeyEventArgs e)
        {
            // Compares only the key; modifiers are not checked, so Shift+Enter also matches Enter.
            if (e.Key != Key)
            {
                return;
            }

            // Looks at the source and each of its visual ancestors, so focus inside such a control
            // blocks the command.
            if (e.Source is Visual visual)
            {
                var ancestors = visual.GetSelfAndVisualAncestors();
                if (ancestors.Any(i => i is TextBox || i is Button || i is ScrollBar))
                {
                    return;
                }
            }

            var parameter = CommandParameter;
            if (UseSourceDataContextForCommandParameter)
            {
                // Takes the source's data context even when that is null, in place of
                // CommandParameter.
                parameter = (e.Source as IDataContextProvider)?.DataContext;
            }

            // Nothing runs when no command is bound or when CanExecute rejects the parameter.
            if (Command?.CanExecute(parameter) ?? false)
            {
                Command?.Execute(parameter);
            }
        }
    }
}

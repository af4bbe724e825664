/*
 * Runs a bound command when the attached element is double-tapped, but ignores taps in or under a
 * text box, button or scroll bar. The parameter is either CommandParameter or, when
 * UseSourceDataContextForCommandParameter is set, the tapped element's data context. The handler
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
    public class InvokeCommandOnElementDoubleTappedBehavior : Behavior<InputElement>
    {
        public static readonly DirectProperty<InvokeCommandOnElementDoubleTappedBehavior, ICommand> CommandProperty =
            AvaloniaProperty.RegisterDirect<InvokeCommandOnElementDoubleTappedBehavior, ICommand>(
                nameof(Command),
                o => o.Command,
                (o, v) => o.Command = v);

        private ICommand _command;
        public ICommand Command
        {
            get => _command;
            set => SetAndRaise(CommandProperty, ref _command, value);
        }

        public static readonly DirectProperty<InvokeCommandOnElementDoubleTappedBehavior, object> CommandParameterProperty =
            AvaloniaProperty.RegisterDirect<InvokeCommandOnElementDoubleTappedBehavior, object>(
                nameof(CommandParameter),
                o => o.CommandParameter,
                (o, v) => o.CommandParameter = v);

        private object _commandParameter;
        public object CommandParameter
        {
            get => _commandParameter;
            set => SetAndRaise(CommandParameterProperty, ref _commandParameter, value);
        }

        /// <summary>
        /// When true, the source's DataContext replaces CommandParameter, even when that yields
        /// null or the source has no data context.
        /// </summary>
        public bool UseSourceDataContextForCommandParameter { get; set; }

        protected override void OnAttachedToVisualTree()
        {
            AssociatedObject.DoubleTapped += AssociatedObject_DoubleTapped;

            base.OnAttachedToVisualTree();
        }

        protected override void OnDetachedFromVisualTree()
        {
            AssociatedObject.DoubleTapped -= AssociatedObject_DoubleTapped;

            base.OnDetachedFromVisualTree();
        }

        private void AssociatedObject_DoubleTapped(object sender, global::Avalonia.Interactivity.RoutedEventArgs e)
        {
            // Checks the source and each of its visual ancestors, so a double-tap anywhere inside
            // such a control, for example on a button's text, is left to that control.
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

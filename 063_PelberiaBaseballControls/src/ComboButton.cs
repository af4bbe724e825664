/*
 * Extends the ComboBox with a Command property, registered as a direct Avalonia property with data
 * validation enabled, so a command can be bound to it.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using System.Windows.Input;

namespace Pelberia.Baseball.Controls
{
    public class ComboButton : ComboBox
    {
        #region Public Properties

        public static readonly DirectProperty<ComboButton, ICommand> CommandProperty =
            AvaloniaProperty.RegisterDirect<ComboButton, ICommand>(
                nameof(Command),
                o => o.Command,
                (o, v) => o.Command = v,
                enableDataValidation: true);

        private ICommand _command;
        /// <summary>
        /// SetAndRaise assigns the field and raises the change notification only when the new value
        /// differs from the stored one.
        /// </summary>
        public ICommand Command { get => _command; set => SetAndRaise(CommandProperty, ref _command, value); }
        #endregion
    }
}

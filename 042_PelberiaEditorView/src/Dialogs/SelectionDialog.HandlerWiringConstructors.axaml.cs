/*
 * Wires up the dialog's input handling when it is built: taps and text input on the dialog itself,
 * text changes on a TextBox found once the dialog has loaded, and property changes on the
 * available-items list box. The overload taking a data context runs this setup first and then
 * assigns DataContext.
 */
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;
using Avalonia.VisualTree;
using DynamicData;
using Pelberia.Themes.Avalonia.Controls;
using DataGrid = Avalonia.Controls.DataGrid;
using SelectionChangedEventArgs = Avalonia.Controls.SelectionChangedEventArgs;

namespace Pelberia.Editor.View.Dialogs
{
    public partial class SelectionDialog : DialogBase
    {
        public SelectionDialog()
        {
            InitializeComponent();
            this.AddHandler(TappedEvent, OnSelectedOnDialogTapped);
            this.TextInput += OnSelectionDialogTextInput;
            this.Loaded += (sender, e) =>
            {
                // Searched only after Loaded, and only the first TextBox found is hooked.
                var textBox = this.FindDescendantOfType<TextBox>();
                if (textBox != null)
                {
                    // Unsubscribing first keeps a single subscription if Loaded is raised more
                    // than once.
                    textBox.TextChanged -= OnTextBoxTextChanged;
                    textBox.TextChanged += OnTextBoxTextChanged;
                }
            };
            availableItemsListBox.PropertyChanged += OnAvailableItemsListBoxPropertyChanged;
        }

        public SelectionDialog(object dataContext) : this()
        {
            DataContext = dataContext;
        }

        private void OnAvailableItemsListBoxPropertyChanged(object sender, AvaloniaPropertyChangedEventArgs e)
        {
            if (e.Property == EditableListBox.VerticalScrollValueProperty)
            {
                var value = availableItemsListBox.VerticalScrollValue;
                // Any other scroll value is forced back to 1. The write raises PropertyChanged
                // again, but the value is then 1, so the handler stops there.
                if (value != 1)
                {
                    availableItemsListBox.VerticalScrollValue = 1;
                }
            }
        }
    }
}

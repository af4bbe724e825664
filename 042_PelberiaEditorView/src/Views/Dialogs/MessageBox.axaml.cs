using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Pelberia.Editor.View.Dialogs;
using Pelberia.Editor.ViewModel.Dialogs;

namespace Pelberia.Editor.View.Views.Dialogs;

/// <summary>
/// A message with the buttons the view model names; a button accepts with its index in
/// <see cref="MessageBoxViewModel.Buttons"/> as the dialog result, the way the callers read it.
/// </summary>
public partial class MessageBox : DialogBase
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    /// <summary>
    /// Lets the XAML designer create the window without a view model.
    /// </summary>
    public MessageBox()
    {
        InitializeComponent();
    }

    public MessageBox(MessageBoxViewModel viewModel) : base(viewModel)
    {
        InitializeComponent();

        if (viewModel.CenterInScreen)
        {
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        var buttonsPanel = this.FindControl<StackPanel>("ButtonsPanel");
        var buttons = viewModel.Buttons ?? new[] { MessageBoxViewModel.Default.Ok };
        for (var i = 0; i < buttons.Length; i++)
        {
            var index = i;
            var button = new Button { Content = buttons[i], IsDefault = i == 0 };
            button.Classes.Add("DialogButtonStyle");
            button.Click += (_, _) => viewModel.AcceptWithDialogResult(index);
            buttonsPanel!.Children.Add(button);
        }
    }
}

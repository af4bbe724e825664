using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.VisualTree;
using Pelberia.Editor.ViewModel.Dialogs;

namespace Pelberia.Editor.View.Dialogs;

public partial class SelectTeamMembersDialog : DialogBase
{
    public SelectTeamMembersDialog()
    {
        InitializeComponent();
    }

    public SelectTeamMembersDialog(SelectTeamMembersDialogViewModel viewModel)
        : base(viewModel)
    {
        InitializeComponent();
        // Prepared only when a view model is passed in; the parameterless constructor never calls
        // Initialize.
        viewModel.Initialize();
    }

    /// <summary>
    /// The markup holds the dialog's styles; its content, resources and the rest of its styles are
    /// built in code (SelectTeamMembersDialog.Layout.axaml.cs).
    /// </summary>
    private void InitializeComponent()
    {
        global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
        InitializeComponent(null, this);
    }

    void Button_OnClick(object? sender, RoutedEventArgs e)
    {
        if (sender is Button checkBox)
        {
            // Without this the click is consumed by the button and the row would not become
            // selected; the ancestor walk finds the row that contains the button.
            var item = checkBox.FindAncestorOfType<ListBoxItem>();
            if (item != null)
                item.IsSelected = true;
        }
    }
}

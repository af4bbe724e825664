using Pelberia.Editor.ViewModel.Events;
using Avalonia.Markup.Xaml;
using Pelberia.Editor.ViewModel.Dialogs;

namespace Pelberia.Editor.View.Dialogs;

/// <summary>
/// Displays the saving jobs.
/// </summary>
public class JobProgressWindowDialog : WindowBase
{
    /// <summary>
    /// Initializes a new instance of the <see cref="JobProgressWindowDialog"/> class.
    /// </summary>
    public JobProgressWindowDialog()
        : base()
    {
        // This constructor passes no view model, so the bindings have no data until one is set.
        this.InitializeComponent();
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="JobProgressWindowDialog"/> class.
    /// </summary>
    /// <param name="viewModel">The view model of the dialog.</param>
    public JobProgressWindowDialog(SaveAsCustomEditDialogViewModel viewModel)
        : base(viewModel)
    {
        // Resizing is turned off here as well as in the markup, so the window stays fixed at 500
        // wide and sized to its content.
        this.CanResize = false;
        this.InitializeComponent();
    }

    /// <summary>
    /// Loads the layout of the dialog.
    /// </summary>
    /// <param name="loadXaml">Whether the layout is loaded.</param>
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}

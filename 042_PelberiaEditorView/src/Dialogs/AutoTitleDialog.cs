/*
 * Avalonia dialog code-behind that loads its XAML and then looks up four named checkboxes in the
 * resulting name scope, storing them in fields. Both constructors call InitializeComponent, and
 * the view-model constructor first hands the model to DialogBase.
 */
namespace Pelberia.Editor.View.Dialogs;

using System.Diagnostics.CodeAnalysis;

using Avalonia;
using global::Avalonia.Controls;
using global::Avalonia.Markup.Xaml;

using Pelberia.Editor.View.Controls;
using Pelberia.Editor.View.ValueConverters;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Themes.Avalonia.Behaviors;

/// <summary>
/// Dialog for selecting elements to update when updating an existing group.
/// </summary>
public class AutoTitleDialog : DialogBase
{
    /// <summary>
    /// These fields stay null when no name scope exists or a checkbox with the matching name is
    /// absent.
    /// </summary>
    internal CheckBox? ContentTitleChangedBox;

    internal CheckBox? DescriptionChangedBox;

    internal CheckBox? SimpleTextOverlayChangedBox;

    internal CheckBox? DurationChangedBox;

    /// <summary>
    /// Constructor
    /// </summary>
    public AutoTitleDialog()
    {
        this.InitializeComponent();
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="viewModel"></param>
    public AutoTitleDialog(AutoTitleDialogViewModel viewModel) : base(viewModel)
    {
        // Runs after the base constructor has received the view model.
        this.InitializeComponent();
    }

    /// <summary>
    /// XAML Component
    /// </summary>
    /// <param name="loadXaml"></param>
    [ExcludeFromCodeCoverage]
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml == true)
        {
            AvaloniaXamlLoader.Load(this);
        }

        var nameScope = this.FindNameScope();
        this.ContentTitleChangedBox = nameScope?.Find<CheckBox>("ContentTitleChangedBox");
        this.DescriptionChangedBox = nameScope?.Find<CheckBox>("DescriptionChangedBox");
        this.SimpleTextOverlayChangedBox = nameScope?.Find<CheckBox>("SimpleTextOverlayChangedBox");
        this.DurationChangedBox = nameScope?.Find<CheckBox>("DurationChangedBox");
    }
}

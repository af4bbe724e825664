/*
 * Avalonia window code-behind hosting a tagging template view. It loads its XAML, activates the
 * dialog's view model once initialized and again through a KeyboardFocusRecognizer, turns
 * native-menu tagging on when opened, and on close turns it off, closes the view model and
 * disposes the named view.
 */
using Avalonia.Markup.Xaml;
using System;
using System.Reactive;
using Avalonia.Controls;
using Avalonia.Interactivity;
using ReactiveUI;
using Pelberia.Editor.View.Controls;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Content;
using Pelberia.Themes.Avalonia.Controls;

namespace Pelberia.Editor.View.Dialogs;

public partial class TaggingTemplateDialog : WindowBase
{
    private void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
            AvaloniaXamlLoader.Load(this);
    }

    /// <summary>
    /// Leaves DialogViewModel null, so anything using it must null-check.
    /// </summary>
    public TaggingTemplateDialog()
        : base(forwardHotkeysToSharedService: false)
    {
        InitializeComponent(true);
    }

    public TaggingTemplateDialog(TaggingTemplateDialogViewModel viewModel)
        : base(viewModel, true)
    {
        DialogViewModel = viewModel;
        InitializeComponent(true);

        if (IsOsx)
        {
            ExtendClientAreaTitleBarHeightHint = 0;
        }
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();
        
        TryActivate();

        Disposables.Add(new KeyboardFocusRecognizer(this, TryActivate));
    }
    
    private void TryActivate()
    {
        // The null-conditional covers windows built with the parameterless constructor.
        DialogViewModel?.ViewModel.Activate();
    }

    protected override void OnOpened(EventArgs e)
    {
        // The as-cast passes null when ViewModel is another type.
        NativeMenuBuilder?.EnableTagging(ViewModel as TaggingTemplateDialogViewModel);
        base.OnOpened(e);
    }

    protected override void OnClosed(EventArgs e)
    {
        NativeMenuBuilder?.DisableTagging();
        ViewModel.Close();
        (this.FindControl<Control>("TaggingTemplateView") as IDisposable)?.Dispose();

        base.OnClosed(e);
    }

    public TaggingTemplateDialogViewModel DialogViewModel { get; }
}

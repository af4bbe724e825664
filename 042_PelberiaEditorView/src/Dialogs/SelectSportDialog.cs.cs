/*
 * Loads the dialog's XAML and, when a view model is supplied, keeps the action-button template in
 * step with the view model's IsCloseable flag: OK plus Cancel when it can be closed, OK alone
 * otherwise. The subscription is tied to the base class's Disposables.
 */
using Avalonia.Markup.Xaml;
using System;
using System.Reactive.Disposables;
using Avalonia.Controls;
using ReactiveUI;
using Splat;
using Pelberia.Editor.ViewModel.Dialogs;

namespace Pelberia.Editor.View.Dialogs;

public partial class SelectSportDialog : DialogBase
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    /// <summary>
    /// Loads the markup only, so no view model is passed to the base and the button template is
    /// never switched.
    /// </summary>
    public SelectSportDialog()
    {
        InitializeComponent();
    }

    public SelectSportDialog(SelectSportDialogViewModel viewModel) : base(viewModel)
    {
        InitializeComponent();

        // WhenAnyValue emits the current value first, so a template is set during construction and
        // replaced on each later change.
        viewModel.WhenAnyValue(vm => vm.IsCloseable)
            .Subscribe(isCloseable =>
                ActionButtonsTemplate = isCloseable
                    ? (global::Avalonia.Controls.Templates.IDataTemplate)this.FindResource("OkCancelDialogTemplate")!
                    : (global::Avalonia.Controls.Templates.IDataTemplate)this.FindResource("OkDialogTemplate")!).DisposeWith(Disposables);
    }
}

using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Pelberia.Editor.View.Dialogs;
using Pelberia.Editor.ViewModel.ViewModel.Media;
using System;

using Avalonia.Interactivity;
using Pelberia.Editor.Model.Extensions;
using System.Diagnostics.CodeAnalysis;
using Avalonia.Media.Immutable;

namespace Pelberia.Editor.View.Media;

public partial class MediaPlayerHost : UserControl, IDisposable
{
    private void InitializeComponent() => global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);

    public MediaPlayerHost()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Lets go of the view model, so its bindings and the control panel's end with the host.
    /// </summary>
    public void Dispose()
    {
        DataContext = null;
    }
}

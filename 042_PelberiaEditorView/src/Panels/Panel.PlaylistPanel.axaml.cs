/*
 * Code-behind for the playlist panel, typed through PanelBase to its view model and clip row
 * types: construction builds the controls from markup, and disposal clears the DataContext.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Runtime.CompilerServices;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Input.Platform;
using Splat;
using Pelberia.Client.Controls;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model;
using Pelberia.Editor.View.Abstraction;
using Pelberia.Editor.View.Behaviors;
using Pelberia.Editor.View.ValueConverters;
using Pelberia.Editor.ViewModel.Panels;

namespace Pelberia.Editor.View.Panels;

public partial class PlaylistPanel : PanelBase<PlaylistPanelViewModel, CustomerClipRowBaseViewModel>, IDisposable
{
    public PlaylistPanel()
    {
        // Builds the controls declared in the paired AXAML markup, so any code that uses named
        // controls must run after this call.
        InitializeComponent();
    }

    /// <summary>
    /// Lets go of the view model: the grid's bindings and the scroll requests end with it.
    /// </summary>
    public void Dispose()
    {
        // Child controls inherit this DataContext, so clearing it here detaches the bindings
        // throughout the panel.
        DataContext = null;
    }
}

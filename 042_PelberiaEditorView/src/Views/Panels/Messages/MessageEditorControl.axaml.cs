/*
 * Code-behind for an Avalonia user control whose constructor loads the control's associated XAML
 * markup.
 */
using System.Reactive.Linq;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Pelberia.Editor.ViewModel.Panels.Messaging;

namespace Pelberia.Editor.View.Views.Panels.Messages;


public partial class MessageEditorControl : UserControl
{
    /// <summary>
    /// Builds the visual tree described in the associated XAML onto this instance.
    /// </summary>
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public MessageEditorControl()
    {
        InitializeComponent();
    }
}

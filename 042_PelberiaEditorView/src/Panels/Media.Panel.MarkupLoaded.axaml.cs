/*
 * A user control whose content comes entirely from its paired XAML markup, loaded during
 * construction.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.VisualTree;

using ReactiveUI;

using Pelberia.Editor.ViewModel;

namespace Pelberia.Editor.View.Panels;

public partial class MediaPanel : UserControl
{
    public MediaPanel() => InitializeComponent();

    /// <summary>
    /// Fills this instance from its type's markup; controls declared there exist only after this
    /// call returns.
    /// </summary>
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);
}

using System;
using Avalonia.Controls;
using Avalonia.Data;
using Pelberia.Client.Controls.Tagging.Components;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Content;

namespace Pelberia.Editor.View.Views.Dialogs.Tagging;

/// <summary>
/// The tagging template's canvas, shown in the tagging pane and the undocked tagging dialog: its
/// DataContext is the <see cref="TaggingTemplateViewModel"/>, and the canvas shows its TaggingCanvas.
/// </summary>
public class TaggingTemplateView : UserControl, IDisposable
{
    private readonly TaggingCanvas _canvas = new();

    public TaggingTemplateView()
    {
        _canvas[!DataContextProperty] = new Binding(nameof(TaggingTemplateViewModel.TaggingCanvas));
        Content = _canvas;
    }

    public void Dispose() => _canvas.Dispose();
}

using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Pelberia.Client;
using Pelberia.Client.Controls.Tagging.ViewModels;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes;
using Pelberia.Client.Skia.Shapes.Interfaces;
using SkiaSharp;

namespace Pelberia.Tests.SharedUi;

// The tagging properties' button text editor (Nickname) rests on the canvas' text group: typing a
// button's text writes it to the button and marks the text as the user's own, so "Edit Button
// Text" shows checked and the button keeps the typed text.
public class TaggingButtonTextTests
{
    private sealed class History : IHistoryActionsRecorder
    {
        public void Snapshot(Action undo, Action redo, string? batchId = null) { }
        public IDisposable BeginTransaction(string? batchId = null) => Disposable.Empty;
    }

    [Fact]
    public void TypingTheButtonTextMarksItAsCustom()
    {
        var configuration = new ExtendedShapeConfigurationViewModel();
        var button = new ButtonShape(configuration, Guid.NewGuid(), ShapeType.Action, new SKRect(0, 0, 100, 40));
        var text = new TaggingTextPropertiesViewModel(
            Observable.Return<IEnumerable<IShape>>(new IShape[] { button }), Observable.Return(ShapeType.Action), new History(), new ImmediateSchedulers());

        Assert.True(text.IsEditable);
        Assert.NotEqual(true, text.CustomTextApplied.Value);

        text.Text.Value = "Press break";

        Assert.Equal("Press break", configuration.Text);
        Assert.True(configuration.CustomTextApplied);
        Assert.Equal(true, text.CustomTextApplied.Value);
    }

    // Dragging a button onto another swaps their tags and text: the text the user typed on one
    // button moves to the other, which keeps showing it instead of its tag name.
    [Fact]
    public void SwappingButtonsMovesTheTypedTextAcross()
    {
        var typed = new ExtendedShapeConfigurationViewModel { Text = "Press break", CustomTextApplied = true };
        var untyped = new ExtendedShapeConfigurationViewModel();

        typed.SwapTaggingContentWith(untyped);

        Assert.Equal("Press break", untyped.Text);
        Assert.True(untyped.CustomTextApplied);
        Assert.False(typed.CustomTextApplied);
        Assert.Equal("Untagged", typed.Text);
    }
}

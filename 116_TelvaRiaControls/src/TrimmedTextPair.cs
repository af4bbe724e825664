/*
 * Lays out a fixed text and a trimmable text side by side. The second text is capped to whatever
 * width remains after the first one and an 8-unit gap. It reacts to two kinds of size changes: the
 * control's own bounds, watched from the constructor, and the first text block's bounds, watched
 * after the template is applied. Both paths recompute the trimmable block's MaxWidth. Nothing runs
 * until both template parts have been found.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;

namespace TelvaRia.Controls;

public sealed class TrimmedTextPair : TemplatedControl
{
    private const double Space = 8;
        
    private const string PART_TextBlock = "TextBlock";
    private const string PART_TextToTrimBlock = "TextToTrimBlock";

    public static readonly DirectProperty<TrimmedTextPair, string?> TextProperty = AvaloniaProperty.RegisterDirect<TrimmedTextPair, string?>(
        nameof(Text), c => c.Text, (c, v) => c.Text = v);
        
    public static readonly DirectProperty<TrimmedTextPair, string?> TextToTrimProperty = AvaloniaProperty.RegisterDirect<TrimmedTextPair, string?>(
        nameof(TextToTrim), c => c.TextToTrim, (c, v) => c.TextToTrim = v);
        
    private TextBlock? _textBlock;
    private TextBlock? _textToTrimBlock;

    private IDisposable? _controlsSubscription;
        
    private string? _text;
        
    public string? Text
    {
        get => _text;
        set => SetAndRaise(TextProperty, ref _text, value);
    }

    private string? _textToTrim;

    public string? TextToTrim
    {
        get => _textToTrim;
        set => SetAndRaise(TextToTrimProperty, ref _textToTrim, value);
    }
        
    public TrimmedTextPair()
    {
        // Until a template is applied, both blocks are null and the filter drops every bounds
        // change.
        this.GetObservable(BoundsProperty)
            .Where(a => HasTextBlocks())
            .Subscribe(a =>
        {
            UpdateSpaceForTrimBlock();
                
            // Caps the first text at the control's full width, so only it can push the second text
            // down to zero width.
            _textBlock!.MaxWidth = Bounds.Size.Width;
        });
    }

    protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
    {
        base.OnApplyTemplate(e);

        _textBlock = e.NameScope.Find<TextBlock>(PART_TextBlock);
        _textToTrimBlock = e.NameScope.Find<TextBlock>(PART_TextToTrimBlock);

        // Disposing the previous subscription stops tracking a text block from an earlier template
        // before subscribing to the new one.
        _controlsSubscription?.Dispose();

        // Watching the first block's bounds catches width changes caused by its text changing,
        // even when the control's own size stays the same.
        _controlsSubscription = _textBlock.GetObservable(BoundsProperty)
            .Where(_ => HasTextBlocks())
            .Subscribe(_ =>
            {
                UpdateSpaceForTrimBlock();
            });
    }

    private bool HasTextBlocks()
    {
        return _textToTrimBlock is not null && _textBlock is not null;
    }

    private void UpdateSpaceForTrimBlock()
    {
        _textToTrimBlock!.MaxWidth = GetMaxAvailableWidthForTrimBlock();
    }

    private double GetMaxAvailableWidthForTrimBlock()
    {
        var controlWidth = Bounds.Width;
        var textBlockWidth = _textBlock!.Bounds.Width;

        // Example: a control 200 wide with a text block 120 wide leaves 200 - 120 - 8 = 72. A
        // control 100 wide with a text block 95 wide gives -3, which is clamped to 0 below.
        var availableSpace = controlWidth - textBlockWidth - Space;
            
        return availableSpace < 0 ? 0 : availableSpace;
    }
}

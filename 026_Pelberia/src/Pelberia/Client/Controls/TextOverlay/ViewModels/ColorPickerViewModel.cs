using System.Reactive;
using ReactiveUI;
using SkiaSharp;
using Pelberia.Client.Skia.Layout;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels;

/// <summary>
/// The colour picker's tabs: the outline, fill and text colours with their transparencies, and the
/// fill style. Picking a swatch in a tab sets that tab's colour; picking a style sets the fill style.
/// </summary>
public class ColorPickerViewModel : ReactiveObject
{
    public ColorPickerViewModel()
    {
        SelectOutlineColorCommand = ReactiveCommand.Create<SKColor>(color => Outline.Paint.Color = color);
        SelectFillColorCommand = ReactiveCommand.Create<SKColor>(color => Fill.Paint.Color = color);
        SelectTextColorCommand = ReactiveCommand.Create<SKColor>(color => TextColor.Paint.Color = color);
        TextTransparency = new ValueViewModel<TransparencyViewModel>(Text.Transparency);
    }

    public PaintSettingsViewModel Outline { get; } = new();

    public PaintSettingsViewModel Fill { get; } = new();

    /// <summary>
    /// The text tab; its paint is the text colour and its transparency the text transparency.
    /// </summary>
    public PaintSettingsViewModel Text { get; } = new();

    public PaintSettingsViewModel TextColor => Text;

    public ValueViewModel<TransparencyViewModel> TextTransparency { get; }

    public SelectorViewModel<FillStyle> FillStyleSelector { get; } = new(FillStyle.Solid);

    public ReactiveCommand<SKColor, Unit> SelectOutlineColorCommand { get; }

    public ReactiveCommand<SKColor, Unit> SelectFillColorCommand { get; }

    public ReactiveCommand<SKColor, Unit> SelectTextColorCommand { get; }
}

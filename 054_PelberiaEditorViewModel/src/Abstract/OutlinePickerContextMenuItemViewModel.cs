/*
 * Context menu entry whose child popup uses the "OutlinePickerMenuItemCustomView" contract and
 * carries optional border and fill settings.
 */
using System.Windows.Input;
using SkiaSharp;

namespace Pelberia.Editor.ViewModel.Abstract;

public class OutlinePickerContextMenuItemViewModel : ContextMenuItemViewModel, IContextMenuDataContext
{
    public OutlinePickerContextMenuItemViewModel(string text, ICommand command)
        : base(text, command, customChildPopupContentContract: "OutlinePickerMenuItemCustomView")
    {
    }

    public SKColor? BorderColor { get; set; }

    public ushort? BorderThickness { get; set; }

    public float? BorderTransparency { get; set; }

    public SKColor? FillColor { get; set; }

    /// <summary>
    /// Returns the item itself, so the popup content gets these border and fill values as its data
    /// context.
    /// </summary>
    public object GetDataContext()
    {
        return this;
    }
}

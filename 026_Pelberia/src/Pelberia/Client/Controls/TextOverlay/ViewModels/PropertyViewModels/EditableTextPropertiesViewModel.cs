/*
 * Extends TextPropertiesViewModel with two editable-text-box settings, text wrapping and text
 * color transparency, and lists both EditableTextBox and TextBox as valid new shape types. The
 * canvas-size callback is only handed on to the base constructor. Each property reads from
 * IEditableTextBoxConfiguration and yields null for shapes with any other configuration.
 */
using System.Collections.Generic;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.Skia.ViewModels.PropertiesViewModels;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Interfaces;
using SkiaSharp;
namespace Pelberia.Client.Controls.TextOverlay.ViewModels.PropertyViewModels
{
    public class EditableTextPropertiesViewModel : TextPropertiesViewModel
    {
        protected override IEnumerable<ShapeType> ValidNewShapeTypes =>
            new[] { ShapeType.EditableTextBox, ShapeType.TextBox };

        public ConfigPropertyViewModel<bool?> WrapText { get; }
        public ConfigPropertyViewModel<float?> TextColorTransparency { get; }

        public EditableTextPropertiesViewModel(IObservable<IEnumerable<IShape>> selectedShapesObservable,
            IObservable<ShapeType> newShapeTypeObservable, IHistoryActionsRecorder historyActionsRecorder,
            ISchedulerProvider schedulerProvider, Func<SKSize> getCanvasMaxPoint)
            : base(selectedShapesObservable, newShapeTypeObservable, historyActionsRecorder, schedulerProvider, getCanvasMaxPoint)
        {
            // The setter writes only when a value is present and the shape's configuration is an
            // editable text box configuration. A null wrap flag leaves every shape as it was.
            WrapText = CreatePropertyViewModel<bool?>(CanEditMultipleShapesProperties,
                shape => (shape.Configuration as IEditableTextBoxConfiguration)?.WrapText,
                (shape, wrap) =>
                {
                    if (wrap.HasValue && shape.Configuration is IEditableTextBoxConfiguration c)
                        c.WrapText = wrap.Value;
                },
                shouldRefresh: true, propertyName: nameof(WrapText));
            // Transparency is stored as given, with no range enforced here, so any float that
            // reaches the setter is written to the configuration.
            TextColorTransparency = CreatePropertyViewModel<float?>(CanEditMultipleShapesProperties,
                shape => (shape.Configuration as IEditableTextBoxConfiguration)?.TextColorTransparency,
                (shape, transparency) =>
                {
                    if (transparency.HasValue && shape.Configuration is IEditableTextBoxConfiguration c)
                        c.TextColorTransparency = transparency.Value;
                },
                shouldRefresh: true, propertyName: nameof(TextColorTransparency));
        }
    }
}

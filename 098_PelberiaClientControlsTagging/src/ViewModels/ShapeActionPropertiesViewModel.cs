/*
 * Exposes the hotkey and sustained flag of the selected shapes' action configuration as editable
 * properties. Each property is built by CreatePropertyViewModel from an applicability predicate, a
 * getter and a setter, with change tracking handled by the base group. When the sustained flag is
 * cleared on an activated shape, that shape is cancelled and its storyboard is ended through an
 * optional callback.
 */
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.Skia.ViewModels.PropertiesViewModels;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Services;
using Pelberia.Client.Skia.Shapes;
using Pelberia.Client.Skia.Shapes.Abstraction;
using Pelberia.Client.Skia.Shapes.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Client.Controls.Tagging.ViewModels;

public class ShapeActionPropertiesViewModel : PropertyGroupViewModel<IShapeActionConfiguration>
{
    /// <summary>
    /// Optional. When it is null, clearing the sustained flag still cancels an active shape, but no
    /// storyboard is ended.
    /// </summary>
    private readonly Action<IShape> _endSustainedStoryboard;

    public ConfigPropertyViewModel<HotKey> Hotkey { get; }

    public ConfigPropertyViewModel<bool> IsSustained { get; }

    public ShapeActionPropertiesViewModel(
        IObservable<IEnumerable<IShape>> selectedShapesObservable,
        IObservable<ShapeType> newShapeTypeObservable,
        IDataValidator<HotKey> hotkeyValidator,
        IHistoryActionsRecorder historyActionsRecorder,
        ISchedulerProvider schedulerProvider,
        Action<IShape> endSustainedStoryboard = null)
        : base(selectedShapesObservable, newShapeTypeObservable, historyActionsRecorder, schedulerProvider)
    {
        _endSustainedStoryboard = endSustainedStoryboard;

        // Editable only when exactly one shape is selected and it has an action configuration.
        // Shapes without a configuration read as HotKey.None.
        Hotkey = CreatePropertyViewModel(
            (shapes, newShapeType) => shapes.Count() == 1 && shapes.First().ActionConfiguration() != null,
            shape => shape.ActionConfiguration()?.Hotkey ?? HotKey.None,
            (shape, hotKey) => shape.ActionConfiguration().Hotkey = hotKey,
            HotKey.DefaultComparer,
            hotkeyValidator,
            defaultValue: default,
            propertyName: nameof(Hotkey));

        IsSustained = CreatePropertyViewModel(
            IsSustainedPropertyGroup,
            shape => shape.ActionConfiguration()?.IsSustained ?? false,
            (shape, isSustained) => 
            {
                var actionConfiguration = shape.ActionConfiguration();

                // Only a true-to-false change on an activated shape triggers the cancel. The
                // cancel runs before the flag is written.
                if (!isSustained && actionConfiguration.IsSustained)
                {
                    if (shape is IActionableShape { IsActivated: true } activeShape)
                    {
                        activeShape.ExecuteCommand(ExecuteShapeCommandArgs.Cancel);

                        _endSustainedStoryboard?.Invoke(shape);
                    }
                }

                actionConfiguration.IsSustained = isSustained;
            },
            propertyName: nameof(IsSustained));
    }

    /// <summary>
    /// Passes a Button type check to AllShapesMatch. The lambda discards its second argument.
    /// </summary>
    private bool IsSustainedPropertyGroup(IEnumerable<IShape> shapes, ShapeType newShapeType)
    {
        return AllShapesMatch<ButtonShape, IShapeActionConfiguration>(
            shapes, newShapeType, (shape, _) => shape.ShapeType == ShapeType.Button);
    }    
}

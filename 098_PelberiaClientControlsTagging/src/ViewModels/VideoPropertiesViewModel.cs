/*
 * Exposes editable lead and lag times for the selected shapes, stored on each shape's action
 * configuration. Editing is enabled only when every selected shape is a ButtonShape of Tagging
 * type. Each setter writes its value to the shape and then assigns the other property its own
 * current value. The two validators reject a value only when it and the other value read from the
 * shape are both zero.
 */
using Pelberia.Client.Controls.Skia.ViewModels.PropertiesViewModels;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes;
using Pelberia.Client.Skia.Shapes.Abstraction;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.Skia.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Client.Controls.Tagging.ViewModels;

public class VideoPropertiesViewModel : PropertyGroupViewModel<IShapeActionConfiguration>
{
    public ConfigPropertyViewModel<ushort?> LeadTime { get; }
    public ConfigPropertyViewModel<ushort?> LagTime { get; }

    public VideoPropertiesViewModel(
        IObservable<IEnumerable<IShape>> selectedShapesObservable,
        IObservable<ShapeType> newShapeTypeObservable,
        IDataValidator<HotKey> hotkeyValidator,
        IHistoryActionsRecorder historyActionsRecorder,
        ISchedulerProvider schedulerProvider)
        : base(selectedShapesObservable, newShapeTypeObservable, historyActionsRecorder, schedulerProvider)
    {
        // The reader yields null when the shape has no action configuration. LeadValidator checks
        // the entered value against the lag time stored on the shape.
        LeadTime = CreatePropertyViewModel(
            CanEditVideoProperties,
            shape => shape.ActionConfiguration()?.LeadTime,
            SetLeadTime,
            dataValidator: new LeadValidator(this),
            propertyName: nameof(LeadTime));

        LagTime = CreatePropertyViewModel(
            CanEditVideoProperties,
            shape => shape.ActionConfiguration()?.LagTime,
            SetLagTime,
            dataValidator: new LagValidator(this),
            propertyName: nameof(LagTime));
    }
    
    protected override bool CanEditMultipleShapesProperties(IEnumerable<IShape> shapes, ShapeType newShapeType)
    {
        // The predicate accepts a shape only when its shape type is Tagging.
        return AllShapesMatch<ButtonShape, IShapeActionConfiguration>(shapes, newShapeType, (shape, _) => shape.ShapeType == ShapeType.Tagging);
    }

    private void SetLeadTime(IShape shape, ushort? leadTime)
    {
        // A null input is ignored, so clearing the field leaves the shape's lead time unchanged.
        if (leadTime != null)
        {
            shape.ActionConfiguration().LeadTime = (ushort)leadTime;
            // LagTime is assigned again after the shape's lead time has changed. LagValidator
            // reads that lead time from the shape.
            LagTime.Value = LagTime.Value;
        }
    }

    private bool CanEditVideoProperties(IEnumerable<IShape> shapes, ShapeType newShapeType)
    {
        if (CanEditMultipleShapesProperties(shapes, newShapeType))
        {
            // Checks each shape's type directly. A null sequence gives null, so the == true
            // comparison returns false.
            return shapes?.All(x => x is ButtonShape { ShapeType: ShapeType.Tagging }) == true;
        }

        return false;
    }

    private void SetLagTime(IShape shape, ushort? lagTime)
    {
        if (lagTime != null)
        {
            shape.ActionConfiguration().LagTime = (ushort)lagTime;
            LeadTime.Value = LeadTime.Value;
        }
    }
}

/// <summary>
/// Both values are ushort, so their int sum is never negative and is 0 only when both are 0. For
/// example, lead 0 with lag 5 sums to 5 and passes.
/// </summary>
internal class LeadValidator : IDataValidator<ushort?>
{
    private readonly VideoPropertiesViewModel _videoPropertiesViewModel;

    public LeadValidator(VideoPropertiesViewModel videoPropertiesViewModel)
    {
        _videoPropertiesViewModel = videoPropertiesViewModel;
    }

    public bool Validate(ushort? data, out string error)
    {
        // No check runs while the group is not editable or the input is null. A null lag on the
        // shape also passes.
        if (_videoPropertiesViewModel.IsEditable && data != null)
        {
            var lagTime = _videoPropertiesViewModel.LagTime.GetUnderlyingValueFromShape();
            if (lagTime != null && data + lagTime <= 0)
            {
                error = "Cannot both be 0";
                return false;
            }
        }

        error = null;
        return true;
    }
}

/// <summary>
/// Same check as LeadValidator, with lead and lag swapped.
/// </summary>
internal class LagValidator : IDataValidator<ushort?>
{
    private readonly VideoPropertiesViewModel _videoPropertiesViewModel;

    public LagValidator(VideoPropertiesViewModel videoPropertiesViewModel)
    {
        _videoPropertiesViewModel = videoPropertiesViewModel;
    }

    public bool Validate(ushort? data, out string error)
    {
        if (_videoPropertiesViewModel.IsEditable && data != null)
        {
            var leadTime = _videoPropertiesViewModel.LeadTime.GetUnderlyingValueFromShape();
            if (leadTime != null && data + leadTime <= 0)
            {
                error = "Cannot both be 0";
                return false;
            }
        }

        error = null;
        return true;
    }
}

/*
 * Routes the canvas's mouse scroll and key input, creates new tagging shapes, and adjusts
 * duplicated shapes so they keep working after a copy. Scrolling with the platform command key
 * held zooms around the pointer; otherwise the scroll view moves. Key presses first go to the base
 * canvas, then to the edit-mode, hierarchy and save shortcuts, and finally to tag hotkeys, which
 * click the shape bound to that key. During duplication, exclusive links are rebuilt so duplicates
 * point at each other's copies, and duplicated child shapes get a parent assigned once their links
 * are in place.
 */
using System.Reactive.Disposables;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows.Input;

using ReactiveUI;

using Serilog;

using Pelberia.Client.Controls.Operations;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.Tagging.ViewModels.Persistence;
using Pelberia.Client.Controls.Tagging.ViewModels.ViewModels;
using Pelberia.Client.Extensions;
using Pelberia.Client.Skia.Animations;
using Pelberia.Client.Skia.Operations;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Services;
using Pelberia.Client.Skia.Shapes.Abstraction.Link;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.Skia.Utilities;
using Pelberia.Editor.Model.Configuration;

using SkiaSharp;

using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Shapes.Abstraction;

namespace Pelberia.Client.Controls.Tagging.ViewModels;

public partial class TaggingCanvasViewModel : CanvasViewModel, ITaggingElement, ITaggingCanvas, IScrollContext
{
    public override void HandleOnMouseScroll(int deltaX, int deltaY, MouseEventData eventData)
    {
        base.HandleOnMouseScroll(deltaX, deltaY, eventData);

        // Zoom step is the vertical delta scaled down, so deltaY 120 zooms by 0.6 around the
        // pointer. Horizontal delta is ignored while zooming, and the early return stops the view
        // from also scrolling.
        if (eventData.ModifierKeys.HasPlatformCmd())
        {
            this.ExecuteZoomWithLocationOffset(eventData.Location, deltaY / 200f);
            return;
        }
        ScrollViewModel?.ScrollBy(deltaX, deltaY);
    }

    /// <summary>
    /// New shapes can be drawn on an empty spot only in edit mode and only for these five types.
    /// Ellipses and shells are allowed here but not on a shell.
    /// </summary>
    private bool IsCreateShapeOnEmptyCanvas(IShape? hitShape)
    {
        var result = IsEditing
                 && hitShape == null
                 && NewShapeType is ShapeType.RectTagging or ShapeType.Shell or ShapeType.TextTagging or ShapeType.TaggableTextBox or ShapeType.EllipseTagging;

        return result;
    }

    /// <summary>
    /// A shape created on a shell can only be a rect, text or taggable text box, so shells cannot
    /// be nested through this path.
    /// </summary>
    private bool IsCreateShapeOnShell(IShape? hitShape)
    {
        var result = CanCreateShapeOnShell(hitShape)
                     && NewShapeType is ShapeType.RectTagging or ShapeType.TextTagging or ShapeType.TaggableTextBox;

        return result;
    }

    public bool CanCreateShapeOnShell(IShape? hitShape)
    {
        return IsEditing
               && hitShape is ITypedShape { ShapeType: ShapeType.Shell };
    }

    public void CreateNewShapeAtLocation(ShapeType shapeType, SKPoint location, SKRect bounds)
    {
        // The default size comes from the shape type and minor grid size. The parent bounds are
        // then adjusted to that size before the operation clamps or snaps the shape into them.
        var newShape = CreateNewShape(shapeType);
        var size = ShapeDefaultSizeResolver.GetDefaultSizeForShape(shapeType, MinorGridSize);
        bounds = ShapeParentBoundsResolver.AdjustParentBoundsByShape(bounds, newShape, size);

        // The operation owns the undo history entry and calls back into OnShapeCreated or
        // UndoOnShapeCreated, so creation and its undo stay paired.
        var operation = new DoubleClickShapeOperation(
            CanvasVisualControl,
            Shapes,
            newShape,
            location,
            (IsSnapToGridEnabled, MinorGridSize),
            History,
            size,
            bounds,
            OnShapeCreated,
            UndoOnShapeCreated);
        operation.Execute();
    }

    public void CreateNewShapeAtLocation(ShapeType shapeType, SKPoint location)
    {
        // Bounds from the origin to float.MaxValue leave the shape effectively unconstrained on
        // the canvas.
        CreateNewShapeAtLocation(shapeType, location, new SKRect(0, 0, float.MaxValue, float.MaxValue));
    }

    public override SKColor BackgroundColor
    {
        // The stored colour keeps its own alpha, but the getter always replaces it with the window
        // transparency value.
        get => _backgroundColor.WithAlpha(BackgroundAlpha);
        set => this.RaiseAndSetIfChanged(ref _backgroundColor, value);
    }

    /// <summary>
    /// Transparency is scaled to a byte and truncated, so 0.5 gives 127 (0xFF × 0.5 = 127.5).
    /// </summary>
    protected virtual byte BackgroundAlpha => (byte)(0xFF * WindowTransparency.Transparency);

    public bool IsDisplayHotkeyEnabled
    {
        get => _isDisplayHotkeyEnabled;
        set => this.RaiseAndSetIfChanged(ref _isDisplayHotkeyEnabled, value);
    }

    protected virtual bool IsParentPanelActive => true;

    public bool CanExecuteTagHotkey => !IsEditing && CanUseTaggingMode;

    /// <summary>
    /// The order matters: base handling comes first, then the edit mode, hierarchy and save
    /// shortcuts, which also work while editing. Tag hotkeys are handled last, and only outside
    /// edit mode.
    /// </summary>
    public override bool KeyDown(ActionKeys action, HotKey hotKey)
    {
        if (hotKey.IsNone)
        {
            // An empty hotkey never reaches the base handler or any shortcut.
            return false;
        }

        if (IsParentPanelActive && base.KeyDown(action, hotKey))
        {
            return true;
        }

        if (action == ActionKeys.ToggleTaggingEditMode)
        {
            return TryToggleEditMode();
        }

        if (action == ActionKeys.OpenTaggingHierarchy)
        {
            return TryShowTagHierarchyIfPossible();
        }

        if (hotKey == HotKeySave && SaveCommand is not null)
        {
            return SaveCommand.ExecuteIfCan();
        }

        // Once editing, tag hotkeys are swallowed so typing or shape editing cannot trigger shape
        // actions.
        if (IsEditing)
        {
            return false;
        }

        // With tagging mode off, a key still gets through if it belongs to a sustained label.
        // Execute then checks that same condition again on the specific shape it finds.
        if (!CanUseTaggingMode && !IsHotkeyAssignedToSustainedLabel(hotKey))
        {
            return false;
        }

        return Execute(hotKey);
    }

    /// <summary>
    /// Matches any shape whose action configuration has this hotkey and is marked sustained.
    /// </summary>
    private bool IsHotkeyAssignedToSustainedLabel(HotKey hotKey) => Shapes.Any(s => s.Configuration is IShapeActionConfiguration config && config.Hotkey == hotKey && config.IsSustained);

    private bool TryToggleEditMode()
    {
        if (!IsParentPanelActive)
        {
            return false;
        }

        IsEditing = !IsEditing;
        return true;
    }

    private static String GetControlModifier()
        => PlatformHelper.IsOsx ? "Control" : "Ctrl";

    private static String GetAltModifier()
        => PlatformHelper.IsOsx ? "Option" : "Alt";

    private static string BuildShortcut(params string[] parts)
        => parts.ToJoinedString("+");

    private bool TryShowTagHierarchyIfPossible()
    {
        // The hierarchy only opens for exactly one selected taggable text box and only when the
        // command allows it.
        if (IsParentPanelActive
            && SelectedShapes.Count() == 1
            && SelectedShapes.First().Configuration is ITaggableTextBoxConfiguration
            && ((ICommand)ShowTagsHierarchyCommand).CanExecute(null))
        {
            // Executing the ReactiveCommand returns a cold observable, so the subscription is what
            // actually runs it. The subscription is tied to the view model's disposables.
            ShowTagsHierarchyCommand
                .Execute(Unit.Default)
                .Subscribe()
                .DisposeWith(_disposables);
            return true;
        }
        return false;
    }

    public void RefreshAnimations(IEnumerable<IAnimatableShape> shapes, Boolean startAnimation)
    {
        // The shapes sequence is enumerated twice, once here and once by Any below. The refresh
        // request is raised only when at least one shape was passed.
        foreach (var shape in shapes)
        {
            shape.SetIsActivated(startAnimation);
        }

        if (shapes.Any())
        {
            InvokeRefreshAnimationsRequest(shapes);
        }
    }

    private void EndStoryboardForShape(IShape shape)
    {
        // Needs both an animation-capable control and an animatable shape. A shape without a
        // storyboard has nothing to end.
        if (CanvasVisualControl is not ICanvasAnimatedControl animatedControl || shape is not IAnimatableShape animatedShape)
        {
            return;
        }

        var animationEvent = animatedShape.GetStoryboard();

        if (animationEvent?.Storyboard == null)
        {
            return;
        }

        animationEvent.Type = StoryboardEvent.EventType.End;
        animatedControl.RegisterStoryboardEvent(animationEvent);
    }

    /// <summary>
    /// Treats a hotkey press as a full click on the bound shape. Repeats and key-ups are ignored,
    /// so holding a key fires only once.
    /// </summary>
    protected Boolean Execute(HotKey hotKey)
    {
        if (hotKey.IsNone || hotKey.IsRepeat || hotKey.IsKeyUp)
        {
            return false;
        }

        // Only the first shape with a matching hotkey is used, even if several share it.
        var shape = Shapes.FirstOrDefault(x => x.Configuration is IShapeActionConfiguration && ((IShapeActionConfiguration?)x.Configuration)?.Hotkey == hotKey);

        if (shape is not IActionableShape actionableShape)
        {
            return false;
        }

        if (!CanUseTaggingMode)
        {
            if (!IsSustainedLabelShape(shape))
            {
                return false;
            }
        }

        // Begin and Finish run back to back to simulate a click. The result is true only if an
        // operation was actually started.
        var operation = TryInvokeBeginClick(actionableShape, CanvasVisualControl, ExecuteShapeCommandArgs.Default);

        operation?.Finish();

        return operation is not null;
    }

    /// <summary>
    /// Clears hotkeys on duplicated shapes that another shape on the canvas already uses. For
    /// example, a copy of a shape bound to Ctrl+1 gets HotKey.None, since the original still holds
    /// Ctrl+1.
    /// </summary>
    private void RemoveConflictingHotKeys(IEnumerable<IShape> duplicatedShapes)
    {
        var shapeConfigurations = duplicatedShapes
                                  .Select(s => s.Configuration as IExtendedShapeConfiguration)
                                  .Where(s => s != null)
                                  .ToList();

        // The duplicates' own configurations are excluded here. Otherwise each copy would always
        // clash with itself, and hotkeys shared only among the copies are left alone.
        var existingHotKeys = Shapes
                              .Select(s => s.Configuration as IExtendedShapeConfiguration)
                              .Where(s => s != null)
                              .Except(shapeConfigurations)
                              .Select(s => s!.Hotkey)
                              .ToImmutableHashSet();

        // reset hotkeys that already exist on canvas to avoid shortcut conflicts
        foreach (var config in shapeConfigurations.Where(config => existingHotKeys!.Contains(config!.Hotkey)))
        {
            config!.Hotkey = HotKey.None;
        }
    }

    protected override void OnDuplicate(List<(IShape Original, IShape Duplicated)> newShapes, Boolean addToShapes = true)
    {
        // Iterates a snapshot because the link helpers append cloned links to newShapes while this
        // loop runs. Only duplicates with linking enabled are processed.
        foreach (var pair in newShapes.Where(k => k.Duplicated is ILinkableShape { IsLinkingEnabled: true }).ToList())
        {
            TryDuplicateExclusiveLinks(pair.Original, pair.Duplicated, newShapes, addToShapes);
            TryDuplicateActivationLinks(pair.Original, pair.Duplicated, newShapes, addToShapes);
            TryDuplicateDeactivationLinks(pair.Original, pair.Duplicated, newShapes, addToShapes);
        }

        // Parents are assigned after all links are rebuilt, again over a snapshot of the
        // duplicated shapes that have parents.
        foreach (var shape in newShapes.Select(k => k.Duplicated).OfType<IShapeWithParent>().ToList())
        {
            SetShapeParent(shape);
        }
    }

    public override void OnDuplicateExtraRedoStep(IEnumerable<IShape> shapes)
    {
        // On redo, link shapes re-attach their subscriptions and re-register their ids in the
        // linked shapes' configurations.
        shapes.OfType<ILinkShape>().ForEach(k =>
        {
            k.Resubscribe();
            k.LinkConfiguration().AddIdsToShapeConfigs();
        });
    }

    private void TryDuplicateExclusiveLinks(IShape originalShape, IShape duplicateShape, List<(IShape OriginalShape, IShape NewShape)> newShapes, Boolean addToShapes = true)
    {
        // The duplicate's configuration is checked for exclusive link ids, but the ids walked
        // below come from the original shape's configuration.
        if (duplicateShape.Configuration is not IExclusiveLinkableShapeConfiguration exclusiveLinkableConfiguration
                       || (exclusiveLinkableConfiguration.ExclusiveLinkIds?.Length ?? 0) == 0)
        {
            return;
        }

        var duplicateExclusiveLinksShape = originalShape.ExclusiveLinkableShapeConfiguration().ExclusiveLinkIds;

        for (var i = 0; i < duplicateExclusiveLinksShape.Length; i++)
        {
            var linkShapeId = duplicateExclusiveLinksShape[i];
            // The target is looked up among shapes that existed before this duplication, excluding
            // the new copies.
            var originalToShape = Shapes.Except(newShapes.Select(k => k.NewShape))
                                        .OfType<ILinkableShape>().FirstOrDefault(k => k.Id.ToString() == linkShapeId);
            var duplicateToShape = originalToShape;

            // If the target was duplicated in the same batch, the copy's link id is swapped to the
            // target's copy. For example, with A and B linked and both copied, A' then points to
            // B' instead of B.
            if (newShapes.Any(k => k.OriginalShape == originalToShape))
            {
                duplicateShape.ExclusiveLinkableShapeConfiguration().RemoveIdFromExclusiveLinks(linkShapeId);
                duplicateToShape = newShapes.First(k => k.OriginalShape == originalToShape).NewShape as ILinkableShape;
                if (duplicateToShape != null)
                {
                    duplicateShape.ExclusiveLinkableShapeConfiguration().AddIdToExclusiveLinks(duplicateToShape.Id.ToString());
                }
            }

            // A link is cloned only when Shapes holds an exclusive link between the original
            // target and the original shape, and a target for the duplicate is known.
            if (originalToShape == null || Shapes.TryGetExclusiveLinkBetweenShapes(originalToShape.Id.ToString(), originalShape.Id.ToString()) is not { } exclusiveLink || duplicateToShape == null)
            {
                continue;
            }

            // Skips when Shapes already has a link between the duplicate and its target, so the
            // same pair does not get two links.
            if (Shapes.TryGetExclusiveLinkBetweenShapes(duplicateShape.Id.ToString(), duplicateToShape!.Id.ToString()) is not null)
            {
                continue;
            }

            // The cloned link is rewired from the duplicate to its target, and the target records
            // the duplicate's id so the link is tracked from both ends. Appending the link to
            // newShapes also makes it part of the duplication result.
            var newLink = (ILinkShape?)ShapeFactory.Clone(exclusiveLink);
            newLink!.LinkConfiguration().FromShape = (ILinkableShape?)duplicateShape;
            newLink.LinkConfiguration().ToShape = duplicateToShape;
            duplicateToShape.ExclusiveLinkableShapeConfiguration().AddIdToExclusiveLinks(duplicateShape.Id.ToString());
            newShapes.Add((exclusiveLink, newLink));

            if (addToShapes)
            {
                Shapes.Add(newLink);
            }
        }
    }
}

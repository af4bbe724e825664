/*
 * Wires each shape's configuration to the canvas's settings and commands, and keeps parent-child
 * containment in step as shapes are created, moved, deleted or undone. It deletes shapes and
 * links, recording the original list positions first so that an undo can put them back in order.
 * Mouse handling splits between editing and tagging mode. In tagging mode a left press on a shape
 * starts a sustained-label click, a swap drag-drop or a plain action click. Swap drops and their
 * undo and redo move the vertical scroll by one minor grid step.
 */
using System.Reactive.Disposables;
using Newtonsoft.Json;
using Serilog;
using ReactiveUI;
using Splat;
using Pelberia.Client.Controls.ShotChart.ViewModels;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.Operations;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Operations;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Services;
using Pelberia.Client.Skia.Shapes;
using Pelberia.Client.Skia.Shapes.Abstraction;
using Pelberia.Client.Skia.Shapes.Abstraction.Link;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.Skia.Utilities;
using Pelberia.Client.Skia.ViewModels;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows.Input;
using System.Xml.Serialization;
using Pelberia.Client.Controls.Tagging.ViewModels.Persistence;

namespace Pelberia.Client.Controls.Tagging.ViewModels
{
    public partial class TaggingCanvasViewModel : CanvasViewModel, ITaggingElement, ITaggingCanvas, IScrollContext
    {
        /// <summary>
        /// Each capability interface the configuration implements receives either a canvas setting
        /// or a new command bound to a handler in this class. The commands are disposed with the
        /// canvas's _disposables, not with the shape, so every call adds another command to that
        /// collection.
        /// </summary>
        protected override void UpdateShapeConfiguration(IShape shape)
        {
            if (shape.Configuration is IShapeActionConfiguration shapeActionConfiguration)
            {
                shapeActionConfiguration.HotkeyValidator = HotkeyValidator;
                shapeActionConfiguration.EnforceLabelBehavior = EnforceLabelBehavior;
            }

            if (shape.Configuration is IElementActionConfiguration hotKeyConfiguration)
            {
                hotKeyConfiguration.ElementActionCommand = ReactiveCommand.Create<BaseShapeActionData>(DoElementAction).DisposeWith(_disposables);
            }

            if (shape.Configuration is IExclusiveLinkableShapeConfiguration exclusiveLinkableShapeConfiguration)
            {
                exclusiveLinkableShapeConfiguration.ExclusiveLinkActionCommand = ReactiveCommand.Create<ExecuteLinkCommandArgs>(DoExclusiveLinkAction).DisposeWith(_disposables);
            }
            if (shape.Configuration is IActivationLinkableShapeConfiguration activationLinkableShapeConfiguration)
            {
                activationLinkableShapeConfiguration.ActivationLinkActionCommand = ReactiveCommand.Create<ActivateLinkCommandArgs>(DoActivateLinkAction).DisposeWith(_disposables);
            }
            if (shape.Configuration is IDeactivationSourceLinkableShapeConfiguration deactivationLinkableShapeConfiguration)
            {
                deactivationLinkableShapeConfiguration.DeactivationLinkActionCommand = ReactiveCommand.Create<ExecuteLinkCommandArgs>(DoDeactivateLinkAction).DisposeWith(_disposables);
            }

            // A shape that can have a parent gets it resolved as soon as its configuration is set
            // up.
            if (shape is IShapeWithParent shapeWithParent)
            {
                SetShapeParent(shapeWithParent);
            }

            if (shape is ButtonShape bs)
            {
                bs.Configuration.ShowHotkey = IsDisplayHotkeyEnabled;
            }
            var shapeConfiguration = shape.Configuration;
            // The image is loaded only when a path is set; ShouldCompress is passed as a callback,
            // so the compression decision for that path is left to LoadImageData.
            if (shapeConfiguration is IShapeImageBackgroundConfiguration imageShapeConfiguration
              && !string.IsNullOrEmpty(imageShapeConfiguration.ImagePath))
            {
                ImagePropertiesViewModel.LoadImageData(shape, () => ShouldCompress(imageShapeConfiguration.ImagePath));
            }
        }

        /// <summary>
        /// The per-shape hook runs for the whole batch before any of it is selected, so parents are
        /// already resolved when the selection changes.
        /// </summary>
        protected void OnShapesCreated(IList<IShape> newShapes)
        {
            newShapes.ForEach(OnShapeCreated);

            base.SelectShapes(newShapes, true);
        }

        protected void UndoOnShapesCreated(IList<IShape> newShapes)
        {
            newShapes.ForEach(UndoOnShapeCreated);
        }

        /// <summary>
        /// Because of the else-if, a shape that is both a child and a parent only looks for its own
        /// parent. A new parent adopts every existing child whose bounds centre lies inside it:
        /// with parent bounds (0,0)-(100,100), a child centred at (50,20) is adopted and one
        /// centred at (150,20) is not.
        /// </summary>
        public override void OnShapeCreated(IShape newShape)
        {
            base.OnShapeCreated(newShape);

            if (newShape is IShapeWithParent shapeWithParent)
            {
                SetShapeParent(shapeWithParent);
            }
            else if (newShape is IShapeParent shapeParent)
            {
                foreach (var child in Shapes.OfType<IShapeWithParent>()
                    .Where(x => shapeParent.Bounds.Contains(x.Bounds.MidX, x.Bounds.MidY)))
                    child.Parent = shapeParent;
            }
        }

        /// <summary>
        /// Before anything is removed, this collects each link touching a deleted linkable shape,
        /// with Distinct so that a link between two deleted shapes appears once. It also records
        /// each deleted shape's index. Children whose parent is deleted are orphaned.
        /// </summary>
        protected override int OnDelete(List<IShape> shapesToDelete)
        {
            var linkableShapesOldState = shapesToDelete.OfType<ILinkableShape>()
                .SelectMany(k => Shapes.OfType<ILinkShape>().Where(s => s.FromShape == k || s.ToShape == k))
                .Distinct()
                .ToList();
            var shapesWithIndex = shapesToDelete.Select(s => (s, index: Shapes.IndexOf(s))).ToList();
            Shapes.RemoveAll(shapesToDelete);

            var updatedShapesWithparent = Shapes.OfType<IShapeWithParent>()
                .Where(s => shapesToDelete.Contains(s.Parent))
                .ToList();
            foreach (var shape in updatedShapesWithparent)
            {
                shape.Parent = null;
            }

            History.Snapshot(() =>
            {
                // Insertion runs in ascending index order so each saved index means its original
                // position. Example: items taken from indices 2 and 5 of seven leave five;
                // inserting at 2 and then at 5 restores both. Inserting at 5 first and then at 2
                // would push the first one to 6.
                foreach (var (shape, index) in shapesWithIndex.OrderBy(p => p.index))
                {
                    Shapes.Insert(index, shape);
                }
                foreach (var shape in updatedShapesWithparent)
                {
                    SetShapeParent(shape);
                }
                // Deleted link shapes reconnect their subscriptions and put their ids back into
                // the endpoint configurations.
                foreach (var link in shapesToDelete.OfType<ILinkShape>())
                {
                    link.Resubscribe();
                    link.LinkConfiguration().AddIdsToShapeConfigs();
                }
                foreach (var link in linkableShapesOldState)
                {
                    // A link touching a deleted shape is re-added only when no exclusive link
                    // already exists between its ends, with ToShape's id passed first.
                    if (Shapes.TryGetExclusiveLinkBetweenShapes(link.ToShape.Id.ToString(), link.FromShape.Id.ToString()) == null)
                    {
                        link.LinkConfiguration().AddIdsToShapeConfigs();
                        link.Resubscribe();
                        Shapes.Add(link);
                    }
                }
            },
                () =>
                {
                    // Redo repeats the removal and the orphaning. It does not touch the collected
                    // links.
                    Shapes.RemoveAll(shapesToDelete);
                    
                    foreach (var shape in updatedShapesWithparent)
                    {
                        shape.Parent = null;
                    }
                });
            // Raised so that bindings re-read the selection after shapes left the collection.
            ReactiveExtensions.RaisePropertyChanged(this, nameof(SelectedShapes));
            // Returns the number of shapes requested for deletion.
            return shapesToDelete.Count;
        }

        private void DoDeleteAllLinks()
        {
            DeleteLinks(Shapes.OfType<ILinkShape>().ToList());
        }

        private void DoDeleteSelectedLinks()
        {
            DeleteLinks(SelectedShapes.OfType<ILinkShape>().ToList());
        }

        private void DeleteLinks(List<ILinkShape> linksToDelete)
        {
            // Does nothing outside edit mode, in read-only mode or for an empty list, so no
            // history entry is recorded in those cases.
            if (!IsEditing || IsReadOnly || linksToDelete.Count == 0)
                return;

            // record original positions
            var linksWithIndex = linksToDelete
                .Select(link => (link, index: Shapes.IndexOf(link)))
                .ToList();

            // execute
            RemoveLinks(linksToDelete);

            // snapshot + undo/redo
            History.Snapshot(
                undo: () =>
                {
                    // Re-insert in original order
                    foreach (var (link, index) in linksWithIndex.OrderBy(p => p.index))
                    {
                        // Ascending order restores the original positions, as in OnDelete.
                        Shapes.Insert(index, link);
                    }
                    foreach (var link in linksToDelete)
                    {
                        link.Resubscribe();
                        link.LinkConfiguration().AddIdsToShapeConfigs();
                    }
                },

                redo: () =>
                {
                    // Redo runs the same removal, including clearing the ids from the
                    // configurations.
                    RemoveLinks(linksToDelete);
                });

            ReactiveExtensions.RaisePropertyChanged(this, nameof(SelectedShapes));
        }


        /// <summary>
        /// For each link, clears its persisted ids and detaches it from both endpoints' Links
        /// collections; the ?. lets a link with a missing endpoint pass. The links are taken out of
        /// Shapes only after that.
        /// </summary>
        private void RemoveLinks(List<ILinkShape> linksToDelete)
        {
            foreach (var link in linksToDelete)
            {
                // Remove persisted ids from configs
                link.LinkConfiguration().RemoveIdsFromShapeConfigs();

                link.FromShape?.Links.Remove(link);
                link.ToShape?.Links.Remove(link);
            }

            Shapes.RemoveAll(linksToDelete);
        }

        public override void UndoOnShapeCreated(IShape shape)
        {
            base.UndoOnShapeCreated(shape);

            // The shapes whose centres lie inside this parent's bounds have their parent resolved
            // again by SetShapeParent.
            if (shape is IShapeParent shapeParent)
            {
                foreach (var child in Shapes.OfType<IShapeWithParent>()
                    .Where(x => shapeParent.Bounds.Contains(x.Bounds.MidX, x.Bounds.MidY)))
                    SetShapeParent(child);
            }
        }

        /// <summary>
        /// After any move, every child-capable shape is re-parented, not just the moved ones,
        /// because a moved parent changes which centres its bounds contain.
        /// </summary>
        public override void OnShapesMoved(IEnumerable<IResizableShape> draggableShapes)
        {
            base.OnShapesMoved(draggableShapes);

            foreach (var shape in Shapes.OfType<IShapeWithParent>())
            {
                SetShapeParent(shape);
            }
        }

        public override void HandleOnMouseDown(MouseEventData eventData)
        {
            // The last click rect takes the raw screen location. The hit test uses the scaled and
            // offset canvas location and runs before the base handler, so it sees the state from
            // before the press is handled.
            SetLastClickRectFromLocation(eventData.Location);
            var location = AdjustLocationWithScaleAndOffset(eventData.Location);
            var hitShape = GetHitShape(location, out var hitPart);
            base.HandleOnMouseDown(eventData);

            // Tagging-mode handling applies only outside edit mode and only to a primary click.
            if (!IsEditing && IsTaggingModePrimaryClick(eventData))
            {
                HandleTaggingMode(eventData, hitShape, hitPart, location);
            }
        }

        private static bool IsTaggingModePrimaryClick(MouseEventData eventData)
        {
            // A left press counts only when its modifier keys do not make it an alternate
            // right-click.
            return eventData.Button == MouseButton.Left
                && !eventData.ModifierKeys.IsAlternateRightClick(true);
        }

        /// <summary>
        /// Three cases are checked in priority order, and the first match wins. A sustained label
        /// hit inside is clicked even if it could also be swapped. Next, a swappable draggable hit
        /// inside starts a swap drag-drop unless the canvas is read-only. Last, any actionable
        /// shape that accepts the location gets a click, whatever part of it was hit.
        /// </summary>
        private void HandleTaggingMode(MouseEventData eventData, IShape? hitShape, ShapePartHit hitPart, SKPoint location)
        {
            if (eventData.ModifierKeys == ModifierKeys.None
                && eventData.Button == MouseButton.Left
                && hitShape is IActionableShape actionableCandidate
                && hitPart == ShapePartHit.Inside
                && IsSustainedLabelShape(hitShape)
                && CanInvokeActionableInTaggingMode(actionableCandidate)
                && actionableCandidate.CanExecuteAction(location))
            {
                // TryInvokeBeginClick can return null, in which case ActiveOperation is cleared.
                ActiveOperation = TryInvokeBeginClick(
                   actionableCandidate, 
                   CanvasVisualControl, 
                   ExecuteShapeCommandArgs.GetUserClickArgs(location));

                return;
            }

            if (eventData.ModifierKeys == ModifierKeys.None
                && eventData.Button == MouseButton.Left
                && hitShape is IDraggableShape draggableCandidate
                && hitPart == ShapePartHit.Inside
                && ShapesExtensions.IsShapeForSwapping(hitShape)
                && !IsReadOnly)
            {
                StartSwapDragDropOperation(eventData, draggableCandidate, location);

                return;
            }

            if (eventData.ModifierKeys == ModifierKeys.None
                && eventData.Button == MouseButton.Left
                && hitShape is IActionableShape actionable && CanInvokeActionableInTaggingMode(actionable)
                && actionable.CanExecuteAction(location))
            {
                ActiveOperation = TryInvokeBeginClick(
                    actionable,
                    CanvasVisualControl,
                    ExecuteShapeCommandArgs.GetUserClickArgs(location));
            }
        }

        private bool CanInvokeActionableInTaggingMode(IActionableShape actionable)
        {
            // Sustained labels stay clickable even when click interaction is turned off.
            return IsClickingInteractionEnabled || IsSustainedLabelShape(actionable);
        }

        /// <summary>
        /// Begins the click and finishes it at once; a click that cannot start does nothing.
        /// </summary>
        private void TryInvokeClick(IActionableShape shape, ICanvasVisualControl visualRefresher, ExecuteShapeCommandArgs executeShapeCommandArgs)
        {
            TryInvokeBeginClick(shape, visualRefresher, executeShapeCommandArgs)?.Finish();
        }

        /// <summary>
        /// In tagging mode a click on a swappable text box moves the canvas down one grid step (and
        /// undo moves it back), as long as the canvas can still scroll that way.
        /// </summary>
        private bool ShouldScrollTaggingCanvasDownInTaggingMode =>
            !IsEditing && ScrollViewModel.VerticalOffset < ScrollViewModel.VerticalMaximum;

        /// <summary>
        /// Scrolling up is allowed only outside edit mode and while the offset is above zero.
        /// </summary>
        private bool ShouldScrollTaggingCanvasUpInTaggingMode =>
            !IsEditing && ScrollViewModel.VerticalOffset > 0;

        /// <summary>
        /// The step is in scaled units: a minor grid size of 10 at a vertical scale of 1.5 moves
        /// the offset by 15.
        /// </summary>
        private double TaggingScrollStep => MinorGridSize * Scale.Y;

        /// <summary>
        /// These helpers do no clamping; the Should… guards above are the only range checks.
        /// </summary>
        private void IncrementScrollOffset() => ScrollViewModel.VerticalOffset += TaggingScrollStep;

        private void DecrementScrollOffset() => ScrollViewModel.VerticalOffset -= TaggingScrollStep;

        public static bool IsSustainedLabelShape(IShape? shape)
        {
            // Matches only a ButtonShape of type Label whose configuration is sustained; null or
            // any other shape gives false.
            return shape is ButtonShape
            {
                ShapeType: ShapeType.Label,
                Configuration.IsSustained: true
            };
        }

        private void StartSwapDragDropOperation(
            MouseEventData eventData,
            IDraggableShape hitDraggableShape,
            SKPoint location)
        {
            IDraggableShape[] draggableShapes = new[] { hitDraggableShape };
            var actionableShape = hitDraggableShape as IActionableShape;
            // Whether a click is allowed is decided at press time, so later state changes don't
            // affect what happens on release.
            var wasClickAllowed = actionableShape != null
                && CanInvokeActionableInTaggingMode(actionableShape)
                && actionableShape.CanExecuteAction(location);

            // The first callback runs when the operation ends and says whether the shape moved.
            // The second scrolls back up and the third scrolls down again, which gives the undo
            // and redo of the one-step scroll.
            ActiveOperation = new SwapDragDropOperation(
                hitDraggableShape,
                Shapes,
                location,
                CanvasMaxPoint,
                CanvasVisualControl,
                CanvasVisualControl.PlatformService,
                History,
                AllowCanvasOverflow,
                wasDragged =>
                {
                    // A press released without dragging acts as a click: TryInvokeClick begins the
                    // click and finishes it at once.
                    if (!wasDragged && wasClickAllowed && actionableShape != null)
                    {
                        TryInvokeClick(actionableShape, CanvasVisualControl, ExecuteShapeCommandArgs.GetUserClickArgs(location));
                    }

                    // Whether the shape was dropped or clicked, the canvas then scrolls down one
                    // step if it still can.
                    if (ShouldScrollTaggingCanvasDownInTaggingMode)
                    {
                        IncrementScrollOffset();
                    }
                },
                () =>
                {
                    if (ShouldScrollTaggingCanvasUpInTaggingMode)
                    {
                        DecrementScrollOffset();
                    }
                },
                () =>
                {
                    if (ShouldScrollTaggingCanvasDownInTaggingMode)
                    {
                        IncrementScrollOffset();
                    }
                });
        }

        public override void HandleOnMouseUp(MouseEventData eventData)
        {
            // The base handler runs first, then a fresh hit test at the release point.
            base.HandleOnMouseUp(eventData);

            var location = AdjustLocationWithScaleAndOffset(eventData.Location);
            var hitShape = GetHitShape(location, out var hitPart);

            if (IsEditing)
            {
                // In edit mode, a left release with no modifiers on the only selected shape may
                // open the sidebar.
                if (hitShape != null && hitShape.IsSelected && SelectedShapes.Count() == 1
                && eventData.ModifierKeys == ModifierKeys.None
                && eventData.Button == MouseButton.Left)
                {
                    if (ShouldExpandSideBarOnShapeSelected)
                        IsSideBarExpanded = true;
                }
                else if (hitShape is null && eventData.ModifierKeys == ModifierKeys.None && eventData.Button == MouseButton.Left && IsClickInTolerance(eventData.Location))
                {
                    ResetSelection();
                }
            }

            // Raised in every mode, whether or not the selection changed.
            ReactiveExtensions.RaisePropertyChanged(this, nameof(SelectedShapes));
        }

        public override void HandleOnMouseDoubleClick(MouseEventData eventData)
        {
            // Only left double-clicks are handled, and that includes the base handler.
            if (eventData.Button != MouseButton.Left)
                return;

            base.HandleOnMouseDoubleClick(eventData);

            var location = AdjustLocationWithScaleAndOffset(eventData.Location);
            var hitShape = GetHitShape(location, out var hitPart);
            // Creating a shape on empty canvas takes priority over creating one on a shell. On a
            // shell, the shell's bounds are passed along with the location.
            if (IsCreateShapeOnEmptyCanvas(hitShape))
            {
                CreateNewShapeAtLocation(NewShapeType, location);
            }
            else if (IsCreateShapeOnShell(hitShape))
            {
                CreateNewShapeAtLocation(NewShapeType, location, hitShape.Bounds);
            }
            else if (IsEditing && hitShape != null)
            {
                SelectShape(hitShape, true);
                TryShowTagHierarchyIfPossible();
            }
        }
    }
}

/*
 * Copies activation and deactivation links when a shape is duplicated, picks a parent for a new
 * shape, and pushes the label-behavior and forced-disabled settings to every shape's
 * configuration. Each link helper runs in two passes. The first pass gives the duplicate the same
 * links into it that other shapes have into the original. The second pass gives it the original's
 * own outgoing links, pointing them at a copied target when that target was copied in the same
 * operation. Both helpers share the caller's newShapes list as the record of (original, copy)
 * pairs, so the order in which shapes are copied decides what they find. The forced-disabled state
 * is kept so it can be applied again later, and every one of its modes writes EnforceDisabled on
 * every actionable shape.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Newtonsoft.Json.Linq;
using ReactiveUI;
using Serilog;
using Pelberia.Client.Controls.Operations;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.Tagging.ViewModels.Persistence;
using Pelberia.Client.Skia.Operations;
using Pelberia.Client.Skia.Shapes.Abstraction;
using Pelberia.Client.Skia.Shapes.Abstraction.Link;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Controls.Tagging.ViewModels
{
    public partial class TaggingCanvasViewModel : CanvasViewModel, ITaggingElement, ITaggingCanvas, IScrollContext
    {
        #region Helper methods

        /// <summary>
        /// Pass one loops over other shapes. For each activation link from a shape X to the
        /// original, it clones that link as X to the duplicate and adds the duplicate's id to X's
        /// ActivationLinkIds. Pass two loops over the original's own ActivationLinkIds and clones
        /// each link from the original as a link from the duplicate. Each created link is appended
        /// to newShapes as (source link, clone). With addToShapes false, the clones are only
        /// recorded there and are left for the caller to insert.
        /// </summary>
        private void TryDuplicateActivationLinks(IShape originalShape, IShape duplicateShape, List<(IShape original, IShape duplicate)> newShapes, bool addToShapes = true)
        {
            // ToList snapshots the matching shapes, because Shapes.Add below would otherwise
            // change the sequence while it is being enumerated.
            foreach (var otherShape in Shapes.Where(s => s is IActivationLinkableShape).ToList())
            {
                var activationLink = Shapes.TryGetActivationLinkBetweenShapes(otherShape.Id.ToString(), originalShape.Id.ToString());
                if (activationLink == null)
                {
                    continue;
                }

                // If the duplicate already has a link from this shape, none is created, so calling
                // this again for the same pair adds no second link.
                if (Shapes.TryGetActivationLinkBetweenShapes(otherShape.Id.ToString(),
                        duplicateShape.Id.ToString()) != null)
                {
                    continue;
                }

                // add the new shape's id to the connected shape's ActivationLinkIds
                otherShape.ActivationLinkableShapeConfiguration().AddIdToActivationLinks(duplicateShape.Id.ToString());
                // The clone takes the source link's settings, and only its endpoints are rewired.
                // The pair is then recorded against the original link.
                var newActivationLinkShape = (ILinkShape)ShapeFactory.Clone(activationLink);
                newActivationLinkShape.LinkConfiguration().FromShape = (ILinkableShape)otherShape;
                newActivationLinkShape.LinkConfiguration().ToShape = (ILinkableShape)duplicateShape;
                newShapes.Add((activationLink, newActivationLinkShape));

                if (addToShapes)
                {
                    Shapes.Add(newActivationLinkShape);
                }
            }

            // Pass two runs only when the duplicate's configuration has at least one activation
            // link id. A null array counts as zero through the ?? 0.
            if (duplicateShape.Configuration is not IActivationLinkableShapeConfiguration newShapeConfig ||
                (newShapeConfig.ActivationLinkIds?.Length ?? 0) == 0)
            {
                return;
            }

            // The ids are read from the original rather than the duplicate, because the loop below
            // rewrites the duplicate's list as it goes.
            var activationLinkShapeIds = originalShape.ActivationLinkableShapeConfiguration().ActivationLinkIds;
            foreach (var activationLinkShapeId in activationLinkShapeIds)
            {
                // Excluding the duplicates that are already in newShapes keeps the search to shapes
                // that existed before the copy. If no shape matches the id, originalToShape is
                // null and the id is skipped.
                var originalToShape = Shapes.Except(newShapes.Select(s => s.duplicate)).OfType<ILinkableShape>()
                    .FirstOrDefault(s => s.Id.ToString() == activationLinkShapeId);
                if (originalToShape == null)
                {
                    continue;
                }
                // By default the duplicate links to the same target as the original. Example:
                // shapes A and B are copied together to A' and B', and B is copied first. While A'
                // is being handled, newShapes holds (B, B'), so A' drops B's id and links to B'
                // instead.
                ILinkableShape toShape = originalToShape;
                if (newShapes.Any(s => s.original.Id.ToString() == originalToShape.Id.ToString()))
                {
                    // remove the copied connected shape's id to the new (duplicate) shape because it's ActivationLinkIds
                    duplicateShape.ActivationLinkableShapeConfiguration()
                        .RemoveIdFromActivationLinks(activationLinkShapeId);

                    // The match is found by the target's id, so this relies on the target having
                    // been copied before this shape. If it is copied later, the original target is
                    // not yet in newShapes and the duplicate keeps pointing at it.
                    toShape = (newShapes.First(s => s.original.Id.ToString() == originalToShape.Id.ToString()).duplicate as ILinkableShape);
                    // A copy that is not an ILinkableShape gives null. Its id is then not added,
                    // and the continue below skips the link.
                    if (toShape != null)
                    {
                        // add the new shape's id to the copied connected shape's ActivationLinkIds
                        duplicateShape.ActivationLinkableShapeConfiguration().AddIdToActivationLinks(toShape.Id.ToString());
                    }
                }

                // A link is cloned only when the original actually has a link to the target and
                // the duplicate does not already have one to the resolved target.
                var originalLinkToConnectedShape = Shapes.TryGetActivationLinkBetweenShapes(originalShape.Id.ToString(), originalToShape.Id.ToString());
                if (toShape == null || originalLinkToConnectedShape == null ||
                    Shapes.TryGetActivationLinkBetweenShapes(duplicateShape.Id.ToString(), toShape.Id.ToString()) != null)
                {
                    continue;
                }

                // create a new link shape between the new (duplicate) shape and the connected shape
                var newLinkShape = (ILinkShape)ShapeFactory.Clone(originalLinkToConnectedShape);
                newLinkShape.LinkConfiguration().FromShape = (ILinkableShape)duplicateShape;
                newLinkShape.LinkConfiguration().ToShape = toShape;
                newShapes.Add((originalLinkToConnectedShape, newLinkShape));
                if (addToShapes)
                {
                    Shapes.Add(newLinkShape);
                }
            }
        }

        /// <summary>
        /// Works like TryDuplicateActivationLinks, but uses deactivation links, DeactivationLinkIds
        /// and their configuration types. Incoming links are looked for on
        /// IDeactivationTargetableShape shapes. Outgoing ids are only followed when the duplicate's
        /// configuration is an IDeactivationSourceLinkableShapeConfiguration.
        /// </summary>
        private void TryDuplicateDeactivationLinks(IShape originalShape, IShape duplicateShape, List<(IShape original, IShape duplicate)> newShapes, bool addToShapes = true)
        {
            // Iterate existing shapes and create links to the duplicate where they already point to the original
            foreach (var otherShape in Shapes.Where(s => s is IDeactivationTargetableShape).ToList())
            {
                var deactivationLink = Shapes.TryGetDeactivationLinkBetweenShapes(otherShape.Id.ToString(), originalShape.Id.ToString());
                if (deactivationLink == null)
                {
                    continue;
                }

                // This skips a shape that already has a deactivation link to the duplicate, so
                // repeat calls create no second link.
                if (Shapes.TryGetDeactivationLinkBetweenShapes(otherShape.Id.ToString(), duplicateShape.Id.ToString()) != null)
                {
                    continue;
                }

                // add the new shape's id to the connected shape's DeactivationLinkIds
                otherShape.DeactivationLinkableShapeConfiguration().AddIdToDeactivationLinks(duplicateShape.Id.ToString());

                // Only the endpoints of the cloned link change. The pair is recorded in newShapes
                // so the caller can tell which link it came from.
                var newDeactivationLinkShape = (ILinkShape)ShapeFactory.Clone(deactivationLink);
                newDeactivationLinkShape.LinkConfiguration().FromShape = (ILinkableShape)otherShape;
                newDeactivationLinkShape.LinkConfiguration().ToShape = (ILinkableShape)duplicateShape;
                newShapes.Add((deactivationLink, newDeactivationLinkShape));

                if (addToShapes)
                {
                    Shapes.Add(newDeactivationLinkShape);
                }
            }

            // If the duplicate has its own stored deactivation targets, ensure those points also exist
            if (duplicateShape.Configuration is not IDeactivationSourceLinkableShapeConfiguration newShapeConfig ||
                (newShapeConfig.DeactivationLinkIds?.Length ?? 0) == 0)
            {
                return;
            }

            // These ids come from the original, because the loop rewrites the duplicate's
            // DeactivationLinkIds.
            var deactivationLinkShapeIds = originalShape.DeactivationLinkableShapeConfiguration().DeactivationLinkIds;
            foreach (var deactivationLinkShapeId in deactivationLinkShapeIds)
            {
                // If no shape matches the id, originalToShape is null and the id is skipped.
                var originalToShape = Shapes.Except(newShapes.Select(s => s.duplicate)).OfType<ILinkableShape>()
                    .FirstOrDefault(s => s.Id.ToString() == deactivationLinkShapeId);
                if (originalToShape == null)
                {
                    continue;
                }
                ILinkableShape toShape = originalToShape;
                // The target was copied in the same operation, so the duplicate is redirected to
                // that copy. This only works when the target was copied before this shape.
                if (newShapes.Any(s => s.original.Id.ToString() == originalToShape.Id.ToString()))
                {
                    // remove the copied connected shape's id from the new (duplicate) shape because it's DeactivationLinkIds
                    duplicateShape.DeactivationLinkableShapeConfiguration()
                        .RemoveIdFromDeactivationLinks(deactivationLinkShapeId);

                    // The copy may not be an ILinkableShape, which gives null. The id is then
                    // removed and not replaced, and no link is cloned below.
                    toShape = (newShapes.First(s => s.original.Id.ToString() == originalToShape.Id.ToString()).duplicate as ILinkableShape);
                    if (toShape != null)
                    {
                        // add the new shape's id to the copied connected shape's DeactivationLinkIds
                        duplicateShape.DeactivationLinkableShapeConfiguration().AddIdToDeactivationLinks(toShape.Id.ToString());
                    }
                }

                // No link is made when the original has no deactivation link to the target, or
                // when the duplicate already links to the resolved target.
                var originalLinkToConnectedShape = Shapes.TryGetDeactivationLinkBetweenShapes(originalShape.Id.ToString(), originalToShape.Id.ToString());
                if (toShape == null || originalLinkToConnectedShape == null ||
                    Shapes.TryGetDeactivationLinkBetweenShapes(duplicateShape.Id.ToString(), toShape.Id.ToString()) != null)
                {
                    continue;
                }

                // create a new link shape between the new (duplicate) shape and the connected shape
                var newLinkShape = (ILinkShape)ShapeFactory.Clone(originalLinkToConnectedShape);
                newLinkShape.LinkConfiguration().FromShape = (ILinkableShape)duplicateShape;
                newLinkShape.LinkConfiguration().ToShape = toShape;
                newShapes.Add((originalLinkToConnectedShape, newLinkShape));
                if (addToShapes)
                {
                    Shapes.Add(newLinkShape);
                }
            }
        }

        /// <summary>
        /// The parent is the first IShapeParent, in hit-priority order, whose bounds contain the
        /// centre of the new shape. If none contains it, Parent is set to null. Example: a shape
        /// with bounds from (10,10) to (30,50) has its centre at (20,30), so the first parent
        /// containing that point is chosen.
        /// </summary>
        private void SetShapeParent(IShapeWithParent newShape)
        {
            var newParentShape = ShapesInHitPriorityOrder.OfType<IShapeParent>().FirstOrDefault(x => x.Bounds.Contains(newShape.Bounds.MidX, newShape.Bounds.MidY));
            newShape.Parent = newParentShape;
        }

        #endregion

        #region Commands

        public ReactiveCommand<Unit, Task> ShowTagsHierarchyCommand { get; }

        public ReactiveCommand<Unit, Unit> AddUserTagCommand { get; }

        /// <summary>
        /// Command that changes the background transparency, used by the menu item to set it
        /// to arbitrary given value
        /// </summary>
        public ICommand SetBackgroundTransparencyCommand { get; }

        public ICommand TogglePinDialogCommand { get; }

        public ICommand ToggleIsSnapToGridEnabledCommand { get; }

        public ICommand ToggleIsDisplayLinksInTaggingEnabledCommand { get; }

        public ICommand ToggleIsDisplayLinksInEditEnabledCommand { get; }

        public ICommand ToggleIsDisplayHotkeyEnabledCommand { get; }


        public ICommand DeleteAllLinksCommand { get; }

        public ICommand DeleteSelectedLinksCommand { get; }

        public ICommand ShowHotkeyInfoDialogCommand { get; protected set; }

        public ICommand ScaleByCommand { get; }

        public ICommand SaveCommand { get; set; }
        /// <summary>
        /// The setter writes the value into each shape now in Shapes whose configuration is an
        /// IShapeActionConfiguration. Shapes of other configuration types keep their own setting.
        /// </summary>
        public bool EnforceLabelBehavior
        {
            get => _enforceLabelBehavior;
            set
            {
                _enforceLabelBehavior = value;
                foreach (IShape shape in Shapes)
                {
                    if (shape.Configuration is IShapeActionConfiguration shapeActionConfiguration)
                    {
                        shapeActionConfiguration.EnforceLabelBehavior = value;
                    }
                }
            }
        }

        #endregion
        #region Methods

        /// <summary>
        /// The state is stored and applied only when it differs from the stored one. The comparison
        /// is against a nullable field, so the first call always applies.
        /// </summary>
        public void EnforceDisabledButtons(ForceDisabledState value)
        {
            if (_forceDisabledState == value)
            {
                return;
            }

            _forceDisabledState = value;
            ApplyForceDisabledState(value);
            CanvasVisualControl?.InvalidateVisual();
        }

        /// <summary>
        /// This applies the stored state again to whatever shapes are in Shapes now, then redraws.
        /// If no state has been set yet, it does nothing.
        /// </summary>
        public void ReapplyForceDisabledState()
        {
            if (!_forceDisabledState.HasValue)
            {
                return;
            }

            ApplyForceDisabledState(_forceDisabledState.Value);
            CanvasVisualControl?.InvalidateVisual();
        }

        /// <summary>
        /// Every case writes EnforceDisabled on every shape with an IActionableShapeConfiguration.
        /// Switching modes therefore overwrites the previous result instead of adding to it.
        /// </summary>
        private void ApplyForceDisabledState(ForceDisabledState value)
        {
            switch (value)
            {
                case ForceDisabledState.DisableAll:
                    {
                        // Shapes for which IsSustainedLabelShape returns true stay enabled, and
                        // every other actionable shape is disabled.
                        foreach (IShape shape in Shapes.Where(s => s.Configuration is IActionableShapeConfiguration))
                        {
                            ((IActionableShapeConfiguration)shape.Configuration).EnforceDisabled = !IsSustainedLabelShape(shape);
                        }

                        break;
                    }

                case ForceDisabledState.EnableAll:
                    {
                        // The foreach casts each configuration to IShapeActionConfiguration and
                        // clears EnforceDisabled on it.
                        foreach (IShapeActionConfiguration shapeActionConfiguration in Shapes.Where(s => s.Configuration is IActionableShapeConfiguration)
                                     .Select(s => (IActionableShapeConfiguration)s.Configuration))
                        {
                            shapeActionConfiguration.EnforceDisabled = false;
                        }

                        break;
                    }

                case ForceDisabledState.DisableLabelsWithoutOutput:
                    {
                        foreach (IShape label in Shapes.Where(s => s.Configuration is IActionableShapeConfiguration))
                        {
                            // A shape is disabled when GetLabelHasOutput is false and enabled when
                            // it is true, so shapes that were disabled by an earlier DisableAll
                            // can be enabled again.
                            var enforceDisabled = !GetLabelHasOutput(label);
                            ((IActionableShapeConfiguration)label.Configuration)
                                .EnforceDisabled = enforceDisabled;
                        }

                        break;
                    }

                // This is reached by a ForceDisabledState value outside the three named members,
                // such as a cast integer.
                default:
                    throw new ArgumentOutOfRangeException(nameof(value));
            }
        }

        #endregion
    }
}

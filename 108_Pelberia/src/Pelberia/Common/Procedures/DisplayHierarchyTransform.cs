/*
 * Drives one row of the procedure editor's transform hierarchy. When given a tracker whose value
 * is a Transform, it sets which component icons to show and subscribes to the player's edit
 * highlights so the row follows selection. It also supplies filtered child transforms for the
 * foldout, adds the transform's name to the search text, and on selection hands the transform to
 * the ProcedureEditor found on the window manager. The highlight subscription made in SetTracker
 * is released in OnDestroy.
 */
using Pelberia.Common.JsonEditor;
using Pelberia.Common.Multiplayer;
using System.Collections.Generic;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public class DisplayHierarchyTransform : DisplayFoldable
    {
        [SerializeField] private GameObject _meshIcon;
        [SerializeField] private GameObject _colliderIcon;
        [SerializeField] private GameObject _animationIcon;
        [SerializeField] private GameObject _videoIcon;
        [SerializeField] private GameObject _equipIcon;

        /// <summary>
        /// Cached results of the component checks in SetTracker, recomputed each time a Transform
        /// tracker is set.
        /// </summary>
        private bool _isEquipment;
        private bool _hasRenderer;
        private bool _hasCollider;
        private bool _hasAnimation;
        private bool _hasVideo;

        protected override void SetTracker(TypeInstanceTracker tracker)
        {
            base.SetTracker(tracker);

            if (tracker.Value is not Transform transform)
            {
                return;
            }

            // Removing before adding keeps a single subscription from this row when SetTracker
            // runs more than once; trackers whose value is not a Transform return before
            // subscribing.
            _player.EditHighlights.OnHighlightChange -= OnHighlightChange;
            _player.EditHighlights.OnHighlightChange += OnHighlightChange;

            // Reset first so a flag left from an earlier tracker cannot survive when the new
            // transform has no ContentBehaviour.
            _isEquipment = false;

            ContentBehaviour behaviour = transform.GetComponent<ContentBehaviour>();

            if (behaviour != null && behaviour.Configuration != null)
            {
                // A null EquipmentCategories makes the lifted comparison false, so only a
                // non-empty list marks the row as equipment.
                _isEquipment = behaviour.Configuration?.EquipmentCategories?.Count > 0;
            }

            _hasRenderer = transform.TryGetComponent<Renderer>(out _);
            _hasCollider = transform.TryGetComponent<Collider>(out _);
            _hasAnimation = transform.TryGetComponent<AnimationReference>(out _);
            // Only the first child is checked for a video controller; a transform with no children
            // short-circuits to false.
            _hasVideo = transform.childCount > 0 && transform.GetChild(0).TryGetComponent(out BelvoTo.ContentSystem.Viewers.AbstractVideoController _);

            _equipIcon.SetActive(_isEquipment);
            _meshIcon.SetActive(_hasRenderer);
            _colliderIcon.SetActive(_hasCollider);
            _animationIcon.SetActive(_hasAnimation);
            _videoIcon.SetActive(_hasVideo);
        }

        private void OnHighlightChange(bool on, GameObject highlightObject)
        {
            // The event fires for any highlighted object, so a row whose own transform is not the
            // highlighted one ignores it.
            if (_tracker.Value != highlightObject.transform)
            {
                return;
            }

            UpdateSelectionBackground(on);
        }

        protected override void OnDestroy()
        {
            EditHighlighting editHighlights = _player?.EditHighlights;
            if (editHighlights != null)
            {
                editHighlights.OnHighlightChange -= OnHighlightChange;
            }

            base.OnDestroy();
        }

        public override List<object> GetCustomChildList(object parentValue, TypeInstanceTracker tracker, out TypeInstanceTracker.TrackerInitFunc trackerInitFunc)
        {
            trackerInitFunc = null;
            Transform parentTransform = parentValue as Transform;
            List<object> list = new List<object>();

            if (parentTransform != null)
            {
                // Only direct children are listed, leaving out gizmo objects and children carrying
                // a DisplayHierarchyTransformBlocker; a non-Transform parent yields an empty list.
                foreach (Transform child in parentTransform)
                {
                    // Skip gizmo objects
                    if (ProcedureEditViewSync.IsGizmoObject(child))
                    {
                        continue;
                    }

                    if (child.GetComponent<DisplayHierarchyTransformBlocker>() != null)
                    {
                        continue;
                    }

                    list.Add(child);
                }
            }
            return list;
        }

        public override void GetSearchString(ProcedurePlayer player, TypeInstanceTracker tracker, ref System.Text.StringBuilder searchBuilder)
        {
            base.GetSearchString(player, tracker, ref searchBuilder);

            if (tracker.Value == null)
            {
                return;
            }

            if (tracker.Value is Transform transform)
            {
                // The leading space separates the name from whatever the base text already
                // appended.
                searchBuilder.Append(" " + transform.name);
            }
        }

        protected override void DoSelect(bool doubleClick, TMPro.TMP_InputField inputField = null)
        {
            base.DoSelect(doubleClick, inputField);

            if (Tracker.Value is not Transform transform)
            {
                return;
            }

            _tracker.Window.Manager.GetComponent<ProcedureEditor>().SelectGameObject(transform, transform.gameObject, false);

        }

    }
}

/*
 * Builds a pop-up menu at the pointer. The menu gets its own top-sorted canvas with raycasters
 * copied from the enclosing canvas, and one item for each (name, callback) pair. It is then fitted
 * to its content and clamped inside the root canvas rect. A transparent full-screen blocker sits
 * just below the menu so that a click anywhere else hides it. Hide, reached from the blocker or
 * from CloseAll, destroys both the blocker and the menu.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using UnityEngine.Events;

namespace Pelberia.Common.JsonEditor
{
    public class ContextMenu : SelfResizer
    {

        [SerializeField] private ContextMenuItem itemPrefab;
        [SerializeField] private RectTransform contentRect;

        private GameObject _blocker;

        public void Open(PointerEventData eventData, bool drag, List<(string siteName, UnityAction callback)> menuItems)
        {
            RectTransform rectTransform = (RectTransform)transform;
            // Starting the search at the parent skips any Canvas on the menu itself, which
            // SetupCanvas adds.
            Canvas parentRoot = transform.parent.GetComponentInParent<Canvas>();
            Canvas menuCanvas = SetupCanvas(rectTransform.gameObject, parentRoot);

            foreach ((string siteName, UnityAction callback) in menuItems)
            {
                Instantiate(itemPrefab, contentRect).Init(this, siteName, callback);
            }

            // Resizing must come first because the corner check below reads the fitted size.
            Resize();

            // The pointer in the menu's own local space is its offset from the pivot, so adding it
            // moves the pivot to the click point.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, eventData.position, eventData.pressEventCamera, out Vector2 localPoint);
            rectTransform.anchoredPosition += localPoint;
            
            // Ensure the menu is not off screen
            Vector3[] rectCorners = new Vector3[4];
            rectTransform.GetWorldCorners(rectCorners);
            RectTransform viewport = parentRoot.transform as RectTransform;
            Rect viewportRect = viewport.rect;
            Vector2 offset = Vector2.zero;
            // Axis 0 is x and axis 1 is y. For each corner past a viewport edge, the offset is the
            // distance back inside. For example, a min x of -500 and a corner at -520 give +20. A
            // later corner on the same axis overwrites an earlier one.
            for (int direction = 0; direction < 2; direction++)
            {
                for (int i = 0; i < 4; i++)
                {
                    Vector3 localCorner = viewport.InverseTransformPoint(rectCorners[i]);
                    // Mathf.Approximately keeps rounding noise at an edge from producing a tiny
                    // shift.
                    if (localCorner[direction] < viewportRect.min[direction] && !Mathf.Approximately(localCorner[direction], viewportRect.min[direction]))
                    {
                        offset[direction] = viewportRect.min[direction] - localCorner[direction];
                        continue;
                    }
                    if (localCorner[direction] > viewportRect.max[direction] && !Mathf.Approximately(localCorner[direction], viewportRect.max[direction]))
                    {
                        offset[direction] = viewportRect.max[direction] - localCorner[direction];
                    }
                }
            }

            rectTransform.anchoredPosition += offset;

            _blocker = CreateBlocker(Hide, parentRoot, menuCanvas, rectTransform);
        }

        private Canvas SetupCanvas(GameObject myGo, Canvas parentCanvas)
        {
            // Override sorting at order 30000 lifts the menu above sibling canvases regardless of
            // hierarchy order.
            Canvas canvas = EnsureComponent<Canvas>(myGo);
            canvas.overrideSorting = true;
            canvas.sortingOrder = 30000;

            if (parentCanvas != null)
            {
                canvas.sortingLayerID = parentCanvas.sortingLayerID;
                // A nested canvas receives pointer events only through its own raycaster, so each
                // raycaster type on the parent canvas is added here unless it is already present.
                Component[] components = parentCanvas.GetComponents<BaseRaycaster>();
                foreach (Component component in components)
                {
                    Type type = component.GetType();
                    if (myGo.GetComponent(type) == null)
                        myGo.AddComponent(type);
                }
            }
            else
            {
                // This is a standalone menu outside DisplayElements, it at least needs to be able to have click interactivity
                EnsureComponent<GraphicRaycaster>(myGo);
            }
            
            EnsureComponent<CanvasGroup>(myGo);
            return canvas;
        }

        private void Hide()
        {
            Destroy(_blocker);
            Destroy(gameObject);
        }
        
        protected GameObject CreateBlocker(UnityAction hideAction, Canvas rootCanvas, Canvas menuCanvas, Transform template)
        {
            GameObject blocker = new GameObject("Blocker");
            blocker.layer = rootCanvas.gameObject.layer;
            RectTransform blockerTrans = blocker.AddComponent<RectTransform>();
            blockerTrans.SetParent(rootCanvas.transform, false);

            // Anchors at 0 and 1 with a zero sizeDelta stretch the blocker over the whole root
            // canvas.
            blockerTrans.anchorMin = Vector3.zero;
            blockerTrans.anchorMax = Vector3.one;
            blockerTrans.sizeDelta = Vector2.zero;

            Canvas canvas = blocker.AddComponent<Canvas>();
            canvas.overrideSorting = true;
            canvas.sortingLayerID = menuCanvas.sortingLayerID;
            // One order below the menu means clicks on the menu reach its items, while clicks
            // anywhere else hit the blocker.
            canvas.sortingOrder = menuCanvas.sortingOrder - 1;

            Canvas parentCanvas = null;
            for (Transform parent = template.parent; parent != null; parent = parent.parent)
            {
                parentCanvas = parent.GetComponent<Canvas>();
                if (parentCanvas != null)
                    break;
            }

            if (parentCanvas != null)
            {
                Component[] components = parentCanvas.GetComponents<BaseRaycaster>();
                foreach (Component component in components)
                {
                    Type type = component.GetType();
                    if (blocker.GetComponent(type) == null)
                        blocker.AddComponent(type);
                }
            }
            else
            {
                // This is a standalone menu outside DisplayElements, it at least needs to be able to have click interactivity
                EnsureComponent<GraphicRaycaster>(blocker);
            }

            // A clear Image is still a raycast target, which gives the blocker something to catch
            // clicks on.
            Image blockerImage = blocker.AddComponent<Image>();
            blockerImage.color = Color.clear;
            RightClicker clicker = blocker.AddComponent<RightClicker>();
            clicker.Init(hideAction);

            CanvasGroup blockerCanvasGroup = blocker.AddComponent<CanvasGroup>();
            // ignoreParentGroups keeps a CanvasGroup higher in the root canvas from switching off
            // the blocker's raycasts.
            blockerCanvasGroup.ignoreParentGroups = true;

            return blocker;
        }

        private T EnsureComponent<T>(GameObject go) where T : Component
        {
            // Returns the existing component if there is one and adds it otherwise, so a component
            // already on the object is reused rather than duplicated.
            T result = go.GetComponent<T>();
            if (result == null)
                result = go.AddComponent<T>();
            return result;
        }

        public void CloseAll()
        {
            Hide();
        }

    }
}

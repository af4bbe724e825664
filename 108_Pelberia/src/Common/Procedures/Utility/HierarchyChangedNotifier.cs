using UnityEngine;

namespace Common.Procedures.Utility
{
    // triggers an event when the children of the holder object change and passes this info up to the notifiers of the parents
    public class HierarchyChangedNotifier : MonoBehaviour
    {
        /// <summary>
        /// Raised with the notifier's own GameObject, once for its own child change and once for
        /// each change reported by any descendant that has a notifier.
        /// </summary>
        public event System.Action<GameObject> OnChildHierarchyChanged;

        void OnTransformChildrenChanged()
        {
            ChildHierarchyChanged();
        }

        void ChildHierarchyChanged()
        {
            try
            {
                OnChildHierarchyChanged?.Invoke(gameObject);
            }
            catch { } // exception can be thrown, when studio object were deleted

            // pass info up the hierarchy
            HierarchyChangedNotifier parentNotifier = transform.parent?.GetComponent<HierarchyChangedNotifier>();

            // The chain stops at the first ancestor without a notifier, so gaps in the hierarchy
            // cut off reporting above them.
            if (parentNotifier != null)
            {
                parentNotifier.ChildHierarchyChanged();
            }
        }

        public static void EnsureComponentRecursively(GameObject parent)
        {
            if (parent == null)
            {
                return;
            }

            if (!parent.TryGetComponent(out HierarchyChangedNotifier notifier))
            {
                parent.AddComponent<HierarchyChangedNotifier>();
            }

            // GetComponentsInChildren also returns the parent's own Transform and includes
            // inactive children, so hidden branches get a notifier too.
            foreach (Transform child in parent.GetComponentsInChildren<Transform>(true))
            {
                if (!child.TryGetComponent<HierarchyChangedNotifier>(out notifier))
                {
                    child.gameObject.AddComponent<HierarchyChangedNotifier>();
                }
            }
        }
    }
}

using UnityEngine;

namespace Pelberia.Common.JsonEditor
{
    /// <summary>
    /// A simple component that can be added to any element with a button on it that allows
    /// the element to double-click into a child element.
    /// </summary>
    public class DoubleClickHandler : MonoBehaviour
    {
        /// <summary>
        /// Does nothing by default, so subclasses can override it. Because it is async void,
        /// exceptions from overrides are not passed back to the caller.
        /// </summary>
        public virtual async void OnDoubleClick(TypeInstanceTracker tracker)
        {
        }
    }
}

using System;
using UnityEngine;

namespace Pelberia.Common.Procedures.HandEmulation
{
    /// <summary>
    /// Can be used to intercept hand-based selections and, more importantly,
    /// to figure out which objects are being deselected.
    /// </summary>
    public interface ISelectionListener
    {
        /// <summary>
        /// Raised for each object selected by any means.
        /// </summary>
        public event Action<GameObject> ObjectSelected;

        /// <summary>
        /// Setup enables selection and Teardown disables it again.
        /// </summary>
        void Setup();

        /// <summary>
        /// Used in remote support to disable hand selection.
        /// </summary>
        void Teardown();

        /// <summary>
        /// Injects the object to the currently used method of selection.
        /// </summary>
        void SelectObject(GameObject selectedObject);
    }
}

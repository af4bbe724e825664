/*
 * Base for UI list rows: Setup calls the overridable RefreshUi, and DeleteListEntry destroys the
 * row's GameObject.
 */
using UnityEngine.Assertions;
using UnityEngine.UI;
using UnityEngine;

namespace Pelberia.Common.ContentSystem
{
    public abstract class AbstractListEntry : MonoBehaviour
    {
        [SerializeField]
        protected Button _mainButton;
        protected bool _selected;

        protected void Setup()
        {
            RefreshUi();
        }

        protected virtual void RefreshUi()
        {
        }

        public virtual void DeleteListEntry()
        {
            // Unity's null check is true once this component is destroyed, so a second delete
            // returns early.
            if (this == null || gameObject == null)
            {
                return;
            }
            Destroy(gameObject);
        }
    }
}

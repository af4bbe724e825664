/*
 * Enables the Selectable on the same GameObject only while the inherited condition is both valid
 * and true, and disables it otherwise.
 */
using Synergy.StateManager;
using UnityEngine;
using UnityEngine.UI;

namespace Pelberia.Common.UI
{
    public class OnStateInteractible : AutoCondition
    {
        UnityEngine.UI.Selectable _selectable;
        /// <summary>
        /// Looked up on first access and cached; while no Selectable is found, the lookup repeats
        /// on each access and the condition change is ignored.
        /// </summary>
        UnityEngine.UI.Selectable Selectable { get { 
            if (_selectable == null)
            {
                _selectable = GetComponent<Selectable>();
            }
            return _selectable;
        } }
        protected override void OnConditionChanged(bool isValid, bool isTrue)
        {
            base.OnConditionChanged(isValid, isTrue);
            if (Selectable != null)
            {
                Selectable.interactable = isValid && isTrue;
            }
        }
    }
}

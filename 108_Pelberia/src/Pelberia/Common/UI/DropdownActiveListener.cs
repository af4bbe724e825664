using UnityEngine;

namespace Pelberia.Common.UI
{ 
    /// <summary>
    /// Helper class to know when selection dropdown gets toggled
    /// </summary>
    public class DropdownActiveListener : MonoBehaviour
    {
        // For some reason when SynergyFilteredDropdown is toggled an empty object is instanced.
        // This object is instantiated after 'DropdownTemplate'. This is hard to avoid as
        // creation of this is hardcoded in Unity API. 
        // We use an empty object with this name to avoid bad interactions
        [SerializeField] private string _ignoreName = "DropdownTemplate";
        
        [SerializeField] private Procedures.ProcedureUI _procedureUI;

        /// <summary>
        /// Objects named like the ignore name are the template copies the dropdown creates, and
        /// they must not change the dropdown display state.
        /// </summary>
        private void OnEnable()
        {
            if(gameObject.name != _ignoreName)
                _procedureUI.UpdateDropdownDisplay(true);
        }

        /// <summary>
        /// Needs the same name check as OnEnable so every true sent to the procedure UI is matched
        /// by a false.
        /// </summary>
        private void OnDisable()
        {
            if(gameObject.name != _ignoreName)
                _procedureUI.UpdateDropdownDisplay(false);
        }

    }
}

using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;

namespace Pelberia.Common
{
    /// <summary>
    /// This is a simple script to ensure that a button is showing the correct material, 
    /// when it is spawned. It happens every now and then that the button have to be disabled at
    /// same time as it is spawned, but it still shows the "enabled" material in tiem.
    /// </summary>
    public class MRTKPressableButtonUXController : MonoBehaviour
    {
        [SerializeField] private MeshRenderer _buttonBackPlate = null;
        [SerializeField] private Material _activeMaterial = null;
        [SerializeField] private Material _inactiveMaterial = null;
        private PressableButtonHoloLens2 _pressableButton = null;
        private Interactable _mrtkInteractable = null;

        /// <summary>
        /// Changes the back-plate color- and and button functionality based on if it active
        /// </summary>
        /// <param name="active">if the button should look and function as active</param>
        public void UpdateButtonState(bool active)
        {
            // Components are looked up lazily, so this can be called before Awake or Start.
            if (_mrtkInteractable == null)
            {
                _mrtkInteractable = GetComponent<Interactable>();
            }

            if (_pressableButton == null)
            {
                _pressableButton = GetComponent<PressableButtonHoloLens2>();
            }

            // Check that they are not null
            if (_mrtkInteractable != null && _pressableButton != null)
            {
                _mrtkInteractable.IsEnabled = active;
                // Hiding the compressable visuals keeps a disabled button from appearing
                // pressable.
                _pressableButton.CompressableButtonVisuals?.SetActive(active);

                _buttonBackPlate.material = active ? _activeMaterial : _inactiveMaterial;   
            }
        }
    }
}

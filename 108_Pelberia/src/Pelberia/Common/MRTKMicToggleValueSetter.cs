/*
 * Keeps an MRTK Interactable's toggle in step with whether voice is enabled, showing it on when
 * the mic state equals _toggleOnWhenValueIs. It syncs once on enable and then follows
 * PlayerAudio's static mic event until disabled.
 */
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using BelvoTo.VRVoiceConnector;

namespace Pelberia.Common
{
    public class MRTKMicToggleValueSetter : MonoBehaviour
    {
        /// <summary>
        /// With false here, the toggle shows on while the mic is disabled.
        /// </summary>
        [SerializeField] private bool _toggleOnWhenValueIs;
        private Interactable _toggle;

        private void OnEnable()
        {
            if(_toggle == null) { _toggle = GetComponent<Interactable>(); }

            _toggle.IsToggled = PlayerAudio.GetIsVoiceEnabled() == _toggleOnWhenValueIs;

            PlayerAudio.OnMicToggleEvent += RefreshToggle;
        }

        private void OnDisable()
        {
            PlayerAudio.OnMicToggleEvent -= RefreshToggle;
        }

        private void RefreshToggle(bool micEnabled)
        {
            bool toggleStatus = micEnabled == _toggleOnWhenValueIs;

            if (_toggle.IsToggled != toggleStatus)
            {
                _toggle.IsToggled = toggleStatus;
            }
        }
    }
}

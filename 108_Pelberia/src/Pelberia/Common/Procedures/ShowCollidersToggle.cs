/*
 * Keeps a UI toggle and an indicator graphic in step with the shared
 * ColliderRenderer.ShowColliders flag: clicks on the toggle set the flag, and flag change events
 * update both.
 */
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public class ShowCollidersToggle : MonoBehaviour
    {
        [SerializeField]
        private UnityEngine.UI.Toggle _showColliderToggle;

        [SerializeField]
        private GameObject _showColliderOnGraphic;

        private void OnEnable()
        {
            _showColliderToggle.onValueChanged.AddListener(OnShowColliderToggled);
            ColliderRenderer.OnShowCollidersChanged += OnShowCollidersChanged;
            // Syncing on enable picks up any change to the flag made while this component was
            // disabled and unsubscribed.
            UpdateShowColliderToggle();
        }

        private void OnDisable()
        {
            ColliderRenderer.OnShowCollidersChanged -= OnShowCollidersChanged;
            _showColliderToggle.onValueChanged.RemoveListener(OnShowColliderToggled);
        }

        private void OnShowColliderToggled(bool state)
        {
            ColliderRenderer.ShowColliders = state;
        }

        private void OnShowCollidersChanged(bool on)
        {
            UpdateShowColliderToggle();
        }

        private void UpdateShowColliderToggle()
        {
            bool on = ColliderRenderer.ShowColliders;
            // Setting without notify keeps onValueChanged from firing and writing the flag back.
            _showColliderToggle.SetIsOnWithoutNotify(on);
            _showColliderOnGraphic.SetActive(on);
        }
    }
}

/*
 * Connects three buttons to the RTFocusCamera singleton and shows or hides the panel when that
 * camera raises visibility events. The perspective and orthographic buttons both toggle the
 * projection. Only one of them is shown at a time, chosen by Camera.main.orthographic. Reset runs
 * the static ResetViewAction if one is assigned, otherwise it resets the camera.
 */
using UnityEngine;
using UnityEngine.UI;
using RTG; // "Runtime Transform Gizmo"
using System;

namespace Common.Procedures.UI
{
    public class GizmoPanel : MonoBehaviour
    {
        [SerializeField] Button _resetViewButton;
        [SerializeField] Button _perspectiveButton;
        [SerializeField] Button _orthographicButton;

        public static Action ResetViewAction;

        void Awake()
        {
            _resetViewButton.onClick.AddListener(OnResetViewButtonPressed);
            _perspectiveButton.onClick.AddListener(OnPerspectiveButtonPressed);
            _orthographicButton.onClick.AddListener(OnOrthographicButtonPressed);

            // The panel starts hidden until RTFocusCamera raises OnVisibilityChanged.
            UpdatePanelVisibility(false);
            RTFocusCamera.OnVisibilityChanged += UpdatePanelVisibility;
            RTFocusCamera.OnCameraModeChanged += UpdateButtonStates;
        }

        private void OnDestroy()
        {
            // The static events keep a reference to this instance, so removing the handlers stops
            // a destroyed panel from being called.
            RTFocusCamera.OnVisibilityChanged -= UpdatePanelVisibility;
            RTFocusCamera.OnCameraModeChanged -= UpdateButtonStates;
            _perspectiveButton.onClick.RemoveListener(OnPerspectiveButtonPressed);
            _orthographicButton.onClick.RemoveListener(OnOrthographicButtonPressed);
            _resetViewButton.onClick.RemoveListener(OnResetViewButtonPressed);
        }

        private void OnEnable()
        {
            UpdateButtonStates();
        }

        void OnPerspectiveButtonPressed()
        {
            MonoSingleton<RTFocusCamera>.Get?.PerformProjectionSwitch();
        }

        void OnResetViewButtonPressed()
        {
            // Any script can set this static action, and it replaces the camera reset until it is
            // cleared.
            if (ResetViewAction != null)
            {
                ResetViewAction.Invoke();
            }
            else
            {
                MonoSingleton<RTFocusCamera>.Get?.ResetToInitialPos();
            }
        }

        void OnOrthographicButtonPressed()
        {
            MonoSingleton<RTFocusCamera>.Get?.PerformProjectionSwitch();
        }

        void UpdatePanelVisibility(bool visible)
        {
            UpdateButtonStates();

            gameObject.SetActive(visible);
        }

        void UpdateButtonStates()
        {
            // When the camera is in perspective mode, only the perspective button shows, and
            // pressing it switches the projection.
            _perspectiveButton.gameObject.SetActive( ! Camera.main.orthographic);
            _orthographicButton.gameObject.SetActive(Camera.main.orthographic);
        }
    }
}

/*
 * On enable, waits for the platform state and, on iPhone only, overrides the sibling
 * CanvasScaler's reference resolution and screen match mode with the serialized values; other
 * platforms keep the scaler's own settings.
 */
using System;
using Synergy.SynergyAppState;
using Synergy.StateManager;
using UnityEngine;
using UnityEngine.UI;

namespace Common.UI.Scripts
{
    [RequireComponent(typeof(CanvasScaler))]
    public class iPhoneCanvasScaler : MonoBehaviour
    {
        [Header("Only executes if platform is iPhone")]
        [SerializeField] private Vector2 _iPhoneReferenceResolution = new Vector2(2880, 1620);
        [SerializeField] private CanvasScaler.ScreenMatchMode _overrideScreenMatchMode = CanvasScaler.ScreenMatchMode.Expand;
        private CanvasScaler _canvasScaler;
        private PlatformState _platformState;

        private async void OnEnable()
        {
            _platformState = await SynergyStateManager.GetSingletonAsync<PlatformState>(this);
            if (!_platformState.IsIphone) return;

            _canvasScaler = GetComponent<CanvasScaler>();

            _canvasScaler.referenceResolution = _iPhoneReferenceResolution;

            _canvasScaler.screenMatchMode = _overrideScreenMatchMode;
        }
    }
}

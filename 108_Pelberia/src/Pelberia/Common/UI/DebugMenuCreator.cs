/*
 * Opens a debug menu after a quick series of Trigger calls, like a hidden multi-tap gesture.
 * Trigger counts calls whose spacing falls inside a time window and calls CallDebugMenu once the
 * count reaches _amountOfTrigger. CallDebugMenu picks a prefab by platform and setting. The click
 * state lives on a ScriptableObject asset, so every caller using the same asset shares one count.
 */
using Microsoft.MixedReality.Toolkit.Input.Utilities;
using StompyRobot.SRDebugger;
using Pelberia.Common;
using Pelberia.Common.MemoryDebug;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using Synergy.TestRunner;
using UnityEngine;
using UnityEngine.UI;
using BelvoTo.CSharpUtil.BuildInfo;
using BelvoTo.ContentSystem.DataManagement.Memory;
using BelvoTo.InternalBackend;
using TMPro;

namespace Pelberia.Common.UI
{
    [CreateAssetMenu(fileName = "DebugMenuCreator", menuName = "ScriptableObjects/DebugMenuCreator",
        order = 1)]
    public class DebugMenuCreator : ScriptableObject
    {
        /// <summary>
        /// Longest allowed gap, in seconds, between two calls that still count as one series.
        /// </summary>
        [Range(0, 2), SerializeField]
        private float _triggerTimeInterval;

        [SerializeField, Range(1, 20)]
        private int _amountOfTrigger = 1;

        /// <summary>
        /// Shortest allowed gap. A faster call does not count and starts a new series at 1.
        /// </summary>
        [Range(0, 0.5f), SerializeField]
        private float _delayBeforeNextClick;

        [SerializeField]
        private DebugMenuPopup _debugMenuPrefab;

        [SerializeField]
        private DebugMenuPopup _debugMenuScreenSpacePrefab;

        [SerializeField]
        private PcDebugMenuCoordinateSystem _pcCoordinateSystem = PcDebugMenuCoordinateSystem.ScreenSpace;

        /// <summary>
        /// Time of the previous call; its initial 0 means the first call after startup normally
        /// starts a new series.
        /// </summary>
        private float _lastTriggerTime;
        private int _validTriggerCount;

        public void Trigger()
        {
            var triggerTime = Time.realtimeSinceStartup;

            // With interval 0.5, delay 0.1 and amount 3, calls at 10.0, 10.3 and 10.6 count 1, 2,
            // 3 and open the menu. A call at 10.35 would reset the count to 1.
            if (triggerTime - _lastTriggerTime <= _triggerTimeInterval &&
                triggerTime - _lastTriggerTime >= _delayBeforeNextClick)
                _validTriggerCount++;
            else
                _validTriggerCount = 1;

            _lastTriggerTime = triggerTime;

            if (_validTriggerCount == _amountOfTrigger)
            {
                // Reset to 0 rather than 1, so a full new series is needed. With _amountOfTrigger
                // 1, every call opens a menu.
                _validTriggerCount = 0;
                CallDebugMenu();
            }
        }

        public void CallDebugMenu()
        {
            var platformState = SynergyStateManager.GetSingleton<PlatformState>(false);

            if (Application.isPlaying)
            {
                Debug.Log("Spawning Debug interface");

                // VR always gets the world-space prefab, whatever _pcCoordinateSystem says.
                if (platformState.IsVR)
                {
                    Instantiate(_debugMenuPrefab);
                    return;
                }

                //Depending on setting, either instantiate the debug menu as a screen space overlay or world space overlay 
                switch (_pcCoordinateSystem)
                {
                    case PcDebugMenuCoordinateSystem.WorldSpace:
                        Instantiate(_debugMenuPrefab);
                        return;
                    case PcDebugMenuCoordinateSystem.ScreenSpace:
                        Instantiate(_debugMenuScreenSpacePrefab);
                        return;
                }

                // Reached only for a coordinate-system value the switch does not list, and falls
                // back to the world-space prefab.
                Instantiate(_debugMenuPrefab);
            }
        }
    }
}

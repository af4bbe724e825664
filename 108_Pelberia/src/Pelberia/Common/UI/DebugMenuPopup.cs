/*
 * Debug popup with two pages: build, device, memory and network info, and a panel that edits the
 * simulated-error state. Awake wires the buttons and binds the simulation controls both ways: UI
 * listeners write into SimErrorState, and state subscriptions push values back with
 * SetXWithoutNotify so the write does not echo. Start fills the info texts and opens the
 * SRDebugger panel, which in VR becomes a world-space canvas that Update moves every frame.
 * Closing destroys the popup; OnDestroy drops its subscriptions.
 */
using System.Collections;
using System.Collections.Generic;
using Microsoft.MixedReality.Toolkit.Input.Utilities;
using Photon.Pun;
using StompyRobot.SRDebugger;
using Pelberia.Common;
using Pelberia.Common.MemoryDebug;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using Synergy.TestRunner;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using BelvoTo.CSharpUtil.BuildInfo;
using BelvoTo.ContentSystem.DataManagement.Memory;
using static BelvoTo.ContentSystem.DataManagement.Memory.MemoryManager;
using BelvoTo.InternalBackend;
using BelvoTo.Common;

namespace Pelberia.Common.UI
{
    public class DebugMenuPopup : MonoBehaviour
    {
        [SerializeField]
        private Button _closeButton;

        [SerializeField]
        private Button _refreshButton;

        [SerializeField]
        private Button _callSRDebugger;

        [SerializeField]
        private Button _callAutoTestMenu;

        [SerializeField]
        private Button _callPhotonDebug;

        // Build and memory
        [SerializeField]
        private CanvasGroup _contentCanvasGroup;
        [SerializeField]
        private TextMeshProUGUI _serverBuildConstants;
        [SerializeField]
        private TextMeshProUGUI _deviceInfo;
        [SerializeField]
        private TextMeshProUGUI _memoryInfo;
        [SerializeField]
        private TextMeshProUGUI _memoryErrors;
        [SerializeField]
        private TextMeshProUGUI _photon;

        // Sim UI
        [SerializeField]
        private CanvasGroup _simContentGroup;
        [SerializeField]
        private TMP_Dropdown _simModeDropdown;
        [SerializeField]
        private TextMeshProUGUI _failAfterLabel;
        [SerializeField]
        private TMP_InputField _failAfterCallsInput;
        [SerializeField]
        private Toggle _simulateCacheMissToggle;
        [SerializeField]
        private Button _clearCacheButton;

        // Buttons for screen navigation
        [SerializeField]
        private Button _showSimContentBtn;
        [SerializeField]
        private Button _showInfoContentBtn;

        // Reset Intro button
        [SerializeField]
        private Button _resetIntro;

        /// <summary>
        /// Holds the running fade, so a second refresh can stop it before starting another.
        /// </summary>
        private Coroutine _refreshCoroutine;

        /// <summary>
        /// Set only in the VR branch of CallSRDebugger; Update uses it as the signal to move the
        /// panel.
        /// </summary>
        private RectTransform srDebugCanvas;

        private SimErrorState _errorState;
        private PlatformState _platformState;
        private SynergyUserState _userState;

        private async void Awake()
        {
            _closeButton.onClick.AddListener(CloseDebugMenu);

            _refreshButton.onClick.AddListener(() =>
            {
                // Stopping the old fade first stops two coroutines from writing the canvas alpha
                // at once.
                if (_refreshCoroutine != null)
                    StopCoroutine(_refreshCoroutine);

                _refreshCoroutine = StartCoroutine(RefreshContentCoroutine());
            });

            // Buttons to call different sub-menus
            if (_callSRDebugger != null)
            {
                _callSRDebugger.onClick.AddListener(() =>
                {
                    CallSRDebugger();
                });
            }


            if (_callAutoTestMenu != null)
            {
                _callAutoTestMenu.onClick.AddListener(() =>
                {
                    CallAutoTest();
                });
            }

            if (_callPhotonDebug != null)
            {
                _callPhotonDebug.onClick.AddListener(() =>
                {
                    CallPhotonDebug();
                });
            }

            _showInfoContentBtn.onClick.AddListener(() =>
            {
                SetContentMode(false);
            });

            _showSimContentBtn.onClick.AddListener(() =>
            {
                SetContentMode(true);
            });

            _resetIntro.onClick.AddListener(ResetIntro);

            // Setup sim error state
            _errorState = SynergyStateManager.GetSingleton<SimErrorState>();
            
            // Options are built from the enum names in declaration order. The index-to-enum cast
            // below therefore holds only while the enum values equal those positions.
            var names = System.Enum.GetNames(typeof(SimErrorMode));

            List<TMP_Dropdown.OptionData> data = new List<TMP_Dropdown.OptionData>();

            foreach (var name in names)
                data.Add(new TMP_Dropdown.OptionData(name));

            _simModeDropdown.options = data;
            SynergyStateManager.Subscribe(this, OnSimErrorModeChanged, _errorState.SimErrorMode);

            _simModeDropdown.onValueChanged.AddListener((v) =>
            {
                var mode = (SimErrorMode)v;
                _errorState.SimErrorMode.Set(mode);
            });

            SynergyStateManager.Subscribe(this, OnSimFailCountChanged, _errorState.FailAfterCalls);

            _failAfterCallsInput.onValueChanged.AddListener((v) =>
            {
                // Text that is not a whole number is ignored, and the state keeps its last valid
                // value.
                if (int.TryParse(v, out var result))
                    _errorState.FailAfterCalls.Set(result);
            });

            SynergyStateManager.Subscribe(this, OnSimCountdownChanged, _errorState.CountDownToFail);
            SynergyStateManager.Subscribe(this, OnSimCacheChanged, _errorState.SimulateCacheMiss);

            // The toggle's own isOn is read instead of the callback argument; both carry the same
            // value.
            _simulateCacheMissToggle.onValueChanged.AddListener((dummy) =>
            {
                _errorState.SimulateCacheMiss.Set(_simulateCacheMissToggle.isOn);
            });

            _clearCacheButton.onClick.AddListener(OnClearCache);

            // The popup opens on the info page.
            SetContentMode(false);

            // Both awaits can finish after Start has run. Start therefore fetches _platformState
            // itself when it is still null.
            _platformState = await SynergyStateManager.GetSingletonAsync<PlatformState>(this);
            _userState = await SynergyStateManager.GetSingletonAsync<SynergyUserState>(this);

            // The reset-intro button shows only for login states ordered before BOOKADEMO in the
            // enum.
            _resetIntro.gameObject.SetActive(_userState.UserLoginState < SynergyUserState.LoginState.BOOKADEMO);
        }

        private void CallPhotonDebug()
        {
            // Uses the first helper found in the scene and does nothing when there is none.
            var photonDebugHelper = FindObjectOfType<Pelberia.Common.MemoryDebug.PhotonDebuggingHelper>();

            if (photonDebugHelper != null)
            {
                photonDebugHelper.StartSendingRPC();
            }

        }
        private void ResetIntro()
        {
            // Both values are set inside one CallbackAsOne call, flow state to NOINTERACTION and
            // intro sub-state to FREINTRO.
            SynergyStateManager.CallbackAsOne(() =>
            {
                _userState.UserFlowState.Set(SynergyUserState.FlowState.NOINTERACTION);
                _userState.UserIntroSubState.Set(SynergyUserState.IntroSubState.FREINTRO);
            });
        }

        /// <summary>
        /// Shows exactly one page, and only the button that switches to the other page.
        /// </summary>
        private void SetContentMode(bool showErrorSim)
        {
            _contentCanvasGroup.gameObject.SetActive(!showErrorSim);
            _simContentGroup.gameObject.SetActive(showErrorSim);

            _showSimContentBtn.gameObject.SetActive(!showErrorSim);
            _showInfoContentBtn.gameObject.SetActive(showErrorSim);
        }

        private void OnClearCache()
        {
            _errorState.CallbackHandler.ClearCache();
        }

        private void OnSimCountdownChanged()
        {
            // Updates the label whenever the countdown changes, so it tracks remaining calls live.
            _failAfterLabel.text = "Fail after Calls: " + _errorState.CountDownToFail.Value;
        }

        private void OnSimFailCountChanged()
        {
            _failAfterCallsInput.SetTextWithoutNotify(_errorState.FailAfterCalls.Value.ToString());
        }

        private void OnSimErrorModeChanged()
        {
            _simModeDropdown.SetValueWithoutNotify((int)_errorState.SimErrorMode.Value);
        }

        private void OnSimCacheChanged()
        {
            _simulateCacheMissToggle.SetIsOnWithoutNotify(_errorState.SimulateCacheMiss.Value);
        }

        private void CloseDebugMenu()
        {
            Destroy(gameObject);
        }

        private void OnDestroy()
        {
            SynergyStateManager.ClearAllSubscriptions(this);
        }

        private async void Start()
        {
            RefreshContent();
            if (_platformState == null)
                _platformState = await SynergyStateManager.GetSingletonAsync<PlatformState>(this);
            CallSRDebugger();
            
            this.LogQualitySettings();
        }

        private void LogQualitySettings()
        {
            Debug.Log($"[Quality] {QualitySettings.antiAliasing}x MSAA");
        }

        private void Update()
        {
            // Only true after VR setup, so _platformState is already set when IsVR is read.
            if (srDebugCanvas != null && _platformState.IsVR)
            {
                // Keeps the panel one unit in front of the camera each frame; its rotation stays
                // as CallSRDebugger set it.
                srDebugCanvas.transform.position = Camera.main.transform.position + Camera.main.transform.forward;
           }
        }

        private IEnumerator RefreshContentCoroutine()
        {
            RefreshContent();

            // Alpha rises by twice the frame time, so the fade takes about half a second. At 60
            // fps that is roughly 30 frames.
            for (float alpha = 0.0f; alpha < 1.0f; alpha += Time.deltaTime * 2)
            {
                _contentCanvasGroup.alpha = alpha;
                yield return null;
            }

            // The loop stops on a value just under 1, so full opacity is set explicitly.
            _contentCanvasGroup.alpha = 1.0f;
        }

        private void RefreshContent()
        {
            _serverBuildConstants.text = GetBuildConstantsText();
            _deviceInfo.text = GetDeviceInfoText();
            _memoryInfo.text = GetMemoryInfoText();
            _memoryErrors.text = GetMemoryErrorsText();
            _photon.text = GetPhotonText();
        }

        /// <summary>
        /// Call the debug menu of SROptions for either VR or PC use it has different function for showing based on if it is for VR or PC use
        /// </summary>
        private void CallSRDebugger()
        {
            if (_platformState.IsVR)
            {
                // The panel is shown first, then switched to world space; the returned transform
                // is scaled down to fit in the scene.
                SRDebug.Instance.ShowDebugPanel();

                srDebugCanvas = SRDebug.Instance.EnableWorldSpaceMode();
                srDebugCanvas.localScale = new Vector3(0.0016f, 0.0016f, 0.0016f);

                if (srDebugCanvas.GetComponent<CanvasUtility>() == null)
                {
                    srDebugCanvas.gameObject.AddComponent<CanvasUtility>();
                }

                //Facing the debug panel towards the user for varied heights

                Vector3 camPos = Camera.main.transform.position;

                // Placed two units along the camera's view direction.
                srDebugCanvas.transform.position = Camera.main.transform.position + Camera.main.transform.forward * 2.0f;

               
                Vector3 lookAtPos = srDebugCanvas.transform.position;
                // Both y values are zeroed so the panel turns only around the vertical axis. It
                // faces the user while staying upright, even when they look up or down.
                lookAtPos.y = 0;
                camPos.y = 0;

                Quaternion rotation = Quaternion.LookRotation
                    (lookAtPos - camPos, Vector3.up);
                srDebugCanvas.rotation = rotation;
            }
            else
            {
                SRDebug.Instance.ShowDebugPanel();
            }
        }

        private void CallAutoTest()
        {
            var autoTestUIManager = FindObjectOfType<AutoTestUIManager>();

            if (autoTestUIManager != null)
            {
                autoTestUIManager.CallMainMenu();

                // The debugger panel is hidden and the popup closed only when a test UI manager
                // was found; otherwise the click does nothing.
                SRDebug.Instance.HideDebugPanel();
                CloseDebugMenu();
            }
        }

        private string GetBuildConstantsText()
        {
            return "Build Counter: '" + BuildConstants.BuildCounter + "'\n" +
                "Git Hash: '" + BuildConstants.GitHashProject + "'";
        }

        private string GetDeviceInfoText()
        {
            return "Device Model: '" + SystemInfo.deviceModel + "'\n" +
                "Device Name: '" + SystemInfo.deviceName + "'\n" +
                $"Graphics Memory Size: '{SystemInfo.graphicsMemorySize}'\n" +
                $"System Memory Size: '{SystemInfo.systemMemorySize}'";
        }

        private string GetMemoryInfoText()
        {
            var memoryBudget = MemoryUtil
                .ConvertBytesToMegabytes(MemoryReader.GetMemoryBudget());
            var usedMemory = MemoryUtil
                .ConvertBytesToMegabytes(MemoryReader.GetTotalUsedMemory());
            var memoryAvailable = MemoryUtil
                .ConvertBytesToMegabytes(MemoryReader.AvailableForAllocation());

            return $"Memory Budget: '{memoryBudget:F2}'\n" +
                $"Used Memory: '{usedMemory:F2}'\n" +
                $"Available Memory: '{memoryAvailable:F2}'\n" +
                $"Used Percentage: '{usedMemory * 100 / memoryBudget:F2}'";
        }

        private string GetMemoryErrorsText()
        {
            if (MemoryUtil.MemoryErrorInfos == null || MemoryUtil.MemoryErrorInfos.Count == 0)
            {
                return "No errors";
            }
            else
            {
                var memoryAvailable = "";
                // Empty before the first entry, then set to a dashed line, so entries are
                // separated without a leading divider. Two errors print as block, dashes, block.
                var multipleErrorsSeperator = "";

                foreach (MemoryErrorInfo memoryErrorInfo in MemoryUtil.MemoryErrorInfos)
                {
                    var allocationInMegaBytes = MemoryUtil.ConvertBytesToMegabytes(memoryErrorInfo.AllocationSize);
                    var availableInMegaBytes = MemoryUtil.ConvertBytesToMegabytes(memoryErrorInfo.AvailableMemory);

                    memoryAvailable += multipleErrorsSeperator;
                    memoryAvailable +=
                        $"Backend File Title: '{memoryErrorInfo.BackendFileTitle}'\n" +
                        $"Backend File ID: '{memoryErrorInfo.BackendFileId}'\n" +
                        $"Allocation Size: '{allocationInMegaBytes:F2}'\n" +
                        $"Available: '{availableInMegaBytes:F2}'";

                    multipleErrorsSeperator = "\n-----\n";
                }

                return memoryAvailable;
            }
        }

        private string GetPhotonText()
        {
            // Host here means this client is the Photon master client.
            return $"Is Host: '{PhotonNetwork.IsMasterClient}' Offline Mode: '{PhotonNetwork.OfflineMode}'\n";
        }
    }
}

/*
 * Unlocks a set of recording and camera keyboard commands, but only if a file in the persistent
 * data path contains exactly a fixed constant; otherwise the component deactivates itself. While
 * unlocked, holding Control turns letter presses into commands. These toggle the command list and
 * walk speed slider, lock viewers, and hide viewer UI. Other commands move the camera onto other
 * avatars' heads and back, or save a desktop screenshot at a typed resolution. The commands share
 * the toggle flags, the index of the followed player and the remembered original parent of the
 * movement controller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Pelberia.Common.Multiplayer.Avatars;
using Synergy.Modules.PopupSystem;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using BelvoTo.ContentSystem;
using BelvoTo.Utilities;
using BelvoTo.XRCore.Emulators;
using Input = UnityEngine.Input;

public class RecordingTools : MonoBehaviour
{
    [Header("Only activates if user has specific file")]
    bool _active = false;
    string FilePath = @"C:\CameraModeUnlock.txt"; //Use camera hash value as the secret file value name and bytes

    //Command list stuff
    [Header("References")]
    [SerializeField] private GameObject _canvas;
    [SerializeField] private GameObject _onScreenCommandList;
    [SerializeField] private GameObject _customWalkSpeedSlider;

    [Header("Walk speed")]
    [SerializeField] private Slider _sliderWalkSpeed;
    [SerializeField] private TextMeshProUGUI _txtSliderSpeed;

    [Header("Screenshot Settings")]
    [SerializeField] private TMP_InputField _screenshotWidth;
    [SerializeField] private TMP_InputField _screenshotHeight;

    CoreMovementController _coreMovementController = null;

    bool _viewerInteractActive = true, _viewerUIActive = true, _uiActive = true, _commandListActive, _customSpeedSliderActive;

    Transform _attachCamObject; //HeadObject to attach to
    GameObject _vrHead, _vrHeadParent; //Parent the vrhead to the attached object
    int _currentCamPlayer = -1;

    private const string HashValue = "bdeb78cb2669fe649ff0ff73e2ba89af";

    private const string ScreenshotDirFolder = "SynergyXR_Screenshots";
    private Coroutine _screenshotCoroutine;

    void Start ()
    {
        // Replaces the field's initial path, so the unlock file is looked for only under the
        // persistent data path.
        FilePath = Path.Combine(Application.persistentDataPath, "CameraModeUnlock.txt");
        _coreMovementController = FindObjectOfType<CoreMovementController>();

        // Registered before the unlock check, so the listener exists even when the component then
        // turns itself off.
        _sliderWalkSpeed.onValueChanged.AddListener(WalkSpeedValueChange);

        // The whole file text must equal HashValue exactly; a trailing newline or space makes the
        // comparison fail.
        if (File.Exists(FilePath) && File.ReadAllText(FilePath) == HashValue)
        {
            Debug.Log("Camera mode file exists: Unlocking camera mode");
            _active = true;
            PopupManager.Instance.CallFadePopup(new PopupSettings()
            {
                Message = $"Camera mode unlocked", MessageType = PopupManager.MessageType.NORMAL,
            });
        }

        // When not unlocked the GameObject is deactivated, so Update stops running at all; the
        // _active check there is a second guard.
        gameObject.SetActive(_active);
    }

    void Update ()
    {
        if (!_active) return;
        // Commands fire only while a Control key is held and the letter goes down in that frame;
        // each letter is checked separately, so several can fire in one frame.
        if (Input.GetKey(KeyCode.RightControl) || Input.GetKey(KeyCode.LeftControl))
        {
            RecordCommands();
        }
    }

    private void RecordCommands()
    {
        // One settings object is reused, with Message filled in by whichever command shows a
        // popup.
        var popupSettings = new PopupSettings()
        {
            MessageType = PopupManager.MessageType.NORMAL
        };

        //Ctrl + c
        if (Input.GetKeyDown(KeyCode.C))
        {
            ToggleCommandListActive();
        }

        //Ctrl + w
        if (Input.GetKeyDown(KeyCode.W))
        {
            // This shares _canvas with the command list, so switching the slider off also
            // deactivates the canvas the list sits on.
            _customSpeedSliderActive = !_customSpeedSliderActive;
            _canvas.SetActive(_customSpeedSliderActive);
            _customWalkSpeedSlider.SetActive(_customSpeedSliderActive);
        }

        //Viewer interact
        if (Input.GetKeyDown(KeyCode.I))
        {
            DisableAllOnScreenRecordingTools();

            _viewerInteractActive = !_viewerInteractActive;
            // The flag is inverted inside, because LockViewer takes true to lock: turning interact
            // off locks every viewer.
            ToggleAllBoundingBoxes(_viewerInteractActive);

            popupSettings.Message = _viewerInteractActive ? "Viewer interact on" : "Viewer interact off";
            PopupManager.Instance.CallFadePopup(popupSettings);
        }

        if (Input.GetKeyDown(KeyCode.V))
        {
            DisableAllOnScreenRecordingTools();

            _viewerUIActive = !_viewerUIActive;
            ToggleAllViewerUI(_viewerUIActive);

            popupSettings.Message = _viewerUIActive ? "Viewer UI on" : "Viewer UI off";
            PopupManager.Instance.CallFadePopup(popupSettings);
        }

        if (Input.GetKeyDown(KeyCode.N))
        {
            DisableAllOnScreenRecordingTools();

            _uiActive = !_uiActive;
            NukeAllUI(_uiActive);

            popupSettings.Message = _uiActive ? "All UI on" : "All UI off";
            PopupManager.Instance.CallFadePopup(popupSettings);
        }

        if (Input.GetKeyDown(KeyCode.J))
        {
            DisableAllOnScreenRecordingTools();
            JumpPlayer();
        }

        if (Input.GetKeyDown(KeyCode.R))
        {
            DisableAllOnScreenRecordingTools();
            ReturnPerspective();
        }

        if (Input.GetKeyDown(KeyCode.T))
        {
            // Any screenshot still waiting is stopped, so only one capture sequence runs at a
            // time; the stopped one may already have changed the resolution.
            if(_screenshotCoroutine != null)
            {
                StopCoroutine(_screenshotCoroutine);
                _screenshotCoroutine = null;
            }
            _screenshotCoroutine = StartCoroutine(TakeScreenshot());
        }
    }

    private void ToggleCommandListActive()
    {
        _commandListActive = !_commandListActive;
        _canvas.SetActive(_commandListActive);
        _onScreenCommandList.SetActive(_commandListActive);
    }

    //Eliminate all UI
    private void NukeAllUI(bool uiActive)
    {
        ToggleAllBoundingBoxes(uiActive);
        ToggleAllViewerUI(uiActive);
    }

    //Toggle viwer bounding boxes
    private void ToggleAllBoundingBoxes(bool active)
    {
        // Only the permanent viewers of the active content space are affected.
        ContentSpace contentSpace = MonoSingleton<ContentSpaceManager>.Instance.ActiveContentSpace;
        var viewers = new List<BelvoTo.ContentSystem.Viewers.IContentViewer>();
        viewers.AddRange(contentSpace.GetPermanentViewers());

        foreach (BelvoTo.ContentSystem.Viewers.IContentViewer viewer in viewers)
        {
            viewer.LockViewer(!active);
        }
    }

    //Toggle UI on content viewers
    private void ToggleAllViewerUI(bool active)
    {
        // Looked up by name; only direct children carrying a Canvas are switched, and deeper
        // canvases are left alone.
        GameObject viewerParent = GameObject.Find("ViewerUIParent");
        if (viewerParent != null)
        {
            foreach (Transform child in viewerParent.transform)
            {
                if (child.GetComponent<Canvas>() != null)
                {
                    child.GetComponent<Canvas>().enabled = active;
                }
            }
        }

        // This reaches every active TMP_InputField in the scene, not only those belonging to
        // viewers.
        foreach (TMP_InputField inputField in FindObjectsOfType<TMP_InputField>().ToList())
        {
            inputField.enabled = active;
        }
    }

    //Turn off on screen ui objects when something else is turned on
    private void DisableAllOnScreenRecordingTools()
    {
        // Only the slider is hidden; _canvas and the command list keep their current state.
        _customWalkSpeedSlider.SetActive(false);
        _customSpeedSliderActive = false;
    }

    //Slider
    private void WalkSpeedValueChange(float customSpeedValue)
    {
        // The "#.##" format rounds to two decimals and drops the leading zero, e.g. 1.256 shows
        // "1.26" and 0.5 shows ".5".
        _txtSliderSpeed.text = customSpeedValue.ToString("#.##");
        _coreMovementController.SetCustomSpeed(customSpeedValue);
    }

    //Jump player
    private void JumpPlayer()
    {
        List<SynergyAvatarController> allNetworkPlayers = FindObjectsOfType<SynergyAvatarController>().ToList();

        // Resets the index if players have left since the last jump, so it cannot run far past the
        // list.
        if (_currentCamPlayer > allNetworkPlayers.Count)
        {
            _currentCamPlayer = -1;
        }
        // Cycles through players: with 3 avatars, presses give 0, 1, 2. The fourth press reaches
        // 3, which is not below the count, so the index returns to -1 and the camera stays where
        // it is. The next press gives 0 again.
        ++_currentCamPlayer;

        if (_currentCamPlayer < allNetworkPlayers.Count)
        {
            if (allNetworkPlayers.ElementAt(_currentCamPlayer) != null)
            {
                _attachCamObject = allNetworkPlayers[_currentCamPlayer].GetComponentInChildren<SynergyAvatar>().GetHeadTransform();

                _vrHead = _coreMovementController.gameObject;
                // The original parent is captured only on the first jump, so later jumps between
                // avatars still remember the real rig parent.
                if (_vrHeadParent == null) _vrHeadParent = _vrHead.transform.parent.gameObject;

                // Parented without keeping world position, then placed 0.17 units back along the
                // head's local z with zero rotation, so it looks where that head looks.
                _vrHead.transform.SetParent(_attachCamObject.transform, false);
                _vrHead.transform.localPosition = new Vector3(0, 0, -0.17f);
                _vrHead.transform.localEulerAngles = Vector3.zero;
            }
        }
        else
        {
            _currentCamPlayer = -1;
        }
    }

    //Put player back in vr perspective
    private void ReturnPerspective()
    {
        // Does nothing unless a jump has stored the original parent.
        if (_vrHead == null || _vrHeadParent == null) return;
        _vrHead.transform.SetParent(_vrHeadParent.transform);
        // Cleared so the next jump captures the parent afresh.
        _vrHeadParent = null;
        _vrHead.transform.localPosition = Vector3.zero;
        _vrHead.transform.localEulerAngles = Vector3.zero;
        _currentCamPlayer = -1;
    }

    private IEnumerator TakeScreenshot()
    {
        // Screenshots go to a fixed folder on the current user's desktop, not under the persistent
        // data path.
        var screenshotFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), ScreenshotDirFolder);
        DirectoryInfo screenshotDir;

        try
        {
            // The DirectoryInfo constructor throws on a malformed path; the yield break sits in
            // the catch because C# forbids yield return inside a try that has a catch.
            screenshotDir = new DirectoryInfo(screenshotFolder);
        }
        catch (Exception e)
        {
            Debug.Log($"Can't create new {nameof(DirectoryInfo)} - {e.Message}");
            yield break;
        }
        
        if (!screenshotDir.Exists) //If dir doesnt already exist
        {
            try
            {
                screenshotDir.Create();
            }
            catch (Exception e)
            {
                Debug.Log($"Can't create new Screenshot Dir on Desktop - {e.Message}");
                yield break;
            }
        }

        // The new resolution stays in effect after the capture; the one-second wait gives it time
        // to apply before the frame is grabbed.
        SwitchResolution();
        yield return new WaitForSeconds(1f);

        try
        {
            //Turn off command list if on before recording
            if (_commandListActive)
            {
                // Hiding the command list first keeps it out of the captured image.
                ToggleCommandListActive();
            }
            // The timestamp has one-second precision in yyyyMMdd_HHmmss form, so two captures in
            // the same second get the same file name.
            ScreenCapture.CaptureScreenshot(Path.Combine(screenshotDir.FullName, "SXR_Screenshot_" + System.DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".png"));
        }
        catch (Exception e)
        {
            Debug.Log($"Cant take screenshot - {e.Message}");
            yield break;
        }

        // The capture is written at the end of the frame, so the popup waits a second instead of
        // confirming at once.
        yield return new WaitForSeconds(1f);
        PopupManager.Instance.CallFadePopup(new PopupSettings()
        {
            Message = "Saved screenshot to 'SynergyXR_Screenshots'",
            MessageType = PopupManager.MessageType.NORMAL,
            ActiveTime = 4f
        });
    }

    private void SwitchResolution()
    {
        if(_screenshotHeight == null || _screenshotWidth == null) return;

        var width = 0;
        var height = 0; 
        // Both fields must parse as integers, or the resolution is left unchanged; the result is
        // applied in windowed mode.
        if (int.TryParse(_screenshotWidth.text, out width) && int.TryParse(_screenshotHeight.text, out height))
        {
            Screen.SetResolution(width, height, false);
        }
    }
}

/*
 * Drives the on-panel controls for playing a procedure: buttons, dropdowns, toggles and the volume
 * slider either call the player's callback handler or send a request through ProcedureNetworkSync,
 * and never write the shown state directly. Subscriptions to the player, manager and alignment
 * state flow back into the handlers here, which redraw the guidance text, the step group header,
 * the progress bar and which controls are interactive. Init must run before anything else, because
 * every handler reads the viewer, states and player it stores, and OnDestroy undoes the listeners
 * and subscriptions it adds. Step position is tracked as a 1-based overall count rebuilt from the
 * procedure's step groups.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Common.CVI;
using JetBrains.Annotations;
using BelvoTo.Synergy.Common.MRTKIntegration;
using Pelberia.Common.Procedures;
using Synergy.Modules.PopupSystem;
using Synergy.SynergyAppState;
using Synergy.StateManager;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using BelvoTo.ContentSystem.PermissionSystem;
using BelvoTo.ContentSystem.Viewers;
using BelvoTo.InternalBackend.Analytics;
using BelvoTo.Synergy.Shared;
using BelvoTo.Utilities;
using Slider = UnityEngine.UI.Slider;

namespace Pelberia.Common.Procedures
{
/// <summary>
///     A Procedure UI panel. Make sure it's disabled when not visible, without disabling the manager and other functional
///     scripts.
/// </summary>
public class ProcedureUI : MonoBehaviour
{
	[Header("States")]
	[SerializeField]
	private GameObject _lockedUI;

	[SerializeField]
	private GameObject _unlockedUI;

	[SerializeField]
	private GameObject _optionsMenu;

	[Header("Procedure control UI")]
	[SerializeField]
	private Button _playProcedureBtn;

	[SerializeField]
	private Button _prevOperationBtn;

	[SerializeField]
	private Button _nextOperationBtn;

	[SerializeField]
	private Button _repeatSpeakBtn;

	[SerializeField]
	private Button _openOptionsBtn;

	[SerializeField]
	private Button _closeOptionsBtn;
	[SerializeField]
	private Button _closeOptionsBtnSmall;

	[SerializeField]
	private Toggle _OptionsGuidanceToggle;

	[SerializeField]
	private Button _optionsGuidanceBtn;

	[SerializeField]
	private Toggle _OptionsJumpStepToggle;

	[SerializeField]
	private Button _optionsJumpStepBtn;

	[SerializeField]
	private Button _optionsResetBtn;

	[SerializeField]
	private Button _OptionsUnlockBtn;

	[Header("Text")]
	[SerializeField]
	private TextMeshProUGUI _guidanceText;

	[SerializeField]
	private TextMeshProUGUI _stepDropdownCurrentNr;

	[Header("General UI")]
	[SerializeField]
	private GameObject _canvasGameObject;

	[SerializeField]
	private GraphicRaycaster _canvasRaycaster;

	[SerializeField]
	private ScrollRect _scrollRect;

	[SerializeField]
	private GameObject _repeatSpeakSpeakingGameObject;

	[SerializeField]
	private TMP_Dropdown _languageSelectDropdown;

	[SerializeField]
	private ProcedureStepDropdownList _goToStepDropdown;

	[SerializeField]
	private GameObject _dropdownArrow;

	[SerializeField]
	private GameObject _dropdownBackground;

	[SerializeField]
	private Color _dropdownShownColor;

	[SerializeField]
	private Color _dropdownHiddenColor;

	[SerializeField]
	private SynergyTooltipTrigger _nextOperationTooltip;

	[SerializeField]
	private Slider _stepProgressBar;

	[SerializeField]
	private HoverHighlightText _groupTextHover;
	
	[SerializeField]
	private GameObject _speechIndicator;
    
	[Header("Volume control")]
	[SerializeField]
	private Image _volumeSliderOpenIcon;

	[SerializeField]
	private Slider _volumeSlider;

	[SerializeField]
	private Sprite _mutedIcon;

	[SerializeField]
	private Sprite _lowVolumeIcon;

	[SerializeField]
	private Sprite _fullVolumeIcon;

	[SerializeField]
	private TMP_Text _volumeTxt;


	/// <summary>
	/// Maps a "groupIndex_stepIndex" key to a 1-based overall step number. For two groups with 2
	/// and 3 steps, the keys 0_0, 0_1, 1_0, 1_1 and 1_2 map to 1 through 5.
	/// </summary>
	private readonly Dictionary<string, int> _groupedOperationIndexDictionary = new Dictionary<string, int>();

	private ProcedureViewer _viewer;
	private ProcedurePlayerState _playerState;
	private ProcedureManagerState _managerState;
	private AnchorAlignmentState _alignmentState;
	private ProcedurePlayer _procedurePlayer;

	private Vector3 _defaultPosition;
	private Vector3 _defaultRotation;

	private string _latestSpeech;

	/// <summary>
	/// The 1-based overall step number found in the dictionary above, or 0 when no step matches.
	/// </summary>
	private int _currentStepIndex;

	/// <summary>
	/// The number of steps over all groups, which is the progress bar's maximum.
	/// </summary>
	private int _totalOperationGroupCount;

	/// <summary>
	/// Language codes in the same order as the language dropdown's options, so a dropdown index
	/// picks its code directly.
	/// </summary>
	private List<string> _languageCodes = new List<string>();

	private ProcedureNetworkSync _networkSync;

	private ViewerRoot _viewerRoot;

	private SynergyPopup _unlockPopup;

	private Coroutine _repeatSpeakAnimationCoroutine;
	public int CurrentStepIndex => _currentStepIndex;

	private CanvasGroup _canvasGroup;
	/// <summary>
	/// Maximum number of header characters kept before "..." is appended.
	/// </summary>
	private const int formatLength = 32;
	/// <summary>
	/// Rich text sprite tag appended to the step group header. EnsureDropdownArrow checks the
	/// text's ending against this exact string to avoid appending it twice.
	/// </summary>
	private const string RichTextArrow = @" <sprite name=""arrow"" tint=1>";

	/// <summary>
	///     Prepare the UI for interaction and visualization, so players can understand what's going on.
	/// </summary>
	[SuppressMessage("ReSharper", "AsyncVoidLambda")]
	public void Init(ProcedureViewer viewer, ProcedurePlayerState playerState,
		ProcedureNetworkSync networkSync)
	{
		// Holds the references every other method relies on, so this must run before any listener
		// below can fire.
		_viewer = viewer;
		_viewerRoot = _viewer.GetComponentInParent<ViewerRoot>();
		_playerState = playerState;
		_networkSync = networkSync;
		_canvasGroup = _canvasGameObject.GetComponent<CanvasGroup>();

		_optionsMenu.SetActive(false);

		// The manager state may not exist yet. The callback stores it and subscribes to editor
		// mode changes once it does.
		SynergyStateManager.WaitForSingleton<ProcedureManagerState>(this, () =>
		{
			_managerState = SynergyStateManager.GetSingleton<ProcedureManagerState>(expectedToExist: false);
			AutoStateReactor.InitAutoReactors(transform, playerState);
			SynergyStateManager.Subscribe<ProcedureUI>(this, OnEditorStateChanged,
				_managerState.ProcedureMode,
				_managerState.ProcedureEditRootPath,
				_managerState.CurrentIProcedureViewer,
				_managerState.ProcedureEditMode
			);
		});
		
		// Once the alignment state exists, switching alignment on or off re-runs the panel
		// activation rules.
		SynergyStateManager.WaitForSingleton<AnchorAlignmentState>(this, () =>
		{
			_alignmentState = SynergyStateManager.GetSingleton<AnchorAlignmentState>(expectedToExist: false);
			SynergyStateManager.Subscribe<ProcedureUI>(this, StateChangePanelActivation, _alignmentState.AlignmentState);
		});

		// The canvas is turned on before its transform is read, so RefreshPosition can later fall
		// back to these captured defaults.
		_canvasGameObject.SetActive(true);
		_defaultPosition = _canvasGameObject.transform.localPosition;
		_defaultRotation = _canvasGameObject.transform.localEulerAngles;

		_viewerRoot.OnLockChanged += OnLockChanged;

		_languageSelectDropdown.onValueChanged.AddListener(OnLanguageSelected);
		_goToStepDropdown.Dropdown.onValueChanged.AddListener(OnStepGroupDropdownSelected);

		//Button Listeners
		_playProcedureBtn.onClick.AddListener(OnPlayClicked);
		_repeatSpeakBtn.onClick.AddListener(OnRepeatSpeakClicked);
		_volumeSlider.onValueChanged.AddListener(OnVolumeSliderValueChanged);
		_prevOperationBtn.onClick.AddListener(OnPrevOperationClicked);
		_nextOperationBtn.onClick.AddListener(OnNextOperationClicked);
		_openOptionsBtn.onClick.AddListener(OnOpenOptionsClicked);
		_closeOptionsBtn.onClick.AddListener(OnDismissOptionsClicked);
		_closeOptionsBtnSmall.onClick.AddListener(OnDismissOptionsClicked);
		_OptionsUnlockBtn.onClick.AddListener(OnUnlockButton);
		_optionsResetBtn.onClick.AddListener(OnResetClicked);
		_optionsGuidanceBtn.onClick.AddListener(OnGuidanceToggleButton);
		_OptionsGuidanceToggle.onValueChanged.AddListener(OnGuidanceToggleUpdated);
		_optionsJumpStepBtn.onClick.AddListener(OnJumpToggleButton);
		_OptionsJumpStepToggle.onValueChanged.AddListener(OnJumpToggleUpdated);
		
		// Runs just before the header text renders, so the arrow is added again whenever the text
		// is replaced.
		_stepDropdownCurrentNr.OnPreRenderText += EnsureDropdownArrow;

		// Below author permission, the jump toggle and its button stay locked, so these users
		// cannot turn on skipping from this panel.
		if (!PermissionManager.AuthorOrHigher())
		{
			_OptionsJumpStepToggle.interactable = false;
			_optionsJumpStepBtn.interactable = false;
		}

		_procedurePlayer = _viewer.GetProcedurePlayer();
		_procedurePlayer.VoiceGuidancePlayer.VoiceGuidanceSpeechUpdated += OnVoiceGuidanceSpeechUpdated;
		_procedurePlayer.SupportedLanguagesSetup += OnSupportedLanguagesSetup;


		// Selects the first group without firing OnStepGroupDropdownSelected. The header text only
		// changes once a procedure is loaded.
		SetStepGroupDropdownValue(0);
   
		//State listeners
		SynergyStateManager.Subscribe<ProcedureUI>(this, OnGuidanceUpdated, _procedurePlayer.State.GuidanceEnabled);
		// This subscription waits for the manager state because RefreshJumpDropDown reads its
		// mode. It also fires when the edit mode changes, not only when jumping is toggled.
		SynergyStateManager.WaitForSingleton<ProcedureManagerState>(this, () =>
		{
			SynergyStateManager.Subscribe<ProcedureUI>(this, OnJumpUpdated, _procedurePlayer.State.JumpEnabled, SynergyStateManager.GetSingleton<ProcedureManagerState>(expectedToExist: false).ProcedureEditMode); //Also when editorJump changes
		});
		SynergyStateManager.Subscribe<ProcedureUI>(this, UpdateDropdownValue, _playerState.ActiveLanguage);
		SynergyStateManager.Subscribe<ProcedureUI>(this, UpdatePanelState, _playerState.PanelVisible);
		SynergyStateManager.Subscribe<ProcedureUI>(this, OnGroupedOperationIndexUpdated, _playerState.StepGroupIndex, _playerState.StepIndex, _playerState.IsCompleted);
		SynergyStateManager.Subscribe<ProcedureUI>(this, SetVolumeSliderValue, _playerState.Volume);
		SynergyStateManager.Subscribe<ProcedureUI>(this, OnGuidanceSpeakPlayingUpdated, _playerState.GuidanceSpeakPlaying);
		SynergyStateManager.Subscribe<ProcedureUI>(this, OnProcedureModeUpdated, _playerState.Mode);
    
    }
	

	public Transform GetPanelTransform()
    {
        return _canvasGameObject.transform;
    }

    /// <summary>
    /// Changes the background only while the language dropdown is interactive. The normal tint
    /// color is always updated.
    /// </summary>
    public void UpdateDropdownDisplay(bool show)
    {
        if(_languageSelectDropdown.interactable) _dropdownBackground.SetActive(show);

        ColorBlock colorTint = _languageSelectDropdown.colors;
        colorTint.normalColor = show ? _dropdownShownColor : _dropdownHiddenColor;
        _languageSelectDropdown.colors = colorTint;
    }

	/// <summary>
	/// Next and previous are enabled only when jumping is on and the manager is in edit mode or
	/// test play. Next is also off once the procedure is completed, and previous is off at the
	/// first step of the first group.
	/// </summary>
	private void RefreshJumpDropDown()
	{
		StateField<bool> jumpEnabledField = _procedurePlayer.State.JumpEnabled;
		_OptionsJumpStepToggle.SetIsOnWithoutNotify(jumpEnabledField);

		bool editMode = _managerState.ProcedureMode == ProcedureManagerState.Mode.Edit || 
		                _managerState.ProcedureEditMode == ProcedureManagerState.EditMode.TestPlay;
		bool isCompleted = _playerState.IsCompleted;

		bool isFirstStepGroup = (_playerState.IndexTarget.StepGroup == 0) && (_playerState.IndexTarget.Step == 0);

		bool interactiveNextState = editMode && jumpEnabledField && !isCompleted;
		bool interactivePreviousState = editMode && jumpEnabledField && !isFirstStepGroup;

		_nextOperationBtn.interactable = interactiveNextState;
		_prevOperationBtn.interactable = interactivePreviousState;

		// The step group dropdown follows the same edit-mode and jump rule, without the completed
		// or first-step checks.
		_goToStepDropdown.Dropdown.interactable = editMode && (bool) jumpEnabledField;

		// Update the tooltip for the next step button
		string tooltip = (bool)jumpEnabledField ? "Next" : "Skipping disabled";
		_nextOperationTooltip.SetTooltip(tooltip);
		_nextOperationTooltip.UpdateTooltip();

		// Update the step group dropdown options to show group IDs
		PopulateStepGroupDropdown();

		// Turning the toggle's object off and on again re-runs its enable handling, so the
		// checkmark shows the value set without notification while the options menu is open.
		if (_optionsMenu.activeSelf)
		{
			_OptionsJumpStepToggle.gameObject.SetActive(false);
			_OptionsJumpStepToggle.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Populates the step group dropdown with group IDs from the procedure.
	/// </summary>
	private void PopulateStepGroupDropdown()
	{
		// Options are rebuilt in StepGroups order, so a dropdown index is also a step group index,
		// which JumpToStepGroup relies on. A group with a null entry still gets an option, with a
		// null label, to keep the indices aligned.
		_goToStepDropdown.Dropdown.ClearOptions();

		Procedure procedure = _playerState?.Procedure?.Value;
		if (procedure == null || procedure.StepGroups == null)
		{
			return;
		}

		List<TMP_Dropdown.OptionData> options = new List<TMP_Dropdown.OptionData>();

		foreach (StepGroup stepGroup in procedure.StepGroups)
		{
			string groupId = stepGroup?.ID;
			options.Add(new TMP_Dropdown.OptionData(groupId));
		}

		_goToStepDropdown.Dropdown.AddOptions(options);
	}

	/// <summary>
	/// Called when user selects a step group from the dropdown.
	/// </summary>
	private void OnStepGroupDropdownSelected(int index)
	{
		// A negative index closes the options menu and asks the handler to keep playing, with no
		// jump.
		if (index < 0)
		{
			//Means "keep playing"
			CloseMenuPanels();
			_playerState.CallbackHandler?.UserRestartKeepPlaying();
			return;
		}
		// Track jump to step analytics

		CustomAnalyticsEvent analyticsEvent = new CustomAnalyticsEvent("SkipToStep", new Dictionary<string, object>()
		{
			{ "Destination", new Dictionary<string, string>
				{
					{ "From", _currentStepIndex.ToString() },
					{ "To", index.ToString() }
				}
			}
		});
		
		// The target index is the group position selected in the dropdown, not the overall step
		// number.
		JumpToStepGroup(index);
	}

	/// <summary>
	/// Jumps to the specified step group.
	/// </summary>
	private void JumpToStepGroup(int stepGroupIndex)
	{
		// Returns without doing anything when there is no procedure, the index is outside
		// StepGroups, or the group is null or has no steps. Otherwise it jumps to the first step
		// of that group.
		Procedure procedure = _playerState?.Procedure?.Value;
		if (procedure == null)
		{
			return;
		}

		if (stepGroupIndex < 0 || stepGroupIndex >= procedure.StepGroups.Count)
		{
			return;
		}

		StepGroup targetStepGroup = procedure.StepGroups[stepGroupIndex];
		if (targetStepGroup == null || targetStepGroup.Steps == null || targetStepGroup.Steps.Count == 0)
		{
			return;
		}

		_playerState.CallbackHandler?.UserSetAbsoluteStep(targetStepGroup.Steps.First());
	}

    private void SetStepGroupDropdownValue(int stepGroupIndex)
    {
        // This removes every runtime listener on the dropdown, then adds back only
        // OnStepGroupDropdownSelected, so setting the value here does not trigger a jump.
        _goToStepDropdown.Dropdown.onValueChanged.RemoveAllListeners();

        _goToStepDropdown.SetValueNoRebuild(stepGroupIndex);

        // Update the dropdown text to show the group ID
        Procedure procedure = _playerState?.Procedure?.Value;
        if (procedure != null && stepGroupIndex >= 0 && stepGroupIndex < procedure.StepGroups.Count)
        {
	        _stepDropdownCurrentNr.text = procedure.StepGroups[stepGroupIndex]?.ID ?? "";
	        // The arrow suffix and truncation are applied only while jumping is on. Otherwise the
	        // plain group ID is shown.
	        if (_procedurePlayer.State.JumpEnabled)
	        {
		        FormatStepGroupHeader();
	        }
        }

        _goToStepDropdown.Dropdown.onValueChanged.AddListener(OnStepGroupDropdownSelected);
    }

    /// <summary>
    /// Cuts the header to formatLength characters plus "..." and then appends the arrow tag. A
    /// 40-character ID keeps its first 32 characters, then "...", then the arrow.
    /// </summary>
    private void FormatStepGroupHeader()
    {
	    var text2Work = _stepDropdownCurrentNr.text;
	    if (text2Work.Length > formatLength)
	    {
		    text2Work = text2Work.Substring(0, formatLength) + "...";
	    }
	    _stepDropdownCurrentNr.text = text2Work + RichTextArrow;
    }

    private void OnSupportedLanguagesSetup(Dictionary<string, string> languageDictionary, List<string> languageList, string chosen)
    {
        // Interactivity is reset first, because a later setup with more languages must undo an
        // earlier lock.
        _languageSelectDropdown.interactable = true;

        // With no languages, the dropdown shows a single fixed "English" option with the "us" flag
        // and is locked. _languageCodes is left empty, so UpdateDropdownValue falls back to index
        // 0.
        if (languageDictionary.Count == 0)
        {
            _languageSelectDropdown.interactable = false;
            _languageSelectDropdown.ClearOptions();
            _languageCodes.Clear();

            Sprite flagSprite = _procedurePlayer.LocalizedFlagLibrary.TryGetFlag("us");

            _languageSelectDropdown.AddOptions(new List<TMP_Dropdown.OptionData>()
            {
                new TMP_Dropdown.OptionData()
                {
                    text = "English",
                    image = flagSprite
                }
            });

            _dropdownArrow.SetActive(false);

            UpdateDropdownValue();
            return;
        }

        _languageSelectDropdown.ClearOptions();

        // Labels come from the dictionary lookup for each code in languageList. A code that is
        // missing from the dictionary would throw here.
        var options = languageList.Select(language => new TMP_Dropdown.OptionData()
        {
            text = languageDictionary[language], image = _procedurePlayer.GetFlagForLanguage(language)
        }).ToList();

        _languageSelectDropdown.AddOptions(options);

        _languageCodes = new List<string>(languageList);

        // A single language leaves nothing to choose, so the dropdown is locked and its arrow
        // hidden.
        if (languageDictionary.Count <= 1)
        {
            _languageSelectDropdown.interactable = false;
            _dropdownArrow.SetActive(false);
        }

        UpdateDropdownValue();
    }

    private void UpdateDropdownValue()
    {
        string language = _playerState.ActiveLanguage.Value;
        // An empty active language picks index 0. An unknown code gives IndexOf -1, which
        // Mathf.Max turns into 0. The value is set without notify so that OnLanguageSelected does
        // not fire.
        int i = !string.IsNullOrEmpty(language) ? _languageCodes.IndexOf(language) : 0;
        _languageSelectDropdown.SetValueWithoutNotify(Mathf.Max(i, 0));
    }

    private void OnLanguageSelected(int index)
    {
        _dropdownBackground.SetActive(false);
        // The index is mapped back through _languageCodes, which matches the option order built in
        // OnSupportedLanguagesSetup.
        _procedurePlayer.LanguageSelected(_languageCodes[index]);
    }

    private void OnLockChanged(bool locked)
    {
        _lockedUI?.SetActive(locked);

        _unlockedUI?.SetActive(!locked);
    }

    /// <summary>
    /// On confirm, this asks the network sync to clear the lock and makes the viewer root the
    /// active object for ObjectInteractionManager. Nothing happens if the root was not found in
    /// Init.
    /// </summary>
    private void OnUnlockButton()
    {
        CloseMenuPanels();

        SetupPopup("Unlock", "Unlock procedure", 
            "This will allow the procedure to be moved\nbut will reset it to start", 
            () => 
            {
                if (_viewerRoot != null)
                {
                    _networkSync.RequestSetToggleLock(false);
                    MonoSingleton<ObjectInteractionManager>.Instance.SetActiveGameObject(_viewerRoot.gameObject, true);
                }
            }, 
            null);
    }

    private void SetupPopup(string confirmButtonText, string popupTitle, string popupMessage, Action confirmPressed, Action cancelPressed)
    {
	    // Any open popup, whether from unlock or reset, is closed first, so at most one is tracked
	    // in _unlockPopup.
	    if (_unlockPopup != null)
	    {
		    _unlockPopup.ClosePopup();
		    _unlockPopup = null;
	    }

	    RequestPopupSettings requestSettings = new RequestPopupSettings
	    {
		    Header = popupTitle,
		    Message = popupMessage,
		    MessageType = PopupManager.MessageType.AlertTriangle,
		    Buttons = new List<PopupButton>
		    {
			    new PopupButton(
				    "Cancel",
				    onPressed: () => { cancelPressed?.Invoke(); },
				    btnStyle: StylableButton.ColorTheme.Red),
			    new PopupButton(
				    confirmButtonText,
				    onPressed: confirmPressed,
				    btnStyle: StylableButton.ColorTheme.Red)
		    }
	    };

	    _unlockPopup = MonoSingleton<PopupManager>.Instance.CallRequestPopup(requestSettings);
    }

    /// <summary>
    /// A null argument leaves that part of the transform unchanged.
    /// </summary>
    public void UpdatePosition (Vector3? position, Vector3? rotation)
	{
		if (position.HasValue)
		{
			_canvasGameObject.transform.localPosition = position.Value;
		}

		if (rotation.HasValue)
		{
			_canvasGameObject.transform.localEulerAngles = rotation.Value;
		}
	}

	public void RefreshPosition(Procedure procedure)
	{
		// A procedure without a stored panel position or rotation falls back to the defaults
		// captured in Init.
		_canvasGameObject.transform.localPosition = procedure.PanelPosition ?? _defaultPosition;
		_canvasGameObject.transform.localEulerAngles = procedure.PanelRotation ?? _defaultRotation;
	}


	public void ProcedurePanelUpdatePressed()
	{
		// The panel can be shown or hidden by the user only while the player is in UnLocked mode.
		if (_viewer.GetProcedurePlayer().State.Mode.Value == ProcedurePlayerMode.UnLocked)
		{
			_playerState.PanelVisible.Set(!_playerState.PanelVisible.Value, false);
		}
	}

	private void UpdatePanelState()
	{
		_canvasGameObject.SetActive(_playerState.PanelVisible.Value);
	}
	
	private void OnProcedureModeUpdated()
	{
		// In EditLocked mode a hidden panel is forced visible.
		if (_playerState.Mode.Value == ProcedurePlayerMode.EditLocked && !_playerState.PanelVisible.Value)
		{
			_playerState.PanelVisible.Set(true, false);
		}
	}

	/// <summary>
	///     Helper method for clearing previous speech history when restarting the procedure
	/// </summary>
	public void ClearLatestSpeech()
	{
		_latestSpeech = "";
	}

	/// <summary>
	///     Will set up a dictionary of step groups, where each key is a unique combination of step group index and step index.
	///     The value is an overall grouped operation index that is used to track the current step index.
	/// </summary>
	private void GetAllGroupedOperations()
	{
		// The caller must clear the dictionary first, because Add throws on a key that already
		// exists. UpdatePanels calls this only when the dictionary is empty.
		if (_viewer.GetProcedure() == null)
		{
			return;
		}

		_totalOperationGroupCount = 0;

		List<StepGroup> stepGroups = _viewer.GetProcedure().StepGroups;

		for (int stepGroupIndex = 0; stepGroupIndex < stepGroups.Count; stepGroupIndex++)
		{
			for (int stepIndex = 0; stepIndex < stepGroups[stepGroupIndex].Steps.Count; stepIndex++)
			{
				_totalOperationGroupCount += 1;
				_groupedOperationIndexDictionary.Add($"{stepGroupIndex}_{stepIndex}", _totalOperationGroupCount);
			}
		}
	}
	/// <summary>
	/// Reacts to step, group or completion changes by reusing the cached step map.
	/// </summary>
	private void OnGroupedOperationIndexUpdated()
	{
		UpdatePanels(false);
		UpdateProgressBar();
	}

	/// <summary>
	/// Drops the cached step map, for example after the procedure's steps change, and rebuilds it.
	/// </summary>
	public void RefreshPanels()
	{
		UpdatePanels(true);
		UpdateProgressBar();
	}

	private void UpdatePanels(bool forceRecalculateGroupedOperations)
	{
		if (forceRecalculateGroupedOperations)
		{
			_groupedOperationIndexDictionary.Clear();
		}
		if (_groupedOperationIndexDictionary.Count == 0)
		{
			GetAllGroupedOperations();
		}

		// Keys use the same "group_step" form as GetAllGroupedOperations.
		if (_groupedOperationIndexDictionary.TryGetValue($"{_playerState.StepGroupIndex.Value}_{_playerState.StepIndex.Value}", out int groupIndex))
		{
			_currentStepIndex = groupIndex;
			UpdateTextPanel();
		}
		
		else if (_playerState.StepGroupIndex.Value < 0 || (forceRecalculateGroupedOperations))
		{
			_currentStepIndex = 0;
			UpdateTextPanel();
		}
	}

	private void UpdateProgressBar()
	{
		_stepProgressBar.maxValue = _totalOperationGroupCount;

		// The bar counts finished steps. On overall step 3 of 5 it shows 2 of 5, and once
		// completed it shows 5 of 5.
		_stepProgressBar.value = (_playerState.IsCompleted) ? _totalOperationGroupCount : (_currentStepIndex - 1);
	}
	

	private void OnGuidanceUpdated()
	{
		Debug.Log("[Toggle] Guidance updated");
		StateField<bool> guidanceEnabled = _procedurePlayer.State.GuidanceEnabled;
		// Set without notify, so reflecting the state does not send another network request
		// through OnGuidanceToggleUpdated.
		_OptionsGuidanceToggle.SetIsOnWithoutNotify(guidanceEnabled);

		// Turning guidance off hides both the repeat button and the speech indicator.
		_repeatSpeakBtn.gameObject.SetActive(guidanceEnabled);
		_speechIndicator.gameObject.SetActive(guidanceEnabled);
		
		if (_optionsMenu.activeSelf)
		{
			_OptionsGuidanceToggle.gameObject.SetActive(false);
			_OptionsGuidanceToggle.gameObject.SetActive(true);
		}
	}

	private void OnJumpUpdated()
	{
		RefreshJumpDropDown();
		SetStepGroupDropdownValue(_playerState.StepGroupIndex.Value);
		// Hover highlighting on the group text is active only while jumping is on.
		_groupTextHover.enabled = _procedurePlayer.State.JumpEnabled;
	}

	[SuppressMessage("ReSharper", "StringLiteralTypo")]
	private void EnsureDropdownArrow(TMP_TextInfo obj)
	{
		// With jumping off, the header keeps its plain text.
		if (!_procedurePlayer.State.JumpEnabled)
		{
			return;
		}
		var text = obj.textComponent;
		var text2Work = text.text;
		// Check if the text already contains the arrow sprite tag
		if (text2Work.EndsWith(RichTextArrow, StringComparison.Ordinal))
		{
			return;
		}
		
		// Append the arrow sprite tag to the text
		text.text = text2Work;
		
		// FormatStepGroupHeader leaves the text ending in RichTextArrow, so the next pre-render
		// call returns early instead of appending again.
		FormatStepGroupHeader();
	}

	/// <summary>
	///     Invoked by the UIToggle component, when the user toggles this Component
	/// </summary>
	private void OnGuidanceToggleUpdated(bool guidanceEnabled)
	{
		// The toggle does not change local state itself. The request goes to the network sync, and
		// the change comes back through the GuidanceEnabled subscription.
		_networkSync.RequestAllChangeGuidanceMode(guidanceEnabled);
	}

	/// <summary>
	///     Invoked by the UIToggle component, when the user toggles this Component
	/// </summary>
	private void OnJumpToggleUpdated(bool jumpEnabled)
	{
		_networkSync.RequestAllChangeJumpMode(jumpEnabled);
	}

	private void OnGuidanceToggleButton()
	{
		Debug.Log("[Toggle] UI toggle guidance");
		// Assigning isOn with notification fires OnGuidanceToggleUpdated, which sends the request.
		_OptionsGuidanceToggle.isOn = !_OptionsGuidanceToggle.isOn;
	}
	private void OnJumpToggleButton()
	{
		// Like the guidance button, this relies on the toggle's notification to reach
		// OnJumpToggleUpdated.
		_OptionsJumpStepToggle.isOn = !_OptionsJumpStepToggle.isOn;
	}

	private void OnEditorStateChanged()
	{
		Debug.Log("ProcedureMode Valid " +  _managerState.CurrentIProcedureViewer.Valid + " Value " + (_managerState.CurrentIProcedureViewer.Value != null
			? _managerState.CurrentProcedureViewer.GetFileName()
			: " NULL"));
		StateChangePanelActivation();
	}

	private void StateChangePanelActivation()
	{
		// The raycaster is re-enabled first, so it comes back on once alignment ends or when there
		// is no alignment state.
		_canvasRaycaster.enabled = true;
		bool editingThisProcedure = _managerState.ProcedureMode == ProcedureManagerState.Mode.Edit &&
		                            _managerState.CurrentIProcedureViewer.Value == _viewer;
		// Edit-only mode on this procedure, or alignment in progress, makes the canvas group
		// non-interactive.
		bool editOnly = editingThisProcedure &&
		                _managerState.ProcedureEditMode.Value == ProcedureManagerState.EditMode.EditOnly;
		bool adjustMode = false;
		
		//Disable panel raycast if in alignment state
		if (_alignmentState != null)
		{
			adjustMode = _alignmentState.AlignmentState.Value == AnchorAlignmentState.EAlignmentState.Alignment;
			_canvasRaycaster.enabled = !adjustMode;
		}

		if (_canvasGroup != null)
		{
			_canvasGroup.interactable = !editOnly && !adjustMode;
		}
		
		// The unlock button's parent object is hidden while this procedure is being edited.
		var moveBtnGo = _OptionsUnlockBtn.transform.parent;
		if (moveBtnGo != null)
		{
			moveBtnGo.gameObject.SetActive(!editingThisProcedure);
		}
		
	}

	private void OnVoiceGuidanceSpeechUpdated(string visualSpeech)
	{
		// Update the latest speech and refresh the text panel
		_latestSpeech = ProcedureLanguageData.RemoveMarkupFromVoiceText(visualSpeech);
		UpdateTextPanel();
	}

	/// <summary>
	///     Main logic and routine for updating the text panel
	/// </summary>
	private void UpdateTextPanel()
	{
		// The jump controls and header are refreshed each time the text changes, before the layout
		// pass handled by the coroutine.
		RefreshJumpDropDown();
		SetStepGroupDropdownValue(_playerState.StepGroupIndex.Value);
		_guidanceText.text = _latestSpeech;
		StartCoroutine(waitOneFrameScrollText());
	}

	[UsedImplicitly]
	public void OnDismissOptionsClicked()
	{
		_optionsMenu.SetActive(false);
	}

	private void OnOpenOptionsClicked()
	{
		_optionsMenu.SetActive(true);
	}

	private void OnVolumeSliderValueChanged(float volume)
	{
		// Shows the rounded percentage at once, so 0.456 shows "46%". The volume itself changes
		// only through the network request.
		_volumeTxt.text = Mathf.RoundToInt(volume * 100) + "%";
		_networkSync.RequestAllChangeVolume(volume);
	}

	private void SetVolumeSliderValue()
	{
		float sliderVolumeValue = _playerState.Volume.Value;
		// Set without notify, so syncing the slider from state does not send the volume request
		// again.
		_volumeSlider.SetValueWithoutNotify(sliderVolumeValue);
		_volumeTxt.text = Mathf.RoundToInt(sliderVolumeValue * 100) + "%";
		UpdateVolumeToggleButtonIcon();
	}

	private void OnGuidanceSpeakPlayingUpdated ()
	{
		// While guidance is on, the repeat button and the speaking indicator swap, so only one of
		// them is visible at a time.
		if (_procedurePlayer.State.GuidanceEnabled.Value)
		{
			_repeatSpeakBtn.gameObject.SetActive(!_playerState.GuidanceSpeakPlaying.Value);
			_repeatSpeakSpeakingGameObject.SetActive(_playerState.GuidanceSpeakPlaying.Value);			
		}
	}

	private void UpdateVolumeToggleButtonIcon()
	{
		Sprite sprite;
    
		// Check the volume sliders current value
		if (_volumeSlider.value == 0)
		{
			sprite = _mutedIcon;
		}
		else if (_volumeSlider.value > 0 && _volumeSlider.value < .5f)
		{
			sprite = _lowVolumeIcon;
		}
		else
		{
			sprite = _fullVolumeIcon;
		}

		// Assign to the toggle volume button
		_volumeSliderOpenIcon.sprite = sprite;
	}

	/// <summary>
	///     Handles references to remove, when this object is deleted.
	/// </summary>
	private void OnDestroy()
	{
		// An open unlock or reset popup is closed so that its callbacks cannot act after this
		// panel is gone.
		if (_unlockPopup != null)
		{
			_unlockPopup.ClosePopup();
			_unlockPopup = null;
		}

		if (_procedurePlayer != null)
		{
			_procedurePlayer.VoiceGuidancePlayer.VoiceGuidanceSpeechUpdated -= OnVoiceGuidanceSpeechUpdated;
			_procedurePlayer.SupportedLanguagesSetup -= OnSupportedLanguagesSetup;
		}
      
		_playProcedureBtn.onClick.RemoveListener(OnPlayClicked);
		_repeatSpeakBtn.onClick.RemoveListener(OnRepeatSpeakClicked);
		_prevOperationBtn.onClick.RemoveListener(OnPrevOperationClicked);
		_nextOperationBtn.onClick.RemoveListener(OnNextOperationClicked);
		_openOptionsBtn.onClick.RemoveListener(OnOpenOptionsClicked);
		_closeOptionsBtn.onClick.RemoveListener(OnDismissOptionsClicked);
		_closeOptionsBtnSmall.onClick.RemoveListener(OnDismissOptionsClicked);
		_OptionsUnlockBtn.onClick.RemoveListener(OnUnlockButton);
		_optionsResetBtn.onClick.RemoveListener(OnResetClicked);
		_optionsGuidanceBtn.onClick.RemoveListener(OnGuidanceToggleButton);
		_OptionsGuidanceToggle.onValueChanged.RemoveListener(OnGuidanceToggleUpdated);
		_optionsJumpStepBtn.onClick.RemoveListener(OnJumpToggleButton);
		_OptionsJumpStepToggle.onValueChanged.RemoveListener(OnJumpToggleUpdated);
		
		_stepDropdownCurrentNr.OnPreRenderText -= EnsureDropdownArrow;

		if (_viewerRoot != null)
		{
			_viewerRoot.OnLockChanged -= OnLockChanged;
		}

		_volumeSlider.onValueChanged.RemoveListener(OnVolumeSliderValueChanged);

		// Removes the subscriptions made with SynergyStateManager.Subscribe in Init and in the
		// WaitForSingleton callbacks.
		SynergyStateManager.ClearAllSubscriptions<ProcedureUI>(this);
		// The step group dropdown's listener is not removed here.
		_languageSelectDropdown.onValueChanged.RemoveAllListeners();
	}

	private void CloseMenuPanels()
	{
		_optionsMenu.gameObject.SetActive(false);
	}
	private void OnPlayClicked()
	{
		// The null-conditional call means these buttons do nothing while the state has no callback
		// handler.
		_playerState.CallbackHandler?.UserPlayProcedure();
	}

	private void OnResetClicked()
	{
		CloseMenuPanels();

		// Show a confirmation popup for the reset action
		SetupPopup("Reset", "Reset procedure", 
			"This will reset the procedure, allowing to start over", 
			() => 
			{ 
				_playerState.CallbackHandler?.UserResetProcedure();
			}, 
			null);
	}

	private void OnNextOperationClicked()
	{
		_playerState.CallbackHandler?.UserNextStep();
	}

	private void OnPrevOperationClicked()
	{
		_playerState.CallbackHandler?.UserPreviousStep();
	}
	private void OnRepeatSpeakClicked()
	{
		_networkSync.RequestAllRepeatSpeak();
	}
	
	private IEnumerator waitOneFrameScrollText()
	{
		// Waiting until the end of the frame lets the layout resize the content for the new text
		// before its height is compared.
		yield return new WaitForEndOfFrame();
		// Vertical scrolling is enabled only when the content is taller than the viewport, and the
		// view is moved back to the top.
		_scrollRect.vertical = _scrollRect.content.rect.height > _scrollRect.viewport.rect.height;
		_scrollRect.verticalNormalizedPosition = 1;
	}
}
}

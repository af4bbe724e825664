/*
 * Drives a floating context menu for whichever object the shared interaction state marks as
 * active. On start it fetches the platform, user, interaction and procedure-manager state
 * singletons, subscribes to changes of the active object, connection state and loading-box state,
 * and wires each button to a handler. When an object is selected, it hooks that object's
 * ViewerRoot lock, destroy and content-loaded events and derives content-type flags. It then
 * decides visibility: an active procedure, the loading box or an environment lock hide the menu at
 * once, and otherwise the menu is shown unless VR triggering governs it. SetMenuActive scales the
 * menu up or down over several frames, while HideMenuFast switches it off in one step. Delete and
 * clear-drawings actions first open a confirmation popup that replaces the button row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Microsoft.MixedReality.Toolkit.UI;
using Pelberia.Common.ContentSystem;
using Pelberia.Common.Multiplayer;
using Pelberia.Common.Procedures;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using BelvoTo.Common.Multiplayer;
using BelvoTo.ContentSystem;
using BelvoTo.ContentSystem.Drawing;
using BelvoTo.ContentSystem.Viewers;
using BelvoTo.InternalBackend.IotDashboard;
using BelvoTo.Utilities;
using BelvoTo.XRCore.Teleport;
public class ActiveObjectMenu : MonoBehaviour {
	[SerializeField] private GameObject                   _menuVisuals;
	[SerializeField] private TextMeshProUGUI              _objectNameTxt;
	[SerializeField] private RectTransform                _buttonParent;
	[SerializeField] private List<GameObject>             _toggleWithMenu             = new List<GameObject>();
	[SerializeField] private Button                       _lockBtn;
	[SerializeField] private Button                       _unlockBtn;
	[SerializeField] private Button                       _dublicateBtn;
	[SerializeField] private Button                       _resetBtn;
	[SerializeField] private Button                       _deleteBtn;
	[SerializeField] private Button                       _iotChangeLayoutBtn;
	[SerializeField] private Button                       _clearDrawingsBtn;
	[SerializeField] private Button                       _showInfoPanelBtn;
	[SerializeField] private Button                       _modelLayerBtn;
	[SerializeField] private Button                       _openMenuIphoneBtn;
	[Header("Selection Mode")] [SerializeField] private GameObject _selectionMode;
	[SerializeField] private TextMeshProUGUI _txtSelectMessage;
	[SerializeField] private Button          _btnSelectAccept;
	[SerializeField] private Button          _btnSelectDecline;
	[Header("Platform differences")] 
	[FormerlySerializedAs("_triggeredElsewhere")] [SerializeField] private bool                         _triggeredFromVR;
	[SerializeField] private ActiveObjectMenuVRTrigger _VRTrigger;
	[SerializeField] private ObjectManipulator _objectManipulator;

	private enum MenuState {
		Invisible = 0,
		Visible
	}

	/// <summary>
	/// SetMenuActive and HideMenuFast set this at once, and the fade coroutines set it again.
	/// TeleportBehaviour reads it, and SetMenuActive compares the old and new value to decide
	/// whether to animate.
	/// </summary>
	private          MenuState                  _menuState;
	private          bool                       _isProcedure;
	private          bool                       _isActiveProcedure;
	private          bool                       _isEmptyViewer;
	private          bool                       _activeWebBrowsing;
	private          bool                       _insideLoadingBox;
	private          bool                       _isEnvironmentLocked;
	private          bool                       _isMeasurement;
	/// <summary>
	/// On iPhone this is set back to true on every selection change, so the buttons collapse to the
	/// single open-menu button until OpenMenuIphone or BtnUnlockViewer clears it.
	/// </summary>
	private          bool                       _isCollapsedIphone;
	private          WebBrowserViewer           _activeWebViewer;
	private          GameObject                 _activeObject;
	private          ViewerRoot                 _activeViewerRoot;
	private          ObjectInteractionState     _objectInteractionState;
	/// <summary>
	/// RunPopupMode stores this and BtnAcceptSelection runs it; it is not cleared after use and
	/// stays until the next popup replaces it.
	/// </summary>
	private          Action                     _onAcceptSelection;
	private          Coroutine                  _fadeRoutine;
	/// <summary>
	/// StartSize and FadeSpeed are a uniform scale and a per-frame scale step; with these values a
	/// full fade-in takes five frames.
	/// </summary>
	private const    float                      StartSize = 0.2f;
	private const    float                      FadeSpeed = 0.15f;
	private          SynergyUserState           _userState;
	private          PlatformState              _platformState;
	private          ProcedureManagerState      _procedureManagerState;
	/// <summary>
	/// True only while OnLockChanged is being subscribed; SetMenuActive returns immediately while
	/// it is set, so any menu toggle reached during that subscription is ignored.
	/// </summary>
	private          bool                       _isSubscribeToLockStateCallback;

	/// <summary>
	/// The button listeners and teleport hooks are attached only after the three awaited singletons
	/// resolve, so until then the buttons have no handlers.
	/// </summary>
	private async void Start() {
		_menuVisuals.SetActive      (false);
		_menuState = MenuState.Invisible;

		// PlatformState is taken synchronously, while the other three singletons are awaited.
		_platformState          = SynergyStateManager.GetSingleton<PlatformState>();
		_userState              = await SynergyStateManager.GetSingletonAsync<SynergyUserState>(this);
		_objectInteractionState = await SynergyStateManager.GetSingletonAsync<ObjectInteractionState>(this);
		_procedureManagerState  = await SynergyStateManager.GetSingletonAsync<ProcedureManagerState>(this);

		SynergyStateManager.Subscribe(this, OnActiveObjectChanged, _objectInteractionState.ActiveObject);
		SynergyStateManager.Subscribe(this, OnConnectionStateChanged, _userState?.ConnectionState);
		SynergyStateManager.Subscribe(this, OnLoadingboxChange, _userState?.UserLoadingBoxState);

		_lockBtn.onClick.AddListener(BtnLockViewer);
		_unlockBtn.onClick.AddListener(BtnUnlockViewer);
		_dublicateBtn.onClick.AddListener(BtnDublicateViewer);
		_resetBtn.onClick.AddListener(BtnResetViewer);
		_deleteBtn.onClick.AddListener(BtnDeleteViewer);
		_iotChangeLayoutBtn.onClick.AddListener(BtnChangeIoTLayout);
		_clearDrawingsBtn.onClick.AddListener(BtnClearDrawings);
		_showInfoPanelBtn.onClick.AddListener(BtnShowInfoPanel);
		_modelLayerBtn.onClick.AddListener(BtnModelLayer);
		_openMenuIphoneBtn.onClick.AddListener(OpenMenuIphone);
		_btnSelectAccept.onClick.AddListener(BtnAcceptSelection);
		_btnSelectDecline.onClick.AddListener(BtnDeclineSelection);

		// Teleport events are hooked only if a TeleportManager exists when Start reaches this
		// point.
		if (TeleportManager.Instance != null) {
			TeleportManager.Instance.OnTeleportRayActive += OnTeleportRayActive;
			TeleportManager.Instance.OnTeleportStarted   += OnTeleportStart;
			TeleportManager.Instance.OnTeleportStarted   += OnTeleportEnd;
		}
	}

	private void OnActiveObjectChanged() {
		// The previous root is kept so that switching directly from one object to another hides
		// the menu instantly before the visibility decision at the end runs.
		var oldRoot = _activeViewerRoot;

		ClearObjectName();
		if (_activeViewerRoot != null) {
			_activeViewerRoot.OnLockChanged     -= SetLockState;
			_activeViewerRoot.OnDestroyed       -= OnObjectDestroyed;
			if (_VRTrigger != null) {
				_activeViewerRoot.OnDestroyed -= _VRTrigger.OnObjectDestroyed;
			}
			_activeViewerRoot.OnMediaContentLoaded -= ContentLoadedReEvaluate;
		}

		// A null active object leads to the branch that clears the name and deconstructs the menu.
		_activeObject = (GameObject) _objectInteractionState.ActiveObject;

		if (_platformState.IsIphone) {
			_isCollapsedIphone = true;
		}

		if (_activeObject != null) {
			ClearObjectName();
			
			// The selected object needs a ViewerRoot on itself or on a parent, because that root's
			// events are hooked right away.
			_activeViewerRoot                   =  _activeObject.GetComponentInParent<ViewerRoot>();
			// The flag makes SetMenuActive ignore calls during the subscription; the explicit
			// SetLockState call below then applies the lock state once.
			_isSubscribeToLockStateCallback     =  true;
			_activeViewerRoot.OnLockChanged     += SetLockState;
			_isSubscribeToLockStateCallback     =  false;
			_activeViewerRoot.OnDestroyed       += OnObjectDestroyed;
			if (_VRTrigger != null) {
				_activeViewerRoot.OnDestroyed += _VRTrigger.OnObjectDestroyed;
			}
			_activeViewerRoot.OnMediaContentLoaded += ContentLoadedReEvaluate;
			
			_isProcedure   = _activeViewerRoot.MediaType == ContentType.Procedure;
			_isMeasurement = _activeViewerRoot.MediaType == ContentType.Measurement;
			_isEmptyViewer = _activeViewerRoot.MediaType == ContentType.EmptyViewer;
			
			if (_activeWebViewer != null) {
				_activeWebViewer.WebBrowserRoleChanged -= WebviewerRoleChange;
			}
			// The as cast yields null for any viewer that is not a web browser, so only web
			// viewers get the role hook, and the previous web viewer is unhooked first.
			_activeWebViewer = _activeViewerRoot.Viewer as WebBrowserViewer;
			if (_activeWebViewer != null) {
				_activeWebViewer.WebBrowserRoleChanged += WebviewerRoleChange;
			}
		
			// This call comes after the content-type flags are set because SetLockState reads
			// _isProcedure.
			SetLockState();
		
			EnableButtonsBasedOnParameters();
		
			// A procedure counts as active only while its root is locked.
			_isActiveProcedure      = _isProcedure                 && _activeViewerRoot.IsLocked;
			_isEnvironmentLocked    = _activeViewerRoot.IsEnvironmentLocked;
			// The loading-box state is read directly here so that a selection made while already
			// inside the box is hidden too.
			_insideLoadingBox       = _userState?.UserLoadingBoxState?.Value == SynergyUserState.LoadingBoxState.Loadingbox;
			// Environment-locked model viewers show no name.
			if (_isEnvironmentLocked && _activeViewerRoot.Viewer is ModelViewer) {
				ClearObjectName();
			}
			else {
				SetObjectName();
			}
			
			if (oldRoot != null) {
				HideMenuFast();
			}
		}
		else {
			ClearObjectName();
		}

		// Visibility is decided in this order: the hide conditions win over a selection, then a
		// selection shows the menu unless VR triggering applies, and otherwise the menu is hidden
		// and its flags are reset.
		if (_isActiveProcedure || _insideLoadingBox || _isEnvironmentLocked) {
			HideMenuFast();
			SetMenuActive(false);
		}
		else if (_activeObject != null) {
			if (!_triggeredFromVR) {
				SetMenuActive(true);
			}
		}
		else {
			SetMenuActive(false);
			DeconstructMenu();
		}
	}

	private void OnTeleportRayActive() {
		TeleportBehaviour();
	}

	private void OnTeleportStart(Vector3 obj) {
		TeleportBehaviour();
	}

	private void OnTeleportEnd(Vector3 obj) {
		if (_VRTrigger != null) {
			_VRTrigger.AlignMenuAfterTeleport();
		}
	}

	/// <summary>
	/// Acts only when a manipulator is assigned, the object is not being moved, and the menu is
	/// visible; the VR trigger collapses its own menu, otherwise this menu fades out.
	/// </summary>
	private void TeleportBehaviour() {
		if (_objectManipulator != null && !_objectManipulator.IsManipulating && _menuState == MenuState.Visible) {
			if (_VRTrigger != null) {
				_VRTrigger.CollapseMenu();
			}
			else {
				SetMenuActive(false);
			}
		}
	}

	/// <summary>
	/// HostIsWebviewer sets _activeWebBrowsing, which makes a later lock hide the menu instead of
	/// showing the unlock button.
	/// </summary>
	private void WebviewerRoleChange(WebBrowserViewer.WebBrowserRole oldRole,
	                                 WebBrowserViewer.WebBrowserRole newRole) {
		if (newRole == WebBrowserViewer.WebBrowserRole.HostIsWebviewer) {
			_activeWebBrowsing = true;
			HideMenuFast();
		}
		else {
			_activeWebBrowsing = false;
		}
	}

	/// <summary>
	/// Content that finishes loading later can change which buttons apply, such as drawings, model
	/// layers or info.
	/// </summary>
	private void ContentLoadedReEvaluate(ContentType obj) {
		EnableButtonsBasedOnParameters();
	}

	private void OnObjectDestroyed(IContentViewer obj) {
		SetMenuActive(false);
	}

	/// <summary>
	/// Calling this with true while already visible skips the animation, because oldState equals
	/// the new state, and the menu jumps to scale 1. In procedure edit mode, a non-procedure
	/// selection is hidden instantly instead.
	/// </summary>
	public void SetMenuActive(bool active) {
		if (_isSubscribeToLockStateCallback) {
			return;
		}
		
		var oldState  = _menuState;
		_menuState = active ? MenuState.Visible : MenuState.Invisible;
		var isEdit = _procedureManagerState.ProcedureMode.Value == ProcedureManagerState.Mode.Edit;

		// A running fade is stopped first so that two coroutines never change the scale at the
		// same time.
		if (_fadeRoutine != null) {
			StopCoroutine(_fadeRoutine);
			_fadeRoutine = null;
		}

		if (active) {
			if (isEdit && !_isProcedure) {
				HideMenuFast();
				return;
			}
			ToggleExtraVisuals(true);

			_fadeRoutine = StartCoroutine(FadeIn(_menuState != oldState));
		}
		else {
			// Hiding also ends any grab and closes the confirmation popup.
			ReleaseGrib();
			TogglePopupMode(false);
			ToggleExtraVisuals(false);
			_fadeRoutine = StartCoroutine(FadeOut(_menuState != oldState));
		}
	}

	/// <summary>
	/// Switches the menu off in a single frame with no coroutine, and also hides the name text,
	/// ends the grab and closes the popup.
	/// </summary>
	private void HideMenuFast() {
		_menuState = MenuState.Invisible;
		_menuVisuals.SetActive(false);
		HideObjectName();
		ReleaseGrib();
		TogglePopupMode(false);
		ToggleExtraVisuals(false);
	}

	/// <summary>
	/// Resets the content-type flags so that stale values cannot affect the next selection, and
	/// unhooks the web viewer.
	/// </summary>
	private void DeconstructMenu() {
		_isProcedure      = false;  
		_isMeasurement    = false; 
		_isEmptyViewer    = false;
		_isActiveProcedure = false;

		if (_activeWebViewer != null) {
			_activeWebViewer.WebBrowserRoleChanged -= WebviewerRoleChange;
			_activeWebViewer = null;
		}
		
		TogglePopupMode(false);
		ClearObjectName();
	}

	/// <summary>
	/// Forces the manipulator to end its manipulation so the object is not left held while the menu
	/// closes.
	/// </summary>
	private void ReleaseGrib() {
		if (_objectManipulator != null) {
			_objectManipulator.ForceEndManipulation();
		}
	}
	
	/// <summary>
	/// Names only unlocked roots; the ?. operators guard against nulls, but First expects at least
	/// one content setup.
	/// </summary>
	private void SetObjectName() {
		if (_activeViewerRoot != null && !_activeViewerRoot.IsLocked) {
			_objectNameTxt.text = _activeViewerRoot?.ContentViewerSetup?.ContentSetups?.First().GetDisplayTitle();
		}
	}

	/// <summary>
	/// Clearing empties the text; HideObjectName instead disables the text object, and
	/// ShowObjectName in FadeIn enables it again.
	/// </summary>
	private void ClearObjectName() {
		_objectNameTxt.text = "";
	}

	private void ShowObjectName() {
		_objectNameTxt.gameObject.SetActive(true);
	}

	private void HideObjectName() {
		_objectNameTxt.gameObject.SetActive(false);
	}

	/// <summary>
	/// This parameterless overload is the OnLockChanged handler.
	/// </summary>
	private void SetLockState() {
		SetLockState(_activeViewerRoot.IsLocked);
	}

	/// <summary>
	/// When locked, procedures and host web browsing hide the menu; any other locked viewer shows
	/// only the unlock button and no name. When unlocked, the full button set and the name return.
	/// </summary>
	private void SetLockState(bool locked) {
		if (locked) {
			if (_isProcedure || _activeWebBrowsing) {
				SetMenuActive(false);
				return;
			}
			DisableAllButtons();
			_unlockBtn.gameObject.SetActive(true);
			ClearObjectName();
			if (!_triggeredFromVR) {
				SetMenuActive(true);
			}
		}
		else {
			_unlockBtn.gameObject.SetActive(false);
			_lockBtn.gameObject.SetActive(true);

			EnableButtonsBasedOnParameters();
			SetObjectName();
			if (!_triggeredFromVR) {
				SetMenuActive(true);
			}
		}
	}

	/// <summary>
	/// Procedures are locked through the ProcedureViewer network sync; if the viewer is not a
	/// ProcedureViewer, nothing happens.
	/// </summary>
	public void BtnLockViewer() {

		if (_isProcedure) {
			LockProcedure();
		}
		else {
			_activeViewerRoot.SetToggleLock(true);
		}

	}
	
	private void LockProcedure() {
		if (_activeViewerRoot.Viewer is ProcedureViewer viewer) {
			viewer.GetNetworkSync().RequestSetToggleLock(true);
		}
	}

	[UsedImplicitly]
	public void BtnUnlockViewer() {
		// Unlocking on iPhone also expands the collapsed buttons.
		if (_platformState.IsIphone) {
			_isCollapsedIphone = false;
		}
		_activeViewerRoot.SetToggleLock(false);
	}

	[UsedImplicitly]
	public void BtnDublicateViewer() {
		// The viewer is duplicated through the network spawner using the root's UniqueID.
		ContentNetworkSpawner.Instance.DuplicateViewer(_activeViewerRoot.UniqueID);
	}

	[UsedImplicitly]
	public void BtnResetViewer() {
		_activeViewerRoot.ResetTransform();
	}

	[UsedImplicitly]
	public void BtnChangeIoTLayout() {
		if (_activeViewerRoot.Viewer is IotDashboardViewer viewer) {
			// The layout toggles between two values; any value other than Layout1 becomes Layout1.
			viewer.Layout = viewer.Layout == Layout.Layout1 ? Layout.Layout2 : Layout.Layout1;
		}
	}

	[UsedImplicitly]
	public void BtnDeleteViewer() {
		// Deletion runs only after the popup is accepted.
		RunPopupMode("Remove object?", DoDeleteViewer);
	}

	[UsedImplicitly]
	public void BtnClearDrawings() {
		RunPopupMode("Clear drawings?", DoClearDrawings);
	}

	[UsedImplicitly]
	public void BtnShowInfoPanel() {
		_activeViewerRoot.ShowInfoPanel();
	}

	[UsedImplicitly]
	public void BtnModelLayer() {
		_activeViewerRoot.ShowModelLayerUi();
	}
	
	/// <summary>
	/// The references are dropped right after destroying the viewer so the menu no longer points at
	/// it; the VR menu is collapsed as well.
	/// </summary>
	private void DoDeleteViewer() {
		_activeViewerRoot.DestroyViewer();

		_activeObject     = null;
		_activeViewerRoot = null;

		SetMenuActive(false);
		if (_VRTrigger != null) {
			_VRTrigger.CollapseMenu();
		}
		
		ClearObjectName();
	}

	/// <summary>
	/// The clear button is hidden right away rather than recomputed.
	/// </summary>
	private void DoClearDrawings() {
		_activeViewerRoot.ClearDrawings();
		_clearDrawingsBtn.gameObject.SetActive(false);
	}

	private void OpenMenuIphone() {
		_isCollapsedIphone = false;
		EnableButtonsBasedOnParameters();
		SetMenuActive(true);
	}
	
	/// <summary>
	/// A locked root leaves the buttons as SetLockState set them, and a collapsed iPhone menu shows
	/// only the open button. For example, an IoT dashboard with DataPointCount 1 hides the layout
	/// button while 2 shows it, and a measurement gets neither reset nor duplicate.
	/// </summary>
	private void EnableButtonsBasedOnParameters() {

		if (_activeViewerRoot.IsLocked) {
			return;
		}
		
		if (_platformState.IsIphone && _isCollapsedIphone) {
			DisableAllButtons();
			_openMenuIphoneBtn.gameObject.SetActive(true);
			return;
		}

		// Delete is hidden only for procedures in edit mode.
		var isEditMode = _isProcedure && _procedureManagerState.ProcedureMode.Value == ProcedureManagerState.Mode.Edit;
		_lockBtn.gameObject.SetActive(true);
		_unlockBtn.gameObject.SetActive(false);
		_deleteBtn.gameObject.SetActive(!isEditMode);
		_openMenuIphoneBtn.gameObject.SetActive(false);
		_resetBtn.gameObject.SetActive(!_isProcedure && !_isMeasurement);
		_iotChangeLayoutBtn.gameObject.SetActive(_activeViewerRoot.Viewer is IotDashboardViewer { DataPointCount: > 1 });
		_clearDrawingsBtn.gameObject.SetActive(ActiveViewerHasDrawings());
		_showInfoPanelBtn.gameObject.SetActive(CheckForInfoPanel());
		_modelLayerBtn.gameObject.SetActive(CheckForModelLayer());
		_dublicateBtn.gameObject.SetActive(!_isEmptyViewer && !_isProcedure && !_isMeasurement);
	}

	/// <summary>
	/// Drawings are detected by a DrawingSurfaceReference on the root or any active child.
	/// </summary>
	private bool ActiveViewerHasDrawings() {
		return _activeViewerRoot.gameObject.GetComponentInChildren<DrawingSurfaceReference>() != null;
	}

	/// <summary>
	/// Each scale step waits for the end of a frame.
	/// </summary>
	private IEnumerator FadeIn(bool animate) {
		_menuState = MenuState.Visible;
		_menuVisuals.SetActive(true);

		if (animate) {
			_menuVisuals.transform.localScale = Vector3.one * StartSize;

			// Starting at 0.2, the steps give 0.35, 0.5, 0.65, 0.8 and 0.95; then 0.95 + 0.15 is
			// not below 1, so the loop stops.
			while (_menuVisuals.transform.localScale.x + FadeSpeed < 1) {
				_menuVisuals.transform.localScale += Vector3.one * FadeSpeed;

				yield return new WaitForEndOfFrame();
			}
		}

		// The scale is snapped to exactly 1 whatever the last step reached.
		_menuVisuals.transform.localScale = Vector3.one;
		ToggleExtraVisuals(true);
		ShowObjectName();
	}

	/// <summary>
	/// Starting at 1, the steps give 0.85, 0.7, 0.55, 0.4 and 0.25; then 0.25 − 0.15 = 0.1 is not
	/// above 0.2, so the loop stops and the scale is snapped to zero.
	/// </summary>
	private IEnumerator FadeOut(bool animate) {
		_menuState = MenuState.Invisible;
		HideObjectName();
		ToggleExtraVisuals(false);

		if (animate) {
			_menuVisuals.transform.localScale = Vector3.one;

			while (_menuVisuals.transform.localScale.x - FadeSpeed > StartSize) {
				_menuVisuals.transform.localScale -= Vector3.one * FadeSpeed;

				yield return new WaitForEndOfFrame();
			}
		}

		_menuVisuals.transform.localScale = Vector3.zero;

		// The menu waits one more frame at zero scale before it is deactivated.
		yield return new WaitForEndOfFrame();

		_menuVisuals.SetActive(false);
	}
	
	/// <summary>
	/// Objects listed in _toggleWithMenu follow the menu's visibility.
	/// </summary>
	private void ToggleExtraVisuals(bool toggle) {
		foreach (var eo in _toggleWithMenu) { eo.SetActive(toggle); }
	}
	
	private void DisableAllButtons() {
		_lockBtn.gameObject.SetActive(false);
		_unlockBtn.gameObject.SetActive(false);
		_dublicateBtn.gameObject.SetActive(false);
		_resetBtn.gameObject.SetActive(false);
		_deleteBtn.gameObject.SetActive(false);
		_iotChangeLayoutBtn.gameObject.SetActive(false);
		_clearDrawingsBtn.gameObject.SetActive(false);
		_showInfoPanelBtn.gameObject.SetActive(false);
		_modelLayerBtn.gameObject.SetActive(false);
		_openMenuIphoneBtn.gameObject.SetActive(false);
	}

	/// <summary>
	/// The info button shows when either InfoUrl or Description of the first content setup is
	/// non-empty.
	/// </summary>
	private bool CheckForInfoPanel()
	{
		return !(string.IsNullOrEmpty(_activeViewerRoot.ContentViewerSetup.ContentSetups.First().File.MetaData.InfoUrl) &&
		         string.IsNullOrEmpty(_activeViewerRoot.ContentViewerSetup.ContentSetups.First().File.MetaData.Description));
	}

	private bool CheckForModelLayer()
	{
		// Inactive children are searched too, since the layer UI may be hidden; the button needs
		// more than one layer.
		var modelLayerUi = _activeViewerRoot.UIRoot.GetComponentInChildren<ModelLayerUi>(true);
		return modelLayerUi != null && modelLayerUi.HasMoreThanOneLayer;
	}

	private void RunPopupMode (string message, Action actionOnAccept) {
		TogglePopupMode(true);
		
		_onAcceptSelection = actionOnAccept;
		_txtSelectMessage.text = message;
	}
	
	/// <summary>
	/// The popup and the button row are mutually exclusive.
	/// </summary>
	private void TogglePopupMode(bool active) {
		_selectionMode.SetActive( active);
		_buttonParent.gameObject.SetActive(!active);
	}

	private void OnConnectionStateChanged() {

		// Any value other than Connected, including null, hides the menu instantly; reconnecting
		// does not show it again here.
		if (_userState?.ConnectionState?.Value != SynergyUserState.NetworkState.Connected) {
			HideMenuFast();
		}
	}

	private void OnLoadingboxChange() {
		// Entering the loading box hides the menu instantly.
		if (_userState?.UserLoadingBoxState?.Value == SynergyUserState.LoadingBoxState.Loadingbox) {
			HideMenuFast();
		}
		else {
			// Leaving the loading box shows the menu again, but only if an object is still
			// selected and no other state keeps the menu hidden.
			if(_activeObject != null && !_isActiveProcedure && !_isEnvironmentLocked && !_triggeredFromVR) {
				SetMenuActive(true);
			}
		}
	}
	

	[UsedImplicitly]
	public void BtnAcceptSelection() {
		_onAcceptSelection?.Invoke();
		TogglePopupMode(false);
	}

	[UsedImplicitly]
	public void BtnDeclineSelection() {
		TogglePopupMode(false);
	}
}

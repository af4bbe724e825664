using System;
using System.Collections;
using System.Collections.Generic;
using Synergy.SynergyAppState;
using Synergy.StateManager;
using Pelberia.Common;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Shows hover objects on pointer enter and hides them on exit. On iOS a tap is treated as hover,
/// and only one element holds hover focus at a time.
/// </summary>
public class OnHoverElement : MonoBehaviour, ISelectHandler, IPointerEnterHandler, IPointerExitHandler, IPointerUpHandler, IPointerDownHandler
{
    [Tooltip("The first element should be assigned to the _onHoverObject reference. Exceeding elements should be added to this list!")]
    [SerializeField] private List<GameObject> _onHoverObjects = new List<GameObject>();
    public Action OnFocusReleased;

    [Header("Settings")]
    [Tooltip("iOS: If true = click is hover. If false = no hover (script does nothing on iOS")]
    [SerializeField] private bool _iosClickIsHover = true;
    [SerializeField] private bool disableOnClick = true;
    [SerializeField] private bool resize = true;

    private List<GameObject> _tempOnHoverObjects = new List<GameObject>();

    [Header("Elements")]
    [SerializeField] private GameObject _onHoverObject;

    [SerializeField] private GameObject _hideObject;

    private bool _uiButtonClicked;
    private bool _requestGrabFocus;
    private bool _callbackAdded;
    static OnHoverElement _currentHoverFocus;

    public static Action<OnHoverElement> OnHoverElementSet;

    private GameObject _tempOnHoverObject;

    private PlatformState _platformState;
    private Button _uiButton;

    private void OnEnable()
    {
        _uiButton = GetComponent<Button>();

        _platformState = SynergyStateManager.GetSingleton<PlatformState>();
        // When iOS hover is off, every handler returns early, so the element is left as it is in
        // the scene.
        if (_platformState.IsIOS && !_iosClickIsHover) return;
        ReleaseFocus();

        if (!_platformState.IsIOS) return;
        if (!_iosClickIsHover) return;

        UpdateDisabledColor();

        // OnEnable runs on every enable, so this flag stops the click listener being added more
        // than once.
        if (_callbackAdded) return;
        _callbackAdded = true;
        _uiButton.onClick.AddListener(UIButtonClicked);
    }


    #region Click/ Tap for hover

    public void ActivateHoverElement()
    {
        if (_tempOnHoverObject != null)
        {
            _onHoverObject = _tempOnHoverObject;
        }

        if(!_tempOnHoverObjects.IsNullOrEmpty())
        {
            _onHoverObjects = _tempOnHoverObjects;
        }
    }

    public void DeactivateHoverElement()
    {    
        // Guard against a second call, which would otherwise overwrite the stored objects with
        // null and an empty list and lose them for ActivateHoverElement.
        if (_onHoverObject == null && _onHoverObjects.IsNullOrEmpty()) return;
        ReleaseFocus();
        _tempOnHoverObject = _onHoverObject;
        _tempOnHoverObjects = _onHoverObjects;
        _onHoverObject = null;
        _onHoverObjects = new List<GameObject>();
    }

    public void UpdateDisabledColor()
    {
        var block = _uiButton.colors;
        // On iOS the button is made non-interactable between taps. Copying the normal color keeps
        // it from looking greyed out while that happens.
        block.disabledColor = block.normalColor;
        _uiButton.colors = block;
    }

    private void UIButtonClicked()
    {
        _uiButtonClicked = true;
        ReleaseFocus();
    }

    public void OnSelect(BaseEventData eventData)
    {
        if (_platformState.IsIOS && !_iosClickIsHover) return;
        // On iOS, focus is only requested here. It is granted in InteractableDelayed once it is
        // clear the tap was not a click.
        if(_platformState.IsIOS)//Set current hover focused to current onHover. Unity does it automatically on IOS, which isn´t what we want
        {
            _requestGrabFocus = true;
            return;
        }  
        //If Button is not interactable, don't allow on Hover
        if (_uiButton != null && !_uiButton.interactable) return;
        ReleaseFocus();

        SetHoverObjectsActive(false);
        if (_hideObject != null)
        {
            _hideObject.SetActive(true);
        }
    }
    private void SetHoverObjectsActive(bool active)
    {
        if (_onHoverObject != null)
        {
            _onHoverObject.SetActive(active);
        }
        foreach (var hoverObj in _onHoverObjects)
        {
            // List entries are not null-checked, so an empty slot in the inspector list throws
            // here.
            hoverObj.SetActive(active);
        }
    }
    #endregion


    #region Hover State

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (_platformState.IsIOS && !_iosClickIsHover) return;

        //Hover like PC etc on IOS only, if _iosClickIsHover is marked
        if (_platformState.IsIOS) //Special IOS behaviour
        {
            _requestGrabFocus = true; //Because OnPointerUp is also triggered, when user wants to click a button, we cannot let it do automatically by unity
            return;

        }
        //PC,AR,VR Hover directly:
        GrabFocus();
       
    }

    private void GrabFocus()
    {
        if (_platformState.IsIOS && !_iosClickIsHover) return;

        if (_platformState.IsIOS)
        {
            // Only iOS tracks a single focus owner. On other platforms _currentHoverFocus stays
            // null, so OnHoverElementSet is invoked with null.
            if (_currentHoverFocus != this && !(_currentHoverFocus == null))
            {
                _currentHoverFocus.ReleaseFocus();
            }
            _currentHoverFocus = this;
        }
      



        OnHoverElementSet?.Invoke(_currentHoverFocus);
        SetHoverObjectsActive(true);
        if (resize && _onHoverObject != null)
        {
            // Needs _onHoverObject to be set when resize is true. After DeactivateHoverElement it
            // is null, and resizing is skipped.
            _onHoverObject.GetComponent<RectTransform>().sizeDelta = this.GetComponent<RectTransform>().sizeDelta;
        }

        if (_hideObject != null)
        {
            _hideObject.SetActive(false);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Non-interactable buttons keep their hover state on exit. On iOS that is the state
        // between taps.
        if (_uiButton != null && !_uiButton.interactable)
            return;

        ReleaseFocus();
    }

    public void ReleaseFocus()
    {
        if (_platformState.IsIOS && !_iosClickIsHover) return;

        OnFocusReleased?.Invoke();

        if (_platformState.IsIOS)
        {
            if (_currentHoverFocus == this)
            {
                _currentHoverFocus = null;
            }
            if (_uiButton != null)
            {
                //Whenever focus is lost , set interactable false, so next click will only activate onHoverElemens
                _uiButton.interactable = false;
            }
        }

        SetHoverObjectsActive(false);

        if (_hideObject != null)
        {
            _hideObject.SetActive(true);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        //On iOS hover is triggered on PointerUp instead of on enter, as it could still be a click.

        if (!_platformState.IsIOS || !_iosClickIsHover) return; //Only Do for IOS
        StartCoroutine(InteractableDelayed()); //Have to wait 2 frames, otherwise interactable is always overriden by OnClick Function
    }

    IEnumerator InteractableDelayed()
    {
        // Two frames pass so the button's onClick (UIButtonClicked) can run first and set
        // _uiButtonClicked.
        yield return null;
        yield return null;

        if (_platformState.IsIOS && _uiButton != null)
        {
            // A real click consumes the flag and leaves the button non-interactable, so no hover
            // is granted for that tap.
            if(_uiButtonClicked)
            {
                _uiButtonClicked = false;
            }
            else
            {
                _uiButton.interactable = true;
                if (_requestGrabFocus)
                {
                    GrabFocus();
                    _requestGrabFocus = false;
                }
            }
        }
    }
    #endregion
}

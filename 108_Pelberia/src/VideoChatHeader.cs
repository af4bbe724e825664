/*
 * Header bar of a video chat window that shows a title and turns its close, fullscreen, capture
 * and cancel-capture buttons into callbacks for its owner. Start wires the buttons and records the
 * original x positions of the button group and the title, which the fullscreen toggle uses to
 * shift both by the screen's left safe-area margin and later restore them. The owner picks which
 * capture controls are visible through SetScreenCaptureLayout and sets the fullscreen icon and
 * tooltip through SetMaximizedState.
 */
using System;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using BelvoTo.Synergy.Shared;

public class VideoChatHeader : MonoBehaviour
{
    [Header("UI Setup")]
    [SerializeField] private TMP_Text _titleText;
    
    [Header("Buttons")]
    [SerializeField] private Button _closeButton;
    [SerializeField] private Button _fullScreenButton;
    [SerializeField] private Image _fullScreenButtonImage;
    [SerializeField] private SynergyTooltipTrigger _fullSreenButtonTooltip;
    [SerializeField] private Button _captureFrameButton;
    [SerializeField] private GameObject _cancelCaptureFrameContainer;
    [SerializeField] private GameObject _captureInProgressFrameContainer;
    [SerializeField] private Button _cancelCaptureFrameButton;
    [SerializeField] private Sprite _minimizeWindowSprite;
    [SerializeField] private Sprite _maximizeWindowSprite;
    [SerializeField] private RectTransform _buttons;

    /// <summary>
    /// Callbacks raised by the button handlers; the owner assigns them, and each is skipped when
    /// unassigned.
    /// </summary>
    public Action OnCloseButtonPressed;
    public Action OnFullScreenButtonPressed;
    public Action OnCaptureFrameButtonPressed;
    public Action OnCancelCaptureFrameButtonPressed;

    private const string MaximizeTooltipText = "Maximize";
    private const string MinimizeTooltipText = "Minimize";

    /// <summary>
    /// Button group x position read in Start and written back when leaving fullscreen.
    /// </summary>
    private float orgBtnPosition;

    /// <summary>
    /// Title x position read in Start and written back when leaving fullscreen.
    /// </summary>
    private float orgHeaderPosition;

    /// <summary>
    /// Flipped by each fullscreen click and used only for the offsets; the icon and tooltip follow
    /// SetMaximizedState instead.
    /// </summary>
    private bool _fullscreen = false;
        
    private void Start()
    {
        _closeButton.onClick.AddListener(CloseButton_OnClick);
        _fullScreenButton.onClick.AddListener(FullScreenButton_OnClick);
        _captureFrameButton.onClick.AddListener(CaptureFrameButton_OnClick);
        _cancelCaptureFrameButton.onClick.AddListener(CancelCaptureFrameButton_OnClick);
        // Starts in the non-maximized look, with the maximize sprite and tooltip.
        SetMaximizedState(false);

        // Read after the layout is set up so the restore in ChangeButtonOffsets returns to these
        // positions.
        orgBtnPosition = _buttons.anchoredPosition.x;
        orgHeaderPosition = _titleText.rectTransform.anchoredPosition.x;
    }

    public void SetTitle(string text)
    {
        _titleText.text = text;
    }
    
    public void Show()
    {
        gameObject.SetActive(true);
    }
    
    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void SetScreenCaptureLayout(ScreenCaptureLayout screenCaptureLayout)
    {
        // Each layout activates at most one of the three capture elements; Disabled hides all
        // three.
        _captureFrameButton.gameObject.SetActive(screenCaptureLayout == ScreenCaptureLayout.TakeCapture);
        _cancelCaptureFrameContainer.SetActive(screenCaptureLayout == ScreenCaptureLayout.CancelCaptureProcess);
        _captureInProgressFrameContainer.SetActive(screenCaptureLayout == ScreenCaptureLayout.Capturing);
    }

    public void SetFullscreenButtonActive(bool active)
    {
        _fullScreenButton.gameObject.SetActive(active);
    }

    public void SetMaximizedState(bool maximized)
    {
        // Icon and tooltip references are optional; a missing one is simply not updated.
        if (_fullScreenButtonImage != null)
        {
            _fullScreenButtonImage.sprite = maximized ? _minimizeWindowSprite : _maximizeWindowSprite;
        }

        if (_fullSreenButtonTooltip != null)
        {
            _fullSreenButtonTooltip.SetTooltip(maximized ? MinimizeTooltipText : MaximizeTooltipText);
        }
    }

    private void ChangeButtonOffsets(bool fullscreen)
    {
        if (fullscreen)
        {
            // Move buttons and header text to the left. Use safeArea.x as the operand because the safeArea.x returns the left margin of the safe area in pixels (e.g. if x is 42, then the left margin of the safe area is 42 pixels).
            _buttons.anchoredPosition = _buttons.anchoredPosition - new Vector2(Screen.safeArea.x, 0f);
            // With a safe-area x of 42, the buttons move 42 units left and the title 42 units
            // right; the shift adds to the current position, so two fullscreen entries without an
            // exit would double it.
            _titleText.rectTransform.anchoredPosition = _titleText.rectTransform.anchoredPosition + new Vector2(Screen.safeArea.x, 0f);
        }
        else
        {
            // Move buttons and header text to original position
            _buttons.anchoredPosition = new Vector2(orgBtnPosition, 0);
            // Restoring sets only the saved x values and puts y at 0 for both.
            _titleText.rectTransform.anchoredPosition = new Vector2(orgHeaderPosition, 0);
        }
    }
    
    private void CloseButton_OnClick()
    {
        OnCloseButtonPressed?.Invoke();
    }
    
    private void FullScreenButton_OnClick()
    {
        // The flag flips before the offsets change, so the offsets follow the new state, and the
        // owner is notified last.
        _fullscreen = !_fullscreen;

        ChangeButtonOffsets(_fullscreen);
        
        OnFullScreenButtonPressed?.Invoke();
    }

    private void CaptureFrameButton_OnClick()
    {
        OnCaptureFrameButtonPressed?.Invoke();
    }

    private void CancelCaptureFrameButton_OnClick()
    {
        OnCancelCaptureFrameButtonPressed?.Invoke();
    }
    
    /// <summary>
    /// Which capture controls the header shows, applied by SetScreenCaptureLayout.
    /// </summary>
    public enum ScreenCaptureLayout
    {
        Disabled,
        TakeCapture,
        CancelCaptureProcess,
        Capturing,
    }
}

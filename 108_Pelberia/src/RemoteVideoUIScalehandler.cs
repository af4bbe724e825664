/*
 * Resizes a remote video window by dragging while keeping the remote video's aspect ratio. On
 * Awake, and whenever the screen controller reports a new session user, it reads the aspect ratio
 * and derives minimum and maximum sizes from the configured widths. A press brings the window to
 * the front and records the start point and size. Each drag then changes the width from that start
 * point and clamps it, and the height is derived from the width.
 */
using Modules.RemoteVideoSystem;
using Pelberia.Common.Multiplayer;
using Pelberia.Common.VideoChat;
using UnityEngine;
using UnityEngine.EventSystems;

public class RemoteVideoUIScalehandler : MonoBehaviour, IPointerDownHandler, IDragHandler
{
    [SerializeField] private RectTransform windowRectTransform;
    [SerializeField] private RemoteVideoManager _remoteVideoManager;
    [SerializeField] private VideoChatScreenController _screenController;

    [SerializeField] private float minWidth;
    [SerializeField] private float maxWidth;

    private MultiplayerManager.SessionUser? _sessionUser;

    private Vector2 _startPointerPosition;
    private Vector2 _startSizeDelta;
    private Vector2 _minSize;
    private Vector2 _maxSize;
    private float _aspectRatio;

    private void Awake()
    {
        // Subscribed in Awake and removed in OnDestroy, with a null check there in case the
        // controller is gone first.
        _screenController.OnSessionUserChanged += OnSessionUserChanged;
        UpdateFields();
    }

    private void OnDestroy()
    {
        if (_screenController != null)
        {
            _screenController.OnSessionUserChanged -= OnSessionUserChanged;
        }
    }

    private void OnSessionUserChanged(MultiplayerManager.SessionUser? sessionUser)
    {
        _sessionUser = sessionUser;
        UpdateFields();
    }

    private void UpdateFields()
    {
        _aspectRatio = _remoteVideoManager.GetRemoteVideoAspectRatio();
        // Sizes come from widths alone: with minWidth 320 and an aspect ratio of 16/9, the minimum
        // is 320 by 180.
        _minSize = new Vector2(minWidth, minWidth / _aspectRatio);
        _maxSize = new Vector2(maxWidth, maxWidth / _aspectRatio);
    }

    public void OnPointerDown(PointerEventData data)
    {
        // Moving the window to last sibling draws it above its siblings.
        windowRectTransform.transform.SetAsLastSibling();
        _startPointerPosition = data.position;
        _startSizeDelta = windowRectTransform.sizeDelta;
    }

    public void OnDrag(PointerEventData data)
    {
        Vector2 pointerPosition = data.position;
        // Measured as start minus current, so dragging left or down makes the window larger.
        // Example: start width 400, pointer moved 100 pixels left at lossy scale 1, new width 500
        // before clamping.
        Vector2 direction = _startPointerPosition - pointerPosition;
        Vector2 vector2 = _startSizeDelta + new Vector2(direction.x / windowRectTransform.lossyScale.x, direction.y / windowRectTransform.lossyScale.y);

        // The width is clamped and the height follows from it, so the ratio always holds.
        vector2.x = Mathf.Clamp(vector2.x, _minSize.x, _maxSize.x);
        vector2.y = vector2.x / _aspectRatio;

        windowRectTransform.sizeDelta = vector2;
    }
}

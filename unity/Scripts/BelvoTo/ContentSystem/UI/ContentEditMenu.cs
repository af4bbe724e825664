using System;
using BelvoTo.ContentSystem.Viewers;
using BelvoTo.UnityUtil;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BelvoTo.ContentSystem.UI
{
    /// <summary>
    /// The menu beside a viewer: its buttons, the anchors it sits at, and a notice of what the
    /// handles around the content are doing (moving, rotating or scaling, along which axis).
    /// </summary>
    public class ContentEditMenu : MonoBehaviour
    {
        public enum BoundingBoxNotificationType
        {
            Move,
            Rotate,
            Scale,
        }

        public enum BoundingBoxNotificationAxis
        {
            None,
            X,
            Y,
            Z,
        }

        [SerializeField] private ViewerRoot _viewerRoot;
        [SerializeField] private GameObject _boundsUi;
        [SerializeField] private Button _modelLayerUiButton;
        [SerializeField] private GameObject _notification;
        [SerializeField] private TMP_Text _notificationText;
        [SerializeField] private Transform _leftAnchor;
        [SerializeField] private Transform _rightAnchor;
        [SerializeField] private Transform _topAnchor;
        [SerializeField] private Transform _bottomAnchor;

        private bool _forceHideBoundsUi;

        public ViewerRoot ViewerRoot => _viewerRoot ??= GetComponentInParent<ViewerRoot>();

        /// <summary>Raised when the menu is set up for its viewer.</summary>
        public event Action OnSetupDone;

        private void Start()
        {
            OnSetupDone?.Invoke();
        }

        /// <summary>Hides the handles' menu (a locked procedure keeps its place) or lets it show again.</summary>
        public void SetForceHideBoundsUI(bool hide)
        {
            _forceHideBoundsUi = hide;
            if (_boundsUi != null)
            {
                _boundsUi.SetActive(!hide);
            }
        }

        public bool IsBoundsUiForcedHidden => _forceHideBoundsUi;

        public void DisableModelLayerUiButton()
        {
            if (_modelLayerUiButton != null)
            {
                _modelLayerUiButton.interactable = false;
            }
        }

        /// <summary>Where the menu's side panels go at the given side.</summary>
        public Transform GetAnchor(MenuAnchorSwitch.AlignPosition position)
        {
            var anchor = position switch
            {
                MenuAnchorSwitch.AlignPosition.Leftside => _leftAnchor,
                MenuAnchorSwitch.AlignPosition.Top => _topAnchor,
                MenuAnchorSwitch.AlignPosition.Bottom => _bottomAnchor,
                _ => _rightAnchor,
            };
            return anchor != null ? anchor : transform;
        }

        public void ShowBoundingBoxNotification(BoundingBoxNotificationType type, BoundingBoxNotificationAxis axis)
        {
            if (_notification != null)
            {
                _notification.SetActive(true);
            }
            if (_notificationText != null)
            {
                var verb = type switch { BoundingBoxNotificationType.Rotate => "Rotating", BoundingBoxNotificationType.Scale => "Scaling", _ => "Moving" };
                _notificationText.text = axis == BoundingBoxNotificationAxis.None ? verb : $"{verb} along {axis}";
            }
        }

        public void HideBoundingBoxNotification()
        {
            if (_notification != null)
            {
                _notification.SetActive(false);
            }
        }
    }
}

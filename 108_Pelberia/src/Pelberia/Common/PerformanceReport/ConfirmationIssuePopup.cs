/*
 * Shows a confirmation popup whose header, subheader, icon colour, confirm text and force button
 * come from ConfirmationIssuePopupSettings, and falls back to the plain base popup when no
 * settings are passed. For Error messages it also reveals an extension panel. An advanced button
 * opens and closes a second panel, and a toggle decides whether the force button can be pressed.
 * Every panel shown or hidden changes the popup height and the padding height by the same amount
 * in opposite directions, so opening and then closing a panel restores the original sizes.
 */
using Common.CVI;
using Synergy.Modules.PopupSystem;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Synergy.Modules.PopupSystem.PopupManager;
using Input = UnityEngine.Input;

namespace Pelberia.Common.PerformanceReport
{
    public class ConfirmationIssuePopup : PelberiaPopup
    {
        /// <summary>
        /// Extends PopupSettings with the texts and the force button definition that only this
        /// popup reads.
        /// </summary>
        public class ConfirmationIssuePopupSettings : PopupSettings
        {
            public PopupButton ForceButton;
            
            public string Header = "";
            public string Subheader = "";
            public string ConfirmText = "";

            /// <summary>
            /// These offsets are assigned after the base constructor runs, so they replace whatever
            /// defaults PopupSettings sets.
            /// </summary>
            public ConfirmationIssuePopupSettings() : base()
            {
                OffsetY = 0.00f;
                OffsetZ = -1f;
            }
        }

        [SerializeField] Image _icon;
        [SerializeField] TMP_Text _subHeader;

        [SerializeField] RectTransform _paddingRect;
        [SerializeField] RectTransform _extendRect;
        [SerializeField] RectTransform _secondExtendRect;
        [SerializeField] Button _advancedButton;
        [SerializeField] Toggle _confirmToggle;
        [SerializeField] TMP_Text _confirmText;
        [SerializeField] Button _forceButton;

        public override void CallCustomPopup(List<Action> callbacks, PopupSettings settings = null)
        {
            if (settings == null)
            {
                base.CallCustomPopup(callbacks, settings);
                return;
            }

            // Both extensions are hidden before ScalePopupWithText measures the popup, so only the
            // first extension's height is added afterwards, and a second panel left open by a
            // previous call does not carry over.
            _extendRect.gameObject.SetActive(false);
            _secondExtendRect.gameObject.SetActive(false);

            // The `as` cast yields null for a plain PopupSettings, and then header, subheader,
            // icon colour, confirm text and force button keep whatever the previous call set,
            // while the message and buttons are still applied below.
            ConfirmationIssuePopupSettings confirmationIssuePopupSettings = settings as ConfirmationIssuePopupSettings;
            if (confirmationIssuePopupSettings != null)
            {
                _header.text = confirmationIssuePopupSettings.Header;
                _subHeader.text = confirmationIssuePopupSettings.Subheader;
                // Message types other than Warning and Error leave the icon colour unchanged from
                // its last value.
                if (settings.MessageType == MessageType.Warning)
                {
                    _icon.color = new Color(1, 0.925f, 0.298f);
                }
                else if (settings.MessageType == MessageType.Error)
                {
                    _icon.color = new Color(1, 0.365f, 0.298f);
                }

                _confirmText.text = confirmationIssuePopupSettings.ConfirmText;
                SetupOnePopupButton(confirmationIssuePopupSettings.ForceButton, _forceButton);
            }
            
            SetupPopup(0.48f, 0.15f, TextAlignment.Center, settings.ColorTheme, settings.Message);
            SetupPopupButtons(settings.Buttons);

            // Runs after SetupPopup so that the message text is in place when the popup is sized;
            // the extension height is then added on top of that size.
            ScalePopupWithText();

            if (settings.MessageType == MessageType.Error && _extendRect != null)
            {
                _extendRect.gameObject.SetActive(true);
                AdditiveScaleWithExtension(_extendRect.rect.height);

                // Each listener is removed before it is added, so calling CallCustomPopup again on
                // the same instance does not register the handlers twice.
                _advancedButton.onClick.RemoveListener(OnAdvancedButtonClicked);
                _advancedButton.onClick.AddListener(OnAdvancedButtonClicked);
                _confirmToggle.onValueChanged.RemoveListener(OnConfirmChanged);
                _confirmToggle.onValueChanged.AddListener(OnConfirmChanged);
                _forceButton.onClick.RemoveListener(OnForceButtonClicked);
                _forceButton.onClick.AddListener(OnForceButtonClicked);
            }
            else
            {
                _extendRect?.gameObject?.SetActive(false);
            }

            base.CallCustomPopup(callbacks, settings);
        }

        /// <summary>
        /// Opening the second panel always resets the toggle to off and immediately syncs the force
        /// button, so that button starts out non-interactable each time the panel opens. Closing
        /// subtracts the same rect height that opening added.
        /// </summary>
        private void OnAdvancedButtonClicked()
        {
            if (!_secondExtendRect.gameObject.activeSelf)
            {
                _secondExtendRect.gameObject.SetActive(true);
                AdditiveScaleWithExtension(_secondExtendRect.rect.height);
                _confirmToggle.isOn = false;
                OnConfirmChanged(_confirmToggle.isOn);
            }
            else
            {
                AdditiveScaleWithExtension(-_secondExtendRect.rect.height);
                _secondExtendRect.gameObject.SetActive(false);
            }
        }

        private void OnForceButtonClicked()
        {
            Debug.Log("Force button clicked");
        }

        /// <summary>
        /// Reads the toggle directly rather than the argument. This lets OnAdvancedButtonClicked
        /// call it after changing isOn, and both values are the same when the toggle raises the
        /// event.
        /// </summary>
        private void OnConfirmChanged(bool arg0)
        {
            _forceButton.interactable = _confirmToggle.isOn;
        }

        /// <summary>
        /// Grows the popup and shrinks the padding by the same amount, for example a popup 400 high
        /// with padding 100 and addHeight 60 becomes 460 and 40, and passing -60 reverses it.
        /// Nothing clamps the result, so the padding goes negative if an extension is taller than
        /// the padding.
        /// </summary>
        private void AdditiveScaleWithExtension(float addHeight)
        {
            RectTransform popupRectTransform = transform.GetComponent<RectTransform>();

            Vector2 paddingCachedSize = _paddingRect.sizeDelta;
            Vector2 popupCachedSize = popupRectTransform.sizeDelta;

            popupRectTransform.sizeDelta = new Vector2(popupCachedSize.x, popupCachedSize.y + addHeight);
            _paddingRect.sizeDelta = new Vector2(paddingCachedSize.x, paddingCachedSize.y - addHeight);
        }
    }
}

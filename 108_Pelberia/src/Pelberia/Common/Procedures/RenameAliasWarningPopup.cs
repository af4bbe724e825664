/*
 * Shows a warning popup that treats its first button as cancel and offers a don't-show-again
 * toggle stored in PlayerPrefs. The popup sets itself up from the given settings and destroys its
 * own GameObject when it closes. The toggle is saved only when the popup was not cancelled.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using System.Collections.Generic;
using Synergy.Modules.PopupSystem;
using Pelberia.Common.Multiplayer;
using BelvoTo.Synergy.Shared;
using Common.CVI;

namespace Pelberia.Common.Procedures
{
    public class RenameAliasWarningPopup : SynergyPopup
    {
        [SerializeField] private Image _icon;
        [SerializeField] private Toggle _dontShowAgainToggle;

        private const string _PREF_PBRENAMEALIAS = "PB_HideRenameAliasPopup";

        bool _wasCanceled = false;

        /// <summary>
        /// True until the preference is set to a non-zero value. A missing key reads as 0, so the
        /// popup shows by default.
        /// </summary>
        public static bool ShouldShowWarningPopup
        {
            get
            {
                return PlayerPrefs.GetInt(_PREF_PBRENAMEALIAS, 0) == 0;
            }
        }


        public override void CallCustomPopup(List<Action> callbacks, PopupSettings settings = null)
        {
            // Without settings the base popup behaviour is used, and none of the custom setup
            // below runs.
            if (settings == null)
            {
                base.CallCustomPopup(callbacks, settings);
                return;
            }

            if (settings is RequestPopupSettings requestSettings)
            {
                _header.text = requestSettings.Header;
            }

            _icon.color = StylesheetManager.Instance.Current.WarningColor;

            SetupPopup(.48f, .15f, TextAlignment.Left, settings.ColorTheme, settings.Message);

            for (int i = 0; i < _popupBtns.Count; i++)
            {
                int callbackIndex = i;
                // callbackIndex holds a copy of i, so each listener keeps its own index. Button 0
                // marks the popup as cancelled before its callback runs.
                _popupBtns[i].onClick.AddListener(() =>
                {
                    if (callbackIndex == 0)
                        _wasCanceled = true;
                    callbacks[callbackIndex]?.Invoke();
                });
            }

            SetupPopupButtons(settings.Buttons);
            ScalePopupWithText();

            OnPopupClose += _ =>
            {
                Destroy(gameObject);
            };

            StartScalePopupOverTimeRoutine(0.15f);
        }

        public override void ClosePopup()
        {
            if (!_wasCanceled)
            {
                if (_dontShowAgainToggle.isOn)
                {
                    PlayerPrefs.SetInt(_PREF_PBRENAMEALIAS, 1);
                }
            }

            base.ClosePopup();
        }
    }
}

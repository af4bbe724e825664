/*
 * A TMP input field used as a dropdown's filter box. While it is selected, Escape is passed to the
 * registered dropdown, and Up and Down are consumed and sent to it as +1 and -1, with key repeat
 * after a delay. SetInUse switches its CanvasGroup alpha between the starting value and full
 * opacity, and the two public colours are read by the dropdown for highlighting.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Pelberia.Common.UI
{
    public class SynergyFilteredInput : TMP_InputField
    {
        /// <summary>
        /// Alpha read from the CanvasGroup in Awake and restored when the input is not in use.
        /// </summary>
        private float _initialAlpha;
        private const float _inUseAlpha = 1.0f;

        [SerializeField ] public Color BackgroundHighlightColor = new Color(0.9f, 0.9f, 0.9f, 1f);
        [SerializeField ] public Color TextHighlightColor = new Color(0f, 0f, 0f, 1f);

        /// <summary>
        /// Realtime at which each held key may next repeat; it is static, so all instances share
        /// it.
        /// </summary>
        private static Dictionary<KeyCode, float> _countDowns = new Dictionary<KeyCode, float>();
        private SynergyFilteredDropdown _arrowHandler;
        private const float firstCountDown = 0.5f;
        private const float secondCountDown = 0.05f;

        private CanvasGroup _canvasGroup;
        protected override void Awake()
        {
            base.Awake();
            _canvasGroup = GetComponent<CanvasGroup>();
            _initialAlpha = _canvasGroup.alpha;
        }

        public void SetInUse(bool inUse)
        {
            if (_canvasGroup != null)
            {
                _canvasGroup.alpha = inUse ? _inUseAlpha : _initialAlpha;
            }
        }

        public override void OnUpdateSelected(BaseEventData eventData)
        {
            // Escape does not return early, so the base field still processes this frame.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (_arrowHandler != null)
                {
                    _arrowHandler.HandleEscape();
                }
            }

            // Arrow keys return before the base call, so the text caret never sees them.
            if (CheckForPressOrRepeat(KeyCode.UpArrow))
            {
                if (_arrowHandler != null)
                {
                    _arrowHandler.ArrowMovement(1);
                }
                return;
            }

            if (CheckForPressOrRepeat(KeyCode.DownArrow))
            {
                if (_arrowHandler != null)
                {
                    _arrowHandler.ArrowMovement(-1);
                }
                return;
            }

            base.OnUpdateSelected(eventData);
        }

        /// <summary>
        /// A press returns true and allows a repeat 0.5 s later; holding then repeats every 0.05 s,
        /// limited by frame rate. For a press at 10.0, a hold returns false at 10.3, true at 10.5,
        /// and true again at 10.55 or later. It uses unscaled time, so timeScale has no effect.
        /// </summary>
        private bool CheckForPressOrRepeat(KeyCode key)
        {
            float realTime = Time.realtimeSinceStartup;
            if (Input.GetKeyDown(key))
            {
                _countDowns[key] = realTime + firstCountDown;
                return true;
            }
            if (Input.GetKey(key))
            {
                bool allowedToRepeat = false;
                float countdown;
                if (_countDowns.TryGetValue(key, out countdown))
                {
                    if (realTime < countdown)
                    {
                        return false;
                    }

                    allowedToRepeat = true;
                }
                // A key found held with no recorded entry returns false once and starts the short
                // timer.
                _countDowns[key] = realTime + secondCountDown;
                return allowedToRepeat;
            }
            return false;
        }

        public void SetArrowKeyHandler(SynergyFilteredDropdown synergyFilteredDropdown)
        {
            _arrowHandler = synergyFilteredDropdown;
        }
    }
}

/*
 * Drives one box of a PIN entry field: the digit text, a custom blinking caret, and an outline
 * that can be faded out with a DOTween sequence. Focus changes start or stop a coroutine that
 * toggles the caret's alpha.
 */
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Pelberia.Common
{
    public class PinInputChar : MonoBehaviour
    {
        [Header("UI Elements")]
        [SerializeField] private TMP_Text _displayText;
        [SerializeField] private Image _inputOutline;
        [SerializeField] private Image _customCaret;

        [Header("Settings")]
        [SerializeField] private float _caretBlinkRate = 1f;

        /// <summary>
        /// Holds the running blink coroutine so that a new focus change can stop it first.
        /// </summary>
        private Coroutine _caretBlinkCoroutine;

        public void SetFocused(bool focused)
        {
            // Stops any earlier blink first, so repeated SetFocused calls never leave two blink
            // loops running.
            if (_caretBlinkCoroutine != null)
                StopCoroutine(_caretBlinkCoroutine);

            if (focused)
            {
                // The caret starts fully visible, then toggles after each blink interval.
                SetCustomCaretAlpha(1f);
                _caretBlinkCoroutine = StartCoroutine(DoCaretBlink());
            }
            else
            {
                SetCustomCaretAlpha(0f);
            }
        }

        public void SetCharacter(char c)
        {
            _displayText.text = c.ToString();
        }

        public void Clear()
        {
            _displayText.text = "";
            // Also stops the blink and hides the caret.
            SetFocused(false);
        }

        /// <summary>
        /// Resets the outline to fully opaque, then returns a sequence that fades its alpha to 0
        /// over fadeDuration seconds; the caller handles the returned sequence.
        /// </summary>
        public Sequence StartFadeOutline(float fadeDuration)
        {
            SetInputOutlineAlpha(1f);
            Sequence seq = DOTween.Sequence();

            seq.Append(DOTween.ToAlpha(() => _inputOutline.color,
                                   c => _inputOutline.color = c,
                                   0f, fadeDuration));

            return seq;
        }

        public void SetInputOutlineAlpha(float alpha)
        {
            Color c = _inputOutline.color;
            c.a = alpha;
            _inputOutline.color = c;
        }

        /// <summary>
        /// Runs until stopped by SetFocused. Example: with a rate of 1, the caret shows for one
        /// second, hides for one second, and so on.
        /// </summary>
        private IEnumerator DoCaretBlink()
        {
            while(true)
            {
                yield return new WaitForSeconds(_caretBlinkRate);

                SetCustomCaretAlpha(GetCustomCaretAlpha() > 0f ? 0f : 1f);
            }
        }

        private void SetCustomCaretAlpha(float alpha)
        {
            Color c = _customCaret.color;
            c.a = alpha;
            _customCaret.color = c;
        }

        private float GetCustomCaretAlpha()
        {
            return _customCaret.color.a;
        }
    }
}

/*
 * Shows either a spawn icon or an error text over a content entry, depending on whether the parent
 * ContentDataEntryUI reports itself valid each time this component is enabled. The parent lookup
 * is done on the first enable and cached. FlashError runs a coroutine that fades the error text
 * from white to black three times. Starting a new flash stops any running one, and OnEnable also
 * stops it and resets the text to white.
 */
using System.Collections;
using UnityEngine;

namespace Pelberia.Common.GenericBrowser
{
    public class ContentButtonOverlay : MonoBehaviour
    {
        [SerializeField] private GameObject _spawnIconHolder;
        [SerializeField] private GameObject _errorMessageHolder;
        [SerializeField] private TMPro.TMP_Text _errorMessageText;

        private ContentDataEntryUI _contentUI;

        /// <summary>
        /// Number of white-to-black cycles; the loop compares an int counter against it, so it runs
        /// 3 times.
        /// </summary>
        private const float _flashCount = 3f;
        /// <summary>
        /// Seconds each fade from white to black takes.
        /// </summary>
        private const float _flashTime = .2f;

        private Coroutine _flashRoutine;
        public void OnEnable()
        {
            if (_flashRoutine != null)
            {
                StopCoroutine(_flashRoutine);
                //To reset colors.
            }
            _errorMessageText.color = Color.white;

            // Display the spawn icon if the content is valid. If the content is not valid, display an overlay with an error text.
            if (_contentUI == null)
            {
                // Searches this object and its parents; the result is kept so later enables skip
                // the lookup.
                _contentUI = GetComponentInParent<ContentDataEntryUI>();
            }
            // The error message is only shown when validation fails; on success the error holder
            // is hidden.
            if (_contentUI.CheckValid(out string errorMessageText))
            {
                _spawnIconHolder.SetActive(true);
                _errorMessageHolder.SetActive(false);
            }
            else
            {
                _spawnIconHolder.SetActive(false);
                _errorMessageText.text = errorMessageText;
                _errorMessageHolder.SetActive(true);
            }
        }

        /// <summary>
        /// Flashes the error msg text to draw attention.
        /// </summary>
        internal void FlashError(string errMsg)
        {
            if (_flashRoutine != null)
            {
                StopCoroutine(_flashRoutine);
            }
            _flashRoutine = StartCoroutine(Flash());
        }
        private IEnumerator Flash()
        {
            Debug.Log("Flash");
            for (int i = 0; i < _flashCount; i++)
            {
                _errorMessageText.color = Color.white;
                float t = 0;
                // Holds one frame at pure white before the fade, so consecutive cycles visibly
                // restart instead of jumping straight from black into the next fade.
                yield return null;
                while (t < 1)
                {
                    // Progress grows by frame time over 0.2 s; at 60 fps that is about 0.083 per
                    // frame, so one fade takes roughly 12 frames.
                    t += Time.deltaTime / _flashTime;
                    // Clamping makes the last frame of each cycle exactly black, since t can
                    // overshoot 1 otherwise.
                    t = Mathf.Min(1, t);
                    Color colorForNow = Color.Lerp(Color.white, Color.black, t);
                    _errorMessageText.color = colorForNow;
                    yield return null;
                }
            }
            // Ends on white and clears the handle so the next FlashError or OnEnable finds no
            // running flash.
            _errorMessageText.color = Color.white;
            _flashRoutine = null;
        }

    }
}

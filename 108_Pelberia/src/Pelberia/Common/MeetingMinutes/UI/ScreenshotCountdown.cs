/*
 * A world-space countdown that restarts each time its GameObject is enabled. It shows each sprite
 * in turn for a fixed time, then raises OnCountdownFinished and hides itself. While active it
 * follows the main camera every frame, placed _forwardDistance ahead and facing the same way.
 * Disabling it midway stops the countdown without raising the event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Pelberia.Common.MeetingMinutes.UI
{
    public class ScreenshotCountdown : MonoBehaviour
    {
        /// <summary>
        /// Seconds each sprite stays visible; 3 sprites at 1 s raise the event after about 3 s.
        /// </summary>
        [SerializeField] private float _waitTimeBetweenSprites = 1f;

        /// <summary>
        /// World units in front of the camera.
        /// </summary>
        [SerializeField] private float _forwardDistance = 1f;
        
        [SerializeField] private Sprite[] _countdownSprites;
        [SerializeField] private Image _countDownImage;

        public event Action OnCountdownFinished;

        private Transform _cachedTransform;
        private Transform _cameraTransform;
        private Coroutine _countdownCoroutine;

        /// <summary>
        /// True only if the component is enabled and the object is active in the hierarchy.
        /// </summary>
        public bool active => enabled && gameObject.activeInHierarchy;
        
        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        protected virtual void Awake()
        {
            _cachedTransform = transform;
        }

        protected virtual void OnEnable()
        {
            // The camera is looked up at each enable, so a camera tagged MainCamera must exist
            // then.
            _cameraTransform = Camera.main.transform;
            _countdownCoroutine = StartCoroutine(EnumeratorCountdown());
        }
        
        private void OnDisable()
        {
            // Stopping here means the next enable starts again from the first sprite.
            if (_countdownCoroutine != null)
            {
                StopCoroutine(_countdownCoroutine);
                _countdownCoroutine = null;
            }
        }

        private void Update()
        {
            SetPositionAndRotation();
        }

        private void SetPositionAndRotation()
        {
            var cameraForward = _cameraTransform.forward;
            _cachedTransform.position = _cameraTransform.position + cameraForward * _forwardDistance;
            _cachedTransform.rotation = _cameraTransform.rotation;
        }
        
        private IEnumerator EnumeratorCountdown()
        {
            // With an empty sprite array, the event fires and the object hides as soon as the
            // coroutine starts.
            for (var index = 0; index < _countdownSprites.Length; index++)
            {
                _countDownImage.sprite = _countdownSprites[index];
                yield return new WaitForSeconds(_waitTimeBetweenSprites);
            }
            // Handlers run before Hide, while the object is still active.
            OnCountdownFinished?.Invoke();
            Hide();
        }
    }
}

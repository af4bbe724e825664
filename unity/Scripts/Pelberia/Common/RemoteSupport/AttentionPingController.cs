using System;
using System.Collections;
using UnityEngine;

namespace Pelberia.Common.RemoteSupport
{
    /// <summary>
    /// An attention ping: a marker that appears where the user looks, pulses for a while to draw
    /// the others' attention, and then reports that it is done.
    /// </summary>
    public class AttentionPingController : MonoBehaviour
    {
        [SerializeField] private float _duration = 3f;
        [SerializeField] private float _distance = 1.5f;
        [SerializeField] private float _pulseScale = 0.3f;

        public bool IsRunning { get; private set; }

        /// <summary>Runs the ping on this device; the callback gets the ping's object when it is over.</summary>
        public void RunLocalBehaviour(Action<GameObject> onFinished)
        {
            var camera = Camera.main;
            if (camera != null)
            {
                transform.position = camera.transform.position + camera.transform.forward * _distance;
                transform.rotation = Quaternion.LookRotation(camera.transform.forward, Vector3.up);
            }
            StartCoroutine(Pulse(onFinished));
        }

        private IEnumerator Pulse(Action<GameObject> onFinished)
        {
            IsRunning = true;
            var baseScale = transform.localScale;
            for (float t = 0f; t < _duration; t += Time.deltaTime)
            {
                float pulse = 1f + _pulseScale * Mathf.Sin(t * Mathf.PI * 2f);
                transform.localScale = baseScale * pulse;
                yield return null;
            }
            transform.localScale = baseScale;
            IsRunning = false;
            onFinished?.Invoke(gameObject);
        }
    }
}

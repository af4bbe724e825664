/*
 * Shows or hides every renderer under the hand, either at once or by fading their material alpha
 * in a coroutine over _fadeDuration. Each call stops any running fade first, so the last call
 * wins. IsVisible gives the requested state at once, even while a fade is still running.
 */
using System.Collections;
using UnityEngine;

namespace Pelberia.Common.Multiplayer.Avatars
{
    /// <summary>An avatar's hand, which shows while the hand is tracked (fading in and out unless told to switch at once).</summary>
    public class AvatarHand : MonoBehaviour
    {
        [SerializeField] private float _fadeDuration = 0.2f;

        private Coroutine _fade;

        public bool IsVisible { get; private set; } = true;

        public void SetHandVisibility(bool visible, bool instant)
        {
            IsVisible = visible;
            if (_fade != null)
            {
                StopCoroutine(_fade);
                _fade = null;
            }
            // A coroutine cannot run on an inactive object, and a zero duration would divide by
            // zero in Fade, so these cases switch directly.
            if (instant || !isActiveAndEnabled || _fadeDuration <= 0f)
            {
                SetRenderers(visible, 1f);
                return;
            }
            _fade = StartCoroutine(Fade(visible));
        }

        private IEnumerator Fade(bool visible)
        {
            // Renderers stay enabled for the whole fade; hidden ones are disabled only at the end,
            // with alpha set back to 1.
            SetRenderers(true, visible ? 0f : 1f);
            for (float t = 0f; t < _fadeDuration; t += Time.deltaTime)
            {
                // For example, with a duration of 0.2 s and t at 0.05 s, k is 0.25.
                float k = t / _fadeDuration;
                SetRenderers(true, visible ? k : 1f - k);
                yield return null;
            }
            SetRenderers(visible, 1f);
            _fade = null;
        }

        private void SetRenderers(bool shown, float alpha)
        {
            foreach (var renderer in GetComponentsInChildren<Renderer>(true))
            {
                renderer.enabled = shown;
                if (renderer.material != null)
                {
                    var color = renderer.material.color;
                    color.a = alpha;
                    renderer.material.color = color;
                }
            }
        }
    }
}

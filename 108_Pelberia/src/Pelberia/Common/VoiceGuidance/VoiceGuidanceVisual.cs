/*
 * Shows or hides this object's renderer to mirror whether a VoiceGuidancePlayer is playing or
 * loading. A coroutine searches the scene for a player every two seconds while none is held, and
 * until one is found the renderer is left as it is.
 */
using System.Collections;
using UnityEngine;


namespace Pelberia.Common.VoiceGuidance
{
    /// <summary>
    /// Attach to a cube to have it light up when voices are played.
    /// </summary>
    public class VoiceGuidanceVisual : MonoBehaviour
    {
        private VoiceGuidancePlayer _voiceGuidancePlayer;
        private Renderer _renderer;

        void Start()
        {
            _renderer = GetComponent<Renderer>();
            StartCoroutine(CheckForPlayer());
        }

        System.Collections.IEnumerator CheckForPlayer()
        {
            while (true)
            {
                if (_voiceGuidancePlayer == null)
                {
                    _voiceGuidancePlayer = FindObjectOfType<VoiceGuidancePlayer>();
                }

                // The loop never ends, so if the player is destroyed, a later replacement is
                // picked up within two seconds.
                yield return new WaitForSeconds(2f);
            }
        }

        void Update()
        {
            if (_voiceGuidancePlayer == null)
            {
                return;
            }
            _renderer.enabled = _voiceGuidancePlayer.IsPlayingOrLoading;
        }
    }
}

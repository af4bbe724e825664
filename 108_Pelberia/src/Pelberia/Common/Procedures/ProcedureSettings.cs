/*
 * Keeps the voice-guidance setting for procedures, setting it to its default on Awake and
 * announcing every guidance change through a static event.
 */
using System;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public class ProcedureSettings : MonoBehaviour
    {
        /// <summary> Default for: Whether to play voice guidance. </summary>
        private const bool PlayVoiceGuidanceDefault = true;

        /// <summary>
        /// Static, so listeners need no reference to an instance; it stays null until something
        /// subscribes, which is why it is invoked with a null check.
        /// </summary>
        public static Action<bool> GuidanceUpdated;

        public bool PlayVoiceGuidance { get; private set; }

        private void Awake()
        {
            ResetSettings();
        }

        public void ResetSettings()
        {
            ResetHighlightSettings();
        }

        public void UpdateGuidance(bool enable)
        {
            // Enabling restores the default instead of assigning true, so a changed default would
            // also apply here.
            if (enable)
                ResetHighlightSettings();
            else
                PlayVoiceGuidance = false;
            GuidanceUpdated?.Invoke(enable);
        }

        private void ResetHighlightSettings()
        {
            PlayVoiceGuidance = PlayVoiceGuidanceDefault;
        }
    }
}

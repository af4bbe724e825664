/*
 * Holds the settings for a procedure step that plays, pauses, resumes or stops an imported audio
 * clip, and names AudioConfigurationHandler as the type that carries the step out.
 */
using System;
using UnityEngine;
using Pelberia.Common.JsonEditor;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Pelberia.Common.Procedures
{
    [DisplayTitle("Play Audio", "PlayAudio")]
    public class AudioConfigurationAction : ConfigurationAction
    {
        [Tooltip("What should be done with the audio clip. Defaults to play.")]
        [JsonConverter(typeof(StringEnumConverter))]
        public ActionType Action = ActionType.Play;
        
        [Tooltip("Choose between the sound files you have imported")]
        [DisplayTitle("Audio clip")]
        [HideNullOption]
        public string ClipName = "";
        
        [Tooltip("Sound source object; 3D sound. Leave empty for no source; 2D sound.")]
        [DisplayTitle("Location")]
        public string Target;
        
        [RangeAndChange(0f, 1f, 0f)]
        [Tooltip("Adjust the volume for playing this audio clip.")]
        public float? Volume;

        [Advanced] [BoolDefaults(true, false, "True", "False")] [Tooltip("Make the audio repeat continually.")]
        public bool? Loop;

        [Advanced] [Tooltip("Number of times to repeat audio file before completing this action")] [RangeAndChange(0, int.MaxValue, 1f)]
        public int? PlayCount;

        [Advanced] [Tooltip("Should voice guidance momentarily be interrupted while playing this audio?")] [BoolDefaults(true, false, "True", "False")]
        public bool? InterruptGuidance;

        [Advanced] [Tooltip("Changes how fast the sound plays. Higher pitch = faster and higher.")] [RangeAndChange(0f, float.MaxValue, 1f)]
        public float? Pitch;

        [Advanced] [Tooltip("Makes the audio fade in and out. Fade-time in seconds.")] [RangeAndChange(0f, float.MaxValue, 1f)]
        public float? FadeDuration;

        public override ConfigurationActionType Type => ConfigurationActionType.Audio;
        
        public enum ActionType
        {
            Play,
            Pause,
            Resume,
            Stop,
        }

        public override Type GetHandler()
        {
            return typeof(AudioConfigurationHandler);
        }

        /// <summary>
        /// Reports a loop only when Loop is explicitly true, so null and false give the same
        /// answer.
        /// </summary>
        public override bool HasLoop()
        {
            return Loop == true;
        }
    }
}

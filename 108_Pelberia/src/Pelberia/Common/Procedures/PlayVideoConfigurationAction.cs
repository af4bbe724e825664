/*
 * Holds the JSON-serialized settings for a step that plays or stops a named video, with optional
 * start and end times, looping, mute and volume. Execution is delegated to
 * PlayVideoConfigurationHandler, returned by GetHandler. HasLoop reflects the Loop flag, and
 * CanProgress is false, so the step cannot be driven by external progress. ToString builds a
 * one-line summary for logging.
 */
using System;
using Newtonsoft.Json.Converters;
using Pelberia.Common.Procedures;
using Pelberia.Common.JsonEditor;
using Newtonsoft.Json;
using System.Text;
using Synergy.StateManager;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    [DisplayTitle("Play Video", "PlayVideo")]
    public class PlayVideoConfigurationAction: ConfigurationAction
    {
        public enum ActionType
        {
            Play,
            Stop
        }

        [HideNullOption]
        [Tooltip("Choose to play, or stop the video if it is still playing from a previous step.")]
        [JsonConverter(typeof(StringEnumConverter))]
        public ActionType? Action = ActionType.Play;
        
        [HideNullOption]
        [Tooltip("The target video")]
        public string Target;

        [Advanced]
        [RangeAndChange(0, float.MaxValue, 1)]
        [Tooltip("Set the video to start playing from a specific timestamp. (In seconds)")]
        public float? StartTime = default;
        
        [Advanced]
        [RangeAndChange(0, float.MaxValue, 1)]
        [Tooltip("Set the end time of the video, if you want it to end early at a specific timestamp. (In seconds)")]
        public float? EndTime = default;
        
        [Advanced]
        [BoolDefaults(true, false, "True", "False")]
        [Tooltip("Makes the video repeat continually.")]
        public bool? Loop = default;
        
        [BoolDefaults(true, false, "True", "False")]
        [Tooltip("Make the video play without sound.")]
        public bool? Mute = default;
        
        [RangeAndChange(0, 1, 0)]
        [Tooltip("Adjust the volume of the sound from the video.")]
        public float? Volume = default;

        public override ConfigurationActionType Type => ConfigurationActionType.PlayVideo;
        public override Type GetHandler()
        {
            return typeof(PlayVideoConfigurationHandler);
        }

        public override bool HasLoop()
        {
            // A null Loop counts as not looping.
            return Loop??false;
        }

        public override bool CanProgress => false;

        /// <summary>
        /// A single builder shared by all instances and reused by each ToString call.
        /// </summary>
        private static StringBuilder _sb = new StringBuilder();

        /// <summary>
        /// For Target "Intro", Play, no StartTime, EndTime 12.5 and Loop true this gives "
        /// (VideoConfigurationAction Intro Play 0 to 12.5 Loop True) "; a null EndTime prints
        /// "end".
        /// </summary>
        public override string ToString()
        {
            _sb.Clear();
            _sb.Append(" (VideoConfigurationAction ");
            _sb.Append(Target??"NULL");
            _sb.Append(" ");
            _sb.Append(Action);
            _sb.Append(" ");
            _sb.Append(StartTime??0);
            _sb.Append(" to ");
            _sb.Append(EndTime?.ToString()??"end");
            _sb.Append(" Loop ");
            _sb.Append(Loop??false);
            _sb.Append(") ");
            return _sb.ToString();
        }
    }
    
    
}

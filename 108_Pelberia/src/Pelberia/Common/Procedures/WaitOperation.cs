/*
 * Serialised procedure step that waits either for voice guidance to finish or for a set duration,
 * handled by WaitOperationHandler.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Pelberia.Common.JsonEditor;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    [DisplayTitle("Wait", "Wait")]
    public class WaitOperation : Operation
    {
        public enum WaitType
        {
            VoiceGuidance,
            Duration
        }

        [Tooltip("What to wait for; voice guidance to finish, or a set time.")]
        [JsonConverter(typeof(StringEnumConverter))]
        public WaitType? WaitFor;

        [RangeAndChange(0, float.MaxValue, 1)]
        [Tooltip("How long should the waiting last?")]
        public float? Duration;

        public override Type GetHandler()
        {
            return typeof(WaitOperationHandler);
        }

        /// <summary>
        /// Marks this step as one that completes without user input.
        /// </summary>
        public override bool AutoCompletes => true;
    }
}

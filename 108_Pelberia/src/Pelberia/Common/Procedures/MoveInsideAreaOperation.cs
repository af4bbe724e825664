/*
 * Describes a move-inside-area step: the object whose colliders form the area, whether the area
 * lies outside that target, and the completion trigger the handler checks.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Pelberia.Common.JsonEditor;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    [JsonEditor.DisplayTitle("Move Inside Area", "MoveInsideArea")]
    public class MoveInsideAreaOperation : Operation
    {
        [JsonEditor.HideNullOption]
        [Tooltip("Object containing the colliders to move inside.")]
        public string Target = "";

        [Tooltip("Inverts collider logic.")]
        [JsonEditor.BoolDefaults(true, false, "True", "False")]
        [JsonEditor.SortOrder(-3)]
        [JsonEditor.DisplayTitle("Area is outside target")]
        [JsonEditor.Advanced]
        public bool? InvertCollider = null;

        /// <summary>
        /// WhenOnePlayerHasCompleted shares WhenOnePlayerCompletes' value, so the two names compare
        /// equal.
        /// </summary>
        public enum CompletionTrigger
        {
            WhenOnePlayerCompletes, //default
            WhenAllPlayersHaveCompleted,
            OnEnter,
            OnExit,
            WhenOnePlayerHasCompleted = WhenOnePlayerCompletes
        }
        /// <summary>
        /// StringEnumConverter stores the trigger as its enum name rather than its number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        [JsonEditor.DisplayTitle("Completion trigger")]
        public CompletionTrigger OperationCompletionTrigger = CompletionTrigger.WhenOnePlayerCompletes;

        public override System.Type GetHandler()
        {
            return typeof(MoveInsideAreaOperationHandler);
        }
    }
}

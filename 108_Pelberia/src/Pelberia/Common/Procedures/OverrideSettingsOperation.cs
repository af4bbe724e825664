/*
 * Declares a procedure operation that is listed in the editor, has no settings of its own, and
 * hands execution to OverrideSettingsOperationHandler, whose main body is empty.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Pelberia.Common.Highlighting;
using Pelberia.Common.JsonEditor;
using Pelberia.Common.Multiplayer.Avatars;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    /// <summary>
    /// A deprecated placeholder operation, no actual functionality currently.
    /// </summary>
    [DisplayTitle("Override Settings - Deprecated - Does Nothing", "OverrideSettings")]
    public class OverrideSettingsOperation : Operation
    {

        public override Type GetHandler() => typeof(OverrideSettingsOperationHandler);

        /// <summary>
        /// Always true. Nothing in this operation waits for learner input.
        /// </summary>
        public override bool AutoCompletes => true;

    }
}

/*
 * Wraps a HighlightOverrideSettings value; Operation still declares a field of this type, marked
 * obsolete and hidden in the editor.
 */
using Pelberia.Common.Highlighting;
using Pelberia.Common.JsonEditor;
using UnityEngine.Serialization;

namespace Pelberia.Common.Procedures
{
    public class OperationOverrideSettings
    {
        [UnityEngine.Tooltip("Hightlight specific settings, allowing to adjust how and what highlight options to show.")]
        [DisplayTitle("Guidance settings")]
        public HighlightOverrideSettings HighlightOverrideSettings;
    }
}

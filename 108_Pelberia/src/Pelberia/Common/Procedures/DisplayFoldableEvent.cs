/*
 * Foldable display for an event configuration. On each quick update it refreshes a label showing
 * how often the event's UID is referenced under the Events dependency class.
 */
using Pelberia.Common.JsonEditor;
using TMPro;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public class DisplayFoldableEvent : DisplayFoldable
    {
        [SerializeField]
        private TMP_Text _refCountText;

        public override void QuickUpdate()
        {
            base.QuickUpdate();
            UpdateRefCount(_refCountText, (_tracker.Value as EventConfiguration)?.UID, ProcedureDependencies.DepClass.Events);
        }
    }
}

using System;
using System.Collections.Generic;
using Pelberia.Common.Procedures;
using TMPro;
using UnityEngine;

namespace Pelberia.Common.JsonEditor
{
    // not sure why we can't drag and drop this prefab with a monobehavior attached so we have to create one for every type
    public class DisplayErrorType : DisplayBase
    {
#pragma warning disable 0649
        [SerializeField]
        private TMP_Text _errorString;
#pragma warning restore 0649

        private bool ReportAnyType(Type arg)
        {
            return true;
        }

        public override bool IsTypeSupported(Type type, List<string> parentPrefix)
        {
            return true;
        }

        protected override void SetTracker(TypeInstanceTracker tracker)
        {
            base.SetTracker(tracker);
            // Prefers the display type's name and falls back to the runtime value type when no
            // display type is set.
            _errorString.text = "Unsupported type\n" + (_tracker.DisplayType?.Name ?? _tracker.ValueType.Name);
        }
    }
}

using Pelberia.Common.Procedures;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using BelvoTo.UnityUtil;

namespace Pelberia.Common.JsonEditor
{
    /**
     * Extension of SetActionRecord which will also rename the targetReferences that exist prior to this change
     * e.g.: target1.targets.0.target = /A to /Authordefined/B and have such code in the targetReferences: 'target1'
     * then we also update that reference, so it still points to the same thing
     */
    public class RenameTargetReferenceRecord : SetActionRecord
    {
        /// <summary>
        /// Undo address of the content configuration whose references are rewritten, three levels
        /// above the edited target field.
        /// </summary>
        private readonly List<string> _contentConfigAddress;

        // we expect this tracker to be the target field inside a right TargetReference
        public RenameTargetReferenceRecord(TypeInstanceTracker tracker, string newValue) : base(tracker, newValue)
        {
            if (tracker == null)
            {
                return;
            }

            if (tracker.Parent == null)
            {
                Debug.LogError("No parent to perform this action on");
                return;
            }

            var targetReferenceTracker = tracker.Parent?.Parent?.Parent;
            // The expected layout is target field, then TargetReference, then list, then
            // ContentConfiguration. Any other layout leaves the record invalid.
            if (targetReferenceTracker == null || targetReferenceTracker.ValueType != typeof(ContentConfiguration))
            {
                Debug.LogError("Expected to be called with a target field in a targetReference in a list in a contentConfiguration");
                return;
            }

            _contentConfigAddress = targetReferenceTracker.GetUndoIdChain();
            _valid = true;
        }
        
        public override void Do()
        {
            // References are renamed before the base set is applied, and Undo renames back in the
            // opposite direction.
            ChangeAllRefsNamedToNew(_oldValueJS, _newValueJS);
            base.Do();
        }

        public override void Undo()
        {
            ChangeAllRefsNamedToNew(_newValueJS, _oldValueJS);
            base.Undo();
        }
        
        private object ChangeAllRefsNamedToNew(string oldValueJs, string newValueJs)
        {
            var cc = _undoStack.GetObjectFromAddress(_contentConfigAddress) as ContentConfiguration;
            var oldVal = NormalizeValueJs(oldValueJs);
            var newVal = NormalizeValueJs(newValueJs);
            
            // change any targetReference affected by this change e.g.: target1.targets.0.target = /A to /Authordefined/B
            foreach (var tr in cc.TargetReferences)
            {
                // The references are changed in place on the live objects, outside the undo
                // stack's set mechanism.
                tr.Target = UpdateSingleReference(tr.Target, oldVal, newVal);
            }

            // do the same for all colliders
            foreach (var collider in cc.ColliderDescriptions)
            {
                collider.Target = UpdateSingleReference(collider.Target, oldVal, newVal);
            }
            
            return cc;
        }

        private string UpdateSingleReference(string singleVal, string oldVal, string newVal)
        {
            // A rename from or to null leaves the reference untouched.
            if (oldVal == null || newVal == null)
            {
                return singleVal;
            }

            singleVal = singleVal.NormalizeTargetValue();
            
            if (singleVal == null)
            {
                return singleVal;
            }

            // Appending "/" on both sides matches whole path segments only. "/A" matches "/A" and
            // "/A/x" but not "/AB".
            if ((singleVal + "/").StartsWith(oldVal + "/"))
            {
                // /name/sub --> /newName/sub
                return newVal + singleVal.Substring(oldVal.Length);
            }

            // leave as-is
            return singleVal;
        }

        private string NormalizeValueJs(string valueJs)
        {
            // The stored value is a JSON string, so it is decoded back to a raw string before
            // normalizing.
            string rawKey = valueJs != null ? (string)JsonHelper.FromJson(valueJs, typeof(string), _undoStack.DeserializeSettings) : null;
            return rawKey.NormalizeTargetValue();
        }
    }
}

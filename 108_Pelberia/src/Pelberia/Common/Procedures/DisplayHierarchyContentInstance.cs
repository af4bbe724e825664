/*
 * Lists, as a content instance's children in the hierarchy view, the transforms directly under the
 * live GameObject that ProcedureHierarchy resolves for it. Resolution errors are stored on the
 * tracker, which SetTracker shows in the optional error text, and they produce an empty list.
 */
using Pelberia.Common.JsonEditor;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public class DisplayHierarchyContentInstance : DisplayFoldable
    {
        [SerializeField] private TMP_Text _errorHolder;
        private ProcedureHierarchy _procedureHierarchy;
        private string _errorMsg;

        protected override void SetTracker(TypeInstanceTracker tracker)
        {
            base.SetTracker(tracker);
            if (_errorHolder != null)
            {
                _errorHolder.text = tracker.ErrorMsg;
            }
        }

        public override List<System.Object> GetCustomChildList(System.Object value, TypeInstanceTracker tracker, out TypeInstanceTracker.TrackerInitFunc trackerInitFunc)
        {
            trackerInitFunc = null;

            // The ProcedureHierarchy comes from the tracker's window and is cached after the first
            // lookup.
            if (_procedureHierarchy == null)
            {
                _procedureHierarchy = tracker.Window.GetComponent<ProcedureHierarchy>();
            }

            var ret = new List<object>();

            var instance = value as ContentInstance;

            var go = _procedureHierarchy.InstanceToObject(instance, out _errorMsg);
            tracker.ErrorMsg = _errorMsg;
            if (_errorMsg != null)
            {
                Debug.Log("Got errorMsg " + _errorMsg);
                return ret;
            }

            // A null object with no error, as before the live player is ready, also yields an
            // empty list; only immediate children are added.
            if (go != null)
            {

                foreach (Transform child in go.transform)
                {
                    ret.Add(child);
                }

            }

            return ret;
        }
    }
}

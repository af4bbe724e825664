/*
 * Indexes a procedure's content instances by alias and maps an instance to its live GameObject for
 * the hierarchy view. RefreshProcedure rebuilds the alias index, and InstanceToObject needs that
 * index built first, since an alias missing from it is reported as unknown. An instance resolves
 * only when its alias is non-empty and held by exactly one instance, and the live player's
 * reference manager has an object for its UID. Editor references are found lazily from the parent
 * JsonEditWindow, and RefreshHierarchy pushes new data to that window and redraws it.
 */
using Pelberia.Common.JsonEditor;
using System.Collections.Generic;
using System.Linq;
using Synergy.SynergyAppState;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public class ProcedureHierarchy : MonoBehaviour
    {
        private Procedure _procedure;
        private readonly Dictionary<string, List<ContentInstance>> _aliasToInstance = new Dictionary<string, List<ContentInstance>>();
        
        private JsonEditWindow _window;
        private JsonEditorManager _manager;
        private ProcedureEditor _procedureEditor;

        public void RefreshProcedure(Procedure procedure, bool force = false)
        {
            GetEditorRef();

            // The index is rebuilt only for a different procedure or when force is set.
            if (procedure == _procedure && !force)
                return;

            Debug.Log("Refresh of procedure " + force);

            _procedure = procedure;

            // Clearing first keeps aliases from a previous procedure out of the index; null
            // configuration or instance lists count as empty.
            _aliasToInstance.Clear();


            foreach (var config in _procedure.ContentConfigurations ?? new List<ContentConfiguration>())
            {
                foreach (var instance in config.Instances ?? new List<ContentInstance>())
                {
                    var alias = instance.Alias;
                    if (!string.IsNullOrEmpty(alias))
                    {
                        List<ContentInstance> list;
                        if (!_aliasToInstance.TryGetValue(alias, out list))
                        {
                            list = new List<ContentInstance>();
                            _aliasToInstance[alias] = list;
                        }
                        // Repeated aliases accumulate: two instances aliased "Door" give a list of
                        // two, which InstanceToObject reports as a duplicate.
                        list.Add(instance);
                    }
                }
            }
        }

        public void RefreshHierarchy(ElementsParent elementsParent)
        {
            GetEditorRef();
            
            // The new data is set before the forced refresh so the redraw uses it.
            _window.UpdateData(elementsParent);
            _window.ForceRefresh();
        }

        private void GetEditorRef()
        {
            // Resolution runs while _procedureEditor is null, so it repeats on each call if the
            // manager has no ProcedureEditor.
            if (_procedureEditor == null)
            {
                _window = GetComponentInParent<JsonEditWindow>();
                _manager = _window.Manager;
                _procedureEditor = _manager.GetComponent<ProcedureEditor>();
            }
        }

        public GameObject InstanceToObject(ContentInstance instance, out string errorMsg)
        {
            GetEditorRef();

            var livePlayer = _procedureEditor?.CurrentLivePlayer;
            errorMsg = null;

            // Resolves only once the player has its content (TransitioningIncoming or later);
            // earlier modes, or a missing player or state, return null with no error message.
            if (livePlayer != null && livePlayer.State != null && livePlayer.State.Mode.Value >= ProcedurePlayerMode.TransitioningIncoming)
            {
                // should be initialized by now, hopefully
                var referenceManager = livePlayer.ReferenceManager;

                string alias = instance.Alias;
                if (string.IsNullOrEmpty(alias))
                {
                    errorMsg = "Empty Alias";
                    return null;
                }
                List<ContentInstance> list;
                if (_aliasToInstance.TryGetValue(alias, out list))
                {
                    if (list.Count > 1)
                    {
                        errorMsg = $"Duplicate alias \"{alias}\"";
                    }
                    else if (list.Count < 1)
                    {
                        errorMsg = $"Missing alias \"{alias}\"";
                    }
                    else
                    {
                        // The lookup uses the UID without its prefix.
                        var go = referenceManager.GetGameObject(ProcedureIDSet.RemovePrefix(instance.UID));
                        if (go == null)
                        {
                            errorMsg = $"No live alias \"{alias}\"";
                            return null;
                        }

                        return go;
                    }
                }
                else
                {
                    errorMsg = $"Unknown alias \"{alias}\"";
                }
            }
            else
            {
                Debug.Log("LivePlayer NULL");
            }

            // Duplicate, missing and unknown aliases reach this return with errorMsg set; the
            // not-ready case leaves it null.
            return null;
        }

    }
}

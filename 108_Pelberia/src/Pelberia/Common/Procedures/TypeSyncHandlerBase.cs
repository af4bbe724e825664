/*
 * Forms the base for editor handlers that keep a procedure's edit view in step with one data type.
 * Subclasses get virtual hooks for selection, refresh, delete, insert, validation, time adjustment
 * and camera focus, and most are empty by default. TypeSyncHandler<T> casts the untyped values to
 * T and forwards them to typed On* hooks. The static GetEditableTime walks an object chain from
 * the root to the edited item and fills a DetailedStateTarget, with each Add*Address helper
 * writing part of it. The Validate* helpers resolve reference ids through the live player's
 * ReferenceManager and return an error message, or null when the value is valid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Pelberia.Common.JsonEditor;
using Pelberia.Common.Undo;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public abstract class TypeSyncHandlerBase
    {
        /// <summary>
        /// Shared edit-view sync, used to reach the live player and to set or clear the current
        /// transform manipulation.
        /// </summary>
        protected readonly ProcedureEditViewSync Sync;
        
        /// <summary>
        /// A chain must contain at least one object of these types, or of a subclass, before
        /// GetEditableTime returns a target.
        /// </summary>
        private static List<Type> _validTargets = new List<Type>() {typeof(Procedure), typeof(Operation), typeof(Step), 
            typeof(StepGroup), typeof(ConfigurationAction), typeof(List<ConfigurationAction>)};
        
        /// <summary>
        /// Only fields with these LocalIds are treated as holding a scene object reference id by
        /// GetReferenceFromField.
        /// </summary>
        private static readonly string[] ReferenceNames = new[] {"Target", "Tool", "Object", "Parent", "Destination", "Source"};

        public abstract Type HandledType { get; }
        
        protected TypeSyncHandlerBase(ProcedureEditViewSync sync)
        {
            Sync = sync;
        }

        public virtual void Select(TypeInstanceTracker tracker, List<TypeInstanceTracker> typeInstanceTrackers)
        {
        }

        public virtual void RefreshSelect(TypeInstanceTracker handlerSelection, List<TypeInstanceTracker> selectedChildren)
        {
        }
        
        public virtual void Refresh(object updatedObject, DetailedStateTarget timeTarget)
        {
            // default does nothing
        }

        public virtual void PreDelete(List<object> parentChain, object deletedObject)
        {
            // default does nothing
        }

        public virtual void PostDelete(List<object> parentChain, object deletedObject)
        {
            // default does nothing
        }

        public virtual void AddNew(InsertOrDeleteAction action, List<object> parentChain, int index, object addedObject)
        {
            // default does nothing
        }

        public virtual bool ChildChanged(object parentObject, DetailedStateTarget targetTime)
        {
            // default does nothing
            return false;
        }

        /// <summary>
        /// Contract for all validators: null means valid, and any string is the error message.
        /// </summary>
        public virtual string Validate(TypeInstanceTracker displayTracker)
        {
            // default always returns valid
            return null;
        }
        
        /// <summary>
        /// Creates a <see cref="DetailedStateTarget"/> with current timeline and targetted <see cref="Step"/>,
        /// <see cref="Operation"/> or event coordinates.
        /// </summary>
        public static DetailedStateTarget GetEditableTime(List<object> objectChain, bool preTime = false)
        {
            // The target is created up front, but it is returned only when the chain is non-empty
            // and contains a valid type.
            var target = new DetailedStateTarget();

            if (objectChain == null || objectChain.Count == 0)
            {
                Debug.Log("Trying to find target from empty object chain ");
                return null;
            }
            
            // check whether target has one of the types targeted by the time editor
            bool hasValidTarget = false;
            // Any element of the chain counts, so a root Procedure alone lets the chain pass even
            // when the leaf is of another type.
            foreach (var obj in objectChain)
            {
                if (_validTargets.Any(t => t.IsAssignableFrom(obj.GetType())))
                {
                    hasValidTarget = true;
                    break;
                }
            }
            if (!hasValidTarget)
            {
                return null;
            }
            
            List<ProcedurePlayer.EventAddress> flattenedEvents = new List<ProcedurePlayer.EventAddress>();

            // Starts at 1 because each element is classified against its parent at i-1, so element
            // 0 only serves as a parent. Later elements overwrite fields set by earlier ones, so
            // the deepest match decides the finer coordinates. For a chain such as Procedure,
            // List<StepGroup>, StepGroup, List<Step>, Step, List<Operation>, Operation, the plain
            // lists match no branch. StepGroup sets Main and its index, Step sets GuidanceShown
            // and its index, and the Operation sets its index with phase Performed, or
            // PreValidation when it is last and preTime is set.
            for (int i = 1; i < objectChain.Count; i++)
            {
                var parent = objectChain[i - 1];
                var current = objectChain[i];
                if (current == null)
                {
                    continue;
                }

                var currentType = current.GetType();
                // Only the last element, and only with preTime, is placed before its effect; every
                // ancestor keeps its performed or after phase.
                bool atEnd = preTime && i == objectChain.Count - 1;

                // Operations and actions are matched with IsAssignableFrom to accept subclasses
                // and also receive the grandparent at i-2. The other branches require the exact
                // type.
                if (typeof(Operation).IsAssignableFrom(currentType))
                {
                    AddOperationAddress(target, parent, objectChain[i - 2], current, atEnd);
                }
                else if (currentType == typeof(Step))
                {
                    AddStepAddress(target, parent, current);
                }
                else if (currentType == typeof(StepGroup))
                {
                    AddStepGroupAddress(target, parent, current);
                }
                else if (currentType == typeof(List<EventGroup>))
                {
                    target.Timeline = TimelineType.Event;
                    target.StepGroupIndex = -1;
                    flattenedEvents = ProcedurePlayer.GetFlattenedEventGroupsAndEvents((List<EventGroup>) current);
                }
                else if (currentType == typeof(EventGroup))
                {
                    AddEventGroupAddress(target, parent, current);
                }
                else if (currentType == typeof(List<EventConfiguration>))
                {
                    target.Timeline = TimelineType.Event;
                    target.StepGroupIndex = -1;
                }
                else if (currentType == typeof(EventConfiguration))
                {
                    // flattenedEvents stays empty unless a List<EventGroup> appeared earlier in
                    // the chain, in which case StepGroupIndex becomes -1.
                    AddEventConfigurationAddress(target, flattenedEvents, current);
                }
                else if (currentType == typeof(List<EventStep>))
                {
                    // default to operations
                    target.EventPhase = EventPhase.Step;
                    target.StepIndex = 0;
                    target.StepPhase = StepPhase.None;
                }
                else if (currentType == typeof(EventStep))
                {
                    AddEventStepAddress(target, parent, current);
                }
                else if (currentType == typeof(List<ConfigurationAction>))
                {
                    AddActionListAddress(target, parent, current, atEnd);
                }
                else if (typeof(ConfigurationAction).IsAssignableFrom(currentType))
                {
                    AddActionAddress(target, parent, objectChain[i - 2], current, atEnd);
                }

            }

            return target;
        }

        /// <summary>
        /// Validates an event or EventGroup reference
        /// </summary>
        protected string ValidateEventOrEventGroupId(string eventOrEventGroupId)
        {
            var procedurePlayer = Sync.Editor.CurrentLivePlayer;
            var eventConfiguration = procedurePlayer.GetEventConfigurationById(eventOrEventGroupId);
            var eventGroup = procedurePlayer.GetEventGroupById(eventOrEventGroupId);
            if (eventConfiguration == null && eventGroup == null)
            {
                return $"Neither event nor EventGroup with ID '{eventOrEventGroupId}' found";
            }

            return null;
        }

        /// <summary>
        /// Validates a reference to a renderer (field pointing to a GameObjects, which has a Renderer attached to it)
        /// and returns the renderer.
        /// </summary>
        /// <param name="tracker">Tracker to search in</param>
        /// <param name="fieldName">Name of the field containing the reference</param>
        /// <param name="renderer">The renderer, if found</param>
        /// <param name="mandatory">Whether a reference is mandatory</param>
        protected string ValidateRendererReference(TypeInstanceTracker tracker, string fieldName, out Renderer renderer, bool mandatory = true)
        {
            // Reference errors are returned unchanged. The renderer check runs only when the
            // reference passed and resolved, so an empty optional field yields null with renderer
            // left null.
            renderer = null;
            var referenceCheck = ValidateReferenceField(tracker, fieldName, out var go, mandatory);
            if (referenceCheck == null && go != null)
            {
                renderer = go.GetComponent<Renderer>();
                if (renderer == null)
                {
                    var targetTracker = tracker.FindChildNamed(fieldName);
                    return $"Field {targetTracker.DisplayName} ({go.name}) exists, but doesn't have a renderer";
                }
            }
            return referenceCheck;
        }

        /// <summary>
        /// Validates whether a subMesh number points into the list of materials of a renderer
        /// </summary>
        /// <returns></returns>
        protected string ValidateSubmeshCount(TypeInstanceTracker tracker, string fieldName, Renderer renderer)
        {
            // Without a renderer there is nothing to compare, so a failed reference is not
            // reported a second time here.
            if (renderer == null)
            {
                return null;
            }
            var materialIndexTracker = tracker.FindChildNamed(fieldName);
            if (materialIndexTracker == null)
            {
                Debug.Log("ValidateSubmeshCount " + fieldName + " not found");
                return null;
            }
            // A null field value counts as material index 0.
            int materialIndex = (int?)materialIndexTracker.Value ?? 0;

            int sharedMaterialsCount = renderer?.sharedMaterials.Length ?? 0;
            
            if (sharedMaterialsCount == 0)
            {
                return "No materials on renderer " + renderer.name;
            }  
            // The valid range is 0 to count-1; with 3 shared materials, index 2 passes and index 3
            // is rejected.
            if (materialIndex < 0 || materialIndex >= sharedMaterialsCount)
            {
                return fieldName + " outside number of materials on " + renderer.name;
            }

            return null;
        }

        /// <summary>
        /// Validates a reference to another game object.
        /// </summary>
        /// <param name="tracker">Tracker to search in</param>
        /// <param name="fieldName">Name of the field containing the reference</param>
        /// <param name="go">The GameObject, if found</param>
        /// <param name="mandatory">Whether a reference is mandatory</param>
        protected string ValidateReferenceField(TypeInstanceTracker tracker, string fieldName, out GameObject go, bool mandatory = true)
        {
            go = null;
            var targetTracker = tracker.FindChildNamed(fieldName);
            // A type without this field is treated as valid.
            if (targetTracker == null)
            {
                // field isn't there, nothing to validate
                return null;
            }
            // The value is read after RefreshValue, and DisplayName falls back to the field name
            // for the messages.
            targetTracker.RefreshValue();
            var targetName = targetTracker.DisplayName ?? fieldName;
            var targetId = targetTracker.Value as string;
            // Empty or whitespace ids are an error only when mandatory; each error is both logged
            // and returned.
            if (String.IsNullOrWhiteSpace(targetId))
            {
                if (mandatory)
                {
                    var message = $"No {targetName} selected";
                    Debug.LogWarning(message);
                    return message;
                }
                return null;
            }
            // GetValidityOfReference is treated as returning null on success with go filled in;
            // any other result means the id did not resolve.
            if (Sync.Editor.CurrentLivePlayer.ReferenceManager.GetValidityOfReference(targetId, out go) != null)
            {
                var message = $"{targetName} {targetId} could not be found";
                Debug.LogWarning(message);
                return message;
            }

            return null;
        }

        /// <summary>
        /// Resolves the tracker's own value only when its LocalId is in ReferenceNames. Empty or
        /// unresolved ids give null without logging.
        /// </summary>
        protected GameObject GetReferenceFromField(TypeInstanceTracker tracker)
        {
            if (!ReferenceNames.Contains(tracker.LocalId))
            {
                return null;
            }

            tracker.RefreshValue();
            var target = tracker.Value as string;
            if (String.IsNullOrWhiteSpace(target))
            {
                return null;
            }

            if (Sync.Editor.CurrentLivePlayer.ReferenceManager.GetValidityOfReference(target, out var go) == null)
            {
                return go;
            }

            return null;
        }

        /// <summary>
        /// Targets the first action of a list, with index 0 and phase 0. For operations, the enter
        /// and exit lists set OperationPhase, and the OnProgressActions of transform, rotate and
        /// move operations map to the main-operation phases. On the event timeline, enter and exit
        /// lists set EventPhase, and a list equal to a step's AfterActions sets that step with
        /// EventAfterActions. Lists are compared by reference.
        /// </summary>
        private static void AddActionListAddress(DetailedStateTarget target, object parent, object list, bool preTime)
        {
            target.ActionIndex = 0;
            target.ActionPhase = 0;

            if (parent is Operation operation)
            {
                if (operation.OnEnterActions == list)
                {
                    target.OperationPhase = OperationPhase.OnEnterActions;
                }
                else if (operation.OnExitActions == list)
                {
                    target.OperationPhase = OperationPhase.OnExitActions;
                }
                else if (operation is TransformOperation transformOperation && transformOperation.OnProgressActions == list
                         || operation is RotateObjectOperation rotateObjectOperation && rotateObjectOperation.OnProgressActions == list
                         || operation is MoveObjectOperation moveObjectOperation && moveObjectOperation.OnProgressActions == list)
                {
                    if (preTime)
                    {
                        target.OperationPhase = OperationPhase.MainOperationStarting;
                    }
                    else
                    {
                        target.OperationPhase = OperationPhase.MainOperationReady;
                    }
                }
            }
            else
            {
                // Runs only on the Event timeline, so an EventConfiguration parent under any other
                // timeline changes nothing.
                if (target.Timeline == TimelineType.Event && parent is EventConfiguration eventConfiguration)
                {
                    if (eventConfiguration.OnEnterActions == list)
                    {
                        target.EventPhase = EventPhase.OnEnterActions;
                    }
                    else if (eventConfiguration.OnExitActions == list)
                    {
                        target.EventPhase = EventPhase.OnExitActions;
                    }
                    else
                    {
                        for (int i = 0; i < eventConfiguration.Steps.Count; i++)
                        {
                            if (eventConfiguration.Steps[i].AfterActions == list)
                            {
                                target.StepIndex = i;
                                target.StepPhase = StepPhase.EventAfterActions;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// ActionPhase 0 places the time before the action and 1 after it. An action missing from
        /// its parent falls back to the first action at phase 0.
        /// </summary>
        private static void AddActionAddress(DetailedStateTarget target, object parent, object parentParent, object action, bool preTime)
        {
            target.ActionPhase = preTime ? 0f : 1f;
            target.ActionIndex = FindInList<ConfigurationAction>(parent, action);
            if (target.ActionIndex < 0) {
                target.ActionIndex = 0;
                target.ActionPhase = 0f;
                Debug.Log("Could not find action " + action.GetType().Name + " in parent list");
            }
            
            // On the event timeline the grandparent decides the phase: the enter or exit list of
            // an EventConfiguration, or any list under an EventStep, which is taken as its
            // after-actions.
            if (target.Timeline == TimelineType.Event && target.ActionIndex >= 0)
            {
                var eventConfiguration = parentParent as EventConfiguration;
                var eventStep = parentParent as EventStep;

                if (eventConfiguration?.OnEnterActions == parent)
                {
                    target.EventPhase = EventPhase.OnEnterActions;
                }
                else if (eventConfiguration?.OnExitActions == parent)
                {
                    target.EventPhase = EventPhase.OnExitActions;
                }
                else if (eventStep != null)
                {
                    target.StepPhase = StepPhase.EventAfterActions;
                }
                else
                {
                    Debug.Log("Could not find action " + action.GetType().Name + " in parent list");
                }
            }
        }

        private static void AddOperationAddress(DetailedStateTarget target, object parent, object parentParent, object operation, bool preTime)
        {
            // An index of -1 leaves OperationPhase as set by earlier chain elements.
            target.OperationIndex = FindInList<Operation>(parent, operation);
            if (target.OperationIndex >= 0)
            {
                target.OperationPhase = preTime ? OperationPhase.PreValidation : OperationPhase.Performed;
            }

            // StepPhase depends on the timeline already set by earlier elements; with timeline
            // None, only a warning is logged.
            if (target.Timeline == TimelineType.Main)
            {
                target.StepPhase = StepPhase.GuidanceShown;
            }
            else if (target.Timeline == TimelineType.Event)
            {
                target.StepPhase = StepPhase.EventOperations;
            }
            else
            {
                Debug.LogWarning("Cannot find address of operation in timeline None");
            }
        }

        private static void AddStepAddress(DetailedStateTarget target, object parent, object step)
        {
            target.StepPhase = StepPhase.GuidanceShown;
            target.StepIndex = FindInList<Step>(parent, step);
        }

        private static void AddEventStepAddress(DetailedStateTarget targetTime, object parent, object step)
        {
            targetTime.EventPhase = EventPhase.Step;
            targetTime.StepPhase = StepPhase.None;
            targetTime.StepIndex = FindInList<EventStep>(parent, step);
        }

        private static void AddStepGroupAddress(DetailedStateTarget targetTime, object parent, object group)
        {
            targetTime.Timeline = TimelineType.Main;
            targetTime.StepGroupIndex = FindInList<StepGroup>(parent, group);
        }


        /// <summary>
        /// StepGroupIndex is a position in the flattened list of groups and events, not in the raw
        /// list. eventGroup stays null when the parent is not a List&lt;EventGroup&gt; or lacks the
        /// group, and FindIndex then searches for an entry with a null EventGroup.
        /// </summary>
        private static void AddEventGroupAddress(DetailedStateTarget targetTime, object parent, object group)
        {
            EventGroup eventGroup = null;
            if (parent is List<EventGroup> eventGroups)
            {
                eventGroup = eventGroups.FirstOrDefault(g => g == group);
            }
            var flattenedEvents = ProcedurePlayer.GetFlattenedEventGroupsAndEvents(parent as List<EventGroup>);
            targetTime.Timeline = TimelineType.Event;
            targetTime.StepGroupIndex = flattenedEvents.FindIndex(e => e.EventGroup == eventGroup);
        }

        private static void AddEventConfigurationAddress(DetailedStateTarget target, List<ProcedurePlayer.EventAddress> flattenedEvents, object evt)
        {
            target.Timeline = TimelineType.Event;
            // A null flattened list yields -1.
            target.StepGroupIndex = flattenedEvents?.FindIndex(e => e.EventConfiguration == evt) ?? -1;
        }
        
        /// <summary>
        /// Returns the IndexOf position of o in the parent list, or -1. A wrong parent or element
        /// type is also logged, while an element that is simply missing is not.
        /// </summary>
        private static int FindInList<T>(object parent, object o) where T : class
        {
            var list = parent as List<T>;
            var t = o as T;
            if (list == null || t == null)
            {
                Debug.Log($"Types not as expected {typeof(T)} : {o.GetType()} parent {parent.GetType()}");
                return -1;
            }
            var index = list.IndexOf(t);
            if (index < 0)
            {
                return -1;
            }
            return index;
        }
        
        /// <summary>
        /// Reduces the selected trackers to their LocalIds for the string overload that subclasses
        /// override.
        /// </summary>
        public void ModifyTime(DetailedStateTarget targetTime, List<TypeInstanceTracker> selectedChildren, bool preTime)
        {
            // extract children names from typeinstances
            var childNames = selectedChildren.Select(entry => entry.LocalId).ToList();
            ModifyTime(targetTime, childNames, preTime);
        }

        public virtual void ModifyTime(DetailedStateTarget targetTime, List<string> childNames, bool preTime)
        {
        }

        public virtual ActionRecord UpgradeSetAction(ActionRecord oldRecord, List<string> handledNames, object handledObject, object newValue, List<string> childNames)
        {
            return null;
        }

        /// <summary>
        /// Creates a list of components which focus cameras should look at.
        /// </summary>
        public virtual List<Component> ListFocusObjects(TypeInstanceTracker handlerSelection, List<TypeInstanceTracker> selectedChildren)
        {
            return null;
        }
    }

    /// <summary>
    /// Bridges the untyped hooks to typed ones. Each override casts with as T, so a value of
    /// another type reaches its On* hook as null. Where the base is called, it runs before the
    /// typed hook.
    /// </summary>
    public class TypeSyncHandler<T> : TypeSyncHandlerBase where T : class
    {
        protected TypeSyncHandler(ProcedureEditViewSync sync) : base(sync)
        {

        }

        public override Type HandledType => typeof(T);

        public override void Select(TypeInstanceTracker tracker, List<TypeInstanceTracker> selectedChildren)
        {
            OnSelect(tracker, tracker.Value as T, selectedChildren);
        }

        public override void RefreshSelect(TypeInstanceTracker tracker, List<TypeInstanceTracker> selectedChildren)
        {
            OnRefreshSelect(tracker, tracker.Value as T, selectedChildren);
        }

        public override void ModifyTime(DetailedStateTarget targetTime, List<string> childNames, bool preTime)
        {
            base.ModifyTime(targetTime, childNames, preTime);
            OnModifyTime(targetTime, childNames, preTime);
        }
        
        public override void Refresh(object updatedObject, DetailedStateTarget timeTarget)
        {
            base.Refresh(updatedObject, timeTarget);
            OnRefresh(updatedObject as T, timeTarget);
        }

        public override void PostDelete(List<object> parentChain, object deletedObject)
        {
            base.PostDelete(parentChain, deletedObject);
            OnPostDelete(parentChain, deletedObject as T);
        }

        public override void AddNew(InsertOrDeleteAction action, List<object> parentChain, int index, object addedObject)
        {
            base.AddNew(action, parentChain, index, addedObject);
            OnAddNew(action, parentChain, index, addedObject as T);
        }

        protected virtual void OnSelect(TypeInstanceTracker tracker, T value, List<TypeInstanceTracker> selectedChildren)
        {
        }
        
        protected virtual void OnRefreshSelect(TypeInstanceTracker tracker, T value, List<TypeInstanceTracker> selectedChildren)
        {
        }

        protected virtual void OnModifyTime(DetailedStateTarget targetTime, List<string> childNames, bool preTime)
        {
        }
        
        protected virtual void OnRefresh(T updatedObject, DetailedStateTarget timeTarget)
        {
        }

        protected virtual void OnPostDelete(List<object> parentChain, T deletedObject)
        {
        }

        protected virtual void OnAddNew(InsertOrDeleteAction action, List<object> parentChain, int index, T addedObject)
        {
        }
    }
}

using Newtonsoft.Json;
using Photon.Realtime;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using BelvoTo;
using BelvoTo.UnityUtil;

namespace Pelberia.Common.Procedures
{

   [Serializable]
    public class StateTarget
    {
        #region Fields
        //Default values of '-1' are meant to be invalid placeholders.
        public int StepGroup = -1;
        public int Step = -1;
        public List<int> OperationsCompleted = new List<int>();
        #endregion

        #region (C)Tor(s)
        public StateTarget()
        {

        }

        public StateTarget(StateTarget old)
        {
            StepGroup = old.StepGroup;
            Step = old.Step;
            OperationsCompleted = new List<int>(old.OperationsCompleted);
        }

        public StateTarget(int stepGroup, int step)
        {
            StepGroup = stepGroup;
            Step = step;
            OperationsCompleted = new List<int>();
        }

        public StateTarget(int stepGroup, int step, List<ProcedurePlayerState.OperationHandlerPointer> handlers) : this(stepGroup, step)
        {
            foreach (var opHandler in handlers ?? new List<ProcedurePlayerState.OperationHandlerPointer>())
            {
                if (opHandler.OperationHandler.IsCompleted)
                {
                    OperationsCompleted.Add(opHandler.OperationIndex);
                }
            }
        }
        #endregion

        
        #region Comparison Operations

        public static bool operator ==(StateTarget a, StateTarget b)
        {
            // Comparing a and b with == here would recurse, so nulls are handled by reference
            // equality instead.
            if (a is not null && b is not null) //have to check for null first, otherwise it will just return true for everything
                return a.StepGroup == b.StepGroup && a.Step == b.Step;
            else
                return  Object.ReferenceEquals(a, b); //leave other == comparisons alone.
                
        }

        public static bool operator !=(StateTarget a, StateTarget b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Returns true when this position comes before the target or can be reached from it. On
        /// the same step, every completed operation must also be completed in the target. With
        /// mustBeless set, the target must also have strictly more operations completed. For
        /// example, {1} reaching {1,2} is true, and {1} reaching {1} is false.
        /// </summary>
        public bool CanProgressToTarget(StateTarget target, bool mustBeless = false)
        {
            //if step group is lower, return true
            if (StepGroup < target.StepGroup)
            {
                return true;
            }
            //if the same: next check step
            else if (StepGroup == target.StepGroup)
            {
                var finalStep = Step < target.Step;
                
                //if the step is lower, return true
                if (finalStep)
                {
                    return true;
                }
                //if the steps are the same
                else if (Step == target.Step && OperationsCompleted.All(o => target.OperationsCompleted.Contains(o)))
                {
                    if (!mustBeless)
                    {
                        return true; //return truthfully.
                    }
                    //If the runner is less than the target, return truthfully.
                    else if (target.OperationsCompleted.Count > OperationsCompleted.Count)
                    {
                        return true;
                    }
                }
            }
            
            return false;
        }

        public static bool operator >=(StateTarget a, StateTarget b)
        {
            //If we return false, that means we can progress to it. Otherwise, it's less, and it's greater/equal to.
            return !a.CanProgressToTarget(b, true);
        }

        public static bool operator <=(StateTarget a, StateTarget b)
        {
            //if the target is NOT less than/equal to, return that.
            //ex: A is 11, B is 10, AB <= A should be false.
            return !b.CanProgressToTarget(a, true); //return false if you cannot get to it.
        }

        public static bool operator >(StateTarget a, StateTarget b)
        {
            //if are greater than or equal to... AND!!!! they're not exact equals!!!!
            return (a >= b) && !a.ExactEquals(b);
        }

        public static bool operator <(StateTarget a, StateTarget b)
        {
            return (a <= b) && !a.ExactEquals(b); //if the stateTarget is exactly equal to it, the other ops should still work, but this one should not.
        }

        public bool ExactEquals(StateTarget state)
        {
            if (this != state) return false; //first check the state targets.
            // Order matters here, so the same operations completed in a different order are not
            // ExactEquals.
            if (OperationsCompleted.Count != state.OperationsCompleted.Count) return false; //then check the lengths of the op arrays.
            for (int i = 0; i < OperationsCompleted.Count; i++) //check each opIndex, if anyone's not the same, return false.
            {
                if (OperationsCompleted[i] != state.OperationsCompleted[i]) return false;
            }

            return true;
        }
        #endregion

        #region Methods

        public string SerializeStateTarget()
        {
            return JsonHelper.ToJson(this, false, TypeNameHandling.Auto);
        }
        
        public static StateTarget DeserializeStateTarget(string stateTarget)
        {
            // A null or empty string gives null instead of a default target.
            if (string.IsNullOrEmpty(stateTarget))
                return null;
            return JsonHelper.FromJson<StateTarget>(stateTarget);
        }
        #endregion

        #region Util

        public override string ToString()
        {
            return StepGroup.ToString() + ":" + Step.ToString() + ": {" + OperationsCompleted.ToStringFull() + "}";
        }

        #endregion
    }

    /// <summary>
    /// Fine-grained playback position. Fields are compared from most to least significant in
    /// CanProgressToTarget.
    /// </summary>
    public class DetailedStateTarget
    {
        public TimelineType Timeline;
        public int StepGroupIndex;
        public int StepIndex;
        public StepPhase StepPhase;
        public EventPhase EventPhase;
        public int OperationIndex;
        public OperationPhase OperationPhase;
        public int ActionIndex;
        public float ActionPhase;
        public DetailedStateTarget()
        {
        }

        public DetailedStateTarget(DetailedStateTarget old)
        {
            Timeline = old.Timeline;
            StepGroupIndex = old.StepGroupIndex;
            StepIndex = old.StepIndex;
            StepPhase = old.StepPhase;
            EventPhase = old.EventPhase;
            OperationIndex = old.OperationIndex;
            OperationPhase = old.OperationPhase;
            ActionIndex = old.ActionIndex;
            ActionPhase = old.ActionPhase;
        }

        public DetailedStateTarget(
            TimelineType timeline,
            int groupIndex, int stepIndex, StepPhase stepPhase, EventPhase eventPhase, 
            int operationIndex, OperationPhase operationPhase, int actionIndex, float actionPhase)
        {
            Timeline = timeline;
            StepGroupIndex = groupIndex;
            StepIndex = stepIndex;
            StepPhase = stepPhase;
            EventPhase = eventPhase;
            OperationIndex = operationIndex;
            OperationPhase = operationPhase;
            ActionIndex = actionIndex;
            ActionPhase = actionPhase;
        }
        
        public bool CanProgressToTarget(DetailedStateTarget target, bool mustBeless)
        {
            // With no timeline, any target on a timeline can be reached. Between two different
            // timelines, no target can be reached.
            if (Timeline == TimelineType.None)
            {
                if (target.Timeline != TimelineType.None)
                    return true;
            }
            else
            {
                if (Timeline != target.Timeline)
                    return false;
            }
            
            //if step group is lower, return true
            //if the same then next check step group phase
            //if the same then next check step
            //if the same then next check step phase
            //if the same then next check operation
            //if the same then next check operation phase
            //if the same then next check action
            //if the same then is equal

            if (StepGroupIndex < target.StepGroupIndex) return true;
            if (StepGroupIndex > target.StepGroupIndex) return false;
            // The event phase ranks above the step index, so an event phase change within a group
            // outweighs any step difference.
            if (EventPhase < target.EventPhase) return true;
            if (EventPhase > target.EventPhase) return false;
            if (StepIndex < target.StepIndex) return true;
            if (StepIndex > target.StepIndex) return false;
            if (StepPhase < target.StepPhase) return true;
            if (StepPhase > target.StepPhase) return false;
            if (OperationIndex < target.OperationIndex) return true;
            if (OperationIndex > target.OperationIndex) return false;
            if (OperationPhase < target.OperationPhase) return true;
            if (OperationPhase > target.OperationPhase) return false;
            if (ActionIndex < target.ActionIndex) return true;
            if (ActionIndex > target.ActionIndex) return false;
            if (ActionPhase < target.ActionPhase) return true;
            if (ActionPhase > target.ActionPhase)
            {
                return false;
            }
            // Reached only when all fields are equal, so equality counts as reachable only when
            // mustBeless is false.
            return !mustBeless;
        }

        public static bool operator ==(DetailedStateTarget a, DetailedStateTarget b)
        {
            if (a is not null && b is not null)
            {
                return a.Timeline == b.Timeline && 
                       a.StepGroupIndex == b.StepGroupIndex && 
                       a.StepIndex == b.StepIndex && 
                       a.StepPhase == b.StepPhase && 
                       a.EventPhase == b.EventPhase && 
                       a.OperationIndex == b.OperationIndex && 
                       a.OperationPhase == b.OperationPhase && 
                       a.ActionIndex == b.ActionIndex && 
                       a.ActionPhase == b.ActionPhase;
            }
            else
            {
                return  Object.ReferenceEquals(a, b);
            }
        }

        public static bool operator !=(DetailedStateTarget a, DetailedStateTarget b)
        {
            return !(a == b);
        }

        public override string ToString()
        {
            // base.ToString puts the type name in front of the fields.
            return base.ToString() +
                   $" [{Timeline}] [{StepGroupIndex}] [{StepIndex} {EventPhase} {StepPhase}] [{OperationIndex} {OperationPhase}] [{ActionIndex} {ActionPhase}]";
        }
    }

    //Closest representation of a StateTarget for the application that I can make.
    //   Port away from StateTarget if it's ever implemented.
    [Serializable]
    class TransitionState
    {
        public Synergy.SynergyAppState.ProcedurePlayerMode TargetMode;
        public ProcedureTransitionType TransitionType;
        
        //these targets also have in the transition state.
        // InitialTarget is a detail, I think, so we do not need it.
        // CurrentTarget is a detail, but I keep it because I need it, unfortunately.
        //Same with the other two, honestly.
        public StateTarget QuickReplayTarget;
        public StateTarget SlowReplayTarget;
        
        public string SerializeTransitionState()
        {
            return JsonHelper.ToJson(this, false, TypeNameHandling.Auto);
        }
        
        public static TransitionState DeserializeTransitionState(string state)
        {
            if (string.IsNullOrEmpty(state))
                return null;
            return JsonHelper.FromJson<TransitionState>(state);
        }
        public string Identifier = "";
    }
}

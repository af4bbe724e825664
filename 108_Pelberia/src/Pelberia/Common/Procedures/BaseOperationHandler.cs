/*
 * Runs one procedure operation and keeps its state in step across networked clients. ExecuteStart
 * runs the operation's enter actions and then Start, and keeps the resulting task. ExecuteFinish
 * later waits for that task, then runs Finish and then the exit actions. Shared state goes through
 * groups of get, set and apply functions keyed by change type; all state and changes travel as
 * JSON and are routed through ProcedurePlayer. The constructor registers a completion group that
 * tracks which players are ready. CheckForCompletion uses it, together with any handlers sharing a
 * CoordinationInfo, to decide on the master client when finishing is requested.
 */
using Newtonsoft.Json; 
using Photon.Pun;
using Pelberia.Common.Highlighting;
using Synergy.SynergyAppState;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using BelvoTo.UnityUtil;
using BelvoTo.XRCore;

namespace Pelberia.Common.Procedures
{
    public abstract class BaseOperationHandler
    {

        // Operation this handler is processing
        public Operation Operation { get; }

        /// <summary>
        /// Assigned only in ExecuteStart, so RequestStateChange, RequestStateIfNetworked,
        /// ExecuteFinish and a non-auto RequestFinish depend on ExecuteStart having run first.
        /// </summary>
        protected ProcedurePlayer Player;

        /// <summary>
        /// Overwritten at the start of ExecuteFinish with the caller's transition type, so a
        /// derived Finish sees the value for the current finish.
        /// </summary>
        protected ProcedureTransitionType _finishTransitionType = ProcedureTransitionType.DelayAnimation;

        /// <summary>
        /// Holds the DoExecuteStart task so that ExecuteFinish and WaitForStartToComplete can await
        /// it, and finishing never overlaps an unfinished start.
        /// </summary>
        private Task _startTask;
        
        /// <summary>
        /// Token handed to Start; it is cancelled when the caller's token cancels or when
        /// ExecuteFinish runs in quick auto-play.
        /// </summary>
        protected CancellationToken FinishStartQuickly { get; private set; } = CancellationToken.None;

        protected Highlighter GrabbableHighlighter;

        protected RevertRecord Record;

        /// <summary>
        /// Makes repeated finish requests no-ops and counts as ready in ReadyOrComplete. Finish
        /// clears it again, and CheckForCompletion may set it directly on coordinated handlers.
        /// </summary>
        protected bool _finishRequested = false;

        public bool IsCompleted { get; private set; } = false;

        public bool AutoFinish { get; private set; }

        /// <summary>
        /// Created in ExecuteStart and linked to the caller's token; ExecuteFinish disposes it and
        /// sets it to null.
        /// </summary>
        private CancellationTokenSource _finishStart;

        private CoordinationInfo _coordinationInfo;

        /// <summary>
        /// Kept in registration order, with the completion group first. GetFuncGroup matches on the
        /// simple type name and RequestStateChange on the exact Type, so the first match wins
        /// either way.
        /// </summary>
        private List<OperationStateFuncGroup> _operationStateFunctions = new List<OperationStateFuncGroup>();

        #region Operation state handling

        /// <summary>
        /// Wraps typed state functions in string-based closures, so the networking side can handle
        /// every state type as plain JSON.
        /// </summary>
        public class OperationStateFuncGroup
        {
            // Called by the executing client to get the state at the time of the action
            public Func<string> _getState;

            // Called usually at first avatar spawn to set initial state
            public Action<string> _setState;

            // Called by all clients when a change has been delivered (including executor)
            // It is defered to the particular operation to determine how this change will mutate the state. The operation will also decide when this change is appropriate.
            public Func<string, string, bool, (string, bool)> _applyChange; // Called by all clients when a change has been delivered

            // The type of change, used as an identifier and for readable debugging
            public Type _changeType;
            public Type _stateType;

            public string GetState()
            {
                // Returns null when no getter is set.
                return _getState?.Invoke();
            }

            public (string, bool) ApplyChange(string state, string change, bool selfInit)
            {
                // Yields the re-serialized state plus the flag returned by the operation's own
                // apply function.
                return _applyChange(state, change, selfInit);
            }
        }

        public OperationStateFuncGroup GetFuncGroup(string changeTypeName)
        {
            // Matches the name carried in OperationInfoWrapper.ChangeType; when nothing matches it
            // logs and returns null, so callers must check.
            var func = _operationStateFunctions.FirstOrDefault(f => f._changeType.Name == changeTypeName);

            if (func == null)
            {
                Debug.LogError("Trying to get registered functions for unregistered type " + changeTypeName);   
            }

            return func;
        }

        //Registration of state handling per extending operation
        //Can be called multiple times, in cases that states being used are different than the declaring operation
        protected void RegisterOperationStateFunctions<StateType, ChangeType>(Func<StateType> getStateFunc, Action<StateType> setStateAction, Func<StateType, ChangeType, bool, bool> applyChangeToStateAction)
            where StateType : class
            where ChangeType : class
        {
            // The apply closure deserializes the state and the change, then lets the operation
            // mutate the state object in place. It returns that object serialized again, with the
            // operation's bool passed through unchanged.
            _operationStateFunctions.Add(new OperationStateFuncGroup(){
                _changeType = typeof(ChangeType), 
                _stateType = typeof(StateType),
                _getState =() => BelvoTo.UnityUtil.JsonHelper.ToJson(getStateFunc(), false), 
                _setState = s => {
                    setStateAction?.Invoke(BelvoTo.UnityUtil.JsonHelper.FromJson<StateType>(s));
                },
                _applyChange = (state_s, change_s, self_init) => {
                    Debug.Log("Changing state " + state_s + " with change " + change_s);
                    var state_o = BelvoTo.UnityUtil.JsonHelper.FromJson<StateType>(state_s);
                    // A null change string reaches the operation as a null change;
                    // ApplyCompletionChange handles that case separately when selfInit is set.
                    var change_o = (change_s == null) ? default(ChangeType) : BelvoTo.UnityUtil.JsonHelper.FromJson<ChangeType>(change_s);
                    var changeFlag = applyChangeToStateAction(state_o, change_o, self_init);
                    var newState = BelvoTo.UnityUtil.JsonHelper.ToJson(state_o, false);
                    return (newState, changeFlag);
                }
            });
        }

        /// <summary>
        /// A null change skips the registration check and is serialized as is; CompletionStart
        /// sends a null change this way.
        /// </summary>
        public void RequestStateChange<ChangeType>(ChangeType change)
            where ChangeType : class
        {
            var funcGroup = _operationStateFunctions.FirstOrDefault(f => f._changeType == typeof(ChangeType));
            if(change!=null && funcGroup == null)
            {
                Debug.LogError("Trying to send state change of type " + typeof(ChangeType) + " which is not reqistered");
                return;
            }
            // TypeNameHandling.Auto writes type names only where a value's runtime type differs
            // from its declared type.
            var changeJson = BelvoTo.UnityUtil.JsonHelper.ToJson(change, false, Newtonsoft.Json.TypeNameHandling.Auto);

            Debug.Log("ChangeJson " + typeof(ChangeType) + " for operation " + (Operation.UID ?? "NULL") + ": " + changeJson);

            // Sends the simple type name so receivers can find the matching group through
            // GetFuncGroup.
            var infoWrapper = new OperationInfoWrapper(funcGroup._changeType.Name, changeJson);

            // Wrapped in a one-element list, the same format that GetAllState produces and
            // SetAllState reads.
            var infoJson = BelvoTo.UnityUtil.JsonHelper.ToJson(new List<OperationInfoWrapper>{infoWrapper}, false, TypeNameHandling.Auto);
            Player.RequestOperationStateChange(this, infoJson);
        }

        /// <summary>
        /// Collects a snapshot of every registered group as pairs of type name and state JSON, in
        /// the format SetAllState consumes.
        /// </summary>
        public string GetAllState()
        {
            var funcInfos = new List<OperationInfoWrapper>();

            foreach(var funcGroup in _operationStateFunctions)
            {
                funcInfos.Add(new OperationInfoWrapper(funcGroup._changeType.Name, funcGroup._getState()));
            }

            return BelvoTo.UnityUtil.JsonHelper.ToJson(funcInfos, false, TypeNameHandling.Auto);
        }

        /// <summary>
        /// Entries whose type name has no registered group are logged by GetFuncGroup and skipped.
        /// For the completion group, setting state also triggers a completion check.
        /// </summary>
        public void SetAllState(string funcListStateMessage)
        {            
            if(funcListStateMessage == null)
            {
                Debug.LogError("Setting allstate with null message");
                return;
            }
            var wrapperList = BelvoTo.UnityUtil.JsonHelper.FromJson<List<OperationInfoWrapper>>(funcListStateMessage);
            foreach (var wrapperEntry in wrapperList)
            {
                var funcgroup = GetFuncGroup(wrapperEntry.ChangeType);
                if (funcgroup != null)
                {
                    var state = wrapperEntry.ChangeOrState;
                    funcgroup._setState?.Invoke(state);
                }
            }
        }

        /// <summary>
        /// Asks for initial state by listing each registered change type with null content; nothing
        /// is sent when no groups exist.
        /// </summary>
        public void RequestStateIfNetworked()
        {
            if (_operationStateFunctions.Count == 0)
            {
                return;
            }
            
            var funcInfos = new List<OperationInfoWrapper>();
            foreach (OperationStateFuncGroup funcGroup in _operationStateFunctions)
            {
                funcInfos.Add(new OperationInfoWrapper(funcGroup._changeType.Name, null));
            }

            Player.RequestInitialOperationState(this, JsonHelper.ToJson(funcInfos, false, TypeNameHandling.Auto));
        }

        /// <summary>
        /// Used both for changes and for full states. A null ChangeOrState marks a request rather
        /// than data.
        /// </summary>
        public class OperationInfoWrapper
        {
            public OperationInfoWrapper(string changeType, string change)
            {
                ChangeType = changeType;
                ChangeOrState = change;
            }

            public string ChangeType;
            public string ChangeOrState;
        }
        
        #endregion

        #region State and Completion management

        /// <summary>
        /// True once any player is ready, a finish has been requested, or the operation has
        /// completed; coordinated handlers are judged by this value.
        /// </summary>
        public bool ReadyOrComplete => (_completion?.IsReady ?? false) || _finishRequested || IsCompleted;


        class CompletionState
        {
            /// <summary>
            /// One ready player is enough: {1:false, 2:true} gives true, while an empty dictionary
            /// gives false.
            /// </summary>
            public bool IsReady => PlayersReady.Any(kvp => kvp.Value);
            public Dictionary<int, bool> PlayersReady = new Dictionary<int, bool>();
        }

        class CompletionRequest
        {
            /// <summary>
            /// Maps actor numbers to ready flags; these entries are merged into
            /// CompletionState.PlayersReady.
            /// </summary>
            public Dictionary<int, bool> PlayersChanged = new Dictionary<int, bool>();
        }

        CompletionState _completion = new CompletionState();


        private void CompletionInit()
        {
            RegisterOperationStateFunctions<CompletionState, CompletionRequest>(GetCompletion, SetCompletion, ApplyCompletionChange);
        }

        private void CompletionStart()
        {
            // The null change carries no player entries, so applying it leaves PlayersReady
            // unchanged.
            RequestStateChange<CompletionRequest>(null);
        }

        /// <summary>
        /// Merges each actor's flag into the given state, overwriting that actor's earlier value.
        /// It always returns false.
        /// </summary>
        private bool ApplyCompletionChange(CompletionState state, CompletionRequest change, bool selfInit)
        {
            if(change == null && selfInit)
            {
                if(_completion == null)
                {
                    _completion = state;
                    // Clears the adopted state so that initialization starts with no players
                    // ready.
                    state.PlayersReady.Clear();
                }
                return false;
            }
            if (change != null)
            {
                foreach (var kvp in change.PlayersChanged)
                {
                    state.PlayersReady[kvp.Key] = kvp.Value;
                }
            }

            return false;
        }

        /// <summary>
        /// Example with combined operations and three handlers of which two are ready: allReady is
        /// false and someReady is true, so nothing finishes. Without combining, someReady is set
        /// only on the master client.
        /// </summary>
        private void CheckForCompletion(out bool allReady, out bool someReady)
        {
            Debug.Log("Checking for completion ");
            allReady = false;
            someReady = false;
            if (_coordinationInfo?.Step?.CombineOperations == true)
            {
                Debug.Log("Checking for completion true ");
                // With an empty Handlers list, allReady stays true.
                allReady = true;

                foreach (BaseOperationHandler opHandler in _coordinationInfo.Handlers)
                {
                    if (!opHandler.ReadyOrComplete)
                    {
                        allReady = false;
                        Debug.Log("Handler " + opHandler.Operation.GetType().Name + " not yet ready");
                    }
                    else
                    {
                        someReady = true;
                        Debug.Log("Handler " + opHandler.Operation.GetType().Name + " ready");
                    }
                }

                foreach (BaseOperationHandler opHandler in _coordinationInfo.Handlers)
                {
                    opHandler.OnReadyToFinishChanged(opHandler.ReadyOrComplete, allReady);
                }

                if (allReady && PhotonNetwork.IsMasterClient)
                {
                    Debug.Log("All operations ready");
                    //All ops are ready
                    var handlersToRemove = new List<BaseOperationHandler>();
                    foreach (BaseOperationHandler opHandler in _coordinationInfo.Handlers)
                    {
                        // Setting the flag directly bypasses RequestFinish, so AutoFinish and
                        // FinishAction are not consulted, and handlers already requested are not
                        // sent again.
                        if (!opHandler._finishRequested)
                        {
                            opHandler._finishRequested = true;
                            handlersToRemove.Add(opHandler);
                        }
                    }
                    if(handlersToRemove.Count > 0)
                    {
                        Player.RequestFinish(handlersToRemove.ToArray());
                    }
                    
                    Debug.Log("Requested finish for " + handlersToRemove.ToStringList());
                }
            }
            else if (_completion.IsReady && PhotonNetwork.IsMasterClient)
            {
                Debug.Log("One operation ready " + Operation.GetType().Name);

                //This operation is marked complete
                RequestFinish();
                someReady = true;
            }
        }

        /// <summary>
        /// Runs when a completion state arrives through the set-state closure, and re-checks
        /// completion straight away.
        /// </summary>
        private void SetCompletion(CompletionState state)
        {
            _completion = state;
            CheckForCompletion(out var ignoredAllReady, out var ignoredSomeReady);
        }

        private CompletionState GetCompletion()
        {
            return _completion;
        }

        /// <summary>
        /// Remembers the last value sent, so repeating the same value sends nothing. Because it
        /// starts false, a first call with false is a no-op.
        /// </summary>
        bool _lastReadyRequested = false;
        protected void RequestReadyToFinish(bool ready)
        {
            if(ready == _lastReadyRequested)
            {
                return;
            }

            _lastReadyRequested = ready;

            Debug.Log("RequestReadytoFinish " + ready + " For operation " + Operation.UID + ": " + Operation.GetType());
            // Holds only the local actor's entry, so merging it leaves other players' flags
            // untouched.
            var change = new CompletionRequest(){ PlayersChanged = new Dictionary<int, bool>{ { PhotonNetwork.LocalPlayer.ActorNumber, ready } } };
            RequestStateChange(change);
           
        }
        #endregion

        /// <summary>
        /// In combined mode, every coordinated handler gets this call on each completion check,
        /// with its own readiness and whether all handlers are ready.
        /// </summary>
        public virtual void OnReadyToFinishChanged(bool ready, bool allReady) { }

        /// <summary>
        /// Registers the completion group before any derived constructor body runs, so it is always
        /// first in the list.
        /// </summary>
        protected BaseOperationHandler(Operation operation)
        {
            Operation = operation;
            CompletionInit();
        }
        
        //Called by player
        public async Task ExecuteStart(ProcedurePlayer procedurePlayer, CancellationToken finishQuickly, bool autoFinish)
        {
            Player = procedurePlayer;
            // Linked so that either the caller's cancellation or ExecuteFinish's own Cancel ends
            // the start phase early.
            _finishStart = CancellationTokenSource.CreateLinkedTokenSource(finishQuickly);
            AutoFinish = autoFinish;
            // Stored before the await so that an ExecuteFinish arriving meanwhile can await the
            // same task.
            _startTask = DoExecuteStart(procedurePlayer, _finishStart.Token);
            await _startTask;
        }

        /// <summary>
        /// Enter actions run outside the try, so their exceptions reach the caller. An exception
        /// from Start is logged and turned into a finish request.
        /// </summary>
        private async Task DoExecuteStart(ProcedurePlayer procedurePlayer, CancellationToken finishQuickly)
        {
            await ExecuteActionList(Operation.OnEnterActions, procedurePlayer, finishQuickly);

            try
            {
                await Start(procedurePlayer, finishQuickly);
            }
            catch (Exception e)
            {
                Debug.LogError("Failed to start operation: " + GetType());
                Debug.LogException(e);
                Debug.Log("Will finish operation: " + GetType());
                RequestFinish(false);
            }
        }

        /// <summary>
        /// Starts every action at once and awaits them together; a null list does nothing.
        /// </summary>
        private async Task ExecuteActionList(List<ConfigurationAction> actionList, ProcedurePlayer procedurePlayer, CancellationToken finishQuickly)
        {
            if (actionList == null)
                return;
            
            List<Task> actionTasks = new List<Task>();

            foreach (var action in actionList)
            {
                actionTasks.Add(action.Perform(procedurePlayer, finishQuickly));
            }

            await Task.WhenAll(actionTasks);
        }

        /// <summary>
        /// An override that does not call this base method leaves FinishStartQuickly unset, keeps
        /// IsCompleted as it was and sends no completion change.
        /// </summary>
        public virtual async Task Start(ProcedurePlayer procedurePlayer, CancellationToken finishQuickly)
        {
            FinishStartQuickly = finishQuickly;
            IsCompleted = false;
            CompletionStart();
        }

        public void RequestFinishExternal()
        {
            RequestFinish();
        }

        /// <summary>
        /// After the guard, only the flag is set under AutoFinish. Otherwise the request is routed
        /// by FinishAction, and any other value sets only the flag.
        /// </summary>
        protected void RequestFinish(bool success = true)
        {
            if (_finishRequested || IsCompleted)
                return;

            _finishRequested = true;

            if (AutoFinish)
                return;

            switch (Operation.FinishAction)
            {
                case Operation.OperationFinishAction.Normal:
                    Player.RequestFinish(this);
                    break;
                case Operation.OperationFinishAction.GoToNextEventStep:
                    Player.OnPlayerCompletedEventOperation(Operation.EventConfigurationId);
                    break;
            }
        }

        /// <summary>
        /// Steps run in order: cancel the start only in quick auto-play, wait for the start task,
        /// dispose the token source, run Finish, then run the exit actions unless onlyCleanup is
        /// set.
        /// </summary>
        public async Task ExecuteFinish(PlatformState.Type platform, bool onlyCleanup, ProcedureTransitionType transitionType, CancellationToken cancellationToken)
        {
            _finishTransitionType = transitionType;
            if (_finishStart != null)
            {
                if (Player.IsAutoPlaying == ProcedurePlayer.AutoPlayMode.Quick)
                {
                    _finishStart.Cancel();
                }

                if (_startTask != null)
                {
                    await _startTask;
                }

                _finishStart.Dispose();
                _finishStart = null;
            }
            _startTask = null;
            await Finish(platform, onlyCleanup, cancellationToken);
            if (!onlyCleanup)
            {
                await ExecuteActionList(Operation.OnExitActions, Player, cancellationToken);
            }
        }

        //Designated async version of Finish
        public virtual async Task Finish(PlatformState.Type platform, bool onlyCleanup, CancellationToken cancellationToken)
        {
            // Cleared before the IsCompleted check, so even a repeated Finish leaves no pending
            // request behind.
            _finishRequested = false;

            if (IsCompleted)
            {
                return;
            }

            if (GrabbableHighlighter != null)
            {
                GrabbableHighlighter.UpdateBlockDrawing(false);
            }

            IsCompleted = true;
            // The master client re-checks completion so that coordinated handlers now count this
            // handler as complete.
            if (PhotonNetwork.IsMasterClient)
            {
                CheckForCompletion(out bool ignoredAllReady, out bool ignoredSomeReady);
            }
        }

        public async Task WaitForStartToComplete(CancellationToken cancellationToken)
        {
            if (_startTask != null)
            {
                await _startTask;
            }
        }

        public virtual void CleanUp(bool onlyCleanup)
        { }

        public virtual void SilentExecuteMainBody(ProcedurePlayer player)
        {
            Debug.LogError("SilentExecute not properly implemented for type " + GetType());
        }

        public virtual void CleanupAfterEdit(ProcedurePlayer player)
        { }     
        
        static Dictionary<Step, List<BaseOperationHandler>> _operationHandlerGroups = new Dictionary<Step, List<BaseOperationHandler>>();

        /// <summary>
        /// Shared by the handlers of one step and filled through SetCoordinationInfo;
        /// Step.CombineOperations switches CheckForCompletion into combined mode.
        /// </summary>
        public class CoordinationInfo
        {
            public CoordinationInfo(Step step)
            {
                Step = step;
                Handlers = new List<BaseOperationHandler>();
            }

            public Step Step;
            public List<BaseOperationHandler> Handlers;
        }

        /// <summary>
        /// Appends this handler each time it is called, so calling twice lists the handler twice.
        /// </summary>
        public void SetCoordinationInfo(CoordinationInfo coordinationInfo)
        {
            _coordinationInfo = coordinationInfo;
            coordinationInfo.Handlers.Add(this);
        }
    }
}

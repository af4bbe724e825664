/*
 * Defines a quiz question step and the handler that runs it. QuizOperation holds window placement,
 * the question id and the answers; QuizState holds the phase, per-answer selection and a shuffled
 * display order; QuizStateChangeRequest describes one requested change. The handler registers get,
 * set and apply functions with its base, so Start and the Request methods go through
 * RequestStateChange, ApplyQuizChange folds each request into the state, and SetQuizState pushes
 * the result to a QuestionWindow. Windows live in a static dictionary keyed by operation, so every
 * handler for the same operation shares one window, which is destroyed on completion, on Finish
 * and on edit cleanup.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.UI.BoundsControl;
using Pelberia.Common.Highlighting;
using Pelberia.Common.JsonEditor;
using Pelberia.Common.Multiplayer.Avatars;
using Pelberia.Common.Multiplayer.Planning;
using Synergy.SynergyAppState;
using UnityEngine;
using UnityEngine.UI;
using BelvoTo.ContentSystem;
using BelvoTo.Utilities;
using Screen = UnityEngine.Screen;

namespace Pelberia.Common.Procedures
{
    [DisplayTitle("Question", "Quiz")]
    public class QuizOperation : Operation
    {
        [Tooltip("Position for the quiz to appear")]
        public Vector3 Position;
        [Tooltip("Rotation of the quiz window")]
        public Vector3 Rotation;
        /// <summary>
        /// A null Scale becomes Vector3.one when the window is set up.
        /// </summary>
        [Tooltip("Scale of the quiz window")]
        [Advanced]
        [SortOrder(-3)]
        public Vector3? Scale;
        [Tooltip("The question to ask")]
        [DisplayTitle("Question")]
        public string QuestionID;
        [ChildAddLabel("Answer", "Add a possible answer to the question")]
        public List<QuizAnswer> Answers = new List<QuizAnswer>();

        public override System.Type GetHandler()
        {
            return typeof(QuizOperationHandler);
        }

        /// <summary>
        /// True when more than one answer is marked correct; ApplyQuizChange then lets several
        /// answers be selected, while zero or one correct answer gives single selection.
        /// </summary>
        public bool IsMultiple()
        {
            var count = 0;
            foreach (var answer in Answers)
            {
                if (answer.Correct)
                {
                    count += 1;
                }
            }

            return count > 1;
        }
    }

    /// <summary>
    /// Activations[i] is the selection of Answers[i]; LayoutIndices lists answer indices in display
    /// order. Both are filled when the phase first becomes Asking.
    /// </summary>
    public class QuizState
    {
        public QuizPhase Phase;
        public List<bool> Activations = new List<bool>();
        public List<int> LayoutIndices = new List<int>();

        public override string ToString()
        {
            return $"QuizState: {Phase}, Activations: {Activations.ToStringList()}, Layout: {LayoutIndices.ToStringList()}";
        }
    }
    
    /// <summary>
    /// AnswerIndex and AnswerState are set only for answer toggles; phase-only requests leave them
    /// null.
    /// </summary>
    class QuizStateChangeRequest
    {
        public QuizPhase Phase;
        public int? AnswerIndex;
        public bool? AnswerState;
        
        public override string ToString()
        {
            return $"QuizStateChangeRequest: {Phase}, AnswerIndex: {AnswerIndex?.ToString() ?? "null"}, AnswerState: {AnswerState}";
        }
    }
    

    public class QuizOperationHandler : BaseOperationHandler
    {
        /// <summary>
        /// Per-instance number taken from the static _counter; it appears only in log output.
        /// </summary>
        private long Counter;
        public QuizOperation Operation;
        private QuizState _state;

        public QuizOperationHandler(QuizOperation operation) : base(operation)
        {
            Counter = _counter++;
            _state = new QuizState();
            Operation = operation;
            RegisterOperationStateFunctions<QuizState, QuizStateChangeRequest>(GetQuizState, SetQuizState, ApplyQuizChange);
            
        }

        private static long _counter = 0;
        /// <summary>
        /// Static, so one window per operation is shared across all handler instances.
        /// </summary>
        private static Dictionary<Operation, QuestionWindow> _windows = new Dictionary<Operation, QuestionWindow>();
        
        /// <summary>
        /// Removes the entry only while it still maps to the given window, so a replaced window
        /// cannot remove its successor's entry.
        /// </summary>
        public static void RememberToDestroy(QuizOperation operation, QuestionWindow window)
        {
            if(_windows.TryGetValue(operation, out var existingWindow))
            {
                if (existingWindow == window) _windows.Remove(operation);
            }
        }
        
        
        
        /// <summary>
        /// Returns whether the quiz is completed. A null request with selfInit on an Undefined
        /// state becomes the initial Asking request sent by Start; any other null request only
        /// reports completion. The phase checks rely on the numeric order of QuizPhase values.
        /// </summary>
        private bool ApplyQuizChange(QuizState state, QuizStateChangeRequest change, bool selfInit)
        {
            Debug.Log($"Handler {Counter}" +
                      $"ApplyQuizChange from {state} to {change ?? (object)"nullchange"} self {selfInit}");
            if (change == null)
            {
                if (!selfInit)
                {
                    return state.Phase == QuizPhase.Completed;
                } 
                if (state.Phase == QuizPhase.Undefined)
                {
                    change = new QuizStateChangeRequest();
                    change.Phase = QuizPhase.Asking;
                }
                else
                {
                    return state.Phase == QuizPhase.Completed;
                }
            }
            switch (change.Phase)
            {
                case QuizPhase.Asking:
                    // Answer toggles are ignored once the phase is past Asking.
                    if (state.Phase <= QuizPhase.Asking)
                    {
                        // Setup runs only on first entry into Asking: every answer starts
                        // unselected and the layout starts in declared order.
                        if (state.Phase != QuizPhase.Asking)
                        {
                            state.Phase = QuizPhase.Asking;
                            state.Activations = new List<bool>();
                            foreach (var _ in Operation.Answers) state.Activations.Add(false);

                            for (int i = 0; i < Operation.Answers.Count; i++)
                            {
                                state.LayoutIndices.Add(i);
                            }

                            // Shuffling happens unless the procedure setting is explicitly false.
                            // Each position swaps with a random one from the whole list; with
                            // three answers, swapping position 0 with 2 turns 0,1,2 into 2,1,0.
                            if (Player.State.Procedure.Value.QuizSettings.AlwaysShuffleAnswers ?? true)
                            {
                                for (int i = 0; i < Operation.Answers.Count; i++)
                                {
                                    var shuffleIndex = Random.Range(0, Operation.Answers.Count);
                                    var oldIndex = state.LayoutIndices[i];
                                    var newIndex = state.LayoutIndices[shuffleIndex];
                                    state.LayoutIndices[i] = newIndex;
                                    state.LayoutIndices[shuffleIndex] = oldIndex;
                                }
                            }
                        }

                        // A toggle applies only when both index and value are given and the value
                        // differs from the current one.
                        if (change.AnswerIndex != null && change.AnswerState != null &&
                            state.Activations[change.AnswerIndex.Value] != change.AnswerState.Value)
                        {
                            // In single-answer quizzes selecting one clears the others; selecting
                            // index 2 in true,false,false gives false,false,true. Deselecting just
                            // clears that answer.
                            if (change.AnswerState.Value && !Operation.IsMultiple())
                            {
                                for (int i = 0; i < state.Activations.Count; i++)
                                {
                                    state.Activations[i] = i == change.AnswerIndex.Value;
                                }
                            }
                            else
                            {
                                state.Activations[change.AnswerIndex.Value] = change.AnswerState.Value;
                            }
                        }
                    }

                    break;

                // Confirmed is accepted from any earlier phase and never moves a completed quiz
                // back.
                case QuizPhase.Confirmed:
                    if (state.Phase <= QuizPhase.Confirmed)
                    {
                        state.Phase = change.Phase;
                    }

                    break;

                case QuizPhase.Completed:
                    if (state.Phase != QuizPhase.Completed)
                    {
                        state.Phase = change.Phase;
                    }

                    break;

                case QuizPhase.Undefined:
                    break;
            }
            // The state is pushed to the window on every request, changed or not.
            SetQuizState(state);
            return state.Phase == QuizPhase.Completed;
        }
        
        private void SetQuizState(QuizState state)
        {
            var oldState = _state;
            _state = state;
            var newState = _state;
            ReflectQuizState(newState, oldState);
        }

        /// <summary>
        /// In quick autoplay or a quick finish the window is destroyed and nothing is shown.
        /// Otherwise a missing or destroyed window is created, shown the old and new state, and
        /// destroyed once the quiz is completed.
        /// </summary>
        private void ReflectQuizState(QuizState newState, QuizState oldState)
        {
            if (Player.IsAutoPlaying== ProcedurePlayer.AutoPlayMode.Quick || FinishStartQuickly.IsCancellationRequested)
            {
                DestroyQuizWindow(Operation);
                return;
            }
            
            if (!_windows.TryGetValue(Operation, out var questionWindow) || questionWindow == null) 
            {
                questionWindow = SetupQuizWindow(Player, newState);
            }

            questionWindow.ReflectState(newState, oldState);

            switch (_state.Phase)
            {
                case QuizPhase.Completed:
                    DestroyQuizWindow(Operation);
                    break;
            }
        }

        private QuizState GetQuizState()
        {
            return _state;
        }

        /// <summary>
        /// Only for interactive runs: resets the state, shows a window for it, then sends a null
        /// request that ApplyQuizChange turns into Asking.
        /// </summary>
        public override async Task Start(ProcedurePlayer procedurePlayer, CancellationToken finishQuickly)
        {
            await base.Start(procedurePlayer, finishQuickly);
            if (procedurePlayer.IsAutoPlaying != ProcedurePlayer.AutoPlayMode.Quick && !finishQuickly.IsCancellationRequested)
            {
                _state = new QuizState();
                ReflectQuizState(_state, null);
                RequestStateChange<QuizStateChangeRequest>(null);
            }
        }

        public void RequestConfirmedQuiz()
        {
            var change = new QuizStateChangeRequest();
            change.Phase = QuizPhase.Confirmed;
            RequestStateChange(change);

        }

        public void RequestCompleteQuiz()
        {
            var change = new QuizStateChangeRequest();
            change.Phase = QuizPhase.Completed;
            RequestStateChange(change);
        }

        public void RequestAnswerToggle(QuizAnswer answer, bool newValue)
        {
            var change = new QuizStateChangeRequest();
            change.Phase = QuizPhase.Asking;
            // The index is the answer's position in Answers, not its shuffled display position.
            change.AnswerIndex = Operation.Answers.IndexOf(answer);
            change.AnswerState = newValue;
            RequestStateChange(change);
        }

        public override async Task Finish(PlatformState.Type platform, bool onlyCleanup, CancellationToken cancellationToken)
        {
            DestroyQuizWindow(Operation);
            await base.Finish(platform, onlyCleanup, cancellationToken);
        }

        /// <summary>
        /// Shows the window without state and records a rollback that destroys it.
        /// </summary>
        public override void SilentExecuteMainBody(ProcedurePlayer player)
        {
            var revertRecord = player.History.GetOperationRecord(Operation);
            SetupQuizWindow(player, null);
            revertRecord.RollbackActions.Add(new RevertSetupQuizWindow(Operation));
        }
        
        /// <summary>
        /// The stop-edit action recreates the window when reverted, while the window is destroyed
        /// now.
        /// </summary>
        public override void CleanupAfterEdit(ProcedurePlayer player)
        {
            var revertRecord = player.History.GetOperationRecord(Operation);
            revertRecord.StopEditActions.Add(new RevertDestroyWindow(this));
            DestroyQuizWindow(Operation);
        }
        
        /// <summary>
        /// Replaces any existing window for this operation, then instantiates one under
        /// ProcedureHelpersParent with the operation's local position, Euler rotation in degrees
        /// and scale.
        /// </summary>
        private QuestionWindow SetupQuizWindow(ProcedurePlayer procedurePlayer, QuizState state)
        {
            Debug.Log("Setup Quiz Window");
            if (_windows.TryGetValue(Operation, out var existingWindow))
            {
                if(existingWindow != null) UnityEngine.Object.Destroy(existingWindow.gameObject);
                _windows.Remove(Operation);
            }
            var window = UnityEngine.Object.Instantiate(procedurePlayer.ProcedurePrefabs.QuestionWindowPrefab, procedurePlayer.ProcedureHelpersParent);
            _windows[Operation] = window;
            window.transform.localPosition = Operation.Position;
            window.transform.localRotation = (Quaternion.Euler(Operation.Rotation));
            window.transform.localScale = Operation.Scale ?? Vector3.one;
            window.Setup(this, procedurePlayer, state);
            return window;
        }
        
        /// <summary>
        /// Static so the revert actions and other callers can close a window by operation; an
        /// operation without a window is a no-op.
        /// </summary>
        public static void DestroyQuizWindow(Operation op)
        {
            Debug.Log("Destroy Quiz Window");
            if (_windows.Remove(op, out var window))
            {
                if(window != null) UnityEngine.Object.Destroy(window.gameObject);
            }
        }


        private class RevertSetupQuizWindow : RevertAction
        {
            private readonly Operation _operation;
            public RevertSetupQuizWindow(Operation operation)
            {
                _operation = operation;
            }
            
            public override void Revert(ProcedurePlayer player)
            {
                DestroyQuizWindow(_operation);
            }
        }
        
        private class RevertDestroyWindow : RevertAction
        {
            private readonly QuizOperationHandler _handler;
            public RevertDestroyWindow(QuizOperationHandler handler)
            {
                _handler = handler;
            }
            
            public override void Revert(ProcedurePlayer player)
            {
                _handler.SetupQuizWindow(player, null);
            }
        }
    }
}

/*
 * Runs a move-inside-area step as shared state. Start stores the player and cancellation token for
 * later callbacks, resets the state, and creates an InsideAreaChecker linked to the target; the
 * checker reports enter and exit from contact points above the user's estimated feet. Each report
 * becomes a change request keyed by the local Photon actor number. ApplyMoveInsideAreaStateChange
 * merges requests and sets readiness from how many players in the room are inside. Finish unlinks
 * and destroys the checker.
 */
using Photon.Pun;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Synergy.SynergyAppState;
using UnityEngine;
using BelvoTo.Utilities;
using BelvoTo.XRCore;

namespace Pelberia.Common.Procedures {
    public class MoveInsideAreaOperationHandler : BaseOperationHandler {
        public MoveInsideAreaOperation Operation;

        private MoveInsideAreaState _state = new MoveInsideAreaState();
        /// <summary>
        /// Copied from InvertCollider and handed to the checker as its all-contact-points flag.
        /// </summary>
        protected bool AllContactPointsMustEnter;

        private InsideAreaChecker _insideAreaChecker;

        // Need to store this as lambda called long after Start() is called.
        private ProcedurePlayer _procedurePlayer;

        private CancellationToken _finishQuickly;

        public MoveInsideAreaOperationHandler(MoveInsideAreaOperation operation) : base(operation) {
            Operation = operation;
            AllContactPointsMustEnter = Operation.InvertCollider ?? false;

            // Registers the getter, the setter, and the function that merges a change request into
            // the state.
            RegisterOperationStateFunctions<MoveInsideAreaState, MoveInsideAreaStateChangeRequest>(GetMoveInsideAreaState,
                SetMoveInsideAreaState, ApplyMoveInsideAreaStateChange);
        }

        public override async Task Start(ProcedurePlayer procedurePlayer, CancellationToken finishQuickly) {
            await base.Start(procedurePlayer, finishQuickly);
            _procedurePlayer = procedurePlayer;
            _finishQuickly = finishQuickly;

            // Quick autoplay or early cancellation skips the reset. Otherwise a null request is
            // sent, which the merge treats as empty, so it only re-evaluates readiness on the
            // fresh state.
            if (_procedurePlayer.IsAutoPlaying != ProcedurePlayer.AutoPlayMode.Quick && !finishQuickly.IsCancellationRequested) {
                _state = new MoveInsideAreaState();
                RequestStateChange((MoveInsideAreaStateChangeRequest)null);
            }

            // Setup for the ref map
            GameObject operationTarget = _procedurePlayer.ReferenceManager.GetGameObject(Operation.Target, false);

            // Has a target
            if (operationTarget != null) {

                // Create a new instance of the inside area checker
                this._insideAreaChecker = new GameObject("InsideAreaChecker: " + operationTarget.name, typeof(InsideAreaChecker)).GetComponent<InsideAreaChecker>();

                // Setup a negative reference from this op to the instance
                ChainDestroy.Link(operationTarget, this._insideAreaChecker.gameObject);

                // Contact points are passed as a callback, so the checker gets fresh values each
                // time it calls it rather than values fixed at setup.
                this._insideAreaChecker.Setup(operationTarget, _procedurePlayer, Operation.InvertCollider ?? false, AllContactPointsMustEnter, GetContactPoints, OnEnterArea, OnExitArea);
            }
        }

        public override async Task Finish(PlatformState.Type platform, bool onlyCleanup, CancellationToken cancellationToken) {
            if (this._insideAreaChecker != null) {
                // The target is looked up again here; Unlink receives whatever that lookup returns
                // now.
                ChainDestroy.Unlink(_procedurePlayer.ReferenceManager.GetGameObject(Operation.Target, false), this._insideAreaChecker.gameObject);

                // Get rid of the inside area checker
                Object.Destroy(this._insideAreaChecker.gameObject);

                this._insideAreaChecker = null;
            }

            await base.Finish(platform, onlyCleanup, cancellationToken);
        }


        /// <summary>
        /// Returns three points straight above the estimated feet, at offsets of 0, 0.4 and 0.9
        /// units; e.g. feet at y=1.0 give 1.0, 1.4 and 1.9.
        /// </summary>
        protected virtual List<Vector3> GetContactPoints() {
            Vector3 underneathPlayerPosition = MonoSingleton<BaseXRDeviceManager>.Instance.EstimateFeetPosition();

            Vector3 chestPosition = underneathPlayerPosition + Vector3.up * 0.4f;
            Vector3 midPosition = underneathPlayerPosition + Vector3.up * 0.9f;

            var contactPoints = new List<Vector3>() {
                underneathPlayerPosition,
                chestPosition,
                midPosition,
            };
            return contactPoints;
        }

        public override void SilentExecuteMainBody(ProcedurePlayer player) { }

        private void OnEnterArea() {

            // Reports are dropped during quick autoplay or after cancellation, the same conditions
            // that skip the reset in Start.
            if (_procedurePlayer.IsAutoPlaying == ProcedurePlayer.AutoPlayMode.Quick || _finishQuickly.IsCancellationRequested) {
                return;
            }

            // Only the local player's entry is sent, keyed by its Photon actor number.
            RequestStateChange(new MoveInsideAreaStateChangeRequest {
                PlayersInsideArea = {
                        [PhotonNetwork.LocalPlayer.ActorNumber] = true,
                    }
            });
        }

        private void OnExitArea() {

            if (_procedurePlayer.IsAutoPlaying == ProcedurePlayer.AutoPlayMode.Quick || _finishQuickly.IsCancellationRequested) {
                return;
            }
            RequestStateChange(new MoveInsideAreaStateChangeRequest {
                PlayersInsideArea = {
                        [PhotonNetwork.LocalPlayer.ActorNumber] = false,
                    }
            });
        }

        private MoveInsideAreaState GetMoveInsideAreaState() {
            return _state;
        }

        private void SetMoveInsideAreaState(MoveInsideAreaState state) {
            _state = state;
        }

        /// <summary>
        /// Merges request entries over the stored ones (a null request adds nothing), stores the
        /// result, then counts true entries whose actor is still in the room. E.g. in a room of 3
        /// with {1:true, 2:true, 7:true} where actor 7 has left, the count is 2.
        /// WhenOnePlayerCompletes is then ready, WhenAllPlayersHaveCompleted is not, and any other
        /// trigger yields not ready.
        /// </summary>
        private bool ApplyMoveInsideAreaStateChange(MoveInsideAreaState state, MoveInsideAreaStateChangeRequest stateChangeRequest, bool selfInit) {
            state.PlayersInsideArea ??= new Dictionary<int, bool>();
            foreach (var (id, insideArea) in stateChangeRequest?.PlayersInsideArea ?? new Dictionary<int, bool>()) {
                state.PlayersInsideArea[id] = insideArea;
            }

            SetMoveInsideAreaState(state);
            int playersInTarget = state.PlayersInsideArea.Count(entry => entry.Value && PhotonNetwork.CurrentRoom.Players.ContainsKey(entry.Key));
            bool isFinished = (Operation.OperationCompletionTrigger == MoveInsideAreaOperation.CompletionTrigger.WhenOnePlayerHasCompleted && playersInTarget >= 1)
                              ||
                              (Operation.OperationCompletionTrigger == MoveInsideAreaOperation.CompletionTrigger.WhenAllPlayersHaveCompleted && playersInTarget >= PhotonNetwork.CurrentRoom.PlayerCount);
            RequestReadyToFinish(isFinished);

            return false;
        }
    }
}

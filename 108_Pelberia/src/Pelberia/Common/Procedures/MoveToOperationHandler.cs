/*
 * Runs a move-to operation by spawning a zone prefab at the operation's position and turning the
 * zone's enter and exit events into ready-to-finish requests. Zones live in a static dictionary
 * keyed by operation, so each operation has at most one zone. The static DestroyMoveZone and the
 * revert actions can reach a zone through this dictionary without the handler instance. Silent
 * execution and the edit path create zones without callbacks. They also record revert actions in
 * the player's history that undo the change.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Synergy.SynergyAppState;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Pelberia.Common.Procedures
{
    public class MoveToOperationHandler : BaseOperationHandler
    {
        /// <summary>
        /// Static and shared by all handlers. Setting up a zone again for the same operation
        /// replaces the previous one.
        /// </summary>
        private static readonly Dictionary<Operation, MoveToZone> _zones = new Dictionary<Operation, MoveToZone>();
        public MoveToOperation Operation;

        public MoveToOperationHandler(MoveToOperation operation) : base(operation) => Operation = operation;

        public override async Task Start(ProcedurePlayer procedurePlayer, CancellationToken finishQuickly)
        {
            await base.Start(procedurePlayer, finishQuickly);

            // Entering the zone requests ready-to-finish, and leaving it withdraws the request.
            SetupMoveZone(procedurePlayer, () => { RequestReadyToFinish(true); }, () => { RequestReadyToFinish(false); });
        }

        public override async Task Finish(PlatformState.Type platform, bool onlyCleanup, CancellationToken cancellationToken)
        {
            DestroyMoveZone(Operation);

            await base.Finish(platform, onlyCleanup, cancellationToken);
        }

        public override void SilentExecuteMainBody(ProcedurePlayer player)
        {
            var operationRecord = player.History.GetOperationRecord(Operation);

            SetupMoveZone(player);
            // Rolling back a silent execution destroys the zone that was just created.
            operationRecord.RollbackActions.Add(new RevertSetupZone(Operation));
        }

        public override void CleanupAfterEdit(ProcedurePlayer player)
        {
            var record = player.History.GetOperationRecord(Operation);
            
            // The action that recreates the zone in edit mode is recorded before the zone is
            // destroyed.
            record.StopEditActions.Add(new RevertDestroyZone(this));

            DestroyMoveZone(Operation);
        }

        private MoveToZone SetupMoveZone(ProcedurePlayer procedurePlayer, Action enterCallback = null, Action exitCallback = null)
        {
            // No enter callback means the zone only displays and does not test the player's
            // position. In that case the socket is shown below.
            bool isEdit = enterCallback == null;

            Debug.Log("SetupMoveZone");


            // Any earlier zone for this operation is destroyed first, so a repeated setup never
            // leaves two zones behind.
            if (_zones.TryGetValue(Operation, out MoveToZone existingZone))
            {
                if (existingZone != null)
                    Object.Destroy(existingZone.gameObject);

                _zones.Remove(Operation);
            }
            
            var zonePrefabInstance = Object.Instantiate(procedurePlayer.ProcedurePrefabs.MoveToZonePrefab, procedurePlayer.ProcedureHelpersParent);
            _zones[Operation] = zonePrefabInstance;
            // The position is local to ProcedureHelpersParent, the parent the zone was
            // instantiated under.
            zonePrefabInstance.transform.localPosition = Operation.Position;

            var settings = Operation.GetOverridenSettings(procedurePlayer.State.Procedure);

            if (isEdit)
                settings.ShowHighlightSocket = true;

            // The operation's Diameter defaults to 1 when it is unset.
            zonePrefabInstance.Setup(Operation.Diameter ?? 1, procedurePlayer.HighlightSettings, settings, enterCallback, exitCallback);

            return zonePrefabInstance;
        }

        public override void OnReadyToFinishChanged(bool ready, bool allReady)
        {
            base.OnReadyToFinishChanged(ready, allReady);

            // The zone may never have been created or may already be destroyed; in both cases
            // nothing is updated.
            if (_zones != null && _zones.TryGetValue(Operation, out MoveToZone zone) && zone != null)
                zone.SetReadyVisualization(ready, allReady);
        }

        public static void DestroyMoveZone(Operation op)
        {
            Debug.Log("DestroyMoveZone");

            // Remove with an out value takes the entry out and returns it in one lookup. The
            // GameObject is destroyed only if the Unity object is still alive.
            if (_zones.Remove(op, out MoveToZone existingInteractive))
                if (existingInteractive != null)
                    Object.Destroy(existingInteractive.gameObject);
        }

        /// <summary>
        /// Undo step for a silent setup: destroys the operation's zone.
        /// </summary>
        private class RevertSetupZone : RevertAction
        {
            private readonly Operation _operation;

            public RevertSetupZone(Operation operation) => _operation = operation;

            public override void Revert(ProcedurePlayer player)
            {
                DestroyMoveZone(_operation);
            }
        }
        
        /// <summary>
        /// Undo step for an edit cleanup: rebuilds the zone without callbacks, in edit mode.
        /// </summary>
        private class RevertDestroyZone : RevertAction
        {
            private readonly MoveToOperationHandler _handler;

            public RevertDestroyZone(MoveToOperationHandler handler) => _handler = handler;

            public override void Revert(ProcedurePlayer player)
            {
                _handler.SetupMoveZone(player);
            }
        }
    }
}

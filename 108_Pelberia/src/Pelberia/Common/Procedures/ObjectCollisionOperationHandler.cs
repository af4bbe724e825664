/*
 * Resolves the two referenced objects at Start, hosts an ObjectCollisionChecker on a new
 * GameObject, and maps the checker's collision and no-collision callbacks to ready-to-finish
 * requests. Finish tears the host down. If the handler is garbage-collected while the host still
 * exists, the finalizer queues the same teardown.
 */
using Synergy.SynergyAppState;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using BelvoTo.Utilities;

namespace Pelberia.Common.Procedures
{
    public class ObjectCollisionOperationHandler : BaseOperationHandler
    {
        public ObjectCollisionOperation Operation;

        private ProcedurePlayer _procedurePlayer;
        private CancellationToken _finishQuickly;

        private ObjectCollisionChecker _objectCollisionChecker;
        private GameObject _objectCollisionCheckerHost;

        public ObjectCollisionOperationHandler(ObjectCollisionOperation operation) : base(operation) => Operation = operation;

        /// <summary>
        /// Finalizers run on the garbage collector's thread, and Unity objects may only be
        /// destroyed on the main thread, so the teardown is queued there. If no runner exists, the
        /// host is left alone.
        /// </summary>
        ~ObjectCollisionOperationHandler()
        {
            if (_objectCollisionCheckerHost == null)
                return;

            var runner = CoroutineRunner.SafeInstance;
            if (runner == null)
                return;

            runner.EnqueueOnMainThread(TearDownObjectCollisionChecker);
        }

        public override async Task Start(ProcedurePlayer procedurePlayer, CancellationToken finishQuickly)
        {
            _procedurePlayer = procedurePlayer;
            _finishQuickly = finishQuickly;

            await base.Start(procedurePlayer, finishQuickly);
            
            var source = _procedurePlayer.ReferenceManager.GetGameObject(Operation.Source);
            var target = _procedurePlayer.ReferenceManager.GetGameObject(Operation.Target);

            // If either reference fails to resolve, no checker is created and nothing here ever
            // requests ready-to-finish.
            if (source != null && target != null)
            {
                _objectCollisionCheckerHost = new GameObject("CollisionChecker: " + source.name + " <-> " + target.name);
                _objectCollisionChecker = _objectCollisionCheckerHost.AddComponent<ObjectCollisionChecker>();
                _objectCollisionChecker.Setup(source, target, Operation.InvertCollider ?? false, OnCollision, OnNoCollision);
            }
        }

        public override async Task Finish(PlatformState.Type platform, bool onlyCleanup, CancellationToken cancellationToken)
        {
            TearDownObjectCollisionChecker();
            await base.Finish(platform, onlyCleanup, cancellationToken);
        }

        /// <summary>
        /// Left empty on purpose: a collision check leaves no lasting state to reproduce when the
        /// operation is executed silently.
        /// </summary>
        public override void SilentExecuteMainBody(ProcedurePlayer player)
        {
        }

        private void OnCollision(Collider collidingChild)
        {
            RequestReadyToFinish(true);
        }

        private void OnNoCollision()
        {
            RequestReadyToFinish(false);
        }

        private void TearDownObjectCollisionChecker()
        {
            if (_objectCollisionCheckerHost == null)
                return;

            Object.Destroy(_objectCollisionCheckerHost);

            // Clearing the fields makes a second teardown, from Finish or from the finalizer, a
            // no-op.
            _objectCollisionCheckerHost = null;
            _objectCollisionChecker = null;
        }
    }
}

using System;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Converters;
using Photon.Pun;
using Pelberia.Common.JsonEditor;
using JetBrains.Annotations;
using Newtonsoft.Json;
using Photon.Realtime;
using Pelberia.Common;
using Pelberia.Common.Multiplayer;
using Pelberia.Common.Procedures;
using Synergy.SynergyAppState;
using Synergy.StateManager;
using UnityEngine;
using BelvoTo.ContentSystem.DataManagement;
using BelvoTo.CSharpUtil;

namespace Pelberia.Common.Procedures
{
    [DisplayTitle("Move Users", "MoveUsers")]
    public class MoveUsersConfigurationAction: ConfigurationAction
    {
        [Tooltip("Position the users will be moved to.")]
        public Vector3 Position;
        [HiddenButActive]
        [UsedImplicitly]
        public Vector3 Orientation;
        [Precision(InputLimiter.PrecisionType.Angle)]
        [Tooltip("Direction the users will be facing after being moved.")]
        public float Direction;

        public override ConfigurationActionType Type => ConfigurationActionType.Moveusers;

        public override bool HasLoop()
        {
            return false;
        }

        public override Type GetHandler()
        {
            return typeof(MoveUsersConfigurationHandler);
        }

        /// <summary>
        /// Progress has no effect here; the move happens once in InvokeAction.
        /// </summary>
        public override bool CanProgress => true;//There is no immediate behaviour so we don't need to modify this property
    }

    public class MoveUsersConfigurationHandler: BaseConfigurationActionHandler
    {
        private readonly MoveUsersConfigurationAction _configuration;

        // Distance behind the anchor along its facing direction,
        // and the total angular spread of the arc.
        private const float DistanceBehind = 1.5f;
        private const float TotalArcAngle = 100f;

        private PlatformState _platformState;

        public MoveUsersConfigurationHandler(MoveUsersConfigurationAction configuration): base(configuration)
        {
            _configuration = configuration;
            _platformState = SynergyStateManager.GetSingleton<PlatformState>(false);
        }
        
        protected override async Task InvokeAction(ProcedurePlayer procedurePlayer)
        {
            if(BelvoTo.Utilities.MonoSingleton<BelvoTo.ContentSystem.ContentSpaceManager>.Instance.CurrentContentSpace.IsARSpace)
            {//AR isn't supported so we pretend this action succeeded.
                TaskCompletionSource.SetResult(true);
                return;
            }

            var parentTransform = procedurePlayer.ElementsParent.transform;
            // The position and direction are relative to ElementsParent and are turned into world
            // space here.
            Vector3 anchorPosition = parentTransform.TransformPoint(_configuration.Position);
            Quaternion directionRotation = Quaternion.Euler(0, _configuration.Direction, 0);
            Quaternion worldDirection = parentTransform.rotation * directionRotation;

            Vector3 targetPosition = GetFannedOutPosition(anchorPosition, worldDirection);

            // Quick autoplay teleports without a transition.
            bool instant = procedurePlayer.IsAutoPlaying == ProcedurePlayer.AutoPlayMode.Quick;
            BelvoTo.Utilities.MonoSingleton<BelvoTo.XRCore.Teleport.TeleportManager>.Instance.TeleportAction(targetPosition, worldDirection, instant);

            TaskCompletionSource.SetResult(true);
        }
        
        /// <summary>
        /// Anchor person (Master Client, or local if there is none) stays exactly at
        /// the configured position/direction. Everyone else is placed in an arc
        /// behind the anchor so no two people land on top of each other.
        /// Falls back to the raw center when alone in the room.
        /// </summary>
        private Vector3 GetFannedOutPosition(Vector3 center, Quaternion facing)
        {
            // When alone in the room or offline, the user goes straight to the configured spot.
            if (PhotonNetwork.CurrentRoom == null || PhotonNetwork.CurrentRoom.PlayerCount <= 1)
                return center;

            // Every client computes the same anchor and ordering, so all clients agree on the arc
            // slots without messaging.
            int anchorActor = PhotonNetwork.MasterClient?.ActorNumber ?? PhotonNetwork.LocalPlayer.ActorNumber;
            if (PhotonNetwork.LocalPlayer.ActorNumber == anchorActor)
                return center; //we ARE the anchor, stay put

            var othersInOrder = PhotonNetwork.PlayerList
                .OrderBy(p => p.ActorNumber)
                .ToList()
                .Where(p => p.ActorNumber != anchorActor)
                .ToList();

            // Sorting by actor number gives a consistent index on every client. Example: 3 others
            // gives a step of 50, so offsets are -50, 0 and 50 degrees.
            int totalOthers = Mathf.Max(1, othersInOrder.Count);
            int myIndexAmongOthers = othersInOrder.FindIndex(p => p.ActorNumber == PhotonNetwork.LocalPlayer.ActorNumber);
            if (myIndexAmongOthers < 0) myIndexAmongOthers = 0;

            // With a single other user, the step is 0 and the offset is -50 degrees rather than
            // directly behind.
            float step = totalOthers > 1 ? TotalArcAngle / (totalOthers - 1) : 0f;
            float offset = -TotalArcAngle / 2f + step * myIndexAmongOthers;

            Vector3 behind = facing * Vector3.forward;
            Vector3 up = facing * Vector3.up;
            // The point lies 1.5 units opposite the facing direction, rotated by the offset about
            // the anchor's up axis.
            Vector3 offsetDir = Quaternion.AngleAxis(offset, up) * -behind * DistanceBehind;

            return center + offsetDir;
        }
        
        /// <summary>
        /// Moving users has no silent form, so nothing is applied or recorded.
        /// </summary>
        public override string SilentExecute(ProcedurePlayer player, RevertRecord record, float progress )
        {
            return null;
        }

    }
    
}

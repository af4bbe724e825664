/*
 * Completes a reach step when hand grip positions enter the area checked by the move-inside-area
 * base handler. The handler supplies the tracked hand grips as contact points, and BothHands
 * decides whether all of them must enter.
 */
using System;
using System.Collections.Generic;
using Pelberia.Common.JsonEditor;
using Pelberia.Common.Multiplayer.Planning;
using Synergy.SynergyAppState;
using UnityEngine;
using UnityEngine.UI;
using BelvoTo.Synergy.Common.MRTKIntegration;
using BelvoTo.Utilities;
using BelvoTo.XRCore;

namespace Pelberia.Common.Procedures
{
    [DisplayTitle("Reach Inside Area", "ReachInside")]
    public class ReachInsideAreaOperation : MoveInsideAreaOperation
    {
        [Tooltip("Must both hands enter the collider for the operation to trigger?")]
        [BoolDefaults(true,false, "True", "False")]
        [Advanced]
        public bool? BothHands;

        public override System.Type GetHandler()
        {
            return typeof(ReachInsideAreaOperationHandler);
        }

    }

    public class ReachInsideAreaOperationHandler : MoveInsideAreaOperationHandler
    {
        public ReachInsideAreaOperationHandler(ReachInsideAreaOperation operation) : base(operation)
        {
            // A null BothHands is treated as false here, so one contact point inside is enough
            // unless it is set true.
            AllContactPointsMustEnter = operation.BothHands ?? false;
        }
        
        /// <summary>
        /// Returns zero, one or two points: a hand grip missing from ActiveDevices is skipped, so
        /// with only one tracked hand only its position is returned.
        /// </summary>
        protected override List<Vector3> GetContactPoints()
        {
            var positions = new List<Vector3>();
            if (MonoSingleton<BaseXRDeviceManager>.Instance.ActiveDevices.TryGetValue(BaseXRDeviceManager.XRDeviceType.LeftHandGrip, out var headTr))
            {
                positions.Add(headTr.position);
            }

            if (MonoSingleton<BaseXRDeviceManager>.Instance.ActiveDevices.TryGetValue(BaseXRDeviceManager.XRDeviceType.RightHandGrip, out var headTr2))
            {
                positions.Add(headTr2.position);
            }

            return positions;
        }

    }
}

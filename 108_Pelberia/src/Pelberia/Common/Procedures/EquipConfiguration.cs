/*
 * Puts a procedure equipment item on the avatar or takes it off. The action stores Target and
 * UnEquip. The handler prefixes Target with "PROCEDURE_PPE_" and calls the AvatarManager reached
 * through CommonSetupScript's static reference, then completes the task with true.
 */
using System;
using Pelberia.Common.JsonEditor;
using UnityEngine;
using Pelberia.Common.Setup;

namespace Pelberia.Common.Procedures
{
    [DisplayTitle("Equip", "Equip")]
    public class EquipConfigurationAction : ConfigurationAction
    {
        /// <summary>
        /// Name of the piece of equipment to equip
        /// </summary>
        [DisplayTitle("Equipment", null)]
        [HideNullOption]
        [Tooltip("Insert the equipment object here")]
        public string Target = "";

        /// <summary>
        /// Is the equipment an equipment to unequip
        /// </summary>
        [DisplayTitle("Unequip", null)]
        [Tooltip("Should the piece of equipment be unequipped?")]
        public bool UnEquip;

        public override ConfigurationActionType Type => ConfigurationActionType.Equip;

        /// <summary>
        /// Never loops, so the step always completes on its own.
        /// </summary>
        public override bool HasLoop()
        {
            return false;
        }

        /// <summary>
        /// This pairing tells the player which handler class runs this action.
        /// </summary>
        public override Type GetHandler()
        {
            return typeof(EquipConfigurationHandler);
        }

        public override bool CanProgress => true;
    }

    public class EquipConfigurationHandler : BaseConfigurationActionHandler
    {
        public EquipConfigurationAction Configuration;

        private bool _progressActionFired;
        private ProcedurePlayer _procedurePlayer;

        /// <summary>
        /// The change happens at invocation even when UseProgress is set, because UpdateProgress
        /// does nothing. Example: Target "Gloves" becomes "PROCEDURE_PPE_Gloves".
        /// </summary>
        protected override async System.Threading.Tasks.Task InvokeAction(ProcedurePlayer procedurePlayer)
        {
            var avatarManager = CommonSetupScript.StaticReference.AvatarManager;

            _procedurePlayer = procedurePlayer;
            if (Configuration.UnEquip)
            {
                avatarManager.RemoveProcedureEquipment("PROCEDURE_PPE_" + Configuration.Target);
            }
            else
            {
                avatarManager.AddProcedureEquipment("PROCEDURE_PPE_" + Configuration.Target);
            }

            Debug.Log("Equip action completed");

            // The result is true whatever the avatar manager did; no outcome is checked.
            TaskCompletionSource.SetResult(true);
        }

        public EquipConfigurationHandler(EquipConfigurationAction configurationAction) : base(configurationAction)
        {
            Configuration = configurationAction;
        }

        public override void UpdateProgress(float progress, bool completeInstantly)
        {
            
        }

        /// <summary>
        /// Silent execution makes no change and records nothing.
        /// </summary>
        public override string SilentExecute(ProcedurePlayer player, RevertRecord record, float progress)
        {
            return null;
        }
    }
}
